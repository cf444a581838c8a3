/*
 * Serializable diagnostic messages for the archiver. One request type names what to query, and the
 * other classes carry results: manual trigger settings, performance figures per store, buffer fill
 * levels and Kafka topic lists. They hold data only. The only behavior is in constructors that set
 * the identifying fields or create collections, and in the trigger record's ToString.
 */
using System;
using System.Collections.Generic;

namespace qualelia
{
    [Serializable]
    public class ArchiverDiagnoseRequest
    {
        public ArchiverDiagnoseRequestType RequestType;
        public int Id;
        public int Offset;
        public int Size;
        public Guid DataStoreId;
        /// <summary>
        /// Leaves RequestType, Id, Offset, Size and DataStoreId at their defaults. The other
        /// constructors set only the type, and optionally the store id.
        /// </summary>
        public ArchiverDiagnoseRequest()
        {
        }

        public ArchiverDiagnoseRequest(ArchiverDiagnoseRequestType type)
        {
            this.RequestType = type;
        }

        public ArchiverDiagnoseRequest(ArchiverDiagnoseRequestType type, Guid dataStoreId)
        {
            this.RequestType = type;
            this.DataStoreId = dataStoreId;
        }
    }

    [Serializable]
    public class ArchiverManualTriggerDiag
    {
        public string Name;
        public bool AllowStart;
        public bool AllowStop;
        public int LevelIndex;

        public ArchiverManualTriggerDiag(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Returns Name, so anything that formats the object, such as string concatenation or a
        /// list control, shows the trigger's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    [Serializable]
    public class ArchiverPerformanceDiag
    {
        public int Status;
        public float AcqThreadLoadAct;
        public float AcqThreadLoadAvg;
        public float AcqThreadLoadMax;

        public List<StorePerformanceDiag> Stores;
        public qualelia.Server.Archiver.ArchiverProcessingStats ProcessingStats;

        public ArchiverPerformanceDiag()
        {
            // Stores starts empty rather than null, so entries can be added without a check;
            // ProcessingStats is left null.
            Stores = new List<StorePerformanceDiag>();
        }
    }

    [Serializable]
    public class StorePerformanceDiag
    {
        public qualelia.Server.Archiver.DataStoreType StoreType;
        public string Name;
        public string Disk;
        public string ThreadName;
        /// <summary>
        /// Each measure comes as an Act, Avg and Max triple of floats, and the constructor leaves
        /// all of them at 0.
        /// </summary>
        public float WriterThreadLoadAct;
        public float WriterThreadLoadAvg;
        public float WriterThreadLoadMax;
        public float AcqThreadLoadAct;
        public float AcqThreadLoadAvg;
        public float AcqThreadLoadMax;
        public float WriteSpeedAct;
        public float WriteSpeedAvg;
        public float WriteSpeedMax;
        public float BufferSizeAct;
        public float BufferSizeAvg;
        public float BufferSizeMax;
        public bool HasSecondLevelBuffer;
        public float SecondLevelBufferSizeAct;
        public float SecondLevelBufferSizeAvg;
        public float SecondLevelBufferSizeMax;

        public StorePerformanceDiag(qualelia.Server.Archiver.DataStoreType type, string name, string disk)
        {
            StoreType = type;
            Name = name;
            Disk = disk;
            // ThreadName starts as an empty string rather than null. The second-level buffer
            // figures stay at 0 and HasSecondLevelBuffer starts false.
            ThreadName = "";
            HasSecondLevelBuffer = false;
        }
    }

    [Serializable]
    public class DBStoreBufferSize
    {
        public double SizeInMB;
        public TimeSpan EstimatedTime;
        public double SecondLevelSizeInGB;
        public TimeSpan EstimatedSecondLevelTime;
        public double MemoryFillLevel;
        public double FileFillLevel;
        public double FileAllocatedSize;
        public DateTime LastMemoryItemRemoved;
        public DateTime LastFileItemRemoved;
    }
    
    [Serializable]
    public class KafkaTopicsCollection
    {
        public string ErrorMsg;
        public string[] Topics;
    }

}
