/*
 * Swaps a character portrait among four mood sprites based on a score, plus a separate sprite for
 * auto-play. The sprite array is built in Start, so ChangeCharacterStatus must not run before it.
 */
using KeyboardKaraoke.Core.Rhythm;
using UnityEngine;
using UnityEngine.UI;

namespace KeyboardKaraoke.UI
{
    class CharacterStatus : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [Header("Sprites")]
        [SerializeField]
        private Sprite _perfect;
        [SerializeField]
        private Sprite _good;
        [SerializeField]
        private Sprite _bad;
        [SerializeField]
        private Sprite _angry;
        [SerializeField]
        private Sprite _autoPlay;

        private Sprite[] _sprites;
        /// <summary>
        /// Starts at 4, which matches none of the codes 0 to 3, so the first ChangeCharacterStatus
        /// call always sets a sprite.
        /// </summary>
        private int _statusCode = 4;

        void Start()
        {
            _sprites = new Sprite[]
            {
                _perfect,
                _good,
                _bad,
                _angry,
            };

        }

        public void SetAutoPlay()
        {
            // The auto-play sprite stays only until a later score maps to a code different from
            // the stored one.
            if (RhythmTimer.Current.Environment.AutoHit)
                _image.sprite = _autoPlay;
        }

        public void ChangeCharacterStatus(float score)
        {
            int status = GetStatus(score);
            if (_statusCode != status)
            {
                _statusCode = status;
                _image.sprite = _sprites[_statusCode];
            }
        }

        /// <summary>
        /// Thresholds checked from the top: 1 or more gives 0, 0.5 or more gives 1, 0.1 or more
        /// gives 2, anything lower gives 3. For example, 0.3 gives 2, which selects the bad sprite.
        /// </summary>
        int GetStatus(float score)
        {
            if (score >= 0.5)
            {
                if (score >= 1)
                    return 0;// Perfect
                return 1;    // Good
            }

            if (score >= 0.1)
                return 2;    // Bad
            return 3;        // Angry
        }
    }
}
