/*
 * Describes a named time period with its list of metadata and an active flag, and serializes as a
 * data contract.
 */
using qualelia.Utility;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class TimeReaderPeriod
    {

        public TimeReaderPeriod(string tpName, List<TimePeriodMetaData> metaDataList, bool active)
        {
            this.name = tpName;
            this.metaDataList = metaDataList;
            this.active = active;
        }

        [DataMember]
        string name;

        [DataMember]
        List<TimePeriodMetaData> metaDataList;

        [DataMember]
        bool active;

        /// <summary>
        /// Runs before the members are read, so data that has no active member comes out active;
        /// data that has one overrides this value.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.active = true;
        }

        public string Name
        {
            get {return this.name;}
        }

        public List<TimePeriodMetaData> MetaDataList
        {
            // Hands out the list passed to the constructor, not a copy.
            get { return this.metaDataList; }
        }

        public bool Active
        {
            get { return this.active; }
        }

    }
}
