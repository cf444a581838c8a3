/*
 * Serializable arguments for a device job: a device number, an untyped config and a callback.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class S7AnaArgs
    {
        public int DeviceNr;
        public object Config;
        public IQualeliaCallback Callback;
        public bool IsRedundant;

        public S7AnaArgs(int deviceNr, object config, IQualeliaCallback cb)
        {
            DeviceNr = deviceNr;
            Config = config;
            Callback = cb;
            // Starts non-redundant, so callers set IsRedundant after construction.
            IsRedundant = false;
        }
    }
}
