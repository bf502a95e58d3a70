/*
 * Registers builders for the menu and play scenes. When a scene loads, its builder creates the
 * objects, attaches components, fills their private fields and wires their events together. A
 * field or listener that points at an object can only be set once that object exists, so some Set
 * and Listen calls come well after the Add that created their owner. Scripts, event fields and
 * handler methods the example cannot name as types or members are reached by their string names
 * instead.
 */
using System;
using System.Linq;
using System.Reflection;
using KeyboardKaraoke.Core.Display;
using KeyboardKaraoke.Core.Rhythm;
using KeyboardKaraoke.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VelbeVo.UICommon;

namespace Example
{
    /// <summary>
    /// Builds the game's two scenes as the engine would load them from their scene files: the
    /// objects, their scene fields, set by reflection, and the listeners the inspector holds. Art
    /// and clips are blank placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Scene name that Program.Start loads first; the play scene goes by GameManager.PlayScene
        /// instead.
        /// </summary>
        public const string SelectMenu = "SelectMenu";

        /// <summary>
        /// Has to run before either scene is loaded by name; Program.Start calls it just before
        /// loading SelectMenu.
        /// </summary>
        public static void Register()
        {
            SceneManager.AddBuilder(SelectMenu, BuildSelectMenu);
            SceneManager.AddBuilder(GameManager.PlayScene, BuildGameplay);
        }

