using UnityEngine;

namespace KeyboardKaraoke.UI
{
    public class RetryAction : MonoBehaviour
    {
        public void Retry()
        {
            // Reloads the play scene with the song already held by the manager.
            GameManager.Current.Replay();
        }
    }
}
