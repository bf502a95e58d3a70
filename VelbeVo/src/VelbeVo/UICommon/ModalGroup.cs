/*
 * Locks and unlocks the controls under a target transform while the modal elements under this
 * object are in use. Activate records which Selectables were already non-interactable, makes all
 * of them non-interactable, reselects the control remembered by the last Deactivate, and enables
 * each ModalGroupElement. Deactivate restores interactability to all except the recorded ones,
 * remembers the current selection and disables the elements. _inactived starts true, so the first
 * call that has any effect is Activate, and a repeated call to the same method is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class ModalGroup : MonoBehaviour
    {
        private readonly List<Selectable> _alreadyInactive = new List<Selectable>();
        private Selectable[] _selectables;
        [SerializeField] private Transform _targetTransform;

        private bool _inactived = true;
        private Selectable _lastSelected;
        private ModalGroupElement[] _elements;

        public void Deactivate()
        {
            if (_inactived) return;
            Preheat();

            // Collected again on each call, inactive children included, so controls added since
            // the last call are covered.
            _selectables = _targetTransform.GetComponentsInChildren<Selectable>(true);
            // Remembers the current focus so the next Activate can reselect it, if anything is
            // selected.
            _lastSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.GetComponent<Selectable>();
            _inactived = true;
            foreach (var selectable in _selectables)
            {
                // Controls that were non-interactable before Activate stay that way; controls
                // created after Activate become interactable.
                selectable.interactable = !_alreadyInactive.Contains(selectable);
            }

            if (_elements == null) return;
            foreach (var element in _elements)
            {
                element.DisableAsModalElement();
            }
        }

        public void Activate()
        {
            if (!_inactived) return;
            Preheat();

            _selectables = _targetTransform.GetComponentsInChildren<Selectable>(true);
            _inactived = false;
            // Cleared on each call, so the list reflects only the state just before this Activate.
            _alreadyInactive.Clear();
            foreach (var selectable in _selectables)
            {
                if (!selectable.interactable)
                {
                    _alreadyInactive.Add(selectable);
                }
                selectable.interactable = false;
            }

            if (_lastSelected != null)
            {
                _lastSelected.Select();
            }

            if (_elements == null) return;
            foreach (var element in _elements)
            {
                element.EnableAsModalElement();
            }
        }

        /// <summary>
        /// The element array is cached on first use, so ModalGroupElements added later are not
        /// reached.
        /// </summary>
        private void Preheat()
        {
            if (_elements == null)
            {
                _elements = GetComponentsInChildren<ModalGroupElement>(true);
            }
        }
    }
}
