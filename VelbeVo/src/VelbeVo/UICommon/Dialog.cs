/*
 * Modal dialog that fills a title, text and a set of action buttons from a model, and disables its
 * parent group while it is open. Existing child buttons are reused; extra ones are cloned from the
 * first and unused ones hidden. Every button runs its action and then closes the dialog, which
 * reactivates the parent.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

namespace VelbeVo.UICommon
{
    public class Dialog : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _title;
        [SerializeField]
        private TextMeshProUGUI _content;

        private UnityEvent _cancelAction;

        private ModalGroup _parent;

        public void OpenDialog(DialogModel model, ModalGroup parent)
        {
            _title.text = model.Title;
            _content.text = model.Content;
            _parent = parent;
            // Reset so a cancel action from an earlier model does not carry over.
            _cancelAction = null;

            parent.Deactivate();

            var buttons = GetComponentsInChildren<Button>(true);
            // Needs at least one child button, including inactive ones. It is the clone source and
            // the default selection.
            var firstSelect = buttons[0];
            int i = 0;
            for (; i < model.Map.Length; ++i)
            {
                Button button;
                if (i >= buttons.Length)
                {
                    // Clones go under the first button's parent. Later calls find them, so they
                    // are reused too. For example, 2 buttons and 3 entries give one clone, while 4
                    // buttons and 2 entries hide the last two.
                    button = Instantiate(buttons[0], buttons[0].transform.parent);
                }
                else
                {
                    button = buttons[i];
                }

                SetButton(button, model.Map[i]);
                button.gameObject.SetActive(true);
                if (model.Map[i].FirstSelect)
                    firstSelect = button;
                if (model.Map[i].IsCancelAction)
                    _cancelAction = model.Map[i].Action;
            }
            for (int j = i; j < buttons.Length; ++j)
            {
                buttons[j].gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
            firstSelect.Select();
        }

        private void SetButton(Button button, DialogActionMap map)
        {
            button.GetComponentInChildren<TextMeshProUGUI>().text = map.Name;
            // Old listeners are removed because buttons are reused between dialogs.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(map.Action.Invoke);
            // Added second, so the entry's action runs before the dialog closes.
            button.onClick.AddListener(CloseDialog);
        }

        public void CloseDialog()
        {
            // Needs OpenDialog to have run, because _parent is set only there.
            _parent.Activate();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the cancel action if the model set one, then closes.
        /// </summary>
        public void Cancel()
        {
            _cancelAction?.Invoke();
            CloseDialog();
        }
    }
}
