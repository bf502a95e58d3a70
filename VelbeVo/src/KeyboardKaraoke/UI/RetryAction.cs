using UnityEngine;
using UnityEngine.SceneManagement;

namespace KeyboardKaraoke.UI
{
    /// <summary>
    /// Button actions for the results screen: retry the same game, or go back to the list scene.
    /// </summary>
    public class RetryAction : MonoBehaviour
    {
        public void Retry()
        {
            GameManager.Current.Replay();
        }

        public void BackToList()
        {
            SceneManager.LoadScene(GameManager.Current.ListScene);
        }
    }
}
