/*
 * Base for lists that build one toggle row per model from a template and report the model whose
 * toggle is on. UpdateContents removes or cancels the previous load, shows a loading message, and
 * then creates one row per frame. Each row receives its data through IInputScrollElementData<T>,
 * joins the shared toggle group and is labelled with the data's name. The row for the first or
 * last model is switched on and scrolled to. CurrentModel reads back through the toggle group.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public abstract class ListDisplay<T> : MonoBehaviour
        where T : class
    {
        [SerializeField] private ToggleGroup _toggleGroup;
        [SerializeField] private InputScrollElement _template;
        [SerializeField] private Transform _appendTarget;
        [SerializeField] protected TextMeshProUGUI _firstText;
        [SerializeField] protected InputScroll _inputScroll;
        protected InputScrollElement _lastSelected = null;
        /// <summary>
        /// True from the start of UpdateContents until its loop ends or CancelLoading runs; the
        /// next load uses it to decide whether to stop a running coroutine.
        /// </summary>
        protected bool _loading { get; private set; } = false;

        public virtual T CurrentModel => GetCurrentModel();

        public virtual IEnumerator UpdateContents(IEnumerable<T> models)
        {
            return UpdateContents(models, true);
        }

        /// <summary>
        /// A coroutine. A new load cancels any unfinished one and clears the rows of a finished one
        /// first, so rows from two loads never mix.
        /// </summary>
        public IEnumerator UpdateContents(IEnumerable<T> models, bool selectFirst)
        {
            if (_loading)
            {
                CancelLoading();
            }
            else
            {
                ClearContents();
            }

            DisplayLoading();
            _loading = true;
            // With no models, the empty-list message replaces the loading text and no rows are
            // made. models is enumerated separately by Any, by FirstOrDefault or LastOrDefault,
            // and by the loop.
            if(models.Any() == false)
            {
                _firstText.text = $"No game to play.\nPlease read instruction file in \"game\" folder to create new game.";
            }
            else
            {
                _firstText.gameObject.SetActive(false);
                T targetToSelect;
                if (selectFirst)
                {
                    targetToSelect = models.FirstOrDefault();
                }
                else
                {
                    targetToSelect = models.LastOrDefault();
                }
                // Reset here so that every row is switched on in turn until the target row
                // arrives; the toggle group keeps only the latest one on.
                _lastSelected = null;
                foreach (var model in models)
                {
                    LoadEachModel(model, targetToSelect);
                    // Yields after each row, so a long list is built over several frames; this
                    // only happens when the method runs through StartCoroutine.
                    yield return null;
                }
            }
            _loading = false;
        }

        protected InputScrollElement LoadEachModel(T model, T targetToSelect)
        {
            // With T constrained to class, == compares references, so equal but distinct objects
            // do not match.
            return LoadEachModel(model, (m => m == targetToSelect));
        }

        protected InputScrollElement LoadEachModel(T model, System.Func<T, bool> selectCondition)
        {
            // A null model creates no row, returns null and leaves the selection unchanged.
            if (model == null) return null;
            var element = Instantiate(_template, _appendTarget);
            // The template must carry an IInputScrollElementData<T> component. Data is set before
            // Init so that Name reflects it.
            var setter = element.GetComponent<IInputScrollElementData<T>>();
            setter.Data = model;
            element.Init(_toggleGroup, setter.Name, _inputScroll);

            if (selectCondition(model))
            {
                element.Toggle.isOn = true;
                _lastSelected = element;
                element.ScrollToThis();
            }

            // Until the target row appears, each new row is switched on and scrolled to, so
            // something is selected while rows are still arriving.
            if(_lastSelected == null)
            {
                element.Toggle.isOn = true;
                element.ScrollToThis();
            }

            element.gameObject.SetActive(true);
            return element;
        }

        protected T GetCurrentModel()
        {
            // Returns null when no toggle in the group is on, or when the toggle that is on has no
            // data component.
            var target = _toggleGroup.GetFirstActiveToggle();
            if (target == null)
            {
                return null;
            }
            var toggleSetter = target.GetComponent<IInputScrollElementData<T>>();
            if (toggleSetter == null)
            {
                return null;
            }
            return toggleSetter.Data;
        }

        private void ClearContents()
        {
            // Only children with a data component are destroyed, each with its whole object;
            // children that are inactive are not found by this call. Destroy takes effect at the
            // end of the frame.
            foreach (var toggleSetter in _appendTarget.GetComponentsInChildren<IInputScrollElementData<T>>())
            {
                var component = toggleSetter as MonoBehaviour;
                if (component != null)
                {
                    Destroy(component.gameObject);
                }
            }
        }

        public virtual void CancelLoading()
        {
            // Stops every coroutine on this component, not only the loading one, before removing
            // the partly built rows.
            StopAllCoroutines();
            ClearContents();
            _loading = false;
            DisplayCancelLoading();
        }

        protected virtual void DisplayCancelLoading()
        {
            DisplayMessage("Loading cancelled.");
        }

        protected virtual void DisplayLoading()
        {
            DisplayMessage("Loading...");
        }

        protected void DisplayMessage(string message)
        {
            _firstText.gameObject.SetActive(true);
            _firstText.text = message;
        }
    }
}
