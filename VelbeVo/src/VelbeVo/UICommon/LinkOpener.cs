/*
 * Makes a button on the same object open a configured URL in the system handler; without a Button,
 * it does nothing.
 */
using UnityEngine;

namespace VelbeVo.UICommon
{
    public class LinkOpener : MonoBehaviour
    {
        [SerializeField]
        private string _url;

        private void Start()
        {
            var button = GetComponent<UnityEngine.UI.Button>();
            if (button != null)
            {
                button.onClick.AddListener(() => Application.OpenURL(_url));
            }
        }
    }
}
