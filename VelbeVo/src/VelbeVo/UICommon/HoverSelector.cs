/*
 * Moves event-system selection to its control when the pointer enters it, and inherits the select
 * sound from SelectionSoundActivator. SetEventHandler must run before any pointer event, because
 * the event system and the selectable are only set there.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class HoverSelector : SelectionSoundActivator, IPointerEnterHandler
    {
        private Selectable _selectable;
        private EventSystem _ev;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_ev.currentSelectedGameObject != gameObject)
            {
                if(_ev.alreadySelecting)
                {
                    _ev.SetSelectedGameObject(null);
                }
                _selectable.Select();
                return;
            }
        }

        internal void SetEventHandler(EventSystem ev, Selectable obj, AudioClip sound)
        {
            _ev = ev;
            _selectable = obj;
            _sound = sound;
        }
    }
}
