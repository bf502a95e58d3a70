/*
 * Component that keeps a serialized ScrollRect reference; its Start and Update bodies are empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelbeVo.UICommon
{
    public class ButtonScrollSelection : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect _rect;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
