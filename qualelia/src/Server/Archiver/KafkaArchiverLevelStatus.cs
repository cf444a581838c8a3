using System;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Information about the current state of a Kafka archiver level.
    /// </summary>
    [Serializable]
    public class KafkaArchiverLevelStatus
    {
        /// <summary> Type of data store.</summary>
        public DataStoreType DataStoreType;

        /// <summary> True iff the level is active, that is should be started when the Archiver is started.</summary>
        public bool Active;

        /// <summary> Name of tha level.</summary>
        public string Name;

        /// <summary> True iff the level was unconditionally started.</summary>
        public bool UnconditionalStart;

        /// <summary>
        /// The configured receiver to send data to.
        /// </summary>
        public string ClusterAddress;

        /// <summary> Recording status.</summary>
        public ArchiverFileStatusEnum RecordingStatus;

        /// <summary> The time that has recorded </summary>
        public TimeSpan RecordedTime;

        /// <summary> True iff the level is currently connected to the Kafka cluster.</summary>
        public bool Connected;

        /// <summary> Average write speed.</summary>
        public float ActWriteSpeed;

        /// <summary>
        /// Error message describing what the current status of the level is.<br/>
        /// If the actual recording fails, this property contains the reason why this happens
        /// </summary>
        public string ErrorMsg;
    }
}
