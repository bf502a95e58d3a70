/*
 * Plays a per-hit judgement animation. The animator state hashes are computed once at start.
 */
using KeyboardKaraoke.Core.Rhythm;
using UnityEngine;

namespace KeyboardKaraoke.UI
{
    public class StatusDisplay : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        private int[] _statusHash = new int[4];

        private void Start()
        {
            _statusHash[0] = Animator.StringToHash("Perfect");
            _statusHash[1] = Animator.StringToHash("Good");
            _statusHash[2] = Animator.StringToHash("Bad");
            _statusHash[3] = Animator.StringToHash("Miss");
        }

        public void DisplayStatus(RhythmInputModel inputModel)
        {
            // The status value is used as an index, so values 0 to 3 must mean Perfect, Good, Bad
            // and Miss, and any other value is out of range.
            _animator.Play(_statusHash[(int)inputModel.Status]);
        }
    }
}
