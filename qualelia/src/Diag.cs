/*
 * Serializable snapshots of diagnostic state: message counters, per-CPU status and request
 * results, per-CPU data interface layout, slot info, and Inspectra data requests, results and
 * thread and module load figures. The two CPU info types split FullName at the first backslash
 * into a controller part and a CPU part by the same rules. CHPCiMessageDiag can copy itself, and
 * thread diagnose objects sort by thread number. Module diagnose objects each refer to one thread
 * object and are collected in InspectraThreadsDiagnoseObject.
 */
using System;
using System.Collections.Generic;

namespace qualelia
{
    [Serializable]
    public class CHPCiMessageDiag
    {
        public int RecvCount;
        public int SendCount;
        public int SeqErrors;
        public int WatchdogCount;
        public int WatchdogRespCount;
        public int DiscCount;
        public int DiscRespCount;
        public int ReqCount;
        public int ReqRespCount;

        /// <summary>
        /// Copies the nine counters field by field into a new object; a counter added to the class
        /// stays zero in clones unless it is also added here.
        /// </summary>
        public CHPCiMessageDiag Clone()
        {
            return new CHPCiMessageDiag
            {
                RecvCount = RecvCount,
                SendCount = SendCount,
                SeqErrors = SeqErrors,
                WatchdogCount = WatchdogCount,
                WatchdogRespCount = WatchdogRespCount,
                DiscCount = DiscCount,
                DiscRespCount = DiscRespCount,
                ReqCount = ReqCount,
                ReqRespCount = ReqRespCount
            };
        }
    }

    [Serializable]
    public class CHPCiCPUInfo
    {
        public string FullName;
        public HPCiCPUStatusEnum Status;

        public CHPCiCPUInfo(string fullname, HPCiCPUStatusEnum status)
        {
            FullName = fullname;
            Status = status;
        }

        /// <summary>
        /// Returns the text after the first backslash only if at least two characters follow it:
        /// "PLC\CPU1" gives "CPU1", while "PLC\A" gives "" because the backslash is at index 3 and
        /// 3 is not below 5 - 2. A name without a backslash also gives "", and a null FullName
        /// makes IndexOf throw.
        /// </summary>
        public string CpuName
        {
            get
            {
                int pos = FullName.IndexOf('\\');
                if (pos >= 0 && pos < FullName.Length - 2)
                    return FullName.Substring(pos + 1);
                else
                    return "";
            }
        }

        /// <summary>
        /// Returns the text before the first backslash; a name without one, or one starting with it
        /// such as "\CPU1", gives "".
        /// </summary>
        public string ControllerName
        {
            get
            {
                int pos = FullName.IndexOf('\\');
                if (pos > 0)
                    return FullName.Substring(0, pos);
                else
                    return "";
            }
        }
    }

    [Serializable]
    public class CHPCiInfo
    {
        public bool MulticastOK;
        public string MulticastAddress;
        public int MulticastPortNr;
        public CHPCiCPUInfo[] CpuInfos;
    }

    [Serializable]
    public class CHPCiCPURequestInfo
    {
        public string FullName;
        public HPCiRequestStatusEnum RequestStatus;
        public string GlobalError;
        public string[] SignalErrors;
    }

    [Serializable]
    public class CHPCiRequestInfo
    {
        public int SecondsRemaining;
        public int HPCiTimeout;
        public bool AllOk;
        public bool GlobalError;
        public bool AutoDisable;
        public CHPCiCPURequestInfo[] CpuInfos;
    }

    [Serializable]
    public class CHPCiFullCPUInfo
    {
        public string FullName;
        public HPCiCPUStatusEnum Status;
        public CHPCiMessageDiag MessageDiag;
        public int NrOfResources;
        public string IPAddress;
        public Int16 IPPortNr;
        public float CpuLoad;
        public float AgentLoad;
        public int NrOfRequestedSignals;
        public DateTime HPCiTime;
        public int[] TimeClassCycle;
        public int VersionNr;
        public CHPCiCPUDataInterface[] DataInterfaces;

        /// <summary>
        /// Same split as CHPCiCPUInfo.CpuName: "PLC\CPU1" gives "CPU1", and fewer than two
        /// characters after the backslash give "".
        /// </summary>
        public string CpuName
        {
            get
            {
                int pos = FullName.IndexOf('\\');
                if (pos >= 0 && pos < FullName.Length - 2)
                    return FullName.Substring(pos + 1);
                else
                    return "";
            }
        }

