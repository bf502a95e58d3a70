/*
 * Builds a static lookup from single characters to Input System keys, using the one-character
 * display names the current keyboard reports. The map is filled on the first TryGetKey call. The
 * '-' character is answered as a match with the default Key without consulting the map.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace KeyboardKaraoke.Core.Text
{
    internal static class CharKeyMap
    {
        public const char Separator = '/';
        public const char EmptyChar = '-';
        public static readonly char[] IgnoreList = new[] { ' ' };

        private static readonly Dictionary<char, Key> _map = new Dictionary<char, Key>();
        private static bool _ready = false;

        private static int _maxChar;

        private static bool TryGetKey(char character, out Key key)
        {
            if (!_ready) SetReady();
            if (character == EmptyChar)
            {
                key = default;
                return true;
            }
            return _map.TryGetValue(character, out key);
        }

        /// <summary>
        /// Each key whose display name is a single character adds that character, and its lowercase
        /// form when that differs; names equal to '/' or a space are skipped.
        /// </summary>
        private static void SetReady()
        {
            foreach (var key in Keyboard.current.allKeys)
            {
                var displayName = key.displayName;
                if (displayName.Length != 1) continue;

                var firstChar = displayName[0];
                if (firstChar == Separator || IgnoreList.Contains(firstChar)) continue;
                _map.Add(firstChar, key.keyCode);

                var secondChar = displayName.ToLower()[0];
                if (secondChar == firstChar) continue;
                _map.Add(secondChar, key.keyCode);
            }
            _ready = true;
        }
    }
}
