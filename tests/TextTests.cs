/*
 * Tests the lyric and song-file side of the game: TextParser turning a lyric line into a chain of
 * RhythmKeyModel linked through NextModel, FileParser reading song folders into game models and
 * their key chains, FileHeaderChecker testing audio headers, and GameRecord ranking and comparing
 * scores. Lyric chunks are split by '/', each character is a key, '-' holds the key before it and
 * spaces rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.Core.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class TextTests
    {
        /// <summary>
        /// Walks the chain from the first model through NextModel until null; frequency is the
        /// number of ticks each chunk spans.
        /// </summary>
        private static List<RhythmKeyModel> Chain(string lyrics, int frequency = 64, int startOffset = 0)
        {
            var chain = new List<RhythmKeyModel>();
            for (var model = new TextParser().ParseLine(lyrics, frequency, startOffset).Item1; model != null; model = model.NextModel)
            {
                chain.Add(model);
            }
            return chain;
        }

        /// <summary>
        /// Feeds the text to GetMaxCharsInChunk as a UTF-8 stream.
        /// </summary>
        private static int MaxChars(string text) => new TextParser().GetMaxCharsInChunk(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))));

        [Fact]
        public void ChunksShareTheirBeatFromTheStartOffset()
        {
            // Each chunk starts at startOffset plus its index times frequency, and its keys split
            // that span evenly with fractions dropped: 25 / 4 = 6.25 gives 100, 106, 112 and 118,
            // then E1 gives 125 and 137.
            var (first, lyrics) = new TextParser().ParseLine("abcd/E1", 25, 100);
            Assert.Equal(new[] { "abcd", "E1" }, lyrics);
            var chain = Chain("abcd/E1", 25, 100);
            Assert.Equal(new[] { 100, 106, 112, 118, 125, 137 }, chain.Select(m => m.DropOffset));
            Assert.Equal(new[] { Key.A, Key.B, Key.C, Key.D, Key.E, Key.Digit1 }, chain.Select(m => m.Key));
            // The first model's RangeBefore is half its 6-tick gap to the next key.
            Assert.Equal((Key.A, 3), (first.Key, first.RangeBefore));
        }

        [Fact]
        public void AHoldIsAPressFollowedByItsReleaseBeforeTheNextKey()
        {
            // With 64 ticks per chunk, the release sits at the position of '-', tick 32, and has
            // the Release type, which equals NotationEnd.
            var chain = Chain("c-/d");
            Assert.Equal(new[] { (Key.C, HitType.Press, 0), (Key.C, HitType.Release, 32), (Key.D, HitType.Normal, 64) },
                chain.Select(m => (m.Key, m.Type, m.DropOffset)));
            Assert.Equal(HitType.Release, HitType.NotationEnd);
            // The release's RangeBefore is half the 32-tick gap from its press.
            Assert.Equal(16, chain[1].RangeBefore);

            // A hold ending the line has no next key, so its release falls on tick 63, the last
            // tick of the chunk, rather than at the '-' position 42.
            var open = Chain("ab-");
            Assert.Equal(new[] { HitType.Normal, HitType.Press, HitType.Release }, open.Select(m => m.Type));
            Assert.Equal(new[] { 0, 21, 63 }, open.Select(m => m.DropOffset));
        }

        [Fact]
        public void RestsTakeTheirTimeAndEndAHold()
        {
            // An empty chunk still takes its full 64 ticks, so b lands at 128; a chunk holding
            // only a space does the same after the hold is released at 32.
            Assert.Equal(new[] { 0, 128 }, Chain("a//b").Select(m => m.DropOffset));
            Assert.Equal(new[] { (HitType.Press, 0), (HitType.Release, 32), (HitType.Normal, 128) }, Chain("a-/ /b").Select(m => (m.Type, m.DropOffset)));
        }

        /// <summary>
        /// A '-' with no key to hold, including one after a rest, three keys in a 2-tick chunk and
        /// a line with no keys at all are each rejected.
        /// </summary>
        [Theory]
        [InlineData("-ab", "pressing notation")]
        [InlineData("a/ -", "pressing notation")]
        [InlineData("abc", "too dense")]
        [InlineData("/ /", "No valid lyrics")]
        public void BadLyricsThrow(string lyrics, string message)
        {
            var error = Assert.Throws<FormatException>(() => new TextParser().ParseLine(lyrics, 2, 0));
            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void MaxCharsCountsTheWidestKeyChunk()
        {
            Assert.Equal(3, MaxChars("ab/cde/f"));
            // Holds and rests add no keys to a chunk, so only "ab" and "c" count here; a line that
            // fails to parse gives -1.
            Assert.Equal(2, MaxChars("ab/----/c"));
            Assert.Equal(2, MaxChars("ab/    /c"));
            Assert.Equal(3, MaxChars("a/bcd"));
            Assert.Equal(-1, MaxChars("-ab"));
        }

        [Fact]
        public void FileParserSkipsBadFoldersAndReadsTheKeyModel()
        {
            using var game = new Game();
            // Song folders are looked up under this redirected data path.
            Application.dataPath = Path.Combine(game.Folder, "Data");
            Time.fixedDeltaTime = 1f / 128;
            var song = game.AddSong("Song", "120\n2\nab/cde\n");
            // A non-numeric BPM and a folder without data.txt are skipped by GetGameModels, though
            // CountGameAmount still counts all three folders.
            game.AddSong("Words", "fast\n0\nab\n");
            File.Delete(Path.Combine(game.AddSong("NoData", "120\n0\nab\n"), "data.txt"));

            var parser = new FileParser();
            Assert.Equal(3, parser.CountGameAmount());
            var model = parser.GetGameModels().Single();
            Assert.Equal(("Song", 120, 2, song), (model.Title, model.Bpm, model.StartOffset, model.FullPath));
            var (first, lyrics, widest) = parser.GetKeyModel(model);
            // Start offset 2 at 120 BPM with a 1/128 s step is 2 × 64 = 128 ticks before the first
            // key drops.
            Assert.Equal((Key.A, 128), (first.Key, first.DropOffset));
            Assert.Equal(new[] { "ab", "cde" }, lyrics);
            Assert.Equal(3, widest);
        }

        [Fact]
        public async Task HeaderCheckerPassesOggVorbisOnly()
        {
            var checker = new FileHeaderChecker();
            await checker.ValidateHeaderAsync("ogg", Game.Data("music.ogg"));

            var opus = Path.GetTempFileName();
            var bytes = new byte[64];
            // A file starting "OggS" but carrying "OpusHead" at byte 28 is refused, as is a file
            // of only four bytes, and "mp3" is not implemented.
            Encoding.ASCII.GetBytes("OggS").CopyTo(bytes, 0);
            Encoding.ASCII.GetBytes("OpusHead").CopyTo(bytes, 28);
            File.WriteAllBytes(opus, bytes);
            var shortFile = Path.GetTempFileName();
            File.WriteAllBytes(shortFile, bytes.Take(4).ToArray());
            try
            {
                await Assert.ThrowsAsync<FormatException>(() => checker.ValidateHeaderAsync("ogg", opus));
                await Assert.ThrowsAsync<FormatException>(() => checker.ValidateHeaderAsync("ogg", shortFile));
                await Assert.ThrowsAsync<NotImplementedException>(() => checker.ValidateHeaderAsync("mp3", opus));
            }
            finally
            {
                File.Delete(opus);
                File.Delete(shortFile);
            }
        }

        /// <summary>
        /// Scores below 0.1 give F, while 0.1, 0.4, 0.6, 0.8, 0.9 and 0.99 give D, C, B, A, S and
        /// P.
        /// </summary>
        [Theory]
        [InlineData(0.0999f, Rank.F)]
        [InlineData(0.1f, Rank.D)]
        [InlineData(0.4f, Rank.C)]
        [InlineData(0.6f, Rank.B)]
        [InlineData(0.8f, Rank.A)]
        [InlineData(0.9f, Rank.S)]
        [InlineData(0.99f, Rank.P)]
        public void RecordRanksByScore(float score, Rank rank)
        {
            Assert.Equal(rank, new GameRecord(score).Rank);
        }

        [Fact]
        public void RecordsCompareAndRejectTooHighAScore()
        {
            // A score above 1 is rejected; a missing previous record counts as beaten, and a tie
            // is not a new record.
            Assert.Throws<ArgumentException>(() => new GameRecord(1.01f));
            Assert.True(new GameRecord(0.5f).IsNewRecord(null));
            Assert.True(new GameRecord(0.5f).IsNewRecord(new GameRecord(0.4f)));
            Assert.False(new GameRecord(0.5f).IsNewRecord(new GameRecord(0.5f)));
            // A JsonUtility round trip keeps both the score and its rank, with 0.95 ranked S.
            var stored = JsonUtility.FromJson<GameRecord>(JsonUtility.ToJson(new GameRecord(0.95f)));
            Assert.Equal((0.95f, Rank.S), (stored.Score, stored.Rank));
        }
    }
}
