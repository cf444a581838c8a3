using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;

namespace qualelia.qualeliaFilesLiteDotNet
{
    /// <summary>
    /// Specifies all possible values for the X-axis base of a channel
    /// </summary>
    public enum XBaseType
    {
        /// <summary>
        /// DEFAULT is not a base of its own; passing it means the channel's DefaultXBaseType is
        /// used.
        /// </summary>
        TIME,
        LENGTH,
        FREQUENCY,
        INVLENGTH,
        DEFAULT,
        // Names of the newer file API (qualelia.HD.Client.Files): aliases of the bases above, and the sample index.
        Time = TIME,
        Length = LENGTH,
        EquiTime = TIME,
        EquiLength = LENGTH,
        XT_Time = TIME,
        XT_Float = LENGTH,
        EquiIndex = DEFAULT + 1
    };

    /// <summary>
    /// Specifies the type of a channel
    /// </summary>
    public enum ChannelTypeEnum
    {
        /// <summary>
        /// Values follow declaration order starting at 0. Inserting or reordering members changes
        /// the numbers of every member after that point.
        /// </summary>
        Digital,
        Real,
        Int16,
        Text,
        Int32,
        Int64,
        Double,

        // Non equidistant channel types 
        NE_Digital,
        NE_Real,
        NE_Int16,
        NE_Int32,
        NE_Double,
        /// <summary>
        /// Explicit values far above the ordinary types, so they never clash with members added to
        /// that range.
        /// </summary>
        NotSupported = 1024,
        Unknown = 2048
    };

    /// <summary>
    /// Base interface for reading a channel from a qualelia file.
    /// 
    /// The IncrementalRead method allows consecutive reading of values from the file.
    /// If the remaining part of the channel has less remaining values than requested, the
    /// remaining values will be returned.
    /// </summary>
    public interface QualeliaChannelReader
    {
        /// <summary>
        /// Returns the ChannelID of the current channel.
        /// </summary>
        /// <returns>A value of the enumeration type ChannelID</returns>
        ChannelID GetID();

        /// <summary>
        /// Returns true if the channel has integral values (ChannelType Double, Real, Int16 or Int32).
        /// </summary>
        bool Analog { get; }

        /// <summary>
        /// Returns true if the channel has Boolean values.
        /// </summary>
        bool Digital { get; }

        /// <summary>
        /// Returns true if the channel has string values.
        /// </summary>
        bool Text { get; }

        /// <summary>
        /// Returns true if the channel has nonequidistant values.
        /// </summary>
        bool NonEquidistant { get; }

        /// <summary>
        /// Determines if the current channel has a given XBase-Type available.
        /// Note: Use the methods QueryData or InitIncrementalRead to extract XBase-Type values.
        /// </summary>
        /// <param name="xBaseType">XBase type to be checked</param>
        /// <returns>Returns true if the given XBase type is available in the file, otherwise false</returns>
        bool HasXBaseType(XBaseType xBaseType);

        /// <summary>
        /// Returns the default XBase-Type of the current channel
        /// </summary>
        XBaseType DefaultXBaseType { get; }

        /// <summary>
        /// Returns the type of values the channel contains.
        /// </summary>
        ChannelTypeEnum ChannelType { get; }

        /// <summary>
        /// Returns the name of the current channel.
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Returns the measurement unit of the current channel.
        /// </summary>
        String Unit { get; }

        /// <summary>
        /// Returns the first line of additional documentation about the current channel.
        /// </summary>
        String Comment1 { get; }

        /// <summary>
        /// Returns the second line of additional documentation about the current channel.
        /// </summary>
        String Comment2 { get; }

        /// <summary>
        /// Reads the complet contents of the current channel at once.
        /// </summary>
        /// <param name="xBase">Length of a time interval between two consecutive values of the channel,
        /// or for some kind of analysis, the length between two distances.</param>
        /// <param name="xOffset">Offset on the X-axis of the channel's first value.</param>
        /// <param name="data">An array containing the channel's values</param>
        void QueryData(out float xBase, out float xOffset, out object data);

        /// <summary>
        /// Typed overloads of QueryData that return the values as an array of a fixed element type
        /// rather than as object.
        /// </summary>
        void QueryData(out float xBase, out float xOffset, out long[] data);
        void QueryData(out float xBase, out float xOffset, out int[] data);
        void QueryData(out float xBase, out float xOffset, out short[] data);
        void QueryData(out float xBase, out float xOffset, out bool[] data);
        void QueryData(out float xBase, out float xOffset, out double[] data);
        void QueryData(out float xBase, out float xOffset, out float[] data);

