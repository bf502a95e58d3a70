/*
 * Like a progress bar, this sets a bar's width from a fraction by moving its right anchor, and it
 * also colours the bar from a gradient.
 */
using UnityEngine;
using UnityEngine.UI;

namespace KeyboardKaraoke.UI
{
    class ScoreBar : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rectTransform;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Gradient _gradient;

        public void StartProgress()
        {
            SetProgress(0);
            transform.parent.gameObject.SetActive(true);
        }

        public void SetProgress(float value)
        {
            Vector2 max = _rectTransform.anchorMax;
            max.x = Mathf.Clamp01(value);
            _rectTransform.anchorMax = max;
            // The gradient gets the raw value, while the width uses the clamped one.
            _image.color = _gradient.Evaluate(value);
        }
    }
}
