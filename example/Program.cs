using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelbeVo.UICommon;

namespace Example
{
    /// <summary>
    /// Does the engine's part: starts the game on a folder, reads the player's input from standard
    /// input and runs the loop in real time until the game quits.
    /// </summary>
    public static class Program
    {
        private static Key? _pressed;
        private static GameObject _hovered;

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : ".");
            new Thread(ReadInput) { IsBackground = true }.Start();
            Engine.Run(true);
        }

        /// <summary>
        /// The folder is the game's root: songs are read from its game folder, and the player's
        /// records and settings are kept in it.
        /// </summary>
        public static void Start(string folder)
        {
            folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(folder);
            Application.dataPath = Path.Combine(folder, "Data");
            PlayerPrefs.Open(Path.Combine(folder, "prefs.json"));
            Time.fixedDeltaTime = 1f / 128;
            _pressed = null;
            _hovered = null;
            Scenes.Register();
            SceneManager.LoadScene(Scenes.SelectMenu);
        }

        /// <summary>
        /// A line that starts with ':' is a command; every other character presses its key.
        /// </summary>
        private static void ReadInput()
        {
            using var input = new StreamReader(new FileStream(new SafeFileHandle(IntPtr.Zero, false), FileAccess.Read, 1));
            var lineStart = true;
            int read;
            while ((read = input.Read()) >= 0)
            {
                var character = (char)read;
                if (lineStart && character == ':')
                {
                    var line = input.ReadLine() ?? "";
                    Engine.Post(() => Command(line));
                    continue;
                }
                lineStart = character == '\n';
                Engine.Post(() => Type(character));
            }
        }

        /// <summary>
        /// Presses the character's key and releases the key pressed before it.
        /// </summary>
        public static void Type(char character)
        {
            var name = character == ' ' ? "Space" : character == '\n' ? "Enter" : character.ToString();
            if (_pressed != null)
            {
                Keyboard.current.Release(_pressed.Value);
            }
            _pressed = Keyboard.current.allKeys.FirstOrDefault(k => string.Equals(k.displayName, name, StringComparison.OrdinalIgnoreCase))?.keyCode;
            if (_pressed != null)
            {
                Keyboard.current.Press(_pressed.Value);
            }
        }

        /// <summary>
        /// click, select, hover, set, cancel or quit, with the name of a control or the text of a
        /// shown label.
        /// </summary>
        public static void Command(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "quit":
                    Application.Quit();
                    return;
                case "cancel":
                    UnityEngine.Object.FindObjectsOfType<Dialog>(false).FirstOrDefault()?.Cancel();
                    return;
                case "set":
                    var space = argument.LastIndexOf(' ');
                    var scrollbar = space < 0 ? null : Find(argument.Substring(0, space))?.GetComponent<Scrollbar>();
                    if (scrollbar != null)
                    {
                        scrollbar.value = float.Parse(argument.Substring(space + 1), CultureInfo.InvariantCulture);
                    }
                    return;
            }
            var target = Find(argument);
            var selectable = target?.GetComponent<Selectable>();
            if (parts[0] == "hover")
            {
                foreach (var handler in EventSystem.Handlers<IPointerExitHandler>(_hovered))
                {
                    handler.OnPointerExit(new PointerEventData(EventSystem.current));
                }
                _hovered = target;
                foreach (var handler in EventSystem.Handlers<IPointerEnterHandler>(target))
                {
                    handler.OnPointerEnter(new PointerEventData(EventSystem.current));
                }
            }
            else if (selectable == null || !selectable.interactable)
            {
                Debug.Log($"no control to {parts[0]}: {argument}");
            }
            else if (parts[0] == "select")
            {
                selectable.Select();
            }
            else if (parts[0] == "click")
            {
                selectable.Select();
                if (selectable is Button button)
                {
                    button.onClick.Invoke();
                }
                else if (selectable is Toggle toggle)
                {
                    toggle.isOn = toggle.group != null || !toggle.isOn;
                }
            }
        }

        private static GameObject Find(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>(false).Select(t => t.gameObject).FirstOrDefault(o => o.name == name)
                ?? UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>(false).FirstOrDefault(t => t.text == name)?.GetComponentInParent<Selectable>()?.gameObject;
        }
    }
}
