/*
 * Carries one disk's path, its total and free space in bytes, and an enabled flag, all serialized
 * as data members. Only the enabled flag can change after construction.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    //----------------------------------------------------------------

    [DataContract]
    public class HdDiskInfo
    {
        [DataMember]
        UncPath uncPath;
        [DataMember]
        long freeSpaceBytes;
        [DataMember]
        long totalSpaceBytes;
        [DataMember]
        bool bEnabled;

        /// <summary>
        /// Total space comes before free space in the parameter list, so callers must pass total as
        /// the second argument.
        /// </summary>
        public HdDiskInfo(UncPath uncPath, long totalSpaceBytes, long freeSpaceBytes, bool bEnabled)
        {
            this.uncPath = uncPath;
            this.freeSpaceBytes = freeSpaceBytes;
            this.totalSpaceBytes = totalSpaceBytes;
            this.bEnabled = bEnabled;
        }

        public UncPath UncPath { get { return uncPath; } }
        public long FreeSpaceBytes { get { return freeSpaceBytes; } }
        public long TotalSpaceBytes { get { return totalSpaceBytes; } }
        public bool Enabled { get { return bEnabled; } set { bEnabled = value; } }
    }
}
