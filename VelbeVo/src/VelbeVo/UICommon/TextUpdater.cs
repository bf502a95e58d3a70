/*
 * Serializable wrapper that exposes a text component's object and text, with a setter for the
 * text.
 */
using System;
using TMPro;
using UnityEngine;

namespace VelbeVo.UICommon
{
    [Serializable]
    public class TextUpdater
    {
        [SerializeField] private TextMeshProUGUI _text;

        public GameObject Object => _text.gameObject;
        public string Text => _text.text;

        public void SetText(string text)
        {
            _text.text = text;
        }
    }
}
