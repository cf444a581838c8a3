/*
 * Serializable request and reply types for forcing signal values. ForceArgs wraps a list of
 * per-signal ForceInfo entries, and ForceResult reports which signal ids were missing and whether
 * acquisition was running.
 */
using System;
using System.Collections.Generic;

namespace qualelia
{
    [Serializable]
    public class ForceInfo
    {
        public bool Force;
        public SignalId Id;
        public double ForcedValue;
        public string ForcedTextValue;

        /// <summary>
        /// Only Id is set here, so Force starts false and both forced values keep their defaults
        /// until assigned.
        /// </summary>
        public ForceInfo(SignalId id)
        {
            Id = id;
        }
    }

    [Serializable]
    public class ForceArgs
    {
        public List<ForceInfo> ForceInfos;
        public ForceArgs(List<ForceInfo> infos)
        {
            ForceInfos = infos;
        }
    }

    [Serializable]
    public class ForceResult
    {
        public List<SignalId> MissingSignalIds;
        public bool AcquisitionRunning;
    }
}
