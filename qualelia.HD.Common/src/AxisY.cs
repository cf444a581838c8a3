using System.Globalization;
using System.Xml;

namespace qualelia.HD.Common.GraphConfig
{
    /// <summary>
    /// The Y axis settings a trend signal of an event carries: manual scale, tick layout and
    /// display flags. Stored as XML, or as a ';'-separated string in an info field.
    /// </summary>
    public class AxisY
    {
        public bool ManualScale;
        public double ManualMin;
        public double ManualMax = 100;
        public bool UseLayout;
        public double LayoutStart;
        public double LayoutMajorStep = 10;
        public int LayoutMinorNr;
        public bool LayoutMinorLines;
        public bool ShowUnit = true;
        public bool Flipped;
        public bool Logarithmic;

        public AxisY Clone() => (AxisY)MemberwiseClone();

        private static string F(double d) => d.ToString("R", CultureInfo.InvariantCulture);
        private static double D(string s, double def) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : def;
        private static bool B(string s, bool def) => s == "1" ? true : s == "0" ? false : def;
        private static string B(bool b) => b ? "1" : "0";

        public string SaveToString() => string.Join(";", B(ManualScale), F(ManualMin), F(ManualMax), B(UseLayout), F(LayoutStart),
            F(LayoutMajorStep), LayoutMinorNr.ToString(CultureInfo.InvariantCulture), B(LayoutMinorLines), B(ShowUnit), B(Flipped), B(Logarithmic));

        /// <summary>
        /// Missing or unreadable parts keep their defaults.
        /// </summary>
        public static AxisY LoadFromString(string text)
        {
            var a = new AxisY();
            string[] p = (text ?? "").Split(';');
            string P(int i) => i < p.Length ? p[i] : null;
            a.ManualScale = B(P(0), a.ManualScale);
            a.ManualMin = D(P(1), a.ManualMin);
            a.ManualMax = D(P(2), a.ManualMax);
            a.UseLayout = B(P(3), a.UseLayout);
            a.LayoutStart = D(P(4), a.LayoutStart);
            a.LayoutMajorStep = D(P(5), a.LayoutMajorStep);
            a.LayoutMinorNr = (int)D(P(6), a.LayoutMinorNr);
            a.LayoutMinorLines = B(P(7), a.LayoutMinorLines);
            a.ShowUnit = B(P(8), a.ShowUnit);
            a.Flipped = B(P(9), a.Flipped);
            a.Logarithmic = B(P(10), a.Logarithmic);
            return a;
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("AxisY");
            xmlOut.WriteString(SaveToString());
            if (outerTag) xmlOut.WriteEndElement();
        }

        public static AxisY LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn?["AxisY"];
            return LoadFromString(xmlIn?.InnerText);
        }
    }
}
