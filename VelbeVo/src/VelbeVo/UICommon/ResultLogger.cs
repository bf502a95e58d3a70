/*
 * Collects coloured lines of result text in a window that is shown and hidden together with an
 * optional modal group. Append and AppendError add a line in the normal or the error colour, and
 * Clear empties the text. Show activates the modal group before it opens the window, and Hide
 * deactivates it before it closes the window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class ResultLogger : MonoBehaviour
    {
        [SerializeField] private GameObject _loggerWindow;
        [SerializeField] private TextMeshProUGUI _resultText;
        [SerializeField] private Color _normalText;
        [SerializeField] private Color _errorText;
        [SerializeField] private ModalGroup _modalGroup;

        private bool _needsLineBreak = false;

        public void Append(string text)
        {
            Append(text, _normalText);
        }

        public void AppendError(string text)
        {
            Append(text, _errorText);
        }

        private void Append(string text, Color color)
        {
            // A newline goes before every line except the first since the last Clear, so the text
            // never ends with a blank line.
            if(_needsLineBreak)
            {
                _resultText.text += "\n";
            }
            // ToHtmlStringRGB drops the alpha channel, so the colour's transparency is not
            // applied.
            _resultText.text += $"<color=#{ColorUtility.ToHtmlStringRGB(color)}>{text}</color>";
            _needsLineBreak = true;
        }

        public void Clear()
        {
            _resultText.text = "";
            _needsLineBreak = false;
        }

        public void Show()
        {
            if (_modalGroup != null)
            {
                _modalGroup.Activate();
            }
            _loggerWindow.SetActive(true);
        }

        public void Hide()
        {
            if (_modalGroup != null)
            {
                _modalGroup.Deactivate();
            }
            _loggerWindow.SetActive(false);
        }
    }
}
