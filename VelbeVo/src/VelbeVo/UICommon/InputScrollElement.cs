/*
 * One row of a scroll list: a toggle and a label that, when selected, asks its parent InputScroll
 * to bring the row into view. The parent is found among the ancestors at Start, or set directly by
 * Init. Init also puts the toggle into a group and sets the label text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;

namespace VelbeVo.UICommon
{
    public class InputScrollElement : MonoBehaviour, ISelectHandler
    {
        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private Toggle _toggle;
        private InputScroll _parent;

        public Toggle Toggle => _toggle;

        private void Start()
        {
            _parent = GetComponentInParent<InputScroll>();
        }

        internal void Init(ToggleGroup toggleGroup, string text, InputScroll parent)
        {
            _toggle.group = toggleGroup;
            _label.text = text;
            _parent = parent;
        }

        public void ScrollToThis()
        {
            if (_parent == null) return;
            _parent.ScrollTo(this);
        }

        public void OnSelect(BaseEventData eventData)
        {
            ScrollToThis();
        }
    }
}
