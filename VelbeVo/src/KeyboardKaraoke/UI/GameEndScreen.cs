/*
 * Fades a canvas group out after a failed game. A successful game leaves the group as it is.
 */
using System.Collections;
using System.Collections.Generic;
using KeyboardKaraoke.Core.Rhythm;
using UnityEngine;

namespace KeyboardKaraoke.UI
{
    class GameEndScreen : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _group;
        
        public void Fadeout(bool success)
        {
            if (!success)
                StartCoroutine(FadeoutCoroutine());
        }

        IEnumerator FadeoutCoroutine()
        {
            while (_group.alpha > 0)
            {
                // Removes one unit of alpha per second, so a fully opaque group fades in about one
                // second. Clamp01 stops at exactly 0, which ends the loop.
                _group.alpha = Mathf.Clamp01(_group.alpha - Time.deltaTime);
                yield return null;
            }
        }
    }
}
