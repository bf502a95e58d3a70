/*
 * Shows a fraction as a bar by moving the right anchor of a RectTransform. Values outside 0 to 1
 * are clamped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace KeyboardKaraoke.UI
{
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rectTransform;

        public void StartProgress()
        {
            SetProgress(0);
            // Resets to empty first, so the bar does not flash an old value when its parent is
            // shown.
            transform.parent.gameObject.SetActive(true);
        }

        public void SetProgress(float value)
        {
            Vector2 max = _rectTransform.anchorMax;
            max.x = Mathf.Clamp01(value);
            _rectTransform.anchorMax = max;
        }
    }
}
