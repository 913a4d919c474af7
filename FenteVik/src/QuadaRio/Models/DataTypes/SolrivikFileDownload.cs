/*
 * Describes the two directions of a file transfer. SolrivikFileDownload copies a server file's
 * identity and sizes and pairs them with a caller's target stream; ValidateSolrivikFileDownload
 * checks that object before use. SolrivikStream bundles a local file's metadata, its stream and
 * the segment size for an upload. Disposing a SolrivikStream disposes the stream it holds.
 */
using System;
using System.IO;

namespace QuadaRio.Models.DataTypes
{
    /// <summary>
    /// A file to download and the stream its (decrypted) segments are written to.
    /// </summary>
    public class SolrivikFileDownload
    {
        public string Uuid { get; }
        public string AccessibleUuid { get; }
        public string Name { get; }
        public Stream Stream { get; }
        public int TotalSegments { get; }
        public long TransferLength { get; }

        /// <summary>
        /// The file must not be null, because its members are read directly. The stream is kept as
        /// given and is not disposed by this class.
        /// </summary>
        public SolrivikFileDownload(SolrivikFile file, Stream stream)
        {
            Uuid = file.Uuid;
            AccessibleUuid = file.Uuid;
            Name = file.Name;
            TotalSegments = file.TotalSegments;
            // A missing transfer length becomes 0. For example, a file whose JSON has no
            // "transferLength" yields TransferLength 0.
            TransferLength = file.TransferLength ?? 0;
            Stream = stream;
        }

        /// <summary>
        /// The checks run in order and throw at the first failure. Zero segments and zero length
        /// pass; only negative values are rejected.
        /// </summary>
        public static void ValidateSolrivikFileDownload(SolrivikFileDownload fileDownload)
        {
            if (fileDownload == null)
            {
                throw new ArgumentNullException("fileDownload");
            }
            if (string.IsNullOrWhiteSpace(fileDownload.Uuid))
            {
                throw new ArgumentNullException("fileDownload.Uuid");
            }
            // A stream that is present but read-only fails here, just as a null stream does.
            if (fileDownload.Stream == null || !fileDownload.Stream.CanWrite)
            {
                // A null Name concatenates as an empty string, so the message is still built.
                throw new ArgumentException("The download stream of " + fileDownload.Name + " is missing or not writable.", "fileDownload");
            }
            if (fileDownload.TotalSegments < 0 || fileDownload.TransferLength < 0)
            {
                throw new ArgumentException("Invalid segment count or length of " + fileDownload.Name + ".", "fileDownload");
            }
        }
    }

    /// <summary>
    /// A local file to upload. It owns the stream and closes it when disposed.
    /// </summary>
    public class SolrivikStream : IDisposable
    {
        public string Name { get; }
        public string FullPath { get; }
        public long Length { get; }
        public DateTime LastWriteTime { get; }
        public bool Encrypted { get; }
        public Stream Stream { get; }
        public int SegmentSizeBytes { get; }

        public SolrivikStream(string name, string fullPath, long length, DateTime lastWriteTime, bool encrypted, Stream stream, int segmentSizeBytes)
        {
            Name = name;
            FullPath = fullPath;
            Length = length;
            LastWriteTime = lastWriteTime;
            Encrypted = encrypted;
            Stream = stream;
            SegmentSizeBytes = segmentSizeBytes;
        }

        /// <summary>
        /// The null check lets an instance built without a stream be disposed without error.
        /// </summary>
        public void Dispose()
        {
            Stream?.Dispose();
        }
    }
}
