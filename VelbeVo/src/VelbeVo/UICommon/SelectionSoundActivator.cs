/*
 * Plays its sound through SoundManager whenever its object is selected, but only while that object
 * is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using KeyboardKaraoke.Core.Rhythm;

namespace VelbeVo.UICommon
{
    public class SelectionSoundActivator : MonoBehaviour, ISelectHandler
    {
        [SerializeField] protected AudioClip _sound;

        public void OnSelect(BaseEventData eventData)
        {
            if (gameObject.activeInHierarchy)
            {
                SoundManager.Play(_sound);
            }
        }
    }
}