        /// <summary>
        /// Builds the song list menu, the settings panel, the exit dialog and the result logger,
        /// then connects GameList to all of them at the end.
        /// </summary>
        private static void BuildSelectMenu()
        {
            var eventSystem = Add<EventSystem>(Make("EventSystem"));
            var sound = Make("SoundManager");
            // SoundManager gets the AudioSource on its own object; the play scene repeats this
            // pattern.
            Add<SoundManager>(sound, "_audio", Add<AudioSource>(sound));
            var bgm = Make("BgmManager");
            var bgmAudio = Add<AudioSource>(bgm);
            // The menu clip is on the source before BgmManager receives that source.
            bgmAudio.clip = Clip("menu");
            Add<BgmManager>(bgm, "_audio", bgmAudio);
            var gameManager = Add<GameManager>(Make("GameManager"));
            // Hover selection is tied to the EventSystem made above, with _autoStart set and a
            // select clip.
            Add<HoverSelectionInitializer>(Make("HoverSelection"), "_ev", eventSystem, "_autoStart", true, "_sound", Clip("select"));

            // The list nests Menu, List, Viewport, Content and an inactive Row. GameList later
            // receives the Row's InputScrollElement as _template and Content as _appendTarget.
            var menu = Make("Menu");
            var list = Make("List", menu);
            var viewport = Make("Viewport", list);
            // A viewport 200 high over rows 40 high leaves room for five rows at once.
            viewport.transform.rect = new Rect(0, 0, 0, 200);
            var content = Make("Content", viewport);
            var toggleGroup = Add<ToggleGroup>(content);
            var row = Make("Row", content, false);
            row.transform.rect = new Rect(0, 0, 0, 40);
            var label = Text(Make("Label", row));
            // The row's InputScrollElement holds its label and its Toggle; the ToggleGroup on
            // Content reaches GameList as _toggleGroup.
            var rowElement = Add<InputScrollElement>(row, "_label", label, "_toggle", Add<Toggle>(row));
            Add(row, "GameListElementData");
            Add<GameListItem>(row, "_element", rowElement);
            Add<SelectedMaterialChanger>(row, "_target", label, "_selectedMaterial", new Material("selected"));
            // ScrollRect content and viewport are set as properties. The InputScroll wrapping this
            // ScrollRect goes to GameList as _inputScroll and is also initialised by the
            // list-loaded event.
            var scrollRect = Add<ScrollRect>(list);
            scrollRect.content = content.transform;
            scrollRect.viewport = viewport.transform;
            var inputScroll = Add<InputScroll>(list, "_scrollRect", scrollRect);
            var gameList = Add<GameList>(Make("GameList", menu));
            var listMessage = Text(Make("ListMessage", menu));
            var progress = Make("Progress", menu, false);
            var progressBar = Add<ProgressBar>(Make("ProgressBar", progress));
            // The bar's _rectTransform points at the ProgressBar's own object.
            Set(progressBar, "_rectTransform", progressBar.transform);
            var details = Make("Details", menu);
            var detailDisplay = Add<DetailDisplay>(details, "_bpmText", Text(Make("Bpm", details)), "_scoreText", Text(Make("BestScore", details)), "_rankText", Text(Make("BestRank", details)));
            var autoPlay = Add<Toggle>(Make("AutoPlay", menu));
            var start = Add<Button>(Make("Start", menu));
            start.onClick.AddListener(gameList.StartGame);
            Add<SelectOnLoad>(start.gameObject);
            Add<Button>(Make("Refresh", menu)).onClick.AddListener(gameList.Refresh);
            var settingsButton = Add<Button>(Make("Settings", menu));
            var website = Make("Website", menu);
            Add<Button>(website);
            Add<LinkOpener>(website, "_url", "https://example.org/");
            var exit = Make("Exit", menu);
            var exitButton = Add<Button>(exit);
            // DialogOpener's modal group, dialog and model are only filled in further down, once
            // the dialog exists.
            var dialogOpener = Add<DialogOpener>(exit);
            exitButton.onClick.AddListener(dialogOpener.OpenDialog);
            // Starts hidden; the _onGameLoading and _onGameLoadError listeners at the end show and
            // hide it.
            var gameLoading = Make("GameLoading", menu, false);
            Text(gameLoading, "Loading...");

            // A scene root rather than a Menu child, hidden until the Settings button turns it on.
            var settingsPanel = Make("SettingsPanel", null, false);
            settingsButton.onClick.AddListener(() => settingsPanel.SetActive(true));
            // Order counts: these three objects map, in turn, to SettingManager's _musicVolume,
            // _soundVolume and _notesVolume below.
            var volumes = new[] { "MusicVolume", "SoundVolume", "NotesVolume" }.Select(name => Make(name, settingsPanel)).ToArray();
            foreach (var volume in volumes)
            {
                var scrollbar = Add<Scrollbar>(volume);
                var player = Add<ScrollSoundPlayer>(volume, "_scrollSound", Clip("scroll"));
                // Every value change of a volume bar plays that bar's scroll sound.
                scrollbar.onValueChanged.AddListener(_ => player.PlaySound());
            }
            var metronome = Make("Metronome", settingsPanel);
            var metronomeToggle = Add<Toggle>(metronome);
            metronomeToggle.onValueChanged.AddListener(Add<ToggleSoundPlayer>(metronome, "_onToggleSound", Clip("on"), "_offToggleSound", Clip("off")).PlayToggleSound);
            // SettingManager is added by name and gets the three bars, the metronome toggle and
            // its open and close clips.
            var settingManager = Add(settingsPanel, "SettingManager", "_musicVolume", volumes[0].GetComponent<Scrollbar>(), "_soundVolume", volumes[1].GetComponent<Scrollbar>(),
                "_notesVolume", volumes[2].GetComponent<Scrollbar>(), "_isMetronome", metronomeToggle, "_openSound", Clip("open"), "_closeSound", Clip("close"));
            var save = Add<Button>(Make("SaveSettings", settingsPanel));
            // Save is bound by method name, because SettingManager is only known as a Component
            // here; it is registered ahead of the listener that hides the panel.
            Listen(save.onClick, settingManager, "Save");
            save.onClick.AddListener(() => settingsPanel.SetActive(false));
            Add<Button>(Make("CloseSettings", settingsPanel)).onClick.AddListener(() => settingsPanel.SetActive(false));

            // The dialog and its one DialogButton start hidden; the ModalGroup on the group
            // targets the dialog's transform.
            var dialogGroup = Make("DialogGroup");
            var dialogObject = Make("Dialog", dialogGroup, false);
            var dialog = Add<Dialog>(dialogObject, "_title", Text(Make("DialogTitle", dialogObject)), "_content", Text(Make("DialogContent", dialogObject)));
            var dialogButton = Make("DialogButton", dialogObject);
            Add<Button>(dialogButton);
            Text(Make("Text", dialogButton));
            var modalGroup = Add<ModalGroup>(dialogGroup, "_targetTransform", dialogObject.transform);
            var yes = new UnityEvent();
            yes.AddListener(gameList.ExitGame);
            // Set returns its target, so the DialogModel and both action maps are built inline.
            // Yes exits through GameList.ExitGame. No has an empty action and is the entry flagged
            // both to be selected first and as the cancel action.
            Set(dialogOpener, "_modalGroup", modalGroup, "_targetDialog", dialog, "_model", Set(new DialogModel(), "_title", "Exit", "_content", "Quit the game?", "_map", new[]
            {
                Set(new DialogActionMap(), "_buttonName", "Yes", "_action", yes),
                Set(new DialogActionMap(), "_buttonName", "No", "_action", new UnityEvent(), "_firstSelect", true, "_isCancelAction", true),
            }));

            // The logger window starts hidden and is closed through Logger.Hide; its ModalGroup
            // sits on the group but targets the Menu transform.
            var loggerGroup = Make("LoggerGroup");
            var logger = Add<ResultLogger>(Make("Logger", loggerGroup));
            var loggerWindow = Make("LoggerWindow", loggerGroup, false);
            var loggerText = Text(Make("LoggerText", loggerWindow));
            var closeLogger = Make("CloseLogger", loggerWindow);
            Add<Button>(closeLogger).onClick.AddListener(logger.Hide);
            Add<ModalGroupElement>(closeLogger);
            Set(logger, "_loggerWindow", loggerWindow, "_resultText", loggerText, "_normalText", Color.white, "_errorText", Color.red,
                "_modalGroup", Add<ModalGroup>(loggerGroup, "_targetTransform", menu.transform));

            // Comes last because nearly every value here was made above: the Row template,
            // Content, ListMessage, InputScroll, the logger, the AutoPlay toggle, the GameManager
            // and the details panel.
            Set(gameList, "_toggleGroup", toggleGroup, "_template", rowElement, "_appendTarget", content.transform, "_firstText", listMessage, "_inputScroll", inputScroll,
                "_logger", logger, "_autoPlayCheck", autoPlay, "_gameManager", gameManager, "_detailDisplay", detailDisplay);
            // List loading drives the progress bar from start through each progress step; once
            // loaded, InputScroll is initialised and Progress is hidden.
            Listen(gameList, "_onListLoadStarted", progressBar, "StartProgress");
            Listen(gameList, "_onListLoading", progressBar, "SetProgress");
            Listen(gameList, "_onListLoaded", inputScroll, "Init");
            // Get casts these fields to a plain UnityEvent, so they must hold one; listeners with
            // arguments go through Listen instead.
            Get<UnityEvent>(gameList, "_onListLoaded").AddListener(() => progress.SetActive(false));
            Get<UnityEvent>(gameList, "_onGameLoading").AddListener(() => gameLoading.SetActive(true));
            Get<UnityEvent>(gameList, "_onGameLoadError").AddListener(() => gameLoading.SetActive(false));
        }