        /// <summary>
        /// Reads the complet contents of the current channel at once using the specified XBase-Type.
        /// In case of analog channel data this leads to a sampled representation of the channel's contents.
        /// Specifying DEFAULT as the XBase-Type will result in reading the channel using its default XBase-Type.
        /// To check which XBase-Types are available for both analog and non equidistant channels you can use
        /// the method HasXBaseType.
        /// </summary>
        /// <param name="baseType">XBase-Type to use for reading the channel</param>
        /// <param name="xBase">Length of a time interval between two consecutive values of the channel,
        /// or for some kind of analysis, the length between two distances.</param>
        /// <param name="xOffset">Offset on the X-axis of the channel's first value.</param>
        /// <param name="data">An array containing the channel's values</param>
        void QueryData(XBaseType baseType, out float xBase, out float xOffset, out object data);

        /// <summary>
        /// Typed overloads that read with the given XBase type; DEFAULT means the channel's default
        /// base.
        /// </summary>
        void QueryData(XBaseType baseType, out float xBase, out float xOffset, out long[] data);
        void QueryData(XBaseType baseType, out float xBase, out float xOffset, out int[] data);
        void QueryData(XBaseType baseType, out float xBase, out float xOffset, out short[] data);
        void QueryData(XBaseType baseType, out float xBase, out float xOffset, out bool[] data);
        void QueryData(XBaseType baseType, out float xBase, out float xOffset, out double[] data);
        void QueryData(XBaseType baseType, out float xBase, out float xOffset, out float[] data);

        /// <summary>
        /// Initialises an incremental reading of the channel.
        /// Using the returned XBase value you can compute the time offset of the i-th sample using the following formula: xBase * i.
        /// Note: This method can only be used if the current channel is equidistant.
        /// </summary>
        /// <param name="xBase">Length of a time interval between two consecutive values of the channel,
        /// or for some kind of analysis, the length between two distances.</param>
        /// <param name="xOffset">Offset on the X-axis of the channel's first value.</param>
        void InitIncrementalRead(out float xBase, out float xOffset);

        /// <summary>
        /// Initialises an incremental reading of the channel using the specified XBase-Type parameter.
        /// In case of analog channel data this leads to a sampled representation of the channel's contents.
        /// Specifying DEFAULT as the XBase-Type will result in reading the channel using its default XBase-Type.
        /// You can use the method HasXBaseType to check if the XBase-Type you are asking for is available for
        /// both analog and non equidistant channels.
        /// 
        /// Using the returned XBase value you can compute the time offset of the i-th sample using the following formula: xBase * i.
        /// </summary>
        /// <param name="baseType">Kind of B-Type to use for incremental reading of the channel</param>
        /// <param name="xBase">Length of a time interval between two consecutive values of the channel,
        /// or for some kind of analysis, the length between two distances.</param>
        /// <param name="xOffset">Offset on the X-axis of the channel's first value.</param>
        void InitIncrementalRead(XBaseType baseType, out float xBase, out float xOffset);

        /// <summary>
        /// Returns how many samples were read. Near the end of the channel this is fewer than
        /// numberOfSamples, because only the remaining values are returned.
        /// </summary>
        int IncrementalRead(int numberOfSamples, out object data);

        /// <summary>
        /// Typed overloads with the same count rule as the object form.
        /// </summary>
        int IncrementalRead(int numberOfSamples, out bool[] data);
        int IncrementalRead(int numberOfSamples, out long[] data);
        int IncrementalRead(int numberOfSamples, out int[] data);
        int IncrementalRead(int numberOfSamples, out short[] data);
        int IncrementalRead(int numberOfSamples, out double[] data);
        int IncrementalRead(int numberOfSamples, out float[] data);


        /// <summary>
        /// Advances the incremental read position without returning the values.
        /// </summary>
        int SkipIncrementalRead(int numberOfSamples);

        /// <summary>
        /// Stops an incremental reading of the current channel and preparing for the next reading.
        /// </summary>
        void StopIncrementalRead();

        /// <summary>
        /// The following QueryNeData methods are legacy and should not be used.
        /// Thus prefer using IncrementalRead methods for non equidistant channels.
        /// 
        /// Reads the complete contents of the current channel at once.
        /// The type of a channel can be determined by the ChannelType property.
        /// </summary>
        /// <param name="timestamps"> Timestamps of each value in the channel.</param>
        /// <param name="data"> Data values of the channel.</param>
        void QueryNEData(out double[] timestamps, out object data);
        /// <summary>
        /// The following QueryNeData methods are legacy and should not be used.
        /// Thus prefer using IncrementalRead methods for non equidistant channels.
        /// 
        /// Reads the complete contents of the current channel at once.
        /// The type of a channel can be determined by the ChannelType property.
        /// </summary>
        /// <param name="timestamps"> Timestamps of each value in the channel.</param>
        /// <param name="data"> Data values of the channel.</param>
        void QueryNEData(out double[] timestamps, out string[] data);
        /// <summary>
        /// Typed legacy overloads; the data array is parallel to timestamps.
        /// </summary>
        void QueryNEData(out double[] timestamps, out bool[] data);
        void QueryNEData(out double[] timestamps, out int[] data);
        void QueryNEData(out double[] timestamps, out short[] data);
        void QueryNEData(out double[] timestamps, out double[] data);
        void QueryNEData(out double[] timestamps, out float[] data);

