/*
 * Sets a UI image to a given sprite and matches the image's aspect ratio to the sprite; a null
 * sprite changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace KeyboardKaraoke.UI
{
    public class BackgroundManager : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private AspectRatioFitter _ratioFitter;

        public void SetBackground(Sprite sprite)
        {
            if (sprite == null)
                return;
            // Width over height of the sprite's rectangle, so a 1920 by 1080 sprite gives about
            // 1.78.
            _ratioFitter.aspectRatio = sprite.textureRect.width / sprite.textureRect.height;
            _image.sprite = sprite;
        }
    }
}
