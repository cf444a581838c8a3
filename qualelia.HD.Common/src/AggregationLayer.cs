/*
 * Holds a duration as a tick count (Tb) and compares it by value. It also formats the duration as
 * text and writes it to or reads it from XML as a single Tb element. Equals and GetHashCode both
 * use Tb alone, so layers with the same ticks behave as one key in sets and dictionaries.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common
{
    [DataContract]
    public class AggregationLayer : IEquatable<AggregationLayer>
    {
        [DataMember]
        public long Tb { get; set; }

        public AggregationLayer(long tb)
        {
            Tb = tb;
        }

        public string DisplayString
        {
            get
            {
                TimeSpan tb = TimeSpan.FromTicks(Tb);
                string days = "";
                // Whole days are shown as a count plus the resource word, and "hh" then shows only
                // the hours within the day. The clock part is dropped when nothing is left over:
                // exactly 2 days gives "2 <days> " with a trailing space, and 1 day 2 h 3.5 s
                // gives "1 <days> 02:00:03.500".
                if (tb.Days > 0)
                {
                    days = tb.Days.ToString() + " " + Properties.Resources.DurationDays + " ";
                    if (tb.Ticks == TimeSpan.FromDays(tb.Days).Ticks)
                    {
                        //no need to show time part
                        return days;
                    }
                }

                return days + tb.ToString(@"hh\:mm\:ss\.fff");
            }
        }

        public override string ToString()
        {
            return DisplayString;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AggregationLayer);
        }

        public bool Equals(AggregationLayer other)
        {
            if (other == null)
                return false;
            return Tb == other.Tb;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Tb", Tb);
        }

        public static AggregationLayer LoadFromXml(XmlNode xmlIn)
        {
            // A missing Tb element gives a zero-tick layer, and text that is not an integer makes
            // long.Parse throw.
            long tb = XmlHelper.LoadElementLong(xmlIn, "Tb", 0);
            return new AggregationLayer(tb);
        }

        public override int GetHashCode()
        {
            return Tb.GetHashCode();
        }
    }
}
