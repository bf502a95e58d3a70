/*
 * Holds dialog content set in the Inspector and hands it to a dialog on request. OpenDialog passes
 * the stored DialogModel and ModalGroup to the target Dialog's own OpenDialog. The model carries a
 * title, body text and an array of DialogActionMap entries. Each entry names one button, the
 * UnityEvent it runs, and two flags: whether the button is selected first and whether it acts as
 * cancel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class DialogOpener : MonoBehaviour
    {
        [SerializeField] private ModalGroup _modalGroup;
        [SerializeField] private Dialog _targetDialog;
        [SerializeField] private DialogModel _model;

        public void OpenDialog()
        {
            _targetDialog.OpenDialog(_model, _modalGroup);
        }
    }

    [System.Serializable]
    public class DialogModel
    {
        [SerializeField] private string _title;
        [SerializeField] private string _content;
        [SerializeField] private DialogActionMap[] _map;

        public string Title => _title;
        public string Content => _content;
        public DialogActionMap[] Map => _map;
    }

    [System.Serializable]
    public class DialogActionMap
    {
        [SerializeField] private bool _firstSelect;
        [SerializeField] private bool _isCancelAction;
        [SerializeField] private string _buttonName;
        [SerializeField] private UnityEvent _action;

        public bool FirstSelect => _firstSelect;
        public bool IsCancelAction => _isCancelAction;
        public string Name => _buttonName;
        public UnityEvent Action => _action;
    }
}
