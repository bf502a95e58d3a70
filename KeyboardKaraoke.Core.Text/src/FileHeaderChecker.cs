/*
 * Checks a file's type by comparing bytes at fixed offsets against expected sequences registered
 * per type name. The constructor registers one type, "ogg", with two offset/byte-sequence pairs
 * and a user-facing message. ValidateHeaderAsync looks up the type, seeks to each offset in turn
 * and compares byte by byte, throwing on the first mismatch.
 */
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace KeyboardKaraoke.Core.Text
{
    internal class FileHeaderChecker
    {
        private readonly Dictionary<string, FileHeaderData> _headers;

        public FileHeaderChecker()
        {
            _headers = new Dictionary<string, FileHeaderData>()
            {
                {
                    "ogg",
                    new FileHeaderData(
                        new(int, byte[])[]
                        {
                            (0, new byte[] { 0x4F, 0x67, 0x67 }),
                            (28, new byte[] { 0x01, 0x76, 0x6F, 0x72, 0x62, 0x69, 0x73 })
                        },
                        "The file must be OGG Vorbis type. If your file is already OGG, check if it's Vorbis, NOT OPUS.")
                }
            };
        }

        /// <summary>
        /// Throws NotImplementedException for an unregistered type and FormatException with the
        /// registered message on any mismatch. A file too short to reach a checked byte also fails,
        /// because ReadByte returns -1 at end of stream and no byte equals -1.
        /// </summary>
        internal async Task ValidateHeaderAsync(string type, string path)
        {
            if (!_headers.TryGetValue(type, out var headerData))
                throw new NotImplementedException($"The file type {type} validation is not supported.");

            using var stream = File.OpenRead(path);
            foreach(var (index, header) in headerData.Headers)
            {
                stream.Position = index;
                for(int i = 0; i < header.Length; i++)
                {
                    if (stream.ReadByte() != header[i])
                        throw new FormatException(headerData.ExceptionMessage);
                }
            }
        }
    }

    internal class FileHeaderData
    {
        internal readonly (int Index, byte[] Header)[] Headers;
        internal readonly string ExceptionMessage;

        internal FileHeaderData((int, byte[])[] headers, string exceptionMessage)
        {
            Headers = headers;
            ExceptionMessage = exceptionMessage;
        }
    }
}
