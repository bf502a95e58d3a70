/*
 * Survives scene changes and carries one chosen game from the list scene into the play scene, then
 * sets that scene up once it has loaded. SetGame stores the data and registers LoadGame for the
 * next scene load. LoadGame wires lyrics, background, timer, music and keys, then registers
 * self-destruction for when the play scene unloads. Replay removes that registration first, so
 * reloading the play scene keeps this object alive. Leaving to another scene destroys it.
 */
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.Core.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace KeyboardKaraoke.UI
{
    public class GameManager : MonoBehaviour
    {
        private GameModel _gameModel;
        private AudioClip _music;
        private Sprite _background;
        private RhythmKeyModel _keyModel;
        private RhythmEnvironment _environment;

        public const string PlayScene = "Gameplay";
        public static GameManager Current { get; private set; }

        private string[] _lyrics;
        public string ListScene { get; private set; }

        private void Start()
        {
            Current = this;
            DontDestroyOnLoad(gameObject);
            // The scene active at start-up is recorded as the list scene that BackToList later
            // returns to.
            ListScene = SceneManager.GetActiveScene().name;
        }

        public void SetGame(GameModel gameModel, AudioClip music, RhythmKeyModel keyModel, string[] lyrics, Sprite background, int lengthPerChunk, bool autoplay)
        {
            _gameModel = gameModel;
            _music = music;
            _keyModel = keyModel;
            _lyrics = lyrics;
            _background = background;
            _environment = new RhythmEnvironment(gameModel.Bpm, lengthPerChunk, autoplay);

            PlayerPrefs.SetString("lastPlay", gameModel.Id);

            SceneManager.LoadScene(PlayScene);
            // LoadScene finishes on a later frame, so subscribing right after the call still
            // catches the play scene's load.
            SceneManager.sceneLoaded += LoadGame;
        }

        public bool HasGame()
        {
            // The AudioClip is tested with Unity's overloaded !=, so a destroyed clip counts as
            // missing.
            return _gameModel is not null && _music != null && _keyModel is not null;
        }

        public void LoadGame(Scene scene, LoadSceneMode sceneMode)
        {
            // Unsubscribes before the checks, so the handler runs at most once for each SetGame or
            // Replay, even when it returns early.
            SceneManager.sceneLoaded -= LoadGame;

            if (scene.name != PlayScene || !HasGame())
                return;

            if (_background != null)
                GameObject.FindGameObjectWithTag("background").GetComponent<BackgroundManager>().SetBackground(_background);

            GameObject.FindGameObjectWithTag("lyrics").GetComponent<LyricsDisplay>().SetLyrics(_lyrics, _gameModel.StartOffset);
            RhythmTimer.Prepare(_environment);
            // Music starts only when the timer fires OnStart, delayed by the game's start offset.
            RhythmTimer.Current.OnStart.AddListener(() => RhythmMusicPlayer.Current.PlayWithDelay(_music, _gameModel.StartOffset));
            RhythmKeyStatus.Current.StartGame(_keyModel);

            // The next scene unload, which happens when the play scene is left, destroys this
            // manager.
            SceneManager.sceneUnloaded += DestroyThis;
        }

        public void Replay()
        {
            // Reloading the play scene unloads the current one. Without this removal, DestroyThis
            // would run and destroy the manager during a retry.
            SceneManager.sceneUnloaded -= DestroyThis;
            SceneManager.LoadScene(PlayScene);
            SceneManager.sceneLoaded += LoadGame;
        }

        /// <summary>
        /// Needs SetGame to have run first, because _gameModel is null before that.
        /// </summary>
        public GameRecord GetRecord()
        {
            return _gameModel.GetRecord();
        }

        public string GetGameId() => _gameModel.Id;

        private void DestroyThis(Scene scene)
        {
            SceneManager.sceneUnloaded -= DestroyThis;
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Clears the static reference only if it still points to this instance, so a newer
            // manager is left in place.
            if (Current is not null && Current == this)
                Current = null;
        }
    }
}
