namespace qualelia.Utilities.FileBuffer
{
    /// <summary>
    /// Settings of a buffer that holds data in memory and, optionally, in files on disk while its
    /// receiver is not reachable.
    /// </summary>
    public class FileBufferConfiguration
    {
        public bool UseFileBuffer { get; set; }
        public bool PersistentFileBuffer { get; set; }
        public string FileBufferPath { get; set; } = string.Empty;
        public double MaxBufferSizeInMB { get; set; } = 100;
        public double MaxFileBufferSizeInGB { get; set; } = 10;
        public int MaxFileBufferHours { get; set; } = 24;
        public int MinimumNumberOfSegments { get; set; } = 10;
        public bool PeriodicFlushEnabled { get; set; }
        public int PeriodicFlushTimeoutMs { get; set; } = 60000;

        public virtual bool IsSame(FileBufferConfiguration buffer)
        {
            return buffer != null
                && UseFileBuffer == buffer.UseFileBuffer
                && PersistentFileBuffer == buffer.PersistentFileBuffer
                && FileBufferPath == buffer.FileBufferPath
                && MaxBufferSizeInMB == buffer.MaxBufferSizeInMB
                && MaxFileBufferSizeInGB == buffer.MaxFileBufferSizeInGB
                && MaxFileBufferHours == buffer.MaxFileBufferHours
                && MinimumNumberOfSegments == buffer.MinimumNumberOfSegments
                && PeriodicFlushEnabled == buffer.PeriodicFlushEnabled
                && PeriodicFlushTimeoutMs == buffer.PeriodicFlushTimeoutMs;
        }
    }

    /// <summary>A buffer configuration that also limits its queue by item count.</summary>
    public interface IFileBufferConfgurationWithQueueItemCount
    {
        int MaxQueueSize { get; set; }
    }
}
