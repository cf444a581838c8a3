namespace qualelia.Client.Data
{
    /// <summary>
    /// Interface for access to data of text channels
    /// </summary>
    public interface ITextChannelData
    {
        /// <summary>
        /// Initializes and returns an iterator for the data.
        /// Set the time sice you only need, for better performance.
        /// </summary>
        /// <param name="requestedRange"></param>
        ITextChannelDataIterator Read(TimeRange requestedRange);

        /// <summary>
        /// Unlike IChannelData.Read, Read here takes the range by value, so the caller's range
        /// never changes.
        /// </summary>
        string GetValue(long timestamp);
    }

    /// <summary>
    /// This interfaces implements iterators to iterate through text channels
    /// </summary>
    public interface ITextChannelDataIterator
    {
        /// <summary>
        /// Has no Timebase, unlike IChannelDataIterator, and CurrentValue is the text itself.
        /// </summary>
        long CurrentX { get; }

        string CurrentValue { get; }

        void GotoX(long x);

        void Next();

        bool IsEob();
    }

    /// <summary>
    /// Interface for text channels
    /// </summary>
    public interface ITextChannelInfo : IChannelInfo
    {
        /// <summary>
        /// Returns true if it is a text channel
        /// </summary>
        bool IsTextChannel { get; }

        ITextChannelData GetTextData();

        ITextChannelData CloneTextData();
    }

    [System.Obsolete]
    public interface ITextChannelInfo2 : ITextChannelInfo
    {
        int GetSectionLength();
    }

    /// <summary>
    /// Inherits IChannelInfo through both parents, so one implementation serves both. MaxLength
    /// takes over from the obsolete GetSectionLength.
    /// </summary>
    public interface ITextChannelInfo3 : ITextChannelInfo, IChannelInfo2
    {
        /// <summary>
        /// Returns the max length now, and not the section length anymore.
        /// </summary>
        int MaxLength { get; }
    }
}
