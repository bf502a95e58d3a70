/*
 * Adds a HoverSelector to each Selectable in the loaded scenes, inactive ones included, so that
 * pointer hover moves the selection and plays the configured sound. Init runs at Start when auto
 * start is set; otherwise it must be called from elsewhere.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class HoverSelectionInitializer : MonoBehaviour
    {
        [SerializeField] private EventSystem _ev;
        [SerializeField] private bool _autoStart;
        [SerializeField] private AudioClip _sound;

        private void Start()
        {
            if (_autoStart)
            {
                Init();
            }
        }

        public void Init()
        {
            var selectables = FindObjectsOfType<Selectable>(true);
            foreach (var select in selectables)
            {
                // Objects that already carry a HoverSelector are skipped, so a repeated Init adds
                // no duplicates and keeps the earlier settings.
                if (select.gameObject.GetComponent<HoverSelector>() == null)
                {
                    select.gameObject
                        .AddComponent<HoverSelector>()
                        .SetEventHandler(_ev, select, _sound);
                }
            }
        }
    }
}
