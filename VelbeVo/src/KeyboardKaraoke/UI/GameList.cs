/*
 * Builds the selectable game list, one item per frame, and reports progress through events. It
 * then loads the chosen game's music, image and key data and hands them to the GameManager. The id
 * of the last game played is kept in PlayerPrefs under "lastPlay", so that game is pre-selected
 * the next time the list loads. Load errors are reported through an event and, when a logger is
 * assigned, written to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.Core.Text;
using VelbeVo.UICommon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace KeyboardKaraoke.UI
{
    public class GameList : ListDisplay<GameModel>
    {
        private FileParser _fileParser;

        [SerializeField]
        private ResultLogger _logger;
        [SerializeField]
        private Toggle _autoPlayCheck;

        [SerializeField]
        private GameManager _gameManager;
        [SerializeField]
        private UnityEvent _onListLoadStarted;
        [SerializeField]
        private UnityEvent<float> _onListLoading;
        [SerializeField]
        private UnityEvent _onListLoaded;
        [SerializeField]
        private DetailDisplay _detailDisplay;

        [SerializeField]
        private UnityEvent _onGameLoading;
        [SerializeField]
        private UnityEvent _onGameLoadError;

        /// <summary>
        /// Total number of games, counted before the list is filled. It is the denominator of the
        /// progress value.
        /// </summary>
        private int _gameAmount;

        private void Start()
        {
            // The parser has to exist before LoadGames runs, because LoadGames uses it right away.
            _fileParser = new FileParser();
            StartCoroutine(LoadGames());
        }

        /// <summary>
        /// This is not an iterator, so the count and the start event run as soon as it is called.
        /// Only the returned UpdateContents enumerator is spread over frames.
        /// </summary>
        public IEnumerator LoadGames()
        {
            _gameAmount = _fileParser.CountGameAmount();
            _onListLoadStarted.Invoke();
            return UpdateContents(_fileParser.GetGameModels());
        }

        public override IEnumerator UpdateContents(IEnumerable<GameModel> models)
        {
            DisplayLoading();

            if (!models.Any())
            {
                DisplayMessage("No game found.");
                // One frame is yielded so the empty case still takes a frame before the loaded
                // event fires.
                yield return null;
            }
            else
            {
                _firstText.gameObject.SetActive(false);

                // If the key has never been set, the result is an empty string, and no item
                // matches it.
                string lastPlay = PlayerPrefs.GetString("lastPlay");

                int count = 0;
                InputScrollElement scrollElem = null;

                _lastSelected = null;

                foreach (var model in models)
                {
                    // Keeps the result from each model, so after the loop it holds the element for
                    // the final model, or null if that model produced none.
                    scrollElem = LoadEachModel(model, m => m.Id == lastPlay);
                    if (scrollElem != null)
                    {
                        scrollElem.GetComponent<GameListItem>().Init(_detailDisplay, model);
                        if (model.Id == lastPlay)
                        {
                            scrollElem.Toggle.isOn = true;
                            scrollElem.Toggle.Select();
                        }
                    }

                    // Progress after each item: the third of 12 games reports 3/12 = 0.25.
                    _onListLoading.Invoke((float)++count / _gameAmount);
                    yield return null;
                }
                // With no stored last game, the final item gets the selection. A stored id that
                // matches no item leaves nothing selected here.
                if (string.IsNullOrEmpty(lastPlay) && scrollElem != null)
                    scrollElem.Toggle.Select();
            }

            _onListLoaded.Invoke();
        }

        public override void CancelLoading()
        {
            base.CancelLoading();
            // Fires the loaded event so listeners leave the loading state even though the
            // coroutine stopped early.
            _onListLoaded.Invoke();
        }

        /// <summary>
        /// Called by the refresh button.
        /// </summary>
        public void Refresh()
        {
            // Stops any list load in progress before starting a new one, so two coroutines never
            // fill the list at once.
            CancelLoading();
            DisplayLoading();
            StartCoroutine(LoadGames());
        }

        /// <summary>
        /// Because this is async void, the catch below is the only place its errors surface.
        /// </summary>
        public async void StartGame()
        {
            if (CurrentModel is null)
                return;

            _onGameLoading.Invoke();

            // Stops filling the list so the list and game loading don't run together.
            if (_loading)
                CancelLoading();

            // The model is captured before the first await, so changing the selection during
            // loading does not change which game starts.
            var model = CurrentModel;
            var path = model.FullPath;
            try
            {
                // Both reads start before either is awaited, so they run at the same time.
                var bgmTask = _fileParser.ReadBgmAsync(path);
                var imgTask = _fileParser.ReadSpriteAsync(path);
                var bgm = await bgmTask;
                var img = await imgTask;
                var (keyModel, lyrics ,lengthPerChunk) = _fileParser.GetKeyModel(model);
                // Stored only after every read has succeeded, so a game that fails to load is not
                // remembered as the last played.
                PlayerPrefs.SetString("lastPlay", model.Id);
                _gameManager.SetGame(model, bgm, keyModel, lyrics, img, lengthPerChunk, _autoPlayCheck.isOn);
            }
            catch (Exception e)
            {
                _onGameLoadError.Invoke();
                if (_logger != null)
                {
                    _logger.Clear();
                    // InvalidOperationException gets a generic message. Other errors show their
                    // own text. Without a logger, errors are not shown.
                    if (e is InvalidOperationException)
                    {
                        _logger.AppendError("An internal error occured.");
                    }
                    else
                    {
                        _logger.Append("Failed to load game. The game file may be invalid.");
                        _logger.AppendError(e.Message);
                    }
                    _logger.Show();
                }
            }
        }

        public void ExitGame()
        {
            Application.Quit();
        }
    }
}
