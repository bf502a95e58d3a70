/*
 * Shows its own object when the current rhythm timer's environment has auto-hit turned on; it
 * never hides the object again.
 */
using KeyboardKaraoke.Core.Rhythm;
using UnityEngine;

namespace Assets.codes.UI.PlayScene
{
    public class AutoplayMark : MonoBehaviour
    {
        public void DisplayIfAuto()
        {
            if(RhythmTimer.Current.Environment.AutoHit)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