        /// <summary>
        /// Builds the play scene in three passes: first the timer, input, key status and audio
        /// objects, then the play view with the result and fail windows, and finally the event
        /// wiring between them.
        /// </summary>
        private static void BuildGameplay()
        {
            Add<EventSystem>(Make("EventSystem"));
            var sound = Make("SoundManager");
            Add<SoundManager>(sound, "_audio", Add<AudioSource>(sound));
            // The metronome clip plays on each beat while AudioSetting's metronome option is on.
            var timer = Add<RhythmTimer>(Make("RhythmTimer"), "_metronome", Clip("metronome"));
            var input = Add<RhythmInput>(Make("Input"));
            var keyStatus = Add<RhythmKeyStatus>(Make("KeyStatus"));
            // HitCalculator and RhythmHitPlayer are added by name; the calculator gets the input
            // and key status made just above.
            var hitCalculator = Add(Make("HitCalculator"), "HitCalculator", "_rhythmInput", input, "_rhythmKeyStatus", keyStatus);
            var hitPlayerObject = Make("HitPlayer");
            var hitPlayer = Add(hitPlayerObject, "RhythmHitPlayer", "_audioSource", Add<AudioSource>(hitPlayerObject), "_perfectSound", Clip("perfect"), "_goodSound", Clip("good"),
                "_badSound", Clip("bad"), "_perfectRelease", Clip("perfectRelease"), "_goodRelease", Clip("goodRelease"), "_badRelease", Clip("badRelease"));
            var music = Make("Music");
            // RhythmMusicPlayer owns the music AudioSource; its SyncMusic runs on every timer beat
            // below.
            var musicPlayer = Add<RhythmMusicPlayer>(music, "_audioSource", Add<AudioSource>(music));

            var playView = Make("PlayView");
            // GameEndScreen is given the CanvasGroup on PlayView, the same object it sits on; its
            // Fadeout runs when the game ends.
            var endScreen = Add(playView, "GameEndScreen", "_group", Add<CanvasGroup>(playView));
            var background = Make("Background", playView);
            background.tag = "background";
            Add<BackgroundManager>(background, "_image", Add<Image>(background), "_ratioFitter", Add<AspectRatioFitter>(background));
            var notes = Make("Notes", playView);
            // Note is an inactive template: KeyTextGenerator receives its KeyText as _text and
            // Notes as _instanceTarget. RhythmKeyStatus calls Generate for each model whose drop
            // tick has passed, skipping release models.
            var note = Make("Note", notes, false);
            var key = Text(Make("Key", note));
            // Hold starts hidden and its Image becomes the KeyText's _image.
            var hold = Make("Hold", note, false);
            var keyText = Add<KeyText>(note, "_text", key, "_rectTransform", note.transform, "_rhythmInput", input, "_image", Add<Image>(hold));
            var generator = Add<KeyTextGenerator>(notes, "_instanceTarget", notes.transform, "_text", keyText);
            var hitEffect = Make("HitEffect", playView);
            // The particles can only be set once the effect exists: EffectParticle gets a burst
            // and a hold burst system on child objects and takes its own transform as _position.
            Set(keyText, "_particles", Add<EffectParticle>(hitEffect, "_rectTransform", hitEffect.transform, "_particles", Add<ParticleSystem>(Make("Burst", hitEffect)),
                "_pressParticles", Add<ParticleSystem>(Make("HoldBurst", hitEffect)), "_position", hitEffect.transform));
            var lyrics = Make("Lyrics", playView);
            lyrics.tag = "lyrics";
            // Lyrics get a half-transparent black background and four text lines, _field1 to
            // _field4.
            var lyricsDisplay = Add<LyricsDisplay>(lyrics, "_bg", new Color(0, 0, 0, 0.5f));
            for (var i = 1; i <= 4; i++)
            {
                Set(lyricsDisplay, "_field" + i, Text(Make("Line" + i, lyrics)));
            }
            var status = Make("Status", playView);
            var statusDisplay = Add<StatusDisplay>(status, "_animator", Add<Animator>(status));
            var character = Make("Character", playView);
            var characterStatus = Add(character, "CharacterStatus", "_image", Add<Image>(character), "_perfect", Sprite("perfect"), "_good", Sprite("good"), "_bad", Sprite("bad"),
                "_angry", Sprite("angry"), "_autoPlay", Sprite("autoplay"));
            var scoreFrame = Make("ScoreFrame", playView, false);
            var scoreBarObject = Make("ScoreBar", scoreFrame);
            var scoreBar = Add(scoreBarObject, "ScoreBar", "_rectTransform", scoreBarObject.transform, "_image", Add<Image>(scoreBarObject), "_gradient", new Gradient(Color.red, Color.green));
            var autoplayMarkObject = Make("AutoplayMark", playView, false);
            var autoplayMark = Add<Assets.codes.UI.PlayScene.AutoplayMark>(autoplayMarkObject);
            Text(autoplayMarkObject, "AUTO");
            var delay = Make("Delay", playView);
            // The delay text uses white for _neutral, a light blue for _early and red for _late.
            var displayDelay = Add<DisplayDelay>(delay, "_text", Text(delay), "_neutral", Color.white, "_early", new Color(0, 0.5f, 1), "_late", Color.red);

            // Result and FailWindow are hidden scene roots. ResultDisplay gets the fail window,
            // six texts in the order Perfect, Good, Bad, Miss, Score and Rank, two hidden NEW
            // marks, and ResultBack as its _selectable.
            var result = Make("Result", null, false);
            var texts = new[] { "Perfect", "Good", "Bad", "Miss", "Score", "Rank" }.Select(name => Text(Make(name, result))).ToArray();
            var newScore = Make("NewScore", result, false);
            var newRank = Make("NewRank", result, false);
            Text(newScore, "NEW");
            Text(newRank, "NEW");
            var resultBack = Add<Button>(Make("ResultBack", result));
            var resultRetry = Add<Button>(Make("ResultRetry", result));
            var failWindow = Make("FailWindow", null, false);
            var failRetry = Add<Button>(Make("FailRetry", failWindow));
            var failBack = Add<Button>(Make("FailBack", failWindow));
            var resultDisplay = Add<ResultDisplay>(result, "_failWindow", failWindow, "_perfectAmount", texts[0], "_goodAmount", texts[1], "_badAmount", texts[2], "_missAmount", texts[3],
                "_score", texts[4], "_rank", texts[5], "_scoreNew", newScore, "_rankNew", newRank, "_selectable", resultBack, "_soundCount", Clip("count"), "_soundScore", Clip("score"),
                "_soundRank", Clip("rank"));
            // Get reads the rank effect manager that ResultDisplay already holds, and Set gives it
            // one color for each rank from P to F.
            Set(Get<object>(resultDisplay, "_rankEffectManager"), "_pRankColor", new Color(1, 0.8f, 0), "_sRankColor", new Color(1, 1, 0), "_aRankColor", Color.red,
                "_bRankColor", new Color(1, 0.5f, 0), "_cRankColor", Color.green, "_dRankColor", new Color(0, 0, 1), "_fRankColor", new Color(0.5f, 0.5f, 0.5f));
            var resultSaver = Add<ResultSaver>(result);
            var animator = Add<Animator>(result);
            Set(resultDisplay, "_animator", animator);
            // The count handlers run with the clip played when the Animator is enabled; the rank
            // handlers run when the ScoreDone bool is set.
            animator.OnEnabledClip.AddListener(resultDisplay.PlaySoundCount);
            animator.OnEnabledClip.AddListener(resultDisplay.SetCounter);
            animator.OnBoolSetClip("ScoreDone").AddListener(resultDisplay.PlaySoundRank);
            animator.OnBoolSetClip("ScoreDone").AddListener(resultDisplay.OnAfterRank);
            // Back and Retry do the same thing from the result screen as from the fail window.
            var retry = Add<RetryAction>(Make("Actions"));
            resultBack.onClick.AddListener(retry.BackToList);
            failBack.onClick.AddListener(retry.BackToList);
            resultRetry.onClick.AddListener(retry.Retry);
            failRetry.onClick.AddListener(retry.Retry);

            // On the timer's first step, the character's auto-play state, the AUTO mark and the
            // score bar are started.
            Listen(timer.OnStart, characterStatus, "SetAutoPlay");
            timer.OnStart.AddListener(autoplayMark.DisplayIfAuto);
            Listen(timer.OnStart, scoreBar, "StartProgress");
            // On every beat, meaning each step whose count is a multiple of Frequency, the lyrics,
            // music sync and delay readout update.
            timer.OnTime.AddListener(lyricsDisplay.ShowLyrics);
            timer.OnTime.AddListener(musicPlayer.SyncMusic);
            timer.OnTime.AddListener(displayDelay.PrintDelay);
            // Each judged key goes to the calculator, the status display and the hit sound player.
            Listen(input.OnDrumHit, hitCalculator, "CalculateHit");
            input.OnDrumHit.AddListener(statusDisplay.DisplayStatus);
            Listen(input.OnDrumHit, hitPlayer, "PlayHitSound");
            // RhythmKeyStatus uses the generator in FixedUpdate to spawn notes, and the
            // calculator's result in StopGame.
            Set(keyStatus, "_generator", generator, "_hitCalculator", hitCalculator);
            // On game end the music stops syncing and fades, and the end screen fades. The timer
            // is disabled, which stops its FixedUpdate and so freezes CountTotal.
            var gameEnd = Get<UnityEvent<bool>>(keyStatus, "_onGameEnd");
            gameEnd.AddListener(_ => musicPlayer.StopSyncing());
            gameEnd.AddListener(musicPlayer.Fadeout);
            Listen(gameEnd, endScreen, "Fadeout");
            gameEnd.AddListener(_ => timer.enabled = false);
            // StopGame passes null instead of a result when success is false, so both listeners
            // receive null after a failed game.
            var gameResult = Get<UnityEvent<GameResult>>(keyStatus, "_onResult");
            gameResult.AddListener(resultDisplay.DisplayResult);
            gameResult.AddListener(resultSaver.SaveResult);
            // Each calculated status moves the score bar and updates the character status.
            Listen(hitCalculator, "_onStatusCalculated", scoreBar, "SetProgress");
            Listen(hitCalculator, "_onStatusCalculated", characterStatus, "ChangeCharacterStatus");
        }

