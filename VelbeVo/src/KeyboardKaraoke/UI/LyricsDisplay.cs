/*
 * Shows four consecutive lyric lines chosen by the rhythm timer's position. Each non-blank line is
 * wrapped once in a highlight tag using a configured colour.
 */
using KeyboardKaraoke.Core.Rhythm;
using TMPro;
using UnityEngine;

namespace KeyboardKaraoke.UI
{
    public class LyricsDisplay : MonoBehaviour
    {
        private string[] _lyrics;
        [SerializeField]
        private TextMeshProUGUI _field1;
        [SerializeField]
        private TextMeshProUGUI _field2;
        [SerializeField]
        private TextMeshProUGUI _field3;
        [SerializeField]
        private TextMeshProUGUI _field4;
        [SerializeField]
        private Color _bg;

        private int _length;
        private int _delay;

        private const string _placeHolder = "<size=0>.</size>";

        /// <summary>
        /// Preheat edits the passed array in place and returns that same array.
        /// </summary>
        public void SetLyrics(string[] lyrics, int delay)
        {
            _lyrics = Preheat(lyrics);
            _delay = delay;
        }

        public void ShowLyrics()
        {
            int index = RhythmTimer.CountTotal / RhythmTimer.Frequency - _delay - 4;
            _field1.text = GetText(index);
            _field2.text = GetText(index + 1);
            _field3.text = GetText(index + 2);
            _field4.text = GetText(index + 3);
        }

        private string GetText(int index)
        {
            // Out-of-range indexes, including every index before SetLyrics sets _length, return
            // null and leave that field empty.
            if (index < 0 || index >= _length)
                return null;
            return _lyrics[index];
        }

        private string[] Preheat(string[] lyrics)
        {
            // _bg is read here, so the colour must be set before SetLyrics is called.
            _length = lyrics.Length;
            for (int i = 0; i < _length; ++i)
            {
                if (string.IsNullOrWhiteSpace(lyrics[i]))
                {
                    // Blank or whitespace-only lines get no highlight tag at all.
                    lyrics[i] = "";
                    continue;
                }

                // Change text color
                lyrics[i] = "<mark color=#" + ColorUtility.ToHtmlStringRGBA(_bg) + ">" + lyrics[i] + GetEndPart(lyrics[i]) + "</mark>";
            }
            return lyrics;
        }

        // If text display will have the end tag right after a white space, tow space will be inserted on next frame.
        private string GetEndPart(string input)
        {
            // The placeholder is a zero-size period, so a line such as "la " ends with an
            // invisible character instead of a space right before the closing tag.
            return input.EndsWith(' ') ? _placeHolder : "";
        }
    }
}
