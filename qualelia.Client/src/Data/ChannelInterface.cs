using System.Drawing;

namespace qualelia.Client.Data
{
    /// <summary>
    /// Keys for IChannelInfo3.GetChannelProperty. Invalid is also its answer for an unknown key.
    /// </summary>
    public enum ChannelInfoType
    {
        Invalid = 0,
        IsWritable = 1,
        IsGlobalLogical = 1000
    }

    /// <summary>
    /// Different types of channels
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// The numbers are explicit and obsolete members stay, so casts to and from int keep their
        /// meaning. Do not reuse 6 to 8, 11, 12, 14 or 15.
        /// </summary>
        InvalidId = 0,
        Analog = 1,
        Digital = 2,
        Text = 3,
        Vector = 4,
        Camera = 5,
        [System.Obsolete]
        HdTimeAnalog = 6,
        [System.Obsolete]
        HdTimeDigital = 7,
        [System.Obsolete]
        HdText = 8,
        HdEvent = 9,
        Inspectra = 10,
        [System.Obsolete]
        HdLengthAnalog = 11,
        [System.Obsolete]
        HdLengthDigital = 12,
        PQU = 13,
        [System.Obsolete]
        HdVector = 14,
        [System.Obsolete]
        HdCamera = 15,
        Wago = 16,
        IN = Inspectra,
        PA = 18,
        PV = 19,
        ZoneMeasurement = 20,
        // The orbit and circle channels the orbit view (qualelia.View.Orbit) takes are inSpectra channels.
        OrbitSignal = Inspectra,
        Circle = Inspectra,
        ANALOG = Analog,
        DIGITAL = Digital,
        TEXT = Text,
        VECTOR = Vector,
        Unknown = InvalidId,
        VectorRef = 21,
        StaticDouble = 22,
    }

    /// <summary>
    /// The numbers are explicit so int casts stay stable. LogicDataTypesOffset sits far above the
    /// plain types 0 to 5.
    /// </summary>
    public enum ChannelDataType
    {
        Float = 0,
        Bool = 1,
        String = 2,
        Vector = 3,
        Camera = 4,
        Inspectra = 5,
        LogicDataTypesOffset = 1000
    }

    /// <summary>
    /// Interface for a channel
    /// </summary>
    public interface IChannel
    {
        string IdString { get; }

        string Name { get; }

        string Unit { get; }

        bool Digital { get; }

        /// <summary>
        /// Returns true if it is a text channel
        /// </summary>
        bool IsText { get; }


        int ImageIndex { get; }


        /// <summary>
        /// The same timebase in two widths; TimebaseL holds values that do not fit in an int.
        /// </summary>
        int Timebase { get; }
        long TimebaseL { get; }

        string Comment1 { get; }

        string Comment2 { get; }
        
        int DataType { get; }
    }

    public interface IChannel2 : IChannel
    {
        /// <summary>
        /// Dimension exists only on IChannel2, so callers must test for that interface first.
        /// </summary>
        int Dimension { get; }
    }

    /// <summary>
    /// Certain channels as they are returned by the statistics function can contain an error code
    /// </summary>
    public interface IChannelErrorInfo
    {
        int ErrorCode { get; }
    }

    /// <summary>
    /// ICameraChannel gives info about the camera type channels
    /// </summary>
    public interface ICameraChannel : IChannel
    {
        string Camera
        {
            get;
        }

        string VideoServer
        {
            get;
        }
    }

    /// <summary>
    /// Channels in the form "Inspectra/ModuleN/Signal"
    /// </summary>
    public interface IChannelPropertiesProvider
    {
        IChannel GetChannel(string id);

        string GetDisplayName(string id);
    }

    public interface IChannelPropertiesProvider2 : IChannelPropertiesProvider
    {
        IChannel GetFirstChannelOfVector(string vectorId);
    }

    /// <summary>
    /// Channels in the form "Inspectra/ModuleN/Signal"
    /// together with there data/information: timebase, ...
    /// </summary>
    public interface IChannelIdParser
    {
        /// <summary>
        /// Returns the type of the channel like analog, digital, text resp. camera channel
        /// </summary>
        /// <returns>The type</returns>
        ChannelType GetChannelType(string id);

        /// <summary>
        /// Returns the name that is displayed for the channel.
        /// </summary>
        /// <returns>The display name</returns>
        string GetDisplayName(string id);

        /// <summary>
        /// Returns the of analog channels within the channel id.
        /// The dimension of sub id has to be at least the dimension of id
        /// </summary>
        /// <returns>The dimension</returns>
        int GetChannelDimension(string id);

        /// <summary>
        /// Returns an image for the id.
        /// </summary>
        /// <param name="id">The id of the channel.</param>
        /// <returns>The image.</returns>
        Image GetImage(string id);
    }

    public interface IChannelIdParser2 : IChannelIdParser
    {
        int GetProviderId(string id);
    }

    /// <summary>
    /// partial channel ids should always end with a slash, e.g. "[IB/Module1/" or "[QUALELIA/"
    /// </summary>
    public interface IChannelIdParser3 : IChannelIdParser2
    {
        /// <summary>
        /// Return the module name from the channel id.
        /// </summary>
        /// <param name="id">The id of the channel.</param>
        /// <returns>The module name.</returns>
        string GetModuleName(string id);
    }

    /// <summary>
    /// The id is passed by ref; a true result means the caller's variable now holds a different id.
    /// </summary>
    public interface IChannelIdParser4 : IChannelIdParser3
    {
        /// <summary>
        /// Updates the given channel id based on the actual data type of the channel.
        /// </summary>
        /// <returns>true if update has altered the id (for things as e.g. InspectraChannels)</returns>
        bool UpdateIdBasedOnActualChannelType(ref string id);
    }

    /// <summary>
    /// The Timebase Synchronizer of HD knows some more providers than just HDLive and HDOffline
    /// </summary>
    public interface ITimeSynchronizer2 : ITimeSynchronizer
    {
        /// <summary>
        /// The same conversions as ITimeSynchronizer, with the provider type passed in explicitly.
        /// </summary>
        TimeRange SystemToSample(TimeRange range, int provType);

        long SystemToSample(long stamp, int provType);

        TimeRange SampleToSystem(TimeRange range, int provType);

        long SampleToSystem(long stamp, int provType);
    }
}
