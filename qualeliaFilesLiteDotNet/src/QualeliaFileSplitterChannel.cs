/*
 * Wraps one channel reader for splitting. The static Create chooses the handler by ChannelType.
 * Equidistant digital and numeric channels get this base class, whose constructor starts an
 * incremental read on the TIME x-base and stores xBase and xOffset. Text and non-equidistant types
 * are passed to the matching subclass, and every other type yields null. The helpers read an info
 * field as a double and mark per-channel keys for exclusion by prefix.
 */
using System;
using System.ComponentModel;

namespace qualelia.qualeliaFilesLiteDotNet
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class QualeliaFileSplitterChannel
    {
        protected QualeliaChannelReader channelReader;
        /// <summary>
        /// Filled by InitIncrementalRead in the constructor; subclasses leave both fields at zero.
        /// </summary>
        private float xBase;
        private float xOffset;
        private int curReadPos;

        /****************************************
        * Factory Method: Creates a QualeliaFileSplitterChannel 
        * (or derived class) for given reader
        *****************************************/
        public static QualeliaFileSplitterChannel Create(QualeliaChannelReader channelReader)
        {
            // A null reader gives null, which the splitter skips, instead of an exception.
            if (channelReader == null) return null;
            switch (channelReader.ChannelType)
            {
                case ChannelTypeEnum.Digital:
                case ChannelTypeEnum.Int16:
                case ChannelTypeEnum.Int32:
                case ChannelTypeEnum.Int64:
                case ChannelTypeEnum.Real:
                case ChannelTypeEnum.Double:
                     return new QualeliaFileSplitterChannel(channelReader);
                case ChannelTypeEnum.Text:
                    return QualeliaFileSplitterTextChannel.Create(channelReader);
                case ChannelTypeEnum.NE_Digital:
                case ChannelTypeEnum.NE_Int16:
                case ChannelTypeEnum.NE_Int32:
                case ChannelTypeEnum.NE_Real:
                case ChannelTypeEnum.NE_Double:
                    return QualeliaFileSplitterNEChannel.Create(channelReader);
                // NotSupported, Unknown and any other value give null.
                default:
                    return null;
            }
        }

        // Returns the name of the channel reader of this channel
        public string GetName()
        {
            string name = channelReader.Name;
            GC.KeepAlive(this);
            return name;
        }

        /// <summary>
        /// Used by subclasses, which set channelReader themselves and do not start an incremental
        /// read.
        /// </summary>
        protected QualeliaFileSplitterChannel()
        {
            channelReader = null;
            curReadPos = 0;
        }
        
        protected QualeliaFileSplitterChannel(QualeliaChannelReader channelReader)
        {
            this.channelReader = channelReader;
            // Starts the incremental read at construction with the TIME base, so the time step and
            // offset are known before any data is read.
            channelReader.InitIncrementalRead(XBaseType.TIME, out xBase, out xOffset);
            curReadPos = 0;
        }

        protected double GetInfoFieldAsDouble(string infoName)
        {
            double doubleValue;
            string stringValue = null;
            // Parses with invariant culture and NumberStyles.Float: "1.5" gives 1.5 and "1e3"
            // gives 1000, but "1,5" fails. A missing key or a failed parse returns 0, which cannot
            // be told apart from a stored 0.
            if (channelReader.InfoFields.TryGetValue(infoName, out stringValue)
                && double.TryParse(stringValue, System.Globalization.NumberStyles.Float,
                                   System.Globalization.CultureInfo.InvariantCulture, out doubleValue))
            {
                GC.KeepAlive(this);
                return doubleValue;
            }
            return (double)0;
        }

        bool IsExcludedHeaderItem(string key)
        {
            // The array is rebuilt on every call. Matching is by prefix on the lowercased key, so
            // "Name" and "NameX" are both excluded.
            string[] excludedPrefixes = new string[]{
                "beginchannel","$pda_typ","xoffset","vector","group","hidden",
                "digchannel","lengthbased","$pda_tbase","$pda_ltyp","channel_offset",
                "name","$pda_camera",
                "timedata","lengthdata","freqdata","invlengthdata",
                "timebase","lengthbase","freqbase","invlengthbase",
                "timeoffset","lengthoffset","freqoffset","invlengthoffset",
                "$ibaanalyzer_"
                };
            key = key.ToLower();
            foreach (string prefix in excludedPrefixes)
            {
                if (key.StartsWith(prefix))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
    }
}
