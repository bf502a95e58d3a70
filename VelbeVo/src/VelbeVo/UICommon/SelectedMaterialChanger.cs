/*
 * Switches a text's font material to a highlight while its control is selected or hovered, and
 * restores the material it had at Start when selection or hover ends. Selection and hover share a
 * single state, so moving the pointer away clears the highlight even while the control is still
 * selected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class SelectedMaterialChanger : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private TextMeshProUGUI _target;
        [SerializeField] private Material _selectedMaterial;
        private Material _default;

        public void OnSelect(BaseEventData eventData)
        {
            MarkAsSelected();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            MarkAsDeselected();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            MarkAsSelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            MarkAsDeselected();
        }

        private void Start()
        {
            _default = _target.fontMaterial;
        }

        private void MarkAsSelected()
        {
            _target.fontMaterial = _selectedMaterial;
        }

        private void MarkAsDeselected()
        {
            _target.fontMaterial = _default;
        }
    }
}
