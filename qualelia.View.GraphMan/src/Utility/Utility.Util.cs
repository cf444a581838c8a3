/*
 * Gives graph code shared helpers: binary and text forms of gradient color blends, reading and
 * writing channel references in XML, a clamped double-to-int cast, and deep cloning.
 * ColorBlendConverter writes each stop as an invariant-culture position followed by an 8-digit hex
 * ARGB color, and reads that form back. The channel helpers write and read the same element
 * layout, a named element holding a Channel child with Id and Invalid attributes.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;

namespace qualelia.View.GraphMan.Utility
{
    [Serializable()]
    class SerializableColorBlend : ISerializable
    {
        public ColorBlend Blend;

        public SerializableColorBlend()
        {
            this.Blend = new ColorBlend();
        }

        /// <summary>
        /// Deserialization constructor; the blend is sized from the stored positions array, and the
        /// colors array is expected to have the same length.
        /// </summary>
        private SerializableColorBlend(SerializationInfo info, StreamingContext context)
        {
            float[] positions = (float[])info.GetValue("Positions", typeof(float[]));
            Color[] colors = (Color[])info.GetValue("Colors", typeof(Color[]));

            Blend = new ColorBlend(positions.Length);
            Blend.Positions = positions;
            Blend.Colors = colors;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Positions", Blend.Positions);
            info.AddValue("Colors", Blend.Colors);
        }
    }

    public static class Util
    {
        public static qualelia.Utilities.Interfaces.IProfiler profiler = qualelia.Utility.AppProfiler.CreateProfiler("");

        public const int MillisecondToMicrosecond = 1000;
        public static string InvalidId = "~invalid~";
        public static string UnusedId = "~unused~";
        public static string VisibleId = "~visible~";
        public static string InvisibleId = "~invisible~";
        public static Image InvalidIdImage => Icons.Gui.Standard.Images.Warning(16);
        public static string InvalidIdDisplayText => Properties.Resources.undefined;

        /// <summary>
        /// The in-use flag follows from the id: only InvalidId is written as Invalid="1".
        /// </summary>
        public static void SaveChannel(XmlWriter xmlOut, string name, string id)
        {
            Util.SaveChannel(xmlOut, name, id, id != Util.InvalidId);
        }
        public static void SaveChannel(XmlWriter xmlOut, string name, string id, bool bInUse)
        {
            // For example, name "Src" with id "a1" in use gives <Src><Channel Id="a1"
            // Invalid="0"/></Src>.
            xmlOut.WriteStartElement(name);
            xmlOut.WriteStartElement("Channel");
            xmlOut.WriteAttributeString("Id", id);
            xmlOut.WriteAttributeString("Invalid", bInUse ? "0" : "1");
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// When the named element or its Channel child is missing, id keeps the value the caller
        /// passed in.
        /// </summary>
        public static void LoadChannel(XmlNode node, string name, ref string id)
        {
            var chan = node[name];
            if (chan == null) return;
            XmlElement data = chan["Channel"];
            if (data == null) return;
            id = data.GetAttribute("Id");
        }
        public static void LoadChannel(XmlNode node, string name, ref string id, ref bool bInUse)
        {
            var chan = node[name];
            if (chan == null) return;
            XmlElement data = chan["Channel"];
            if (data == null) return;
            id = data.GetAttribute("Id");
            // Any Invalid value other than "1", including an absent attribute, counts as in use.
            bInUse = data.GetAttribute("Invalid") != "1";
        }


        /// <summary>
        /// Clamps out-of-range values to the int limits before casting, e.g. 3e9 gives
        /// Int32.MaxValue; in-range values truncate toward zero, so -2.7 gives -2.
        /// </summary>
        public static int SafeDoubleToIntCast(double val)
        {
            if (val > Int32.MaxValue) return Int32.MaxValue;
            if (val < Int32.MinValue) return Int32.MinValue;
            return (int)val;
        }
    }


    public static class CloneHelper
    {
        static readonly BinaryFormatter bf = new BinaryFormatter();
        /// <summary>
        /// Makes a deep copy by serializing the object graph into memory and deserializing it, so
        /// every object reached must be serializable. All calls share one static formatter.
        /// </summary>
        public static object Clone(object val)
        {
            MemoryStream ms = new MemoryStream();
            ms.Seek(0, SeekOrigin.Begin);
            bf.Serialize(ms, val);
            ms.Seek(0, SeekOrigin.Begin);
            return bf.Deserialize(ms);
        }
    }

    class ColorBlendConverter
    {
        static readonly NumberFormatInfo ni = CultureInfo.InvariantCulture.NumberFormat;

        public static string ConvertToString(ColorBlend blend)
        {
            StringBuilder result = new StringBuilder();

            for (int i = 0; i < blend.Positions.Length; i++)
            {
                Color c = blend.Colors[i];
                // Each stop adds "position;color;", e.g. position 0.5 with opaque red gives
                // "0.5;FFFF0000;"; the invariant culture keeps '.' as the decimal separator.
                result.AppendFormat("{0};{1};", blend.Positions[i].ToString(ni), c.ToArgb().ToString("X8"));
            }

            return result.ToString();
        }

        public static ColorBlend ConvertFromString(string s)
        {
            if (String.IsNullOrEmpty(s))
                return new ColorBlend();

            string[] tokens = s.Split(';');
            // The trailing ';' produces an empty last token, and integer division drops it, e.g.
            // "0;FF000000;1;FFFFFFFF;" splits into 5 tokens and gives 2 stops.
            int length = tokens.Length / 2;
            ColorBlend result = new ColorBlend(length);

            for (int i = 0; i < length; i++)
            {
                float pos = float.Parse(tokens[i * 2], ni);
                // Positions above 1 are read as thousandths, e.g. 500 becomes 0.5.
                if (pos > 1) // legacy
                    pos = pos / 1000.0f;
                // Parsing as hex lets values with the high bit set, such as "FFFF0000", give the
                // negative int that FromArgb expects.
                Color col = Color.FromArgb(int.Parse(tokens[i * 2 + 1], NumberStyles.HexNumber));

                result.Positions[i] = pos;
                result.Colors[i] = col;
            }

            return result;
        }

    }
}
