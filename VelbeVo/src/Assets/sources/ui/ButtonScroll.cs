using UnityEngine;
using UnityEngine.UI;

namespace Assets.sources.ui
{
    /// <summary>
    /// Holds a scroll rect reference but does no work.
    /// </summary>
    public class ButtonScroll : MonoBehaviour
    {
        [SerializeField] ScrollRect _rect = null;
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
