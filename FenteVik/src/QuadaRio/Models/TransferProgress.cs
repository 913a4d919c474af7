/*
 * Read-only progress snapshots for a transfer. TransferProgress holds overall byte counts, an
 * optional FileProgress and a SegmentProgress that is never null. A missing segment is replaced by
 * a placeholder whose fields are all -1, so consumers test for -1 rather than for null.
 */
namespace QuadaRio.Models
{
    /// <summary>
    /// Progress of a transfer; a field reported as -1 is unknown.
    /// </summary>
    public class TransferProgress
    {
        public SegmentProgress Segment { get; }
        public FileProgress File { get; }
        public long TotalBytesTransfered { get; }
        public long TotalBytes { get; }

        /// <summary>
        /// Overall counts only: File stays null and Segment is the all -1 placeholder; for example,
        /// (500, 1000) reports 500 of 1000 bytes with no file or segment.
        /// </summary>
        public TransferProgress(long totalBytesTransfered, long totalBytes) : this(new SegmentProgress(), null, totalBytesTransfered, totalBytes)
        {
        }

        public TransferProgress(SegmentProgress segment, FileProgress file, long totalBytesTransfered, long totalBytes)
        {
            // A null segment is swapped for the placeholder so Segment.Index can be read without a
            // null check, while a null file is kept as given.
            Segment = segment ?? new SegmentProgress();
            File = file;
            TotalBytesTransfered = totalBytesTransfered;
            TotalBytes = totalBytes;
        }
    }

    public class SegmentProgress
    {
        public int Index { get; }
        public int Total { get; }
        public long BytesTransfered { get; }
        public long TotalBytes { get; }

        /// <summary>
        /// No segment: all fields -1 (also marks a completed file).
        /// </summary>
        public SegmentProgress() : this(-1, -1, -1, -1)
        {
        }

        /// <summary>
        /// Stores the values as given, with no range check, so -1 or a count above its total passes
        /// through unchanged.
        /// </summary>
        public SegmentProgress(int index, int total, long bytesTransfered, long totalBytes)
        {
            Index = index;
            Total = total;
            BytesTransfered = bytesTransfered;
            TotalBytes = totalBytes;
        }
    }

    public class FileProgress
    {
        public string Name { get; }
        public long BytesTransfered { get; }
        public long TotalBytes { get; }

        public FileProgress(string name, long bytesTransfered, long totalBytes)
        {
            Name = name;
            BytesTransfered = bytesTransfered;
            TotalBytes = totalBytes;
        }
    }
}
