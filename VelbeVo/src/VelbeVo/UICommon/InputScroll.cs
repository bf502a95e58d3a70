/*
 * Keeps a vertical scroll list positioned so that the selected row stays in view. Init collects
 * the child rows and measures the viewport and the first row's height. ScrollTo then moves the
 * content just far enough to show a given row, assuming every row has that height and rows stack
 * from the top. MarkAsNotReady switches scrolling off until Init runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;

namespace VelbeVo.UICommon
{
    public class InputScroll : MonoBehaviour
    {
        private InputScrollElement[] _elements = null;
        [SerializeField] ScrollRect _scrollRect = null;
        private float _viewportHeight;
        private float _elementHeight;
        private bool _ready = false;

        public void Init()
        {
            _elements = GetComponentsInChildren<InputScrollElement>();
            // The layout is rebuilt first so that the rect heights read below are current.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
            _viewportHeight = _scrollRect.viewport.rect.height;
            // With no rows, _ready stays false and ScrollTo does nothing.
            if(_elements.Length == 0)
            {
                return;
            }
            _elementHeight = _elements[0].GetComponent<RectTransform>().rect.height;
            _ready = true;
        }

        public void MarkAsNotReady()
        {
            _ready = false;
        }

        internal void ScrollTo(InputScrollElement element)
        {
            if(!_ready || _elements == null)
            {
                return;
            }
            var contentPos = _scrollRect.content.anchoredPosition;
            var viewBottom = contentPos.y + _viewportHeight;
            // Index times row height gives the row's top offset; for example, index 3 with 40-unit
            // rows gives 120. A row that is not in the array has index -1, which gives a negative
            // top that the next check rejects.
            var elementTop = Array.IndexOf(_elements, element) * _elementHeight;
            if(elementTop < 0)
            {
                return;
            }
            // The row's bottom is below the view, so the row's bottom is aligned to the viewport's
            // bottom. For example, a viewport of 200 and a row top of 240 with height 40 give a
            // content y of 80, so the view spans 80 to 280.
            if(viewBottom < elementTop + _elementHeight)
            {
                contentPos.y = elementTop - _viewportHeight + _elementHeight;
                _scrollRect.content.anchoredPosition = contentPos;
                return;
            }
            // The row's top is above the view, so the row's top is aligned to the viewport's top.
            if(contentPos.y > elementTop)
            {
                contentPos.y = elementTop;
                _scrollRect.content.anchoredPosition = contentPos;
            }
        }
    }
}
