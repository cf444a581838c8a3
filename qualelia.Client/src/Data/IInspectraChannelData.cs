/*
 * Interfaces for channel data whose values are untyped objects. Values can be read by timestamp or
 * from an iterator's current result. The channel info gets or clones that data and controls its
 * buffer. Further lookups map ids and module numbers to module data and analog channel lists.
 */
namespace qualelia.Client.Data
{
    public interface IInspectraChannelData : IChannelData
    {
        /// <summary>
        /// Values come back as object, so callers must cast them to the type they expect.
        /// </summary>
        object GetObjectValue(long timestamp);
        void addObject(object obj);
    }

    public interface IInspectraChannelDataIterator : IChannelDataIterator
    {
        object CurrentResultValue { get; }
    }

    public interface IInspectraChannelInfo : IChannelInfo
    {
        IInspectraChannelData GetInspectraData();
        IInspectraChannelData CloneInspectraData();

        int getModuleId();
        void setInvalidAndAdaptBuffer(bool bufferWanted);
        void clearBuffer();
    }

    public interface IInspectraInfoProvider
    {
        object GetInspectraInfo(string id);
        bool IsInCycleModuleType(string id);
    }

    public interface IModuleChannelsProvider
    {
        System.Collections.Generic.List<string> GetAnalogChannels(int moduleNumber, bool bValidOnly);
    }

    public interface IModuleIdProvider
    {
        string GetInspectraModuleId(int moduleNumber);
    }

    public interface IModuleNumberProvider
    {
        int GetModuleNumber(string id);
    }
}
