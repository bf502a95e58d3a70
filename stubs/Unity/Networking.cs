// Stands in for the Unity engine's API: web requests, for the local files that file URIs name.
// A request reads its file on the next frame, on the loop's thread; NVorbis gives an OGG Vorbis
// track's length and StbImageSharp an image's size.
using System;
using System.IO;
using NVorbis;
using StbImageSharp;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private readonly Func<string, Object> _load;
        private readonly Uri _uri;
        private bool _aborted;

        internal Object Content { get; private set; }

        public Result result { get; private set; }

        internal UnityWebRequest(Uri uri, Func<string, Object> load)
        {
            _uri = uri;
            _load = load;
        }

        public AsyncOperation SendWebRequest()
        {
            var operation = new AsyncOperation();
            Engine.Post(() =>
            {
                if (_aborted)
                {
                    return;
                }
                try
                {
                    Content = _load(_uri.LocalPath);
                    result = Result.Success;
                }
                catch (FileNotFoundException)
                {
                    result = Result.ConnectionError;
                }
                catch (Exception)
                {
                    result = Result.DataProcessingError;
                }
                operation.Complete();
            });
            return operation;
        }

        public void Abort()
        {
            _aborted = true;
        }

        public void Dispose()
        {
            Abort();
        }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored and every file is read as OGG Vorbis, unlike Unity, which decodes
        /// by the type given.
        /// </summary>
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, path =>
            {
                using var reader = new VorbisReader(path);
                return new AudioClip(Path.GetFileName(path), (float)reader.TotalTime.TotalSeconds);
            });
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(Uri uri)
        {
            return new UnityWebRequest(uri, path =>
            {
                using var stream = File.OpenRead(path);
                var info = ImageInfo.FromStream(stream) ?? throw new InvalidDataException(path);
                return new Texture2D(info.Width, info.Height) { name = Path.GetFileName(path) };
            });
        }
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => (AudioClip)www.Content;
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) => (Texture2D)www.Content;
    }
}
