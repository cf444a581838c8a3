/*
 * Holds the orbit view's five print colors and a transparency flag, each stored per view mode. The
 * constructor fills them from the mode's profiler under "Printing" with built-in defaults.
 * LoadFromXml starts from those values and overrides them from a "Printing" element, and there are
 * matching writers for the profiler and XML. The list order Background, Foreground, Chart, Grid,
 * Marker fixes the indexes 0 to 4 that every accessor and loader uses.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.Utilities.Interfaces;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    internal class PrintSettings : PrintColorSettings
    {
        private const string section = "Printing";
        private readonly OrbitView.ViewMode mode;

        public PrintSettings(OrbitView.ViewMode mode)
        {
            this.mode = mode;
            this.LoadFromRegistry();
        }

        /// <summary>
        /// Replaces the whole list and marks it as defaults. The add order defines the indexes. The
        /// "transparancy" key is spelled the same here, in both save methods and in LoadFromXml,
        /// and must stay that way for values to round-trip.
        /// </summary>
        public void LoadFromRegistry()
        {
            this.defaults = true;
            this.printColors = new List<PrintColor>();
            IProfiler profiler = OrbitViewPlugin.GetProfiler(this.mode);
            this.printColors.Add(new PrintColor(Properties.Resources.Background, ColorPurpose.Background,
                profiler.ReadProfileColor("Printing", "Background", Color.White)));
            this.printColors.Add(new PrintColor(Properties.Resources.Foreground, ColorPurpose.Foreground,
                profiler.ReadProfileColor("Printing", "Foreground", Color.Black)));
            this.printColors.Add(new PrintColor(Properties.Resources.Chart, ColorPurpose.Chart,
                profiler.ReadProfileColor("Printing", "Chart", Color.White)));
            this.printColors.Add(new PrintColor(Properties.Resources.Grid, ColorPurpose.Grid,
                profiler.ReadProfileColor("Printing", "Grid", Color.LightGray)));
            this.printColors.Add(new PrintColor(Properties.Resources.Marker, ColorPurpose.Marker,
                profiler.ReadProfileColor("Printing", "Marker", Color.FromArgb(200, 0, 0))));
            this.AllowTransparent =
                profiler.ReadProfileBool("Printing", "transparancy", false);
        }

        /// <summary>
        /// Profiler values are read first and then overridden element by element. If any step
        /// throws, the exception is swallowed: earlier assignments stay and later ones keep their
        /// profiler values. defaults is false even when nothing was read.
        /// </summary>
        public static PrintSettings LoadFromXml(XmlNode xmlIn, OrbitView.ViewMode mode)
        {
            PrintSettings printSettings = new PrintSettings(mode);
            printSettings.defaults = false;
            try
            {
                xmlIn = xmlIn["Printing"];
                printSettings.printColors[0].Color =
                    XmlHelper.LoadElementColor(xmlIn, "Background", printSettings.printColors[0].Color);
                printSettings.printColors[1].Color =
                    XmlHelper.LoadElementColor(xmlIn, "Foreground", printSettings.printColors[1].Color);
                printSettings.printColors[2].Color =
                    XmlHelper.LoadElementColor(xmlIn, "Chart", printSettings.printColors[2].Color);
                printSettings.printColors[3].Color =
                    XmlHelper.LoadElementColor(xmlIn, "Grid", printSettings.printColors[3].Color);
                printSettings.printColors[4].Color =
                    XmlHelper.LoadElementColor(xmlIn, "Marker", printSettings.printColors[4].Color);
                printSettings.AllowTransparent =
                    XmlHelper.LoadElementBool(xmlIn, "transparancy", printSettings.AllowTransparent);
            }
            catch
            {
            }

            return printSettings;
        }

        /// <summary>
        /// The key names mirror LoadFromRegistry exactly, so a save followed by a load restores the
        /// same values.
        /// </summary>
        public override void SaveToRegistry()
        {
            IProfiler profiler = OrbitViewPlugin.GetProfiler(this.mode);
            profiler.WriteProfileColor("Printing", "Background", this.BackColor);
            profiler.WriteProfileColor("Printing", "Foreground", this.ForeColor);
            profiler.WriteProfileColor("Printing", "Chart", this.ChartColor);
            profiler.WriteProfileColor("Printing", "Grid", this.GridColor);
            profiler.WriteProfileColor("Printing", "Marker", this.MarkerColor);
            profiler.WriteProfileBool("Printing", "transparancy", this.AllowTransparent);
        }

        /// <summary>
        /// Writes one "Printing" element whose child names match what LoadFromXml reads back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Printing");
            XmlHelper.AddElement(xmlOut, "Background", this.BackColor);
            XmlHelper.AddElement(xmlOut, "Foreground", this.ForeColor);
            XmlHelper.AddElement(xmlOut, "Chart", this.ChartColor);
            XmlHelper.AddElement(xmlOut, "Grid", this.GridColor);
            XmlHelper.AddElement(xmlOut, "Marker", this.MarkerColor);
            XmlHelper.AddElement(xmlOut, "transparancy", this.AllowTransparent);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Index 0 is only Background because of the add order in LoadFromRegistry.
        /// </summary>
        public Color BackColor
        {
            get { return this.printColors[0].Color; }
        }

        public Color ForeColor
        {
            get { return this.printColors[1].Color; }
        }

        public Color ChartColor
        {
            get { return this.printColors[2].Color; }
        }

        public Color GridColor
        {
            get { return this.printColors[3].Color; }
        }

        public Color MarkerColor
        {
            get { return this.printColors[4].Color; }
        }

        public override bool SupportTransparency
        {
            get { return true; }
        }

        /// <summary>
        /// The constructor first reads the profiler for the same mode, and CloneHelp is then
        /// applied to that new instance.
        /// </summary>
        public PrintSettings Clone()
        {
            PrintSettings printSettings = new PrintSettings(this.mode);
            this.CloneHelp(printSettings);
            return printSettings;
        }
    }
}
