/*
 * Turns lyric text into a singly linked chain of timed RhythmKeyModel notes. The text is split on
 * '/' into chunks, each lasting one beat of frequency ticks, and the characters left after
 * filtering share that beat evenly. Keys become normal notes, '-' holds the previous note and ' '
 * rests. The static character-to-key map is built from the keyboard's key names plus A–Z and 0–9.
 * ParseLine and GetMaxCharsInChunk build it first because Filter depends on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using System.IO;
using KeyboardKaraoke.Core.Rhythm;

namespace KeyboardKaraoke.Core.Text
{
    internal class TextParser
    {
        public const char Separator = '/';
        public const char PressChar = '-';
        public const char RestChar = ' ';

        public static readonly char[] IgnoreList = new char[] {
            '\n', '\r', '\t', '\0'
        };

        private static readonly Dictionary<char, Key> _map = new Dictionary<char, Key>();
        private static bool _ready = false;

        /// <summary>
        /// Returns the first note of the chain and each chunk's filtered text, with one entry per
        /// chunk, including empty ones. Throws FormatException when '-' opens a line, when a chunk
        /// has more characters than ticks, or when no note is produced.
        /// </summary>
        internal (RhythmKeyModel, string[]) ParseLine(string input, int frequency, int startOffset)
        {
            if (!_ready) SetReady();

            int currentTime = startOffset;

            RhythmKeyModel firstModel = null;
            RhythmKeyModel previousModel = null;

            bool pressed = false;
            bool isLineEnded = false;

            int range = -1;
            int lastTime = currentTime;

            int lastValidTime = 0;
            int currentIndex = 0;
            float particalFrequency = 0;

            Key currentKey = default;

            var allSplittedTexts = new List<string>();
            foreach(var chunk in input.Split(Separator))
            {
                var text = Filter(chunk);
                allSplittedTexts.Add(string.Concat(text));

                // An empty chunk after filtering is a silent beat that also ends the line, so a
                // '-' right after it is rejected.
                if (!text.Any())
                {
                    isLineEnded = true;
                    lastValidTime = currentTime;
                    currentTime += frequency;
                    continue;
                }

                var textCount = text.Count();
                currentIndex = 0;
                // Each character gets an equal slice of the beat. With frequency 25 and chunk
                // "ab", the slice is 12.5, so 'a' falls at currentTime and 'b' at currentTime +
                // 12.
                particalFrequency = (float)frequency / textCount;
                foreach (var character in text)
                {
                    // error
                    if (character != RestChar && !TryGetKey(character, out currentKey))
                    {
                        isLineEnded = true;
                        continue;
                    }

                    // make pressing note key
                    if (character == PressChar)
                    {
                        // error thrown when text starts with pressing note
                        if (isLineEnded || previousModel == null)
                            throw new FormatException($"The lyrics cannot start from pressing notation ({PressChar}). Check if it's empty before pressing notation.");

                        // Only the first '-' after a note turns it into a held note; later ones
                        // just advance the slot. A held note that is not first in its chunk gets
                        // its ranges narrowed to half a slice.
                        if (previousModel.Type != HitType.Press)
                        {
                            previousModel.SetPress();
                            pressed = true;

                            // make range to first key on chunk
                            if (currentIndex > 0)
                            {
                                previousModel.RangeNext = (int)(particalFrequency / 2);
                                previousModel.RangeBefore = previousModel.RangeNext;
                            }
                        }

                        lastValidTime = lastTime;
                        lastTime = currentTime + (int)(currentIndex * particalFrequency);

                        currentIndex++;
                        continue;
                    }

                    // count useful time
                    lastValidTime = lastTime;
                    lastTime = currentTime + (int)(currentIndex * particalFrequency);

                    // error
                    if (particalFrequency < 1)
                        throw new FormatException($"The lyrics are too dense. Try splitting to smaller pieces with separator ({Separator}).");

                    // calculte hitting range
                    // when it presses key hard
                    if (lastTime != lastValidTime)
                        range = Math.Min((lastTime - lastValidTime) / 2, (int)(particalFrequency / 2));
                    // when just typing
                    else
                        range = (int)(particalFrequency / 2);

                    // draw press key without notation
                    if (character != RestChar)
                    {
                        // make new model
                        var newModel = new RhythmKeyModel(currentKey, lastTime, range, character, HitType.Normal);

                        firstModel = firstModel ?? newModel;
                        // An open hold is closed by a NotationEnd marker two ranges before the new
                        // note's DropOffset, linked between the held note and the new one.
                        if (pressed)
                        {
                            pressed = false;
                            var notationModel = new RhythmKeyModel(previousModel.Key, newModel.DropOffset -  (range * 2), range, previousModel.DisplayedText, HitType.NotationEnd);
                            previousModel.NextModel = notationModel;
                            notationModel.NextModel = newModel;

                        }
                        else if (previousModel != null) previousModel.NextModel = newModel;

                        previousModel = newModel;
                        isLineEnded = false;
                    }
                    else
                    {
                        // draw press key end
                        if (pressed)
                        {
                            pressed = false;
                            var endModel = new RhythmKeyModel(previousModel.Key, lastTime - (range * 2), range, previousModel.DisplayedText, HitType.NotationEnd);
                            previousModel.NextModel = endModel;
                            previousModel = endModel;
                        }
                        isLineEnded = true;
                    }

                    currentIndex++;
                }
                currentTime += frequency;
            }

            if (firstModel == null)
                throw new FormatException("No valid lyrics found.");

            // A hold still open at the end of the text is closed one slice after the last slot.
            if (pressed)
            {
                range = (int)(particalFrequency / 2);
                var endModel = new RhythmKeyModel(previousModel.Key, lastTime + (int)particalFrequency, range, previousModel.DisplayedText, HitType.NotationEnd);
                previousModel.NextModel = endModel;
            }

            return (firstModel, allSplittedTexts.ToArray());
        }

        /// <summary>
        /// Returns the largest count of rests and mapped keys in any chunk; at a separator, chunks
        /// made only of '-' or only of spaces are not counted. Returns -1 at once for a '-' with no
        /// key character since the start or the last rest. For example, "a /-" gives -1 and
        /// "ab/--/c d" gives 3.
        /// </summary>
        internal int GetMaxCharsInChunk(StreamReader streamReader)
        {

            if (!_ready) SetReady();

            int maxCharInChunk = 0;
            int currentCntInChunk = 0;
            bool checkLatch = false;
            bool isChunkOnlyRest = true;
            bool isChunkOnlyPress = true;

            // check
            var character = 0;
            while((character = streamReader.Read()) > -1)
            {
                char raw = (char)character;
                if (raw == Separator)
                {
                    if (!isChunkOnlyPress && !isChunkOnlyRest)
                        maxCharInChunk = Math.Max(maxCharInChunk, currentCntInChunk);
                    currentCntInChunk = 0;
                    isChunkOnlyPress = true;
                    isChunkOnlyRest = true;
                    continue;
                }

                if (raw == PressChar && !checkLatch)
                    return -1;

                if (Array.IndexOf(IgnoreList, raw) < 0)
                {
                    if (raw == RestChar || _map.ContainsKey(raw))
                    {
                        checkLatch = raw != RestChar;
                        currentCntInChunk++;
                    }
                }

                // These stay true only while every character so far in the chunk is '-'
                // (isChunkOnlyPress) or ' ' (isChunkOnlyRest).
                isChunkOnlyPress &= raw == PressChar;
                isChunkOnlyRest &= raw == RestChar;
            }
            // The last chunk has no trailing separator, so it is counted here, without the
            // '-'-only or space-only exclusion.
            maxCharInChunk = Math.Max(maxCharInChunk, currentCntInChunk);
            return maxCharInChunk;
        }

        private static bool TryGetKey(char character, out Key key)
        {
            if (!_ready) SetReady();
            if (Array.IndexOf(IgnoreList, character) > -1)
            {
                key = default;
                return false;
            }

            return _map.TryGetValue(character, out key);
        }

        private static void SetReady()
        {

            foreach (var key in Keyboard.current.allKeys)
            {
                var displayName = key.displayName;
                if (displayName.Length != 1) continue;

                var firstChar = displayName[0];
                // Empty and multi-character names such as "Space" are skipped. The ContainsKey check
                // keeps a duplicate display name from throwing in Add.
                if (firstChar == Separator || Array.IndexOf(IgnoreList, firstChar) >= 0 || _map.ContainsKey(firstChar)) continue;
                _map.Add(firstChar, key.keyCode);

                var secondChar = displayName.ToLower()[0];
                if (secondChar == firstChar) continue;
                _map.Add(secondChar, key.keyCode);
            }

            // Adds A–Z, a–z and 0–9 from the Key enum when the keyboard's names did not supply
            // them, and TryAdd keeps any earlier mapping. '0' is handled apart because only Digit1
            // onward is counted as a run.
            for (int i = 0; i < 26; i++)
            {
                var upper = (char)('A' + i);
                var lower = (char)('a' + i);

                var key = Key.A + i;
                _map.TryAdd(upper, key);
                _map.TryAdd(lower, key);
            }

            for (int i = 0; i < 10; i++)
            {
                var chr = (char)('0' + i);
                var key = i < 1 ? Key.Digit0 : Key.Digit1 + (i - 1);
                _map.TryAdd(chr, key);
            }
            _ready = true;
        }

        /// <summary>
        /// Keeps only mapped keys, '-' and ' ', and never IgnoreList characters. A chunk made only
        /// of '-' or only of spaces is then collapsed to one such character, e.g. "---" becomes
        /// "-". The result is lazy and is re-evaluated on each enumeration.
        /// </summary>
        private IEnumerable<char> Filter(string input)
        {
            var filteredInput = input.Where(c => CheckIfValidChar(c));
            return TrimData(filteredInput);
        }

        private IEnumerable<char> TrimData(IEnumerable<char> str)
        {
            // trim when there are pressing key and resting key only
            return RemoveWhenOnly(RemoveWhenOnly(str, PressChar), RestChar);
        }

        /// <summary>
        /// Empty input is returned as it is, so an empty chunk is never turned into a single
        /// character.
        /// </summary>
        private IEnumerable<char> RemoveWhenOnly(IEnumerable<char> str, char charToCheck)
        {
            if (!str.Any()) return str;
            
            bool checkFlag = true;
            foreach (var c in str)
                checkFlag &= c == charToCheck;

            return checkFlag ? charToCheck.ToString() : str;
        }

        private bool CheckIfValidChar(char input) =>
            Array.IndexOf(IgnoreList, input) < 0 && (_map.ContainsKey(input) || input == PressChar || input == RestChar);
    }
}
