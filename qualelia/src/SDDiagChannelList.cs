/*
 * Serializable diagnostic snapshot made of header strings, a cycle time, an error code and a list
 * of per-channel entries. The constructor sets the three header strings to empty and creates an
 * empty channel list, so a fresh instance needs no null checks there.
 */
using System;
using System.Collections.Generic;

namespace qualelia
{
    [Serializable]
    public class SDDiagChannelList
    {
        public string BgtName;
        public string BgName;
        public string SoftwareVersion;
        public int CycleTime;
        public int ErrorCode;

        public List<SDDiagChannel> Channels;

        public SDDiagChannelList()
        {
            BgtName = "";
            BgName = "";
            SoftwareVersion = "";
            CycleTime = 0;
            ErrorCode = 0;

            Channels = new List<SDDiagChannel>();
        }


        /// <summary>
        /// Each property wraps a private field with no checks. A new channel has null strings and
        /// Length 0, and binary serialization of this type stores the private fields, so renaming
        /// them changes the stored form.
        /// </summary>
        [Serializable]
        public class SDDiagChannel
        {
            string channelName;
            string bgtName;
            string pNName;
            /// <summary>
            /// Unsigned 16-bit, so Length ranges from 0 to 65535.
            /// </summary>
            UInt16 length;
            string mode;
            string status;

            public string ChannelName
            {
                get { return channelName; }
                set { channelName = value; }
            }

            public string BgtName
            {
                get { return bgtName; }
                set { bgtName = value; }
            }

            public string PNName
            {
                get { return pNName; }
                set { pNName = value; }
            }

            public UInt16 Length
            {
                get { return length; }
                set { length = value; }
            }

            public string Mode
            {
                get { return mode; }
                set { mode = value; }
            }

            public string Status
            {
                get { return status; }
                set { status = value; }
            }
        }
    }
}
