/*
 * Plain serializable snapshot of one Influx archiver level's runtime state: whether it is active
 * and connected, its recording status and time, its current write speed and its last error
 * message.
 */
using System;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class InfluxArchiverLevelStatus
    {
        public DataStoreType DataStoreType;
        public bool Active;
        public string Name;
        public bool UnconditionalStart;
        public string ClusterAddress;
        public ArchiverFileStatusEnum RecordingStatus;
        public TimeSpan RecordedTime;
        public bool Connected;
        public float ActWriteSpeed;
        public string ErrorMsg;
        public InfluxArchiverLevelStatus()
        {
        }
    }
}
