/*
 * Harness for end-to-end tests. Each instance gives one test its own temp folder with an empty
 * game subfolder, resets the engine with printing off, and deletes the folder again in Dispose. A
 * test fills the folder with AddSong, boots the program with Start, then drives the loop with
 * Frames and Until and sends text commands with Do; each returns the harness, so calls chain. The
 * static helpers find objects by name, inactive ones included, and Printed captures console output
 * for one action only. Tests in the assembly run one at a time, as the engine, scenes and prefs
 * are static.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The game as example/ starts it, on a temp folder, with the loop driven frame by frame.
    /// </summary>
    internal sealed class Game : IDisposable
    {
        /// <summary>
        /// "kk-" plus a GUID in N format, which is 32 hex digits with no hyphens, so each Game gets
        /// a fresh folder of its own.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "kk-" + Guid.NewGuid().ToString("N"));

        public Game()
        {
            Engine.Printing = false;
            Engine.Reset();
            Directory.CreateDirectory(Path.Combine(Folder, "game"));
        }

        public static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

        /// <summary>
        /// Builds game/&lt;title&gt; with the song text as data.txt and copies the named fixture in
        /// as music.ogg, so long.ogg is stored as music.ogg. File.Copy does not overwrite, so
        /// adding the same title twice throws.
        /// </summary>
        public string AddSong(string title, string data, string music = "music.ogg", bool image = false)
        {
            var song = Path.Combine(Folder, "game", title);
            Directory.CreateDirectory(song);
            File.WriteAllText(Path.Combine(song, "data.txt"), data);
            File.Copy(Data(music), Path.Combine(song, "music.ogg"));
            if (image)
            {
                File.Copy(Data("image.png"), Path.Combine(song, "image.png"));
            }
            return song;
        }

        public Game Start()
        {
            Program.Start(Folder);
            return ListLoaded();
        }

        /// <summary>
        /// Waits for the song list of a SelectMenu that loads this frame.
        /// </summary>
        public Game ListLoaded() => Frames(2).Until(() => !Shown("Progress"));

        public Game Frames(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Engine.Step();
            }
            return this;
        }

        /// <summary>
        /// The condition is checked before each frame, so a condition that is already true steps no
        /// frame. beforeFrame runs just ahead of each step. The assert fails once limit frames have
        /// passed, so at most 5000 frames run by default.
        /// </summary>
        public Game Until(Func<bool> condition, int limit = 5000, Action beforeFrame = null)
        {
            for (var i = 0; !condition(); i++)
            {
                Assert.True(i < limit, "condition not met in time");
                beforeFrame?.Invoke();
                Engine.Step();
            }
            return this;
        }

        /// <summary>
        /// Runs a command as the start reads it from standard input, on the next frame.
        /// </summary>
        public Game Do(string command)
        {
            Engine.Post(() => Program.Command(command));
            return Frames(1);
        }

        public Game StartSong(string title, bool autoPlay = false)
        {
            if (autoPlay)
            {
                Do("click AutoPlay");
            }
            Do("click " + title).Do("click Start");
            return Until(() => ActiveScene == GameManager.PlayScene && RhythmTimer.CountTotal > 0);
        }

        public static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// Gives null when no object has the name, so Get and Text then throw
        /// NullReferenceException. With duplicate names, the first one found wins.
        /// </summary>
        public static GameObject Find(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).FirstOrDefault(o => o.name == name);
        }

        public static T Get<T>(string name) => Find(name).GetComponent<T>();

        public static string Text(string name) => Get<TextMeshProUGUI>(name).text;

        /// <summary>
        /// What the game prints, as a player would see and hear it, while the action runs.
        /// </summary>
        public static string Printed(Action action)
        {
            var output = Console.Out;
            using var writer = new StringWriter();
            Console.SetOut(writer);
            Engine.Printing = true;
            try
            {
                action();
            }
            finally
            {
                Engine.Printing = false;
                Console.SetOut(output);
            }
            return writer.ToString();
        }

        public static bool Shown(string name) => Find(name)?.activeInHierarchy == true;

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(Folder, true);
        }
    }
}