        /// <summary>
        /// A null parent makes a scene root; passing active as false is used for templates and for
        /// windows shown later.
        /// </summary>
        private static GameObject Make(string name, GameObject parent = null, bool active = true)
        {
            var obj = new GameObject(name);
            obj.transform.SetParent(parent?.transform);
            obj.SetActive(active);
            return obj;
        }

        /// <summary>
        /// Fields go in as name and value pairs and are set right after the component is added.
        /// </summary>
        private static T Add<T>(GameObject obj, params object[] fields) where T : Component
        {
            return Set(obj.AddComponent<T>(), fields);
        }

        /// <summary>
        /// Adds a script that the game's assemblies keep to themselves, found by its name.
        /// </summary>
        private static Component Add(GameObject obj, string script, params object[] fields)
        {
            // Searches every type in the assemblies holding GameManager and RhythmTimer; Single
            // throws if no type, or more than one, has that name.
            var type = new[] { typeof(GameManager), typeof(RhythmTimer) }.SelectMany(t => t.Assembly.GetTypes()).Single(t => t.Name == script);
            return Set(obj.AddComponent(type), fields);
        }

        /// <summary>
        /// Sets fields by name, given as name and value pairs.
        /// </summary>
        private static T Set<T>(T target, params object[] fields)
        {
            // Reads the pairs two at a time, so the list needs an even length and a string at each
            // even index; the target is returned so calls can nest.
            for (var i = 0; i < fields.Length; i += 2)
            {
                Field(target, (string)fields[i]).SetValue(target, fields[i + 1]);
            }
            return target;
        }

