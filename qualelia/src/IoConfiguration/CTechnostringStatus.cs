/*
 * Carries status values of a technostring interface as public fields: the current string, a status
 * text, an error flag, a message counter and timestamps. It serializes them through
 * SerializationHelper, which is called here without a version number.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Contains status values of technostring interface.
    /// </summary>
    [Serializable]
    public class CTechnostringStatus : ISerializable
    {
        #region Variables

        public string     CurrentString;
        public string     StatusText;
        public bool       ErrorOccurred;
        public long       MessageCounter;
        public long       Timestamp;
        public List<long> SectionTimestamps;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every field at its default: null strings and list, false, and 0.
        /// SectionTimestamps stays null until it is assigned.
        /// </summary>
        public CTechnostringStatus()
        {
        }
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, typeof(CTechnostringStatus), info);
        }

        protected CTechnostringStatus(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, typeof(CTechnostringStatus), info);
        }

        #endregion
    }
}
