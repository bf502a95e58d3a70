/*
 * Selects the Selectable on its own object when the scene starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class SelectOnLoad : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Selectable>().Select();
        }
    }
}
