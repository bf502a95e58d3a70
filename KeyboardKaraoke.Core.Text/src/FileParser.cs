/*
 * Finds song folders under a "game" directory beside the application's data folder and loads their
 * assets. A subfolder qualifies only when it holds data.txt and music.ogg and the first two lines
 * of data.txt parse as a valid BPM and start offset. Qualifying folders become GameModel entries,
 * identified by hashes of those two files. Music and an optional image load through
 * UnityWebRequest with a ten-second wait, and GetKeyModel rereads data.txt to turn the lyric text
 * after its header into a linked chain of notes.
 */
using KeyboardKaraoke.Core.Rhythm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace KeyboardKaraoke.Core.Text
{
    public class FileParser
    {
        public const string GamesDirectoryName = "game";

        private readonly DirectoryInfo _thisPath;
        /// <summary>
        /// Null until the first LoadGameDirectory call, which resolves it once and caches it.
        /// </summary>
        private DirectoryInfo _fullGameDirPath;

        private const string _dataFileName = "data.txt";
        private const string _musicFileName = "music.ogg";
        private const string _imgFileName = "image";
        private const int _maxAudioLength = 300;

        private readonly FileHeaderChecker _fileHeaderChecker;
        private readonly TextParser _textParser = new();
        private List<GameModel> _allGames = new();

        public FileParser()
        {
            _thisPath = new DirectoryInfo(Application.dataPath).Parent;
            _fileHeaderChecker = new FileHeaderChecker();
        }

        /// <summary>
        /// Lazy iterator: the directory lookup runs only when enumeration starts. Folders for which
        /// ReadMeta returns null are skipped, so fewer models can come out than CountGameAmount
        /// reports, since that counts every subfolder.
        /// </summary>
        public IEnumerable<GameModel> GetGameModels()
        {
            LoadGameDirectory();
            _allGames.Clear();

            foreach (var dir in _fullGameDirPath.GetDirectories())
            {
                var gameModel = ReadMeta(dir);
                if (gameModel == null) continue;
                yield return gameModel;
            }
        }

        public int CountGameAmount()
        {
            LoadGameDirectory();
            return _fullGameDirPath.GetDirectories().Length;
        }

        /// <summary>
        /// Uses the first existing "game" subfolder of the application's parent folder, creating it
        /// when none exists.
        /// </summary>
        private DirectoryInfo LoadGameDirectory()
        {
            if (_fullGameDirPath != null) return _fullGameDirPath;
            var games = _thisPath.GetDirectories(GamesDirectoryName);
            _fullGameDirPath = games.Length < 1 ? _thisPath.CreateSubdirectory(GamesDirectoryName) : games[0];
            return _fullGameDirPath;
        }

        private GameModel ReadMeta(DirectoryInfo dir)
        {
            var dataFilePath = Path.Combine(dir.FullName, _dataFileName);
            var bgmFilePath = Path.Combine(dir.FullName, _musicFileName);
            if (!File.Exists(dataFilePath) ||
                !File.Exists(bgmFilePath))
                return null;

            var (bpm, offset) = GetGameData(dataFilePath);
            // GetGameData reports bad header data as (-1, -1), which this check catches.
            if (bpm < 0 || offset < 0) return null;

            return new GameModel(dir.Name, bpm, offset, GetId(dir.FullName), dir.FullName);
        }

        /// <summary>
        /// The id is the lowercase hex SHA-256 digest of data.txt followed by that of music.ogg, 64
        /// characters each and 128 in all, so a change to either file changes the id.
        /// </summary>
        private string GetId(string dir)
        {
            var filePath = Path.Combine(dir, _dataFileName);
            var bgmPath = Path.Combine(dir, _musicFileName);

            using var fs1 = File.OpenRead(filePath);
            using var fs2 = File.OpenRead(bgmPath);
            var sha256 = System.Security.Cryptography.SHA256.Create();
            return
                string.Concat(sha256
                    .ComputeHash(fs1)
                    .Select(c => c.ToString("x2")))
                +
                string.Concat(sha256
                    .ComputeHash(fs2)
                    .Select(c => c.ToString("x2")));
        }

        private (int, int) GetGameData(string path)
        {
            using var streamReader = new StreamReader(File.OpenRead(path));
            return GetGameData(streamReader);
        }

        /// <summary>
        /// Consumes exactly two lines, BPM then offset, which GetKeyModel relies on to skip the
        /// header. A non-numeric line, a BPM rejected by IsValidBpm, or an offset outside
        /// 0..MaxStartTime gives (-1, -1).
        /// </summary>
        private (int, int) GetGameData(StreamReader streamReader)
        {
            var rawBpm = streamReader.ReadLine();
            var rawOffset = streamReader.ReadLine();
            if (!int.TryParse(rawBpm, out var bpm) ||
                !int.TryParse(rawOffset, out var offset) ||
                !RhythmEnvironment.IsValidBpm(bpm) ||
                offset < 0 || offset > RhythmEnvironment.MaxStartTime)
                return (-1, -1);

            return (bpm, offset);
        }

        public async Task<AudioClip> ReadBgmAsync(string path)
        {
            using var cancelSource = new CancellationTokenSource();
            var cancelToken = cancelSource.Token;

            var musicFilePath = Path.Combine(path, _musicFileName);

            // The header check runs before any request, so a non-Vorbis file fails with
            // FormatException rather than a load error.
            await _fileHeaderChecker.ValidateHeaderAsync("ogg", musicFilePath);

            var done = false;
            var uri = new Uri(musicFilePath);
            using var req = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.OGGVORBIS);
            // The callback sets done and cancels the delay below, so the await ends as soon as the
            // request completes. If ten seconds pass first, done stays false and the request is
            // aborted.
            req.SendWebRequest().completed += (op) => 
            {
                done = true;
                cancelSource.Cancel();
            };

            try
            {
                await Task.Delay(10000, cancelToken);
            }
            catch(OperationCanceledException) { } // successed

            if (!done)
            {
                Debug.Log("abort");
                req.Abort();

                throw new TimeoutException("Request time is out.");
            }

            if (req.result == UnityWebRequest.Result.Success)
            {
                var clip = DownloadHandlerAudioClip.GetContent(req);
                // A clip that loads but runs longer than 300 seconds is still rejected.
                if (clip.length > _maxAudioLength)
                    throw new FileLoadException($"Music must be max {_maxAudioLength} seconds or shorder.");
                
                return clip;
            }
            else
            {
                Debug.Log(req.result);
            }

            throw new FileLoadException("Failed to load music.");
        }

        public async Task<Sprite> ReadSpriteAsync(string path)
        {
            using var cancelSource = new CancellationTokenSource();
            var cancelToken = cancelSource.Token;

            var imageFilePath = Path.Combine(path, _imgFileName);

            var done = false;
            // image.jpg is preferred; image.png is tried only when no jpg exists, and null is
            // returned when neither does.
            var extendedImageFilePath = imageFilePath + ".jpg";

            if (!File.Exists(extendedImageFilePath))
            {
                extendedImageFilePath = imageFilePath + ".png";
                if (!File.Exists(extendedImageFilePath))
                {
                    return null;
                }
            }

            var uri = new Uri(extendedImageFilePath);
            using var req = UnityWebRequestTexture.GetTexture(uri);
            req.SendWebRequest().completed += (op) =>
            {
                done = true;
                cancelSource.Cancel();
            };

            try
            {
                await Task.Delay(10000, cancelToken);
            }
            catch (OperationCanceledException) { } // successed

            // A timeout or a failed request gives null instead of throwing, so a missing image
            // never stops loading.
            if (!done)
            {
                req.Abort();
                return null;
            }

            if (req.result == UnityWebRequest.Result.Success)
            {
                var tex = DownloadHandlerTexture.GetContent(req);
                return Sprite.Create(tex, new(0f, 0f, tex.width, tex.height), new(0.5f, 0.5f));
            }
            return null;
        }

        public (RhythmKeyModel, string[], int) GetKeyModel(GameModel model)
        {
            using var fileStream = File.OpenRead(Path.Combine(model.FullPath, _dataFileName));
            using var textReader = new StreamReader(fileStream);
            var (bpm, offset) = GetGameData(textReader);
            textReader.Peek();
            // GetMaxCharsInChunk reads to the end of the stream. The stream is therefore rewound
            // and the reader's buffer discarded, so reading starts again from the top of the file.
            // The two ReadLine calls then skip the BPM and offset lines.
            var maxCharInChunk = _textParser.GetMaxCharsInChunk(textReader);
            textReader.BaseStream.Position = 0;
            textReader.DiscardBufferedData();
            textReader.ReadLine();
            textReader.ReadLine();

            // Fixed-timestep ticks per beat: at 120 BPM with fixedDeltaTime 0.02 s, 60 / (120 *
            // 0.02) = 25, truncated to int. The offset is multiplied by this value, so an offset
            // of 2 starts the first chunk at tick 50.
            var frequency = (int)(60 / (bpm * Time.fixedDeltaTime));

            var (chain, splitText) = _textParser.ParseLine(textReader.ReadToEnd(), frequency, offset * frequency);
            return (chain, splitText, maxCharInChunk);
        }
    }
}
