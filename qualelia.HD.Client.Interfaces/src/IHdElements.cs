using System;
using System.Collections.Generic;
using qualelia.HD.Common;

namespace qualelia.HD.Client.Interfaces
{
    public interface IHdChannelManager
    {
        #region Configuration

        /// <summary>
        /// Set or get the numeric data mode to decide how the data is returned.
        /// </summary>
        HdNumericDataMode NumericDataMode { get; set; }

        #endregion

        #region References

        /// <summary>
        /// Raised when channels are empty or reference list has changed.
        /// </summary>
        event Action ReferencesChanged;

        /// <summary>
        /// Add channels with IDs to reference list and create them.
        /// New channels must not collide with existing reference IDs.
        /// </summary>
        /// <param name="channelIds">List of channel IDs.</param>
        /// <returns>List of channels.</returns>
        IHdChannel[] AddReferences(string[] channelIds);

        /// <summary>
        /// Remove channels with IDs from reference list and destroy them.
        /// </summary>
        /// <param name="channelIds">List of channel IDs.</param>
        void RemoveReferences(string[] channelIds);

        /// <summary>
        /// Check if all channel IDs are referenced.
        /// </summary>
        /// <param name="channelIds">list of channel IDs.</param>
        /// <returns>true if all IDs are referenced, or false if any ID is missing.</returns>
        bool Contains(IEnumerable<string> channelIds);

        /// <summary>
        /// Check if all channel IDs are referenced (and active).
        /// </summary>
        /// <param name="channelIds">list of channel IDs.</param>
        /// <returns>true if all IDs are referenced, or false if any ID is missing.</returns>
        bool ContainsActive(IEnumerable<string> channelIds);

        /// <summary>
        /// Gets the vector dimension of a vector channel.
        /// </summary>
        /// <param name="channelId">channel id</param>
        /// <returns>Vector dimension (fixed count of scalar sub-channels, not time-dependent).</returns>
        int GetDimension(string channelId);

        TimeReaderSignal GetTimeSignal(string channelId);

        LengthReaderSignal GetLengthSignal(string chanId);
        #endregion

    }

    public interface IHdPropertyPane
    {
        void SaveDataSource();

        void LoadDataSource(object datasource, object parent);
    }

    public interface IChannelDragObject: IDragObject
    {
        bool IsText { get; }
        bool IsNumeric{ get; }
    }

    public interface IDragObject
    {
        string[] IDs { get; set; }
        object DragImage { get; set; }
    }


    public interface IHdChannelValue
    {
        bool Valid { get; }

        Type RawType { get; }

        bool Scaled { get; }

        double ScaleGain { get; }

        double ScaleOffset { get; }

        bool BoolValue { get; }

        long LongValue { get; }

        float FloatValue { get; }

        double DoubleValue { get; }

        string StringValue { get; }

        IHdChannelValue Clone();
    }

    public interface IHdChannelValue<T> : IHdChannelValue
    {
        T TValue { get; }

        bool RawBoolValue { get; }

        short RawInt16Value { get; }

        int RawInt32Value { get; }

        long RawInt64Value { get; }

        float RawFloatValue { get; }

        double RawDoubleValue { get; }

        string RawStringValue { get; }

    }

    public interface IHdChannel
    {
        HdChannelType Type { get; }

        string Id { get; }

        /// <summary>
        /// channel is true / false;
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// ErrorCode set to 0 when valid, >0 when not considered valid.
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        /// channel is active / inactive.
        /// </summary>
        bool Active { get; }

        /// <summary>
        /// signal minimum value for visual purposes.
        /// </summary>
        float VisualMin { get; }

        /// <summary>
        /// signal maximum value for visual purposes.
        /// </summary>
        float VisualMax { get; }

        /// <summary>
        /// true if one or more requests have overflown.
        /// </summary>
        bool BufferOverflow { get; }
        void ExecuteRequest(int requestId);
    }

    public interface IHdCameraChannel : IHdChannel
    {
        string CameraName { get; }

        string CameraServer { get; }
    }


    public interface IHdChannelDetails
    {
        /// <summary>
        /// Name first comment of the Id we give with e.g. sigstats
        /// Doesn't include any prefix or suffix
        /// </summary>
        string Name { get; }

        string Unit { get; }

        string Comment1 { get; }

        string Comment2 { get; }
    }

    public interface IHdIterator
    {
        string ChannelId { get; }

        IHdChannelDetails Details { get; }

        /// <summary>
        /// Number of valid samples in the iterator.
        /// </summary>
        int SampleCount { get; }

        /// <summary>
        /// X-stamp of first probe. Any X-stamp values can change during iteration.
        /// </summary>
        Int64 XStart { get; }