        /// <summary>
        /// Same rule as CHPCiCPUInfo.ControllerName: the text before a backslash at index 1 or
        /// later, otherwise "".
        /// </summary>
        public string ControllerName
        {
            get
            {
                int pos = FullName.IndexOf('\\');
                if (pos > 0)
                    return FullName.Substring(0, pos);
                else
                    return "";
            }
        }

        [Serializable]
        public class CHPCiCPUDataInterface
        {
            public int TimeClass;
            public int HPCiItfType;
            public int HPCiOffset;
            public int HPCiSize;
            public int PCItf;
            public int PCOffset;
            public int PCSize;
            public bool PCSwap;
            public string Name;
        }
    }

    [Serializable]
    public class CHPCiSlotInfo
    {
        public string Name;
        public int BoardType;

        public CHPCiSlotInfo(int boardType, string name)
        {
            BoardType = boardType;
            Name = name;
        }
    }

    [Serializable]
    public class InspectraDataRequest
    {
        public int moduleId;
        public bool valid;
        public int ExpectedResultsPerSecond;

        /// <summary>
        /// Only the module id is set; valid stays false and ExpectedResultsPerSecond zero until
        /// assigned.
        /// </summary>
        public InspectraDataRequest(int moduleId)
        {
            this.moduleId = moduleId;
        }
    }

    [Serializable]
    public class InspectraDataSubMessage
    {
        public Int64 x;
        /// <summary>
        /// Typed as object, so a stored result must itself be serializable for the enclosing
        /// message to serialize.
        /// </summary>
        public object inspectraCalculationResult;
        public int moduleId;
    }

    [Serializable]
    public class InspectraDataMessage
    {
        /// <summary>
        /// The class does not initialize this, so messages is null until a list is assigned.
        /// </summary>
        public List<InspectraDataSubMessage> messages;
    }

    [Serializable]
    public class OneInspectraThreadDiagnoseObject : IComparable, IComparable<OneInspectraThreadDiagnoseObject>
    {
        public double PercentSpent;
        public double PercentSpentMax;
        public InspectraThreadStatus Status;
        public int ThreadNumber;
        public int NbJobsQueued;
        public int NbJobsQueuedMax;
        public int NbJobsSkipped;

        /// <summary>
        /// Orders only by ThreadNumber, so sorting a list of these gives ascending thread numbers
        /// regardless of load or queue figures; the object overload casts with as and passes the
        /// result here.
        /// </summary>
        public int CompareTo(OneInspectraThreadDiagnoseObject other)
        {
            return ThreadNumber.CompareTo(other.ThreadNumber);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as OneInspectraThreadDiagnoseObject);
        }
    }

    [Serializable]
    public class OneInspectraModuleDiagnoseObject
    {
        public OneInspectraThreadDiagnoseObject ThreadDiagnoseObject;
        public int NbJobsQueued;
        public int NbJobsQueuedMax;
        public int NbJobsDone;
        public double NbBinsPerSecond;
        public double PercentSpent;
        public double PercentSpentMax;
        public int ModuleNumber;
        public int NbJobsSkipped;

        /// <summary>
        /// The thread object is stored by reference, so several module entries can point at the
        /// same thread entry.
        /// </summary>
        public OneInspectraModuleDiagnoseObject(OneInspectraThreadDiagnoseObject threadDiagnoseObject, int moduleNumber,
            int nbJobsQueued, int nbJobsQueuedMax, int nbJobsDone,
            double nbBinsPerSecond, double percentSpent, double percentSpentMax, int nbJobsSkipped)
        {
            ModuleNumber = moduleNumber;
            ThreadDiagnoseObject = threadDiagnoseObject;
            NbJobsQueued = nbJobsQueued;
            NbJobsQueuedMax = nbJobsQueuedMax;
            NbJobsDone = nbJobsDone;
            NbBinsPerSecond = nbBinsPerSecond;
            PercentSpent = percentSpent;
            PercentSpentMax = percentSpentMax;
            NbJobsSkipped = nbJobsSkipped;
        }
    };

    [Serializable]
    public class InspectraThreadsDiagnoseObject
    {
        public List<OneInspectraModuleDiagnoseObject> ModuleDiagnoseObjects;
        public long DiagnoseIntervalTicks;

        /// <summary>
        /// The module list starts empty; DiagnoseIntervalTicks stays 0 until set.
        /// </summary>
        public InspectraThreadsDiagnoseObject()
        {
            ModuleDiagnoseObjects = new List<OneInspectraModuleDiagnoseObject>();
        }
    };
}
