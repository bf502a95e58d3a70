/*
 * A control that ModalGroup turns on while the group is active and off otherwise, setting both the
 * Selectable's enabled and interactable flags. The Selectable is looked up on first use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class ModalGroupElement : MonoBehaviour
    {
        private Selectable _selectable;

        public void EnableAsModalElement()
        {
            SetActivationStatus(true);
        }

        public void DisableAsModalElement()
        {
            SetActivationStatus(false);
        }

        protected void SetActivationStatus(bool status)
        {
            if(_selectable == null)
            {
                _selectable = GetComponent<Selectable>();
            }
            _selectable.enabled = status;
            _selectable.interactable = status;
        }
    }
}