        /// <summary>
        /// X-stamp stop of last probe. Any X-stamp values can change during iteration.
        /// </summary>
        Int64 XStop { get; }

        /// <summary>
        /// Selected X-stamp. Can change during iteration.
        /// </summary>
        Int64 X { get; }

        /// <summary>
        /// Selected Y-value. Can change during iteration.
        /// </summary>
        IHdChannelValue Y { get; }

        /// <summary>
        /// Move to the next element in reverse order. If there is no next element,
        /// call to this block keeps in the virtual End of Iterator.
        /// </summary>
        void Next();

        /// <summary>
        /// Move to the element with X stamp at or before specified timestamp
        /// </summary>
        /// <param name="stamp">Timestamp to jump. Will clamp to start or end of iterator if out of range.</param>
        void GotoX(Int64 stamp);

        /// <summary>
        /// Advance in iterator by time span. A negative time span moves the iterator backwards
        /// </summary>
        void AdvanceX(Int64 stamp);

        /// <summary>
        /// Check if the iterator is at End Of Buffer.
        /// </summary>
        /// <returns>true if iterator is at end of buffer.</returns>
        bool IsEob();        
    }
    
    public interface IHdTimeIterator : IHdIterator
    {
        bool TimebaseFixed { get; }

        Int64 Timebase { get; }

        /// <summary>
        /// Gets the minimum timebase in a given range.
        /// </summary>
        /// <param name="start">start time</param>
        /// <param name="stop">stop time</param>
        Int64 GetTimebaseMin(Int64 start, Int64 stop);

        /// <summary>
        /// Gets the decimation level, which is related to the timebase: Level 0=1, Level 1=2, Level 2=4, Level 3=16, etc.
        /// </summary>
        Byte Level { get; }

        /// <summary>
        /// moves the iterator to the next y value
        /// </summary>
        /// <returns>the timeSpan from the base value of the next sample</returns>
        Int64 NextY();

        /// <summary>
        /// moves the iterator to the previous y value
        /// </summary>
        /// <returns>the timeSpan from the base value of the previous sample</returns>
        Int64 PrevY();

        ///<summary>
        /// move to the previous block with a y value
        /// </summary>
        /// <returns>the span between the two x values</returns>
        Int64 Prev();

        /// <summary>
        /// Gets of the minimum and maximum values within a given time range..
        /// Commonly used for locomotive/absolute distance calculation.
        /// </summary>
        /// <param name="start">start time.</param>
        /// <param name="stop">stop time.</param>
        /// <param name="min">minimum value.</param>
        /// <param name="max">maximum value.</param>
        void GetValueRange(Int64 start, Int64 stop, out float min, out float max);

        /// <summary>
        /// Gets Get the minimum and maximum values within a given time range..
        /// Commonly used for locomotive/absolute distance calculation.
        /// </summary>
        /// <param name="start">start time.</param>
        /// <param name="stop">stop time.</param>
        /// <param name="min">minimum value.</param>
        /// <param name="max">maximum value.</param>
        void GetValueRange(Int64 start, Int64 stop, out double min, out double max);

        /// <summary>
        /// true if blockbase (no. of samples at same sample rate) of slaves is not the same
        /// </summary>
        bool IsNonEquidistant { get; }
    }

    public interface IHdTimeChannel : IHdChannel
    {

        /// <summary>
        /// Gets datamode, such as Average, Min or Max.
        /// </summary>
        HdSignalAggregate Aggregate { get; }

        /// <summary>
        /// Add data request to process events that are signalled when new data is available. Scroll can be set to false to only
        /// show data when this signal is filled
        /// </summary>
        /// <param name="start">start of time window.</param>
        /// <param name="stop">stop of time window.</param>
        /// <param name="pixelRange">range in time per pixel needed.</param>
        /// <param name="scroll">true to scroll data, false to show complete data at once.</param>
        /// <param name="callback">Handler to receive the data for every Advance.</param>
        /// <returns>request identifier as registered in the range.</returns>
        int AddRequest(Int64 start, Int64 stop, int pixelRange, bool scroll, Action<int, IHdTimeIterator> callback);

        /// <summary>
        /// Add data request to process events that are signalled when new data is available. Scroll can be set to false to only
        /// show data when this signal is filled
        /// </summary>
        /// <param name="start">start of time window.</param>
        /// <param name="stop">stop of time window.</param>
        /// <param name="level">decimation level requested.</param>
        /// <param name="scroll">true to scroll data, false to show complete data at once.</param>
        /// <param name="callback">Handler to receive the data for every Advance.</param>
        /// <returns>request identifier as registered in the range.</returns>
        int AddLevelRequest(Int64 start, Int64 stop, Byte level, bool scroll, Action<int, IHdTimeIterator> callback);