        /// <summary>
        /// The stored value must cast to T; Get&lt;object&gt; accepts anything.
        /// </summary>
        private static T Get<T>(object target, string field)
        {
            return (T)Field(target, field).GetValue(target);
        }

        private static FieldInfo Field(object target, string name)
        {
            // Walks up from the runtime type, because a private field of a base class is only
            // found through the class that declares it. The name has to exist somewhere in the
            // chain, since the loop has no other exit.
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field;
                }
            }
        }

        /// <summary>
        /// Reads the event out of a possibly private field, then binds it like any other event.
        /// </summary>
        private static void Listen(object owner, string eventField, Component target, string method)
        {
            Listen(Field(owner, eventField).GetValue(owner), target, method);
        }

        /// <summary>
        /// A listener that the inspector holds: a method of a target, found by its name.
        /// </summary>
        private static void Listen(object unityEvent, Component target, string method)
        {
            var addListener = unityEvent.GetType().GetMethod("AddListener");
            addListener.Invoke(unityEvent, new object[] { Delegate.CreateDelegate(addListener.GetParameters()[0].ParameterType, target, method) });
        }

        /// <summary>
        /// Text stays null unless one is given.
        /// </summary>
        private static TextMeshProUGUI Text(GameObject obj, string text = null)
        {
            var component = obj.AddComponent<TextMeshProUGUI>();
            component.text = text;
            return component;
        }

        /// <summary>
        /// Each call makes a new clip, so the same name used twice gives two separate clips.
        /// </summary>
        private static AudioClip Clip(string name)
        {
            return new AudioClip(name, 1);
        }

        /// <summary>
        /// A 1×1 texture named after the sprite, with the pivot at its centre.
        /// </summary>
        private static Sprite Sprite(string name)
        {
            return UnityEngine.Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        }
    }
}
