/*
 * Serializable helper, set up in the inspector of the component that owns it. It colours a rank
 * text with one of seven colours.
 */
using KeyboardKaraoke.Core.Rhythm;
using TMPro;
using UnityEngine;

namespace KeyboardKaraoke.UI
{
    [System.Serializable]
    class RankEffectManager
    {
        [SerializeField]
        private Color _pRankColor;
        [SerializeField]
        private Color _sRankColor;
        [SerializeField]
        private Color _aRankColor;
        [SerializeField]
        private Color _bRankColor;
        [SerializeField]
        private Color _cRankColor;
        [SerializeField]
        private Color _dRankColor;
        [SerializeField]
        private Color _fRankColor;

        private Color[] _colors;
        private TextMeshProUGUI _text;

        internal void Init(TextMeshProUGUI text)
        {
            // The order F, D, C, B, A, S, P is indexed by the integer value of Rank, so it must
            // match that enum's order. Init must run before SetColor.
            _colors = new Color[]
            {
                _fRankColor,
                _dRankColor,
                _cRankColor,
                _bRankColor,
                _aRankColor,
                _sRankColor,
                _pRankColor,
            };
            _text = text;
        }

        internal void SetColor(Rank rank)
        {
            _text.color = _colors[(int)rank];
        }
    }
}