        /// <summary>
        /// add data request to process events that are signalled when new data is available for offline export.
        /// process the async callback functions with the utility class dump
        /// </summary>
        /// <param name="start">start of time window.</param>
        /// <param name="stop">stop of time window.</param>
        /// <param name="timebase">timebase to dump data in.</param>
        /// <param name="mode">mode to dump data in.</param>
        /// <param name="aggregate">aggregate type.</param>
        /// <param name="callback">Handler to receive the data for every callback.</param>
        /// <returns>request id requested.</returns>
        int AddOfflineRequest(
            Int64 start,
            Int64 stop,
            Int64 timebase,
            TimeRequestMode mode,
            HdTimeAggregate aggregate,
            Action<int, IHdTimeIterator, IHdTimeIterator, IHdTimeIterator, IHdTimeIterator> callback,
            Int64 maxBytes = Int64.MaxValue);

    }

    public interface IHdLengthChannel : IHdChannel
    {
        /// <summary>
        /// Add a data request for length based channel.
        /// </summary>
        /// <param name="start">start of length window.</param>
        /// <param name="stop">stop of length window.</param>
        /// <param name="scroll">true to scroll data, false to show complete data at once.</param>
        /// <param name="callback">Handler to receive the data for every Advance.</param>
        /// <returns>request identifier as registered in the range.</returns>
        int AddLengthRequest(Int64 start, Int64 stop, bool scroll, Action<int, IHdLengthIterator> callback);

        /// <summary>
        /// Add a data request for length based channel, using time base to center data requests.
        /// </summary>
        /// <param name="start">start of time window.</param>
        /// <param name="stop">stop of time window.</param>
        /// <param name="scroll">true to scroll data, false to show complete data at once.</param>
        /// <param name="callback">Handler to receive the data for every Advance.</param>
        /// <returns>request identifier as registered in the range.</returns>
        int AddTimeRequest(Int64 start, Int64 stop, bool scroll, Action<int, IHdLengthIterator> callback);

        /// <summary>
        /// Add a data request for length based channel, using span to center data requests.
        /// </summary>
        /// <param name="timeStamp">start of read window</param>
        /// <param name="lengthSpan">length use for retrieven data around the timeStamp</param>
        /// <param name="align">Where the length should be relative to the time stamp</param>
        /// <param name="callback">Handler to receive the data for every Advance.</param>
        /// <returns>request identifier as registered in the range.</returns>
        int AddSpanRequest(Int64 timeStamp, Int64 lengthSpan, HdLengthAlign align, Action<int, IHdLengthIterator> callback);


    }

    public interface IHdLengthIterator : IHdIterator
    {
        bool LengthbaseFixed { get; }

        int Lengthbase { get; }

        int GetLengthbaseMin(Int64 start, Int64 stop);

        Int64 LStart { get; }

        Int64 LStop { get; }

        /// <summary>
        /// Selected X-stamp. Can change during iteration.
        /// </summary>
        Int64 L { get; }

        void GotoL(Int64 stamp);

        void AdvanceL(Int64 stamp);

        void NextY(out Int64 xSpan,out Int64 lSpan);

        bool TimebaseFixed { get; }

        Int64 Timebase { get; }

        void AddGapsL(ICollection<Int64> gaps, Int64 start, Int64 stop);

        void AddProductRangesL(ICollection<ProductRangeInfo> infos, Int64 start, Int64 stop);
        /// <summary>
        /// Get the minimum and maximum values within a given length range.
        /// Commonly used for locomotive/absolute distance calculation.
        /// </summary>
        /// <param name="start">start length.</param>
        /// <param name="stop">stop stop length.</param>
        /// <param name="min">minimum value.</param>
        /// <param name="max">maximum value.</param>
        void GetValueRangeL(Int64 start, Int64 stop, out float min, out float max);

        /// <summary>
        /// Get the minimum and maximum values within a given length range.
        /// Commonly used for locomotive/absolute distance calculation.
        /// </summary>
        /// <param name="start">start length.</param>
        /// <param name="stop">stop stop length.</param>
        /// <param name="min">minimum value.</param>
        /// <param name="max">maximum value.</param>
        void GetValueRangeL(Int64 start, Int64 stop, out double min, out double max);

        /// <summary>
        /// Gets value range over length base axis range calculated from the X timeframe.
        /// </summary>
        /// <param name="start">start of X range - time.</param>
        /// <param name="stop">stop of X range - time.</param>
        /// <param name="min">lowest value of Y.</param>
        /// <param name="max">highest value of Y.</param>
        void GetValueRangeX(Int64 start, Int64 stop, out float min, out float max);

