/*
 * End-to-end tests of the song selection menu. Each builds songs in a fresh Game folder, boots the
 * program, and checks the rows listed, the selected song's details, messages, dialogs, focus, and
 * the sound or link output printed. Rows and IsOn read only the active InputScrollElement rows,
 * taking each row's title from its first TextMeshProUGUI child. Id parses the folder with
 * FileParser to get a song's id, which serves as the PlayerPrefs key for a song's record and as
 * the lastPlay value.
 */
using System.IO;
using System.Linq;
using Example;
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.Core.Text;
using KeyboardKaraoke.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelbeVo.UICommon;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Song text as the game folder holds it. Its first line is what the Bpm label shows, 120
        /// here, and songs made from it with a copied music file are listed.
        /// </summary>
        private const string Song = "120\n0\nab/cd\n";

        private static string[] Rows() => Object.FindObjectsOfType<InputScrollElement>(false).Select(r => r.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();

        private static bool IsOn(string title) => Object.FindObjectsOfType<InputScrollElement>(false).Single(r => r.GetComponentInChildren<TextMeshProUGUI>().text == title).Toggle.isOn;

        private static string Id(Game game, string title)
        {
            // Application.dataPath is pointed at the Data subfolder of the game folder before
            // FileParser runs. The song is then picked by Title, and Single fails the test unless
            // exactly one song matches.
            Application.dataPath = Path.Combine(game.Folder, "Data");
            return new FileParser().GetGameModels().Single(m => m.Title == title).Id;
        }

        [Fact]
        public void ListsTheGoodSongsAndSelectsTheLastPlayed()
        {
            using var game = new Game();
            game.AddSong("Alpha", Song);
            game.AddSong("Beta", Song);
            // Of the five folders, only Alpha and Beta should be listed. BadBpm has 300 on its
            // first line, BadOffset has 101 on its second, and NoMusic has data.txt but no music
            // file.
            game.AddSong("BadBpm", "300\n0\nab\n");
            game.AddSong("BadOffset", "120\n101\nab\n");
            Directory.CreateDirectory(Path.Combine(game.Folder, "game", "NoMusic"));
            File.WriteAllText(Path.Combine(game.Folder, "game", "NoMusic", "data.txt"), Song);
            // The prefs file is opened and lastPlay written before Program.Start, so the list can
            // select Alpha as it loads.
            PlayerPrefs.Open(Path.Combine(game.Folder, "prefs.json"));
            PlayerPrefs.SetString("lastPlay", Id(game, "Alpha"));

            Program.Start(game.Folder);
            game.Frames(2);
            Assert.True(Shown("Progress"));
            game.Until(() => !Shown("Progress"));

            Assert.Equal(new[] { "Alpha", "Beta" }, Rows().OrderBy(t => t));
            Assert.True(IsOn("Alpha"));
            Assert.False(IsOn("Beta"));
            Assert.False(Shown("ListMessage"));
        }

        [Fact]
        public void AnEmptyGameFolderShowsNoGame()
        {
            using var game = new Game();
            game.Start();
            Assert.Empty(Rows());
            Assert.Equal("No game found.", Text("ListMessage"));
        }

        [Fact]
        public void SelectingASongShowsItsDetails()
        {
            using var game = new Game();
            game.AddSong("Alpha", "150\n0\nab\n");
            game.AddSong("Beta", Song);
            game.Start().Do("select Alpha");
            // With no record saved for the song, both score and rank show ???.
            Assert.Equal(new[] { "150", "???", "???" }, new[] { Text("Bpm"), Text("BestScore"), Text("BestRank") });

            // The record is stored after the list has loaded, yet it shows on the next selection,
            // so details are read when a row is selected. A score of 0.95 gives rank S and is
            // shown in the current culture's P2 format.
            PlayerPrefs.SetString(Id(game, "Beta"), JsonUtility.ToJson(new GameRecord(0.95f)));
            game.Do("select Beta");
            Assert.Equal(new[] { "120", 0.95f.ToString("P2"), "S" }, new[] { Text("Bpm"), Text("BestScore"), Text("BestRank") });
        }

        [Fact]
        public void RefreshShowsASongAddedMeanwhile()
        {
            using var game = new Game();
            game.AddSong("Alpha", Song);
            game.Start();
            game.AddSong("Gamma", Song);
            game.Do("click Refresh").Until(() => !Shown("Progress"));
            Assert.Equal(new[] { "Alpha", "Gamma" }, Rows().OrderBy(t => t));
        }

        [Fact]
        public void StartingABadSongShowsTheLogAndLocksTheMenu()
        {
            using var game = new Game();
            var notOgg = game.AddSong("NotOgg", Song);
            // The music file is overwritten with plain text, so the song is still listed but fails
            // when started.
            File.WriteAllText(Path.Combine(notOgg, "music.ogg"), "not a vorbis file at all, but long enough to be read");
            game.AddSong("Press", "120\n0\n-ab\n");
            game.AddSong("Dense", "240\n0\nabcdef\n");
            game.AddSong("Long", Song, "long.ogg");
            game.Start();

            foreach (var (title, message) in new[]
            {
                ("NotOgg", "OGG Vorbis"),
                ("Press", "cannot start from pressing notation"),
                ("Dense", "Minimal interval is too short"),
                ("Long", "300 seconds"),
            })
            {
                // Do steps only one frame, so the test then waits for the log window. Each case
                // must leave Start disabled while the log shows and enabled again after
                // CloseLogger.
                game.Do("click " + title).Do("click Start").Until(() => Shown("LoggerWindow"));
                Assert.True(Text("LoggerText").Contains(message), Text("LoggerText"));
                Assert.False(Get<Button>("Start").interactable);
                Assert.False(Shown("GameLoading"));

                game.Do("click CloseLogger");
                Assert.False(Shown("LoggerWindow"));
                Assert.True(Get<Button>("Start").interactable);
            }
            Assert.Equal(Scenes.SelectMenu, ActiveScene);
        }

        [Fact]
        public void ExitAsksFirstAndNoOrCancelCloseTheDialog()
        {
            using var game = new Game();
            game.Start();

            game.Do("click Exit");
            Assert.True(Shown("Dialog"));
            Assert.Equal("Exit", Text("DialogTitle"));
            Assert.Equal("Quit the game?", Text("DialogContent"));
            var buttons = Find("Dialog").GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "Yes", "No" }, buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            // Focus starts on No, the second of the dialog's two buttons.
            Assert.Same(buttons[1].gameObject, EventSystem.current.currentSelectedGameObject);

            game.Do("click No");
            Assert.False(Shown("Dialog"));
            game.Do("click Exit").Do("cancel");
            Assert.False(Shown("Dialog"));
            game.Do("click Settings");
            Assert.True(Shown("SettingsPanel"));

            game.Do("click CloseSettings").Do("click Exit");
            // Output is captured only inside Printed, which turns engine printing on for the Yes
            // click.
            Assert.Contains("quit", Printed(() => game.Do("click Yes")));
        }

        [Fact]
        public void MenuFocusHoverMaterialScrollingAndWebsite()
        {
            using var game = new Game();
            for (var i = 1; i <= 7; i++)
            {
                game.AddSong("Song" + i, Song);
            }
            Program.Start(game.Folder);
            game.Frames(2);
            Assert.Same(Find("Start"), EventSystem.current.currentSelectedGameObject);
            game.Until(() => !Shown("Progress"));

            var printed = Printed(() => game.Do("hover Refresh"));
            Assert.Same(Find("Refresh"), EventSystem.current.currentSelectedGameObject);
            Assert.Contains("[SoundManager] plays select", printed);
            Assert.Contains("open https://example.org/", Printed(() => game.Do("click Website")));

            // This is the last row found, not necessarily Song7, since FindObjectsOfType order
            // decides which row comes last.
            var last = Rows().Last();
            var label = Object.FindObjectsOfType<TextMeshProUGUI>(false).Single(t => t.text == last);
            // Kept so that Assert.Same can check that leaving the row restores this very material
            // object, not just one with the same name.
            var defaultMaterial = label.fontMaterial;
            game.Do("select " + last);
            Assert.Equal("selected", label.fontMaterial.name);
            Assert.Equal(80, Get<ScrollRect>("List").content.anchoredPosition.y);
            game.Do("select Start");
            Assert.Same(defaultMaterial, label.fontMaterial);
        }
    }
}
