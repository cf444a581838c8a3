using System;

namespace qualelia.Client.Data
{
    /// <summary>
    /// Interface for a buffered IChannel instance.
    /// </summary>
    public interface IChannelData
    {
        /// <summary>
        /// Initializes and returns an iterator for the data.
        /// Set the time sice you only need, for better performance.
        /// </summary>
        /// <param name="requestedRange"></param>
        IChannelDataIterator Read(ref TimeRange requestedRange);

        /// <summary>
        /// The int width of TimebaseL; prefer TimebaseL where the value may not fit in an int.
        /// </summary>
        int Timebase { get; }

        long TimebaseL { get; }

        /// <summary>
        /// Time range with the actual values in this.
        /// May expand but no need for impatient user to switch view immediately.
        /// </summary>
        TimeRange AvailableTimeRange { get; }

        /// <summary>
        /// Point reads by timestamp at three widths; use the one that matches the precision the
        /// caller needs.
        /// </summary>
        float GetFloat(long timestamp);
        double GetDouble(long timestamp);
        long GetLong(long timestamp);
    }

    /// <summary>
    /// GetInt64 sits beside the GetLong inherited from the base interface.
    /// </summary>
    [Obsolete("This is only here to keep backwards compatibility for old qualeliaCapture camera views")]
    public interface IChannelData2 : IChannelData
    {
        long GetInt64(long timestamp);
    }

    /// <summary>
    /// This interfaces implements iterators to iterate through IChannel instances.
    /// </summary>
    public interface IChannelDataIterator
    {
        /// <summary>
        /// Here the timebase is a long, unlike IChannelData.Timebase, which is an int.
        /// </summary>
        long Timebase { get; }

        long CurrentX { get; }

        bool CurrentBool { get; }

        /// <summary>
        /// Applies a conversion to a double.
        /// </summary>
        [Obsolete]
        float CurrentValue { get; }
        /// <summary>
        /// Use these instead of the obsolete CurrentValue.
        /// </summary>
        float CurrentFloat { get; }
        double CurrentDouble { get; }
        long CurrentLong { get; }

        void GotoX(long x);

        void NextX(long x);

        void Next();

        void NextPoint();

        bool IsEob();
    }

    /// <summary>
    /// Adds min/max over a range on top of the plain iterator. Results come back as doubles through
    /// out parameters.
    /// </summary>
    public interface IChannelDataIteratorMinMax : IChannelDataIterator
    {
        /// <summary>
        /// This is the important job of this iterator and class,
        /// MinMax finding.
        /// Min and Max of all not displayed values get calculated.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        void GetMinMax(TimeRange t, out double min, out double max);
    }

    /// <summary>
    /// Specifies a channel data that has a unit and knows about it.
    /// </summary>
    public interface IChannelDataWithUnit
    {
        /// <summary>
        /// Both are settable, so the scaling can change after the data object exists.
        /// </summary>
        double UnitFactor { get; set; }

        double UnitOffset { get; set; }
    }

    /// <summary>
    /// Unit is settable here, while UnitId and IChannel.Unit are read-only.
    /// </summary>
    public interface IChannelWithUnitId
    {
        string UnitId { get; }

        string Unit { get; set; }
    }

    /// <summary>
    /// Channel data to implement writing of signals/properties.
    /// </summary>
    public interface IChannelDataWriter
    {
        /// <summary>
        /// Gets the current value of the given id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>The current value.</returns>
        float GetCurrentValue(string id);

        /// <summary>
        /// Flips the given digital channel.
        /// This is the exclusive effect of the commands.
        /// </summary>
        /// <param name="id">The id of the channel.</param>
        void FlipDigitalChannel(string id);
        
        /// <summary>
        /// Writes the given value to the given channel.
        /// Fails or does nothing if the channel is no recognized as writable.
        /// </summary>
        /// <param name="id">The id of the channel.</param>
        /// <param name="value">The value to write.</param>
        void WriteChannelValue(string id, float value);

        /// <summary>
        /// Writes the given value to the given text channel.
        /// Fails or does nothing if the channel is not recognized as writable.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="value"></param>
        void WriteTextChannelValue(string id, string value);
    }

    /// <summary>
    /// Valid is the only settable member of this interface.
    /// </summary>
    public interface IChannelInfo
    {
        string Id { get; }

        IChannel Channel { get; }

        bool Valid { get; set; }

        IChannelData Data { get; }

        IChannelData CloneData();
    }

    /// <summary>
    /// This interface is used throughout qualelia.Client to freeze channel info (i.e. take copy of channel for error information).
    /// </summary>
    public interface IChannelInfo2 : IChannelInfo
    {
        int ProviderId { get; }
    }

    /// <summary>
    /// To be able to see if channel 
    /// </summary>
    public interface IChannelInfo3 : IChannelInfo2
    {
        /// <summary>
        /// props answered for now: ChannelInfoType.IsWritable
        /// </summary>
        /// <param name="type">the type of info the client needs</param>
        /// <returns>
        /// when unknown prop type should return ChannelInfoType.Invalid, value will be always bool when prop type known
        /// </returns>
        object GetChannelProperty(ChannelInfoType type);
    }

    public interface IChannelBufferOverflow
    {
        bool BufferOverflow { get; }
    }

    public interface IDataProvider
    {
        IChannelInfo[] AddReferences(string[] ids);
        void RemoveReferences(string[] ids);
        bool IsDigital(string id);
    }

    public interface IDataProvider2 : IDataProvider
    {
        void AddReferencesEx(string[] ids, out IChannelInfo2[] infos);
    }

    /// <summary>
    /// Overloads IDataProvider2.AddReferencesEx by the out parameter type alone, so the declared
    /// type of the caller's variable picks which one runs.
    /// </summary>
    public interface IDataProvider3 : IDataProvider2
    {
        void AddReferencesEx(string[] ids, out IChannelInfo3[] infos);
    }

    /// <summary>
    /// Interpolated read at any timestamp, offered apart from IChannelData.
    /// </summary>
    public interface IInterpolatedChannelData
    {
        double GetInterpolatedDouble(long timestamp);
    }

    /// <summary>
    /// Supported by HD only to find had channel with same length, but different id
    /// </summary>
    public interface INextStringX
    {
        long NextStringX { get; }
    }

    /// <summary>
    /// Channel interface that provides a IsUpdated function. Usefull for Milos.
    /// </summary>
    public interface INonEquidistantChannelData : IChannelData
    {
        bool IsUpdated(long Timestamp);
    }

    /// <summary>
    /// Min and Max belong to the channel itself, as doubles.
    /// </summary>
    public interface IScaledChannel : IChannel
    {
        double Min { get; }
        double Max { get; }
    }
}