        /// <summary>
        /// Gets value range over length base axis range calculated from the X timeframe.
        /// </summary>
        /// <param name="start">start of X range - time.</param>
        /// <param name="stop">stop of X range - time.</param>
        /// <param name="min">lowest value of Y.</param>
        /// <param name="max">highest value of Y.</param>
        void GetValueRangeX(Int64 start, Int64 stop, out double min, out double max);
    }

    public interface IHdEventIterator : IHdIterator
    {
        List<KeyValuePair<string, float>> GetFloatFields();

        List<KeyValuePair<string, string>> GetTextFields();

        void GetFieldValue(string fieldName, out string textValue, out float floatValue, out byte[] blobValue);
    }


    public interface IHdEventChannel : IHdChannel
    {
        /// <summary>
        /// Add request to process events that are signalled when new data is available.
        /// </summary>
        /// <param name="start">start of time window.</param>
        /// <param name="stop">stop of time window.</param>
        /// <param name="pixelRange">range in time per pixel needed.</param>
        /// <param name="scroll">true to scroll data, false to show complete data at once.</param>
        /// <param name="callback">Handler to receive the data for every Advance.</param>
        /// <returns>request identifier as registered in the range.</returns>
        int AddRequest(Int64 start, Int64 stop, int pixelRange, bool scroll, Action<int, IHdEventIterator> callback);
    }
    
    public interface IHdTextChannel : IHdChannel
    {
        /// <summary>
        /// Add request to process events that are signalled when new data is available.
        /// </summary>
        /// <param name="start">start of time window.</param>
        /// <param name="stop">stop of time window.</param>
        /// <param name="pixelRange">range in time per pixel needed.</param>
        /// <param name="scroll">true to scroll data, false to show complete data at once.</param>
        /// <param name="callback">Handler to receive the data for every Advance.</param>
        /// <returns>request identifier as registered in the range.</returns>
        int AddRequest(Int64 start, Int64 stop, int pixelRange, bool scroll, Action<int, IHdIterator> callback);
    }

    public interface IHdVectorChannel : IHdChannel
    {
        string Name { get; }

        /// <summary>
        /// Raised when subchannels is filled or reorganized.
        /// </summary>
        event Action SubChannelsUpdated;

        IHdChannel[] SubChannels { get; }

    }


    public interface IHdWriter : IDisposable
    {
        #region Events, Mode & Status
        /// <summary>
        /// Event handler when the Writer's status has changed - different from add status events
        /// </summary>
        event EventHandler StatusChanged;
        /// <summary>
        /// Gets the current status of the Writer
        /// </summary>
        HdWriterStatus Status { get; }

        

        /// <summary>
        /// Gets the Error Message if the Writer has Status Error
        /// </summary>
        string ErrorStatusMessage { get; }
        #endregion
        
        int WriteVersion { get; }

        int BufferPct { get; }

        int Write(HdWriterData data);

        void Reconnect();

        Bitrate Throughput { get; } 

        Dictionary<string, int> UpdateConfig(IHdWriterSummary summary, List<DynEventWriterSignal> newSignals);
    }

    public interface IHdWriterManager : IDisposable
    {
        void StartConfig();

        void ForceReconnect(Guid originId);

        IHdWriterSummary SetConfig(HdWriterConfig config, IHdWriterSummary summary, HdValidatorMulti listener);
        
        IHdWriterSummary[] EndConfig();

        void StartCreate();

        IHdWriter CreateWriter(IHdWriterSummary summary, bool activate, HdValidatorMulti listener);

        void EndCreate();
        void AbortCreate();
    }

    public interface IHdWriterSummary
    {
        bool Supports(WriterFeature feature);

        HdWriterOrigin Origin { get; }

        HdStoreId StoreId { get; }

        WriterConfigResult Result { get; }

        IList<HdValidationMessage> Errors { get; }

        List<WriterConfigError> ErrorCodes { get; }

        IList<HdWriterConflict> Conflicts { get; }

        HdWriterTag Tag { get; }
    }

    public enum WriterConfigResult
    {
        Valid,
        Error,
        Conflict,
        CannotConnect,
        Warning,
        Successful = Valid
    }
    #region Search

    [System.Reflection.Obfuscation]
    public interface ISignalSearchResult
    {
        int ProviderId { get; set; }

        string Key { get; set; }

        string Id { get; set; }

        string Name { get; set; }

        string Comment1 { get; set; }

        string Comment2 { get; set; }

        string Module { get; set; }

        string Group { get; set; }

        object Tag { get; set; }

        int ImageIndex { get; set; }
    }

    public interface ISignalSearchResultExtended : ISignalSearchResult
    {
        List<String> SignalIds { get; set; }
    }
    #endregion
}
