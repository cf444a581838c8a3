/*
 * Serializable, read-only arguments for reading symbols from a device: a device number, an untyped
 * config, a callback and a firmware version, all fixed at construction.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class SinumerikReadSymbolsArgs
    {
        public int DeviceNr { get; }
        public object Config { get; }
        public IQualeliaCallback Callback { get; }
        public int FirmwareVersion { get; }

        public SinumerikReadSymbolsArgs(int deviceNr, object config, IQualeliaCallback cb, int firmwareVersion)
        {
            DeviceNr = deviceNr;
            Config = config;
            Callback = cb;
            FirmwareVersion = firmwareVersion;
        }
    }
}
