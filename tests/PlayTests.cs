/*
 * Gameplay tests. Each starts a song from the menu through Game. Play then presses and releases
 * keys from the song's parsed key models on the ticks they must land, until the result rank or the
 * fail window shows. RhythmTimer.CountTotal serves as the tick count throughout. The outcome is
 * read from labels, sprites, audio sources, printed output and the GameRecord saved for the song.
 * The cases cover a perfect run, an unreleased hold, autoplay, game over with retry, record
 * keeping with retry and back, and saved versus unsaved settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.Core.Rhythm.Setting;
using KeyboardKaraoke.Core.Text;
using KeyboardKaraoke.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Parsed into key models whose fourth one, after a, b and the press of c-, is a release,
        /// as one test checks. Played perfectly, the same notation gives five Perfects.
        /// </summary>
        private const string Hold = "120\n0\nab/c-/d\n";

        private static GameModel Model(string title) => new FileParser().GetGameModels().Single(m => m.Title == title);

        /// <summary>
        /// Tests expect null here when nothing was saved for the song, as after autoplay or a game
        /// over.
        /// </summary>
        private static GameRecord Record(string title) => Model(title).GetRecord();

        /// <summary>
        /// Plays the song to its result; with hits, each key goes down on its note's hit tick and
        /// a hold's key comes up on the tick of its end, unless holds are kept down.
        /// </summary>
        private static void Play(Game game, string title, bool hit, Action eachFrame = null, bool releaseHolds = true)
        {
            var keys = new Dictionary<int, List<(Key, bool)>>();
            for (var model = new FileParser().GetKeyModel(Model(title)).Item1; hit && model != null; model = model.NextModel)
            {
                if (model.Type != HitType.Release)
                {
                    Add(model.HitOffset, model.Key, true);
                }
                if (model.Type != HitType.Press && (releaseHolds || model.Type != HitType.Release))
                {
                    Add(model.Type == HitType.Normal ? model.HitOffset + 1 : model.HitOffset, model.Key, false);
                }
            }
            // && binds tighter than ||, so the loop ends once Rank is shown with its text set, or
            // once FailWindow shows. The limit is 3000 frames.
            game.Until(() => Shown("Rank") && Text("Rank") != null || Shown("FailWindow"), 3000, () =>
            {
                eachFrame?.Invoke();
                // Keys for tick CountTotal + 1 are set just before the step, so they are already
                // down or up for the frame that reaches that tick. Ticks with no entry give an
                // empty list.
                foreach (var (key, down) in keys.GetValueOrDefault(RhythmTimer.CountTotal + 1, new List<(Key, bool)>()))
                {
                    if (down)
                    {
                        Keyboard.current.Press(key);
                    }
                    else
                    {
                        Keyboard.current.Release(key);
                    }
                }
            });

            void Add(int tick, Key key, bool down)
            {
                keys.TryAdd(tick, new List<(Key, bool)>());
                keys[tick].Add((key, down));
            }
        }

        [Fact]
        public void APerfectGameOfASongWithAHold()
        {
            using var game = new Game();
            game.AddSong("Hold", "120\n4\nab/c-/d\n", image: true);
            game.Start().StartSong("Hold");
            Assert.Equal("image.png", Get<Image>("Background").sprite.name);

            var lines = new HashSet<string>();
            var falling = new List<float>();
            var music = Get<AudioSource>("Music");
            var offBeat = 0;
            string printed = Printed(() => Play(game, "Hold", true, () =>
            {
                lines.Add(Regex.Replace(Text("Line4") ?? "", "<[^>]*>", ""));
                var note = UnityEngine.Object.FindObjectsOfType<KeyboardKaraoke.Core.Display.KeyText>(false).FirstOrDefault();
                if (note != null)
                {
                    falling.Add(note.GetComponent<RectTransform>().anchorMin.y);
                }
                // Counts frames where the playing music drifts more than 0.02 s from the ticks
                // past Frequency * 4, each tick worth fixedDeltaTime. For example, at CountTotal =
                // Frequency * 4 + 100, the music time must lie within 0.02 s of 100 fixed steps.
                if (music.isPlaying && Math.Abs(music.time - (RhythmTimer.CountTotal - RhythmTimer.Frequency * 4) * Time.fixedDeltaTime) > 0.02f)
                {
                    offBeat++;
                }
            }));

            Assert.Contains("[Music] plays music.ogg", printed);
            Assert.Equal(0, offBeat);
            // Superset requires each tag-stripped Line4 text seen to be ab, c- or d, so an empty
            // or null line on any frame fails.
            Assert.Superset(new HashSet<string> { "ab", "c-", "d" }, lines);
            // Requires over 100 samples, with the note's anchor lower at the second sample than at
            // the first.
            Assert.True(falling.Count > 100 && falling[1] < falling[0]);
            Assert.Equal(5, Regex.Matches(printed, @"\[Status\] Perfect").Count);
            Assert.Equal(11, Regex.Matches(printed, @"plays score").Count);
            Assert.Equal(new[] { "5", "0", "0", "0", "P" }, new[] { "Perfect", "Good", "Bad", "Miss", "Rank" }.Select(Text));
            Assert.Equal(1f, Record("Hold").Score);
        }

        [Fact]
        public void AHoldThatIsNotReleasedMissesAtTheEndOfItsReleaseWindow()
        {
            using var game = new Game();
            game.AddSong("Hold", Hold);
            game.Start().StartSong("Hold");
            var release = new FileParser().GetKeyModel(Model("Hold")).Item1.NextModel.NextModel.NextModel;
            var missTick = 0;
            Play(game, "Hold", true, () =>
            {
                if (missTick == 0 && Get<Image>("Character").sprite?.name == "good")
                {
                    missTick = RhythmTimer.CountTotal;
                }
            }, releaseHolds: false);

            Assert.Equal(HitType.Release, release.Type);
            // The miss first shows at the release's HitOffset plus RangeNext, the end of its
            // window after the hit tick. The other four notes stay Perfect.
            Assert.Equal(release.HitOffset + release.RangeNext, missTick);
            Assert.Equal(new[] { "4", "1" }, new[] { "Perfect", "Miss" }.Select(Text));
        }

        [Fact]
        public void AutoplayHitsItselfAndReturnsToTheListWithoutSaving()
        {
            using var game = new Game();
            game.AddSong("Hold", Hold);
            game.Start().StartSong("Hold", autoPlay: true);
            Assert.True(Shown("AutoplayMark"));
            Assert.Equal("autoplay", Get<Image>("Character").sprite.name);

            game.Until(() => RhythmTimer.CountTotal == RhythmTimer.Frequency * 4 + 32);
            Assert.Equal(1 / 26f, Get<RectTransform>("HitEffect").anchorMin.x);
            game.Until(() => ActiveScene == Scenes.SelectMenu);
            Assert.Null(Record("Hold"));
        }

        [Fact]
        public void AGameOverAfterTheEleventhMissAndRetry()
        {
            using var game = new Game();
            game.AddSong("Many", "120\n4\nabcd/efgh/ijkl\n");
            game.Start().StartSong("Many");
            // No keys are pressed. The song has 12 letters in three groups of four, but Play stops
            // at the fail window, so the run ends on the 11th miss.
            var printed = Printed(() => Play(game, "Many", false));

            Assert.Equal(11, Regex.Matches(printed, @"\[Status\] Miss").Count);
            Assert.Same(Find("FailRetry"), EventSystem.current.currentSelectedGameObject);
            game.Frames(64);
            var music = Get<AudioSource>("Music");
            Assert.True(music.volume < 1 && music.pitch < 1);
            Assert.True(Get<CanvasGroup>("PlayView").alpha < 0.6f);
            Assert.Null(Record("Many"));

            game.Do("click FailRetry").Until(() => RhythmTimer.CountTotal > 0);
            Assert.False(Shown("FailWindow"));
            Assert.Equal(1f, Get<CanvasGroup>("PlayView").alpha);
            Assert.Equal(GameManager.PlayScene, ActiveScene);
        }

        [Fact]
        public void ResultsKeepABetterRecordAndRetryAndBackWork()
        {
            using var game = new Game();
            game.AddSong("Hold", Hold);
            game.AddSong("Other", Hold + "/e");
            game.Start();
            PlayerPrefs.SetString(Model("Hold").Id, JsonUtility.ToJson(new GameRecord(0.5f)));

            // Other is clicked after Start, yet the song played is still Hold, so the choice is
            // fixed once Start is clicked.
            game.Do("click Hold").Do("click Start").Do("click Other");
            game.Until(() => ActiveScene == GameManager.PlayScene && RhythmTimer.CountTotal > 0);
            Assert.Equal(Model("Hold").Id, GameManager.Current.GetGameId());
            Play(game, "Hold", false);
            Assert.Equal("F", Text("Rank"));
            Assert.False(Shown("NewScore") || Shown("NewRank"));
            // A worse run, ranked F, neither marks a new best nor replaces the stored 0.5.
            Assert.Equal(0.5f, Record("Hold").Score);

            game.Do("click ResultRetry").Until(() => RhythmTimer.CountTotal > 0 && !Shown("Result"));
            Play(game, "Hold", true);
            // Play stops as soon as Rank has text, so one more frame passes before the new-best
            // marks are checked.
            game.Frames(1);
            Assert.True(Shown("NewScore") && Shown("NewRank"));
            Assert.Equal(1f, Record("Hold").Score);

            // Back reselects the song just played and shows its new best of 1 in P2 format with
            // rank P.
            game.Do("click ResultBack").ListLoaded();
            var row = UnityEngine.Object.FindObjectsOfType<VelbeVo.UICommon.InputScrollElement>(false).Single(r => r.Toggle.isOn);
            Assert.Equal("Hold", row.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(1f.ToString("P2"), Text("BestScore"));
            Assert.Equal("P", Text("BestRank"));
        }

        [Fact]
        public void SavedSettingsAreTheVolumesAndUnsavedOnesAreGone()
        {
            using var game = new Game();
            game.AddSong("Hold", Hold);
            game.Start().Do("click Settings");
            Assert.Contains("plays scroll", Printed(() => game.Do("set MusicVolume 0.4")));
            game.Do("set SoundVolume 0.3").Do("set NotesVolume 0.2");
            Assert.Contains("plays on", Printed(() => game.Do("click Metronome")));
            game.Do("click SaveSettings");
            Assert.False(Shown("SettingsPanel"));
            Assert.Equal(0.3f, Get<AudioSource>("SoundManager").volume);

            // Reloading the menu scene checks that the saved volumes are applied again: 0.3 for
            // SoundManager and 0.4 for BgmManager.
            SceneManager.LoadScene(Scenes.SelectMenu);
            game.Frames(400);
            Assert.Equal(0.3f, Get<AudioSource>("SoundManager").volume);
            Assert.Equal(0.4f, Get<AudioSource>("BgmManager").volume);

            // A change closed without saving is dropped, so reopening shows 0.4 again with the
            // metronome still on.
            game.Do("click Settings").Do("set MusicVolume 0.9").Do("click CloseSettings").Do("click Settings");
            Assert.Equal(0.4f, Get<Scrollbar>("MusicVolume").value);
            Assert.True(Get<Toggle>("Metronome").isOn);

            game.Do("click CloseSettings");
            Assert.Contains("[SoundManager] plays metronome", Printed(() => game.StartSong("Hold")));
            Assert.Equal(0.2f, Get<AudioSource>("HitPlayer").volume);
            Play(game, "Hold", false);
            Assert.DoesNotContain("metronome", Printed(() => game.Frames(RhythmTimer.Frequency * 3)));
            // Leaves the metronome off on the shared AudioSetting.Current for tests run later in
            // the process.
            AudioSetting.Current.UseMetronome = false;
        }
    }
}
