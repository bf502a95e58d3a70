// Stands in for the Unity engine's API: the UI controls and TextMeshPro's text.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public void Select()
        {
            if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick;
    }

    /// <summary>
    /// In a group, turning one on, or enabling one that is on, turns the others off.
    /// </summary>
    public class Toggle : Selectable
    {
        private bool _isOn;
        private ToggleGroup _group;

        public UnityEvent<bool> onValueChanged;

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                PrintChange(_isOn ? "on" : "off", value ? "on" : "off");
                _isOn = value;
                // Turning off the only toggle that is on is accepted here. Unity's ToggleGroup,
                // whose allowSwitchOff is false by default, turns that toggle back on, and this
                // stub's group has no such setting.
                if (value)
                {
                    TurnOthersOff();
                }
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get => _group;
            set
            {
                _group?.Toggles.Remove(this);
                _group = value;
                OnEnable();
            }
        }

        private void OnEnable()
        {
            if (_group != null && isActiveAndEnabled)
            {
                _group.Toggles.Add(this);
                if (_isOn)
                {
                    TurnOthersOff();
                }
            }
        }

        private void OnDisable()
        {
            _group?.Toggles.Remove(this);
        }

        private void TurnOthersOff()
        {
            if (_group == null || !isActiveAndEnabled)
            {
                return;
            }
            foreach (var other in _group.Toggles.Where(t => t != this).ToList())
            {
                other.isOn = false;
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> Toggles = new List<Toggle>();

        public Toggle GetFirstActiveToggle()
        {
            return Toggles.FirstOrDefault(t => t.isOn);
        }
    }

    public class Scrollbar : Selectable
    {
        private float _value;

        public UnityEvent<float> onValueChanged;

        public float value
        {
            get => _value;
            set
            {
                if (_value == value)
                {
                    return;
                }
                var before = _value;
                _value = Mathf.Clamp01(value);
                PrintChange($"{before:0.00}", $"{_value:0.00}");
                onValueChanged.Invoke(_value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
    }

    public class Image : MonoBehaviour
    {
        private Sprite _sprite;

        public Color color { get; set; } = Color.white;

        public Sprite sprite
        {
            get => _sprite;
            set
            {
                _sprite = value;
                Engine.Print($"[{name}] shows {value?.name}");
            }
        }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// The body is empty, so nothing is laid out. Unity instead recalculates the layout of
        /// layoutRoot and the layout elements under it at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        private string _text;
        private Color _color = Color.white;
        private Material _fontMaterial = new Material("default");

        public Color color
        {
            get => _color;
            set
            {
                PrintChange($"colour #{ColorUtility.ToHtmlStringRGBA(_color)}", $"colour #{ColorUtility.ToHtmlStringRGBA(value)}");
                _color = value;
            }
        }

        public Material fontMaterial
        {
            get => _fontMaterial;
            set
            {
                PrintChange($"material {_fontMaterial?.name}", $"material {value?.name}");
                _fontMaterial = value;
            }
        }

        public string text
        {
            get => _text;
            set
            {
                if (_text == value)
                {
                    return;
                }
                _text = value;
                if (gameObject.activeInHierarchy)
                {
                    Engine.Print($"[{name}] {value}");
                }
            }
        }
    }
}