        /// <summary>
        /// The following QueryNeData methods are legacy and should not be used.
        /// Thus prefer using IncrementalRead methods for non equidistant channels.
        /// 
        /// Reads the complete contents of the current channel at once.
        /// The type of a channel can be determined by the ChannelType property.
        /// </summary>
        /// <param name="baseType"> Type of XBase to use for reading the channel.</param>
        /// <param name="timestamps"> Timestamps of each value in the channel.</param>
        /// <param name="data"> Data values of the channel.</param>
        void QueryNEData(XBaseType baseType, out double[] timestamps, out object data);
        /// <summary>
        /// The following QueryNeData methods are legacy and should not be used.
        /// Thus prefer using IncrementalRead methods for non equidistant channels.
        /// 
        /// Reads the complete contents of the current channel at once.
        /// The type of a channel can be determined by the ChannelType property.
        /// </summary>
        /// <param name="baseType"> Type of XBase to use for reading the channel.</param>
        /// <param name="timestamps"> Timestamps of each value in the channel.</param>
        /// <param name="data"> Data values of the channel.</param>
        void QueryNEData(XBaseType baseType, out double[] timestamps, out string[] data);
        /// <summary>
        /// Typed legacy overloads that take an explicit XBase type.
        /// </summary>
        void QueryNEData(XBaseType baseType, out double[] timestamps, out bool[] data);
        void QueryNEData(XBaseType baseType, out double[] timestamps, out int[] data);
        void QueryNEData(XBaseType baseType, out double[] timestamps, out short[] data);
        void QueryNEData(XBaseType baseType, out double[] timestamps, out double[] data);
        void QueryNEData(XBaseType baseType, out double[] timestamps, out float[] data);

        /// <summary>
        /// Sample spacing for the given base type, the same xBase value that the read methods
        /// return.
        /// </summary>
        float GetXBase(XBaseType baseType);
        /// <summary>
        /// Access to the info fields of the current channel.
        /// </summary>
        IDictionary<String, String> InfoFields { get; }
        /// <summary>
        /// Access to the parent object, which holds the current channel.
        /// </summary>
        QualeliaReader Parent { get; }
    }

    /// <summary>
    /// This interface defines the members for reading an qualelia file.
    /// </summary> 
    public interface QualeliaReader
    {
        /// <summary>
        /// Retrieves the version string from the ASCII database file. This file is required to open a file with the Open function.
        /// </summary>
        /// <returns>A string containing the version number.</returns>
        String GetVersion();

        /// <summary>
        /// Open a file.
        /// </summary>
        /// <param name="fileName">Name of the file to be opened.</param>
        void Open(String fileName);

        /// <summary>
        /// Closes a file, after all channels of the file have been closed before.
        /// </summary>
        void Close();

        /// <summary>
        /// File-level info fields, separate from each channel's own InfoFields.
        /// </summary>
        IDictionary<String, String> InfoFields { get; }

        /// <summary>
        /// Returns the time when measurement was started. Before this time no samples are available.
        /// </summary>
        DateTime StartTime { get; }

        /// <summary>
        /// Toggles between reading W-Values from the QUALELIA File or U-Values
        /// If set to true, the W-Values are read. Use this mode when copying Channels between files or
        /// for transferToExtFile. Otherwise (raw mode = false, the default), the U-Values are read
        /// when queried
        /// </summary>
        bool RawMode { get; set; }

        /// <summary>
        /// returns an array of all channels in the current timeslice file (no modules, no STIDS)
        /// </summary>
        IList<QualeliaChannelReader> Channels { get; }
        /// <summary>
        /// Modules keyed by Int32; Channels excludes them.
        /// </summary>
        IDictionary<Int32, QualeliaModuleReader> Modules { get; }
        /// <summary>
        /// Lookup of a single channel by its ID or by its name.
        /// </summary>
        QualeliaChannelReader QueryChannelByID(ChannelID id);
        QualeliaChannelReader QueryChannelByName(String name);
    }
}
