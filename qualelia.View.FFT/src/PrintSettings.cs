/*
 * Keeps the four print colors and a transparency flag for the FFT view, per view mode. The colors
 * can be loaded from and saved to the main profile under the "Printing" section, or to and from an
 * XML element with the same name. The list order is fixed: 0 Background, 1 Foreground, 2 Chart, 3
 * Grid. LoadFromXml, the color getters and the save methods all rely on that order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;

using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.Utilities.Interfaces;
using qualelia.Utilities.Forms;
using qualelia.Client.View;
using qualelia.Logging;

using Resources = qualelia.View.FFT.Properties.Resources;

namespace qualelia.View.FFT
{
    public class PrintSettings : PrintColorSettings
    {
        /// <summary>
        /// This name is used both as the profile section and as the XML element name.
        /// </summary>
        private const string section = "Printing";
        private readonly FFTView.ViewMode mode;

        public PrintSettings(FFTView.ViewMode mode)
        {
            this.mode = mode;
            // The profile values are loaded first, so they act as the fallbacks for LoadFromXml.
            LoadFromRegistry();
        }

        public void LoadFromRegistry()
        {
            // The loaded values count as defaults until LoadFromXml or Clone changes this flag.
            defaults = true;
            printColors = new List<PrintColor>();
            IProfiler profile = ViewPlugin.GetMainProfile(mode);
            printColors.Add(new PrintColor(Resources.Background, ColorPurpose.ViewBackColor, profile.ReadProfileColor(section, "Background", Color.White)));
            printColors.Add(new PrintColor(Resources.Foreground, ColorPurpose.ViewForeColor, profile.ReadProfileColor(section, "Foreground", Color.Black)));
            printColors.Add(new PrintColor(Resources.Chart, ColorPurpose.TrendChartBackColor, profile.ReadProfileColor(section, "Chart", Color.White)));
            printColors.Add(new PrintColor(Resources.Grid, ColorPurpose.TrendChartGridColor, profile.ReadProfileColor(section, "Grid", Color.LightGray)));
            // The key "transparancy" is spelled this way in every reader and writer. If it is
            // changed in only one place, stored values will no longer be found.
            AllowTransparent = profile.ReadProfileBool(section, "transparancy", false);
        }

        public static PrintSettings LoadFromXml(FFTView.ViewMode mode, XmlNode xmlIn)
        {
            PrintSettings settings = new PrintSettings(mode);
            // An XML-loaded instance is never marked as defaults, even if some elements fall back
            // to profile values.
            settings.defaults = false;
            try
            {
                // If the section is missing, or a read throws, the exception is logged and the
                // settings are still returned. Every value not yet overwritten keeps its profile
                // value.
                xmlIn = xmlIn[section];

                settings.printColors[0].Color = View.Utility.XmlHelper.LoadElementColor(xmlIn, "Background", settings.printColors[0].Color);
                settings.printColors[1].Color = View.Utility.XmlHelper.LoadElementColor(xmlIn, "Foreground", settings.printColors[1].Color);
                settings.printColors[2].Color = View.Utility.XmlHelper.LoadElementColor(xmlIn, "Chart", settings.printColors[2].Color);
                settings.printColors[3].Color = View.Utility.XmlHelper.LoadElementColor(xmlIn, "Grid", settings.printColors[3].Color);
                settings.AllowTransparent = View.Utility.XmlHelper.LoadElementBool(xmlIn, "transparancy", settings.AllowTransparent);
            }
            catch (Exception x)
            {
                garroVik.DebugFormat(x.StackTrace);
            }
            return settings;
        }

        /// <summary>
        /// Writes the same keys that LoadFromRegistry reads, so the next instance built for this
        /// mode picks these values up.
        /// </summary>
        public override void SaveToRegistry()
        {
            IProfiler profile = ViewPlugin.GetMainProfile(mode);
            profile.WriteProfileColor(section, "Background", BackColor);
            profile.WriteProfileColor(section, "Foreground", ForeColor);
            profile.WriteProfileColor(section, "Chart", ChartColor);
            profile.WriteProfileColor(section, "Grid", GridColor);
            profile.WriteProfileBool(section, "transparancy", AllowTransparent);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);
            View.Utility.XmlHelper.AddElement(xmlOut, "Background", BackColor);
            View.Utility.XmlHelper.AddElement(xmlOut, "Foreground", ForeColor);
            View.Utility.XmlHelper.AddElement(xmlOut, "Chart", ChartColor);
            View.Utility.XmlHelper.AddElement(xmlOut, "Grid", GridColor);
            View.Utility.XmlHelper.AddElement(xmlOut, "transparancy", AllowTransparent);
            xmlOut.WriteEndElement();
        }

        public Color BackColor
        {
            get { return printColors[0].Color; }
        }

        public Color ForeColor
        {
            get { return printColors[1].Color; }
        }

        public Color ChartColor
        {
            get { return printColors[2].Color; }
        }

        public Color GridColor
        {
            get { return printColors[3].Color; }
        }

        /// <summary>
        /// This always reports true, so transparency can be offered for this view whatever
        /// AllowTransparent is set to.
        /// </summary>
        public override bool SupportTransparency
        {
            get { return true; }
        }

        public PrintSettings Clone()
        {
            // The constructor reads the profile first. Its colors are then cleared and replaced by
            // new PrintColor objects with this instance's values. Because these objects are new,
            // changing a color on the clone does not change the original.
            PrintSettings newSettings = new PrintSettings(mode);
            newSettings.defaults = this.defaults;
            newSettings.AllowTransparent = this.AllowTransparent;
            newSettings.printColors.Clear();
            foreach (PrintColor col in printColors)
            {
                newSettings.printColors.Add(new PrintColor(col.Description, col.Purpose, col.Color));
            }

            return newSettings;
        }
    }
}
