/*
 * Exercises the rhythm core through xUnit, building Unity components directly and setting their
 * private fields by reflection where a scene would normally wire them. The Game harness from
 * Tests.Game is disposed after each test, and its Until and Frames calls move the RhythmTimer tick
 * count that every judgement is measured against. Together the tests pin the judgement windows,
 * the hit tally and score, the ranges a key model takes from its successor, the BPM and fixed-step
 * checks, and how the music is held on the beat.
 */
using System;
using System.Linq;
using System.Reflection;
using KeyboardKaraoke.Core.Display;
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.Core.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class RhythmTests
    {
        /// <summary>
        /// Creates a fresh GameObject carrying T, then reads fields as alternating name and value
        /// pairs; each name must be a non-public instance field declared on T.
        /// </summary>
        private static T Add<T>(string name, params object[] fields) where T : Component
        {
            var component = new GameObject(name).AddComponent<T>();
            for (var i = 0; i < fields.Length; i += 2)
            {
                typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
            }
            return component;
        }

        /// <summary>
        /// A model whose hit tick is the given number of ticks from now: positive is still to come.
        /// </summary>
        private static RhythmKeyModel Due(int ticks, int range = 10) => new RhythmKeyModel(Key.A, RhythmTimer.CountTotal + ticks - KeyText.StayFrequency, range, 'a');

        [Fact]
        public void JudgementWindowsTakeTheEarlyAndLateRanges()
        {
            using var game = new Game();
            // RhythmEnvironment accepts this fixed step but refuses 0.02, as
            // EnvironmentChecksBpmIntervalAndFixedStep shows.
            Time.fixedDeltaTime = 1f / 128;
            Add<RhythmTimer>("RhythmTimer");
            RhythmTimer.Prepare(new RhythmEnvironment(120, 1));
            // Only RangeNext is set here; in the table below the early side reaches further, with
            // Bad at -14 and Miss at -15, while the late side turns to Miss at 8.
            var model = new RhythmKeyModel(Key.A, 0, 20, 'a') { RangeNext = 10 };
            var expected = new[]
            {
                (-15, HitStatus.Miss), (-14, HitStatus.Bad), (-10, HitStatus.Good), (-6, HitStatus.Perfect),
                (3, HitStatus.Perfect), (4, HitStatus.Good), (7, HitStatus.Bad), (8, HitStatus.Miss),
            };
            foreach (var (timing, status) in expected)
            {
                // The timings are in ascending order, so each wait only moves the timer forward,
                // to exactly HitOffset plus timing; a negative timing means the key is pressed
                // before its hit tick.
                game.Until(() => RhythmTimer.CountTotal == model.HitOffset + timing);
                // The judgement is taken from the current tick when the model is built, and Timing
                // holds the absolute distance, so -10 and 10 both report 10.
                var judged = new RhythmInputModel(Key.A, model);
                Assert.Equal((status, Math.Abs(timing)), (judged.Status, judged.Timing));
            }
        }

        /// <summary>
        /// With the default range of 10, hits 0, 4 and 7 ticks away give one Perfect, one Good and
        /// one Bad; the seven misses bring the count to ten, and only the eleventh hit raises
        /// _onGameEnd.
        /// </summary>
        [Fact]
        public void HitCalculatorWeighsTheStatusesAndEndsTheGameOnceAfterTenHits()
        {
            using var game = new Game();
            var input = Add<RhythmInput>("Input");
            var keyStatus = Add<RhythmKeyStatus>("KeyStatus");
            var calculator = Add<HitCalculator>("HitCalculator", "_rhythmInput", input, "_rhythmKeyStatus", keyStatus);
            // HitCalculator and RhythmKeyStatus refer to each other, so the key status gets its
            // calculator in a second step once both exist.
            typeof(RhythmKeyStatus).GetField("_hitCalculator", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(keyStatus, calculator);
            var stops = 0;
            ((UnityEvent<bool>)typeof(RhythmKeyStatus).GetField("_onGameEnd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyStatus)).AddListener(_ => stops++);
            input.OnDrumHit.AddListener(calculator.CalculateHit);
            keyStatus.StartGame(Due(0));

            foreach (var ticks in new[] { 0, 4, 7 })
            {
                input.OnDrumHit.Invoke(new RhythmInputModel(Key.A, Due(ticks)));
            }
            for (var i = 0; i < 7; i++)
            {
                input.OnDrumHit.Invoke(RhythmInputModel.Miss(Key.A));
            }
            var result = calculator.GetResult();
            Assert.Equal((1, 1, 1, 7), (result.PerfectNumber, result.GoodNumber, result.BadNumber, result.MissNumber));
            // Perfect weighs 1, Good 0.5, Bad 0.1 and Miss -0.3, averaged over the ten hits: (1.6
            // - 2.1) / 10 = -0.05.
            Assert.Equal((1 + 0.5f + 0.1f - 7 * 0.3f) / 10, result.Score, 5);
            Assert.Equal(0, stops);

            // The eleventh hit ends the game and deactivates the calculator's GameObject.
            input.OnDrumHit.Invoke(RhythmInputModel.Miss(Key.A));
            Assert.Equal(1, stops);
            Assert.False(calculator.gameObject.activeSelf);
            // One more miss arrives through the event and one by a direct call; the final tally of
            // 9 means exactly one of them is counted, and the end event is not raised again.
            input.OnDrumHit.Invoke(RhythmInputModel.Miss(Key.A));
            calculator.CalculateHit(RhythmInputModel.Miss(Key.A));
            Assert.Equal(1, stops);
            Assert.Equal(9, calculator.GetResult().MissNumber);
        }

        [Fact]
        public void KeyModelRangesComeFromTheNextModelOnce()
        {
            // A range of 15 is cut to half the 20-tick gap to the next model, giving 10 on both
            // sides.
            var model = new RhythmKeyModel(Key.A, 0, 15, 'a') { NextModel = new RhythmKeyModel(Key.B, 20, 15, 'b') };
            Assert.Equal((10, 10), (model.RangeBefore, model.RangeNext));
            // A second NextModel assignment is ignored: the chain keeps Key.B and both ranges stay
            // at 10.
            model.NextModel = new RhythmKeyModel(Key.C, 4, 15, 'c');
            Assert.Equal((Key.B, 10, 10), (model.NextModel.Key, model.RangeBefore, model.RangeNext));

            // A negative range takes half the gap to the next model, here 60 / 2 = 30 on each
            // side.
            var open = new RhythmKeyModel(Key.A, 0, -1, 'a') { NextModel = new RhythmKeyModel(Key.B, 60, 15, 'b') };
            Assert.Equal((30, 30), (open.RangeBefore, open.RangeNext));
            Assert.Throws<InvalidOperationException>(() => new RhythmKeyModel(Key.None, 0, 1, ' '));
        }

        [Fact]
        public void EnvironmentChecksBpmIntervalAndFixedStep()
        {
            Time.fixedDeltaTime = 1f / 128;
            // InputInterval is the beat length in seconds, 60 / bpm: 60 / 240 = 0.25 and 60 / 80 =
            // 0.75.
            Assert.Equal(0.25f, new RhythmEnvironment(240, 5).InputInterval);
            Assert.Equal(0.75f, new RhythmEnvironment(80, 1).InputInterval);
            Assert.Throws<FormatException>(() => new RhythmEnvironment(79, 1));
            Assert.Throws<FormatException>(() => new RhythmEnvironment(241, 1));
            Assert.Throws<FormatException>(() => new RhythmEnvironment(240, 6));
            // The finally block restores 1/128 so tests that follow see the fixed step they
            // expect.
            Time.fixedDeltaTime = 0.02f;
            try
            {
                Assert.Throws<InvalidOperationException>(() => new RhythmEnvironment(120, 1));
            }
            finally
            {
                Time.fixedDeltaTime = 1f / 128;
            }
        }

        [Theory]
        [InlineData(2)]
        [InlineData(6)]
        public void MusicStartsOnTheOffsetAndIsSetBackOnTheBeat(int offset)
        {
            using var game = new Game();
            // The song text is BPM, start offset in beats, then the lyric line; at 120 BPM a beat
            // is 0.5 s, so offset 2 puts the music at 1.0 s plus one fixed step when the first key
            // reaches its hit tick.
            game.AddSong("Song", $"120\n{offset}\nab\n");
            game.Start().StartSong("Song");
            var music = Get<AudioSource>("Music");
            var first = new FileParser().GetKeyModel(new FileParser().GetGameModels().Single()).Item1;

            game.Until(() => RhythmTimer.CountTotal == first.HitOffset);
            Assert.True(music.isPlaying);
            Assert.Equal(offset * 0.5f + Time.fixedDeltaTime, music.time, 3);

            // Pushing the music 0.3 s ahead is undone on the next beat boundary, where the time is
            // set back to one beat past the first hit: offset 6 gives 3.0 + 0.5 + 1/128.
            music.time += 0.3f;
            game.Frames(1).Until(() => RhythmTimer.CountTotal % RhythmTimer.Frequency == 0);
            Assert.Equal(offset * 0.5f + 0.5f + Time.fixedDeltaTime, music.time, 3);
        }
    }
}
