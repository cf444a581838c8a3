/*
 * Declares the contracts the expression engine works through. Stores look up channels, and
 * expression items fill a time range into an inserter. Channel data hands out an iterator for
 * reading and an inserter for writing, both keyed by x with a step of xBase. Text iterators also
 * report where the current string started and where the next one begins.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Expressions.Data;

namespace qualelia.Expressions
{
    public enum ChannelMetaDataType
    {
        Name,
        Unit,
        Comment1,
        Comment2
    }

    public delegate bool GoToSignalHandler(string id);

    public interface IChannelDataStore
    {
        IChannelData SearchChannel(string id);

        IChannelData GetTimeChannel();

        IChannelData SearchTextChannel(string id);

        IChannelData SearchPlaceholder(string name);
    }

    public interface IChannelDataStore2 : IChannelDataStore
    {
        string GetChannelMetadata(string id, ChannelMetaDataType infoType);
    }

    public interface IExpressionItem
    {
        /// <summary>
        /// Fills values for the given range into the inserter.
        /// </summary>
        void CreateRange(TimeRange range, IChannelDataInserter inserter);

        void Clear();

        bool Digital { get; }

        int xBase { get; set; }

        bool Constant { get; }

        bool IsText { get; }

        bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory);

        bool Valid { get; }

        bool HasAmbiguousReferences(out string warningText);

        bool IsTempDisabled();

        void GetPlaceholders(HashSet<string> placeholders);

        void GetDependentChannels(HashSet<string> channels);

        string GetFullExpression(IFullExpressionHelper helper);
    }

    public interface IFilterFunctions
    {
        bool IsAllowed(string functionName);
    }

    public interface IFullExpressionHelper
    {
        string GetFullExpression(IFullExpressionHelper helper, IChannelData channelData);

        string GetFullExpressionByPlaceholder(IFullExpressionHelper helper, string placeholderName);
    }

    interface IIndicatorExpression
    { 
        void SetSnapshotEnd(long xEnd);
    }
}

namespace qualelia.Expressions.Data
{
    public interface IChannelAmbiguousReference
    {
        bool IsAmbiguous { get; }

        string GetAmbiguousWarningText();
    }

    public interface IChannelData
    {
        string Id { get; set; }

        int xBase { get; set; }

        bool Digital { get; }

        bool IsText { get; }

        TimeRange AvailableTime { get; }

        IChannelDataIterator CreateIterator(TimeRange range);

        IChannelDataInserter CreateInserter();
    }

    public interface IChannelDataInserter
    {
        int xBase { get; }

        long NextX { get; }

        void Add(double val);

        void Add(bool val);

        /// <summary>
        /// A negative x, the default, lets the receiver decide where the value goes; the text
        /// buffer stamps such a value at its NextX.
        /// </summary>
        void Add(string val,long x =-1);
    }

    public interface IChannelDataIterator
    {
        int xBase { get; }

        long CurrentX { get; }

        double CurrentDouble { get; }

        bool CurrentBool { get; }

        /// <summary>
        /// GotoX seeks to any x, while NextX is meant for moving forward; the sampled iterators
        /// take a fast path when x is exactly one step ahead.
        /// </summary>
        void GotoX(long x);

        void NextX(long x);

        void Next();

        /// <summary>
        /// Constant iterators return false here every time, so readers must also stop on x.
        /// </summary>
        bool IsEob();

        DataType NativeDataType { get; }
    }

    public interface IChannelDiagnose
    {
        bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory);
    }

    public interface IConstantChannelDataIterator
    {
        /// <summary>
        /// When true, FloatToTextDataIterator formats the value once and does no look-ahead.
        /// </summary>
        bool IsConstant { get; }
    }

    public interface ITempDisabledChannel
    {
        bool TempDisabled { get; }
    }

    public interface ITextChannelDataIterator : IChannelDataIterator
    {
        string CurrentString { get; }

        /// <summary>
        /// The x where the current string began, with NextStringX the x of the next change, or
        /// long.MaxValue when there is none.
        /// </summary>
        long CurrentStringX { get; }

        long NextStringX { get; }
    }
}
