/*
 * Holds the appearance settings of a chart view: four scaled fonts, five base colors, three color
 * pools and a transparency flag, plus a static toolbar image list shared by all instances.
 * Instances come only from LoadFromRegistry, LoadFromXml or Clone, since the constructor is not
 * public. LoadFromRegistry also fixes the profile section that SaveToRegistry later writes to.
 * Registry and XML each use matching key or element names on their read and write sides, so a name
 * changed on one side must change on the other. ApplyPrintSettings rewrites colors in place, so
 * applying it to a Clone leaves the original pools intact.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Utility;
using Icons.Gui.Standard;
using Icons.Gui.All;
using XmlHelper = qualelia.View.Utility.XmlHelper;

namespace qualelia.View.FFT
{
    public class ResourceSettings : MainRegistrySettings, IDisposable
    {
        #region fields
        /// <summary>
        /// Base name of the registry section, and the name of the XML element that all settings are
        /// stored under.
        /// </summary>
        const string SECTION = "Resources";
        /// <summary>
        /// Shared by every instance and filled once by the static constructor. An image's index is
        /// its position in the add order.
        /// </summary>
        public static ImageList ToolbarImages;

        /// <summary>
        /// Sixteen default colors. Its length fixes the size of the pools loaded from the registry.
        /// </summary>
        private static readonly Color[] DefaultColorPool;
        /// <summary>
        /// Profile section used by SaveToRegistry. LoadFromRegistry sets it and Clone copies it;
        /// otherwise it stays null.
        /// </summary>
        private string section;

        public ScaledFont scaledFontAxis = new ScaledFont(new Font("Arial", 8f));
        public ScaledFont scaledFontLegend = new ScaledFont(new Font("Arial", 8f));
        public ScaledFont scaledFontLabel = new ScaledFont(new Font("Arial", 8f, FontStyle.Regular));
        public ScaledFont scaledFontTimeParameters = new ScaledFont(new Font("Arial", 8f));

        public Color backColor;
        public Color foreColor;
        public Color chartColor;
        public Color gridColor;
        public Color markerColor;

        /// <summary>
        /// Color pools. The marker and band pools default to the main defaults in reverse order.
        /// </summary>
        public Color[] colorPool;
        public Color[] colorPoolMarkers;
        public Color[] colorPoolBands;

        /// <summary>
        /// Set to true by the constructor. ApplyPrintSettings copies it from the print settings.
        /// </summary>
        public bool allowTransparant;
        #endregion

        #region constructor

        static ResourceSettings()
        {
            DefaultColorPool = new Color[]
                                   {
                                       Color.FromArgb(unchecked((int)0xFF5555FF)),
                                       Color.FromArgb(unchecked((int)0xFFFF5555)),
                                       Color.FromArgb(unchecked((int)0xFF55FF55)),
                                       Color.FromArgb(unchecked((int)0xFFAA5500)),
                                       Color.FromArgb(unchecked((int)0xFF0000AA)),
                                       Color.FromArgb(unchecked((int)0xFF00AA00)),
                                       Color.FromArgb(unchecked((int)0xFF00AAAA)),
                                       Color.FromArgb(unchecked((int)0xFFAA0000)),
                                       Color.FromArgb(unchecked((int)0xFFAA00AA)),
                                       Color.FromArgb(unchecked((int)0xFF708090)),
                                       Color.FromArgb(unchecked((int)0xFF55FFFF)),
                                       Color.FromArgb(unchecked((int)0xFFFF55FF)),
                                       Color.FromArgb(unchecked((int)0xFFFFB6C1)),
                                       Color.FromArgb(unchecked((int)0xFFDA9B20)),
                                       Color.FromArgb(unchecked((int)0xFF8B008B)),
                                       Color.FromArgb(unchecked((int)0xFF808000))
                                   };

            // Built once per process in the static constructor.
            ToolbarImages = new ImageList();
            ToolbarImages.TransparentColor = Color.Magenta;
            ToolbarImages.ColorDepth = ColorDepth.Depth32Bit;
            // Every added image is shown at 24 by 24, including autoscale_16 and the Visible(16)
            // icon.
            ToolbarImages.ImageSize = new Size(24, 24);

            // Order matters, because inserting or removing an image shifts the index of every
            // image after it. autoscale_16 is added twice, at indices 5 and 17.
            ToolbarImages.Images.Add(Icons.Gui.All.Images.AxisGrabAxisMove(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.ZoomOut(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.ZoomOutAll(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.Waterfall(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.ZoomIn(24));
            ToolbarImages.Images.Add(qualelia.View.Utility.Properties.Resources.autoscale_16);
            ToolbarImages.Images.Add(Icons.Gui.Standard.Images.Delete(24));
            ToolbarImages.Images.Add(Properties.Resources.singlespectrum1);
            ToolbarImages.Images.Add(Icons.Gui.All.Images.Contour(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.PieChart(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.AxisY(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.StartPlayOutline(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.PauseOutline(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.Parallel(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.ChangeReplace(24));
            ToolbarImages.Images.Add(qualelia.View.Utility.Properties.Resources.stack_icon_24);
            ToolbarImages.Images.Add(Icons.Gui.All.Images.OrderSpectrum(24));
            ToolbarImages.Images.Add(qualelia.View.Utility.Properties.Resources.autoscale_16);
            ToolbarImages.Images.Add(Icons.Gui.Standard.Images.Visible(16));
        }

        /// <summary>
        /// Not public, so instances are built only by the load methods and Clone. Colors, pools and
        /// section stay unset until those fill them.
        /// </summary>
        ResourceSettings(FFTView.ViewMode mode)
            : base(mode)
        {
            this.allowTransparant = true;
        }

        /// <summary>
        /// Copies colors, pools and fonts so the clone can be changed without touching this
        /// instance. The pool arrays are cloned, and because Color is a struct the copies are
        /// independent. allowTransparant is not copied, so the clone starts with the constructor's
        /// true.
        /// </summary>
        public ResourceSettings Clone()
        {
            return new ResourceSettings(Mode)
            {
                section = this.section,
                backColor = this.backColor,
                foreColor = this.foreColor,
                chartColor = this.chartColor,
                gridColor = this.gridColor,
                markerColor = this.markerColor,

                colorPool = (Color[])this.colorPool.Clone(),
                colorPoolMarkers = (Color[])this.colorPoolMarkers.Clone(),
                colorPoolBands = (Color[])this.colorPoolBands.Clone(),

                scaledFontAxis = this.scaledFontAxis.Clone(),
                scaledFontLegend = this.scaledFontLegend.Clone(),
                scaledFontLabel = this.scaledFontLabel.Clone(),
                scaledFontTimeParameters = this.scaledFontTimeParameters.Clone(),
            };
        }

        /// <summary>
        /// backColor is assigned before the pool loops because each pool color is adjusted against
        /// the new background by PrintHelper.EnsureVisibility. markerColor is left unchanged. The
        /// arrays are changed in place, so any holder of the same arrays sees the change.
        /// </summary>
        public void ApplyPrintSettings(PrintSettings s)
        {
            this.backColor = s.BackColor;
            this.foreColor = s.ForeColor;
            this.chartColor = s.ChartColor;
            this.gridColor = s.GridColor;

            for (int i=0; i<colorPool.Length; i++)
                colorPool[i] = PrintHelper.EnsureVisibility(colorPool[i], backColor);
            for (int i=0; i<colorPoolMarkers.Length; i++)
                colorPoolMarkers[i] = PrintHelper.EnsureVisibility(colorPoolMarkers[i], backColor);
            for (int i = 0; i < colorPoolBands.Length; i++)
                colorPoolBands[i] = PrintHelper.EnsureVisibility(colorPoolBands[i], backColor);

            this.allowTransparant = s.AllowTransparent;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the underlying Font of each ScaledFont. After this the fonts cannot be used for
        /// drawing.
        /// </summary>
        public void Dispose()
        {
            scaledFontAxis.InternalFont.Dispose();
            scaledFontLegend.InternalFont.Dispose();
            scaledFontLabel.InternalFont.Dispose();
            scaledFontTimeParameters.InternalFont.Dispose();
        }

        #endregion

        #region members

        /// <summary>
        /// Compares the five base colors and each pool entry by index, looping over this instance's
        /// pool lengths. Once a difference is found, &amp;&amp; skips all remaining comparisons.
        /// </summary>
        public bool ColorsEqual(ResourceSettings s)
        {
            bool result = true;
            result = result && this.backColor == s.backColor;
            result = result && this.foreColor == s.foreColor;
            result = result && this.chartColor == s.chartColor;
            result = result && this.gridColor == s.gridColor;
            result = result && this.markerColor == s.markerColor;

            for (int i = 0; i < colorPool.Length; i++)
                result = result && this.colorPool[i] == s.colorPool[i];

            for (int i=0; i<colorPoolMarkers.Length; i++)
                result = result && this.colorPoolMarkers[i] == s.colorPoolMarkers[i];

            for (int i = 0; i < colorPoolBands.Length; i++)
                result = result && this.colorPoolBands[i] == s.colorPoolBands[i];

            return result;
        }

        /// <summary>
        /// Value comparison kept apart from Equals. It returns false for null, otherwise true only
        /// when the colors, the transparency flag and each font's ActualFont all match. The section
        /// is not compared.
        /// </summary>
        public bool EqualsNotOverride(ResourceSettings s)
        {
            if (s == null) return false;

            if (!this.ColorsEqual(s))
                return false;

            if (this.allowTransparant != s.allowTransparant)
                return false;

            if (!this.scaledFontAxis.ActualFont.Equals(s.scaledFontAxis.ActualFont))
                return false;

            if (!this.scaledFontLegend.ActualFont.Equals(s.scaledFontLegend.ActualFont))
                return false;

            if (!this.scaledFontLabel.ActualFont.Equals(s.scaledFontLabel.ActualFont))
                return false;

            if (!this.scaledFontTimeParameters.ActualFont.Equals(s.scaledFontTimeParameters.ActualFont))
                return false;

            return true;
        }

        /// <summary>
        /// plrHost selects a separate section, Resources_plr, with dark defaults such as a black
        /// background and white text, so the two hosts keep independent settings.
        /// </summary>
        public static ResourceSettings LoadFromRegistry(FFTView.ViewMode mode, bool plrHost)
        {
            qualelia.Utilities.Interfaces.IProfiler profile = ViewPlugin.GetMainProfile(mode);
            ResourceSettings s = new ResourceSettings(mode);

            s.section = plrHost ? SECTION + "_plr" : SECTION;

            // The last argument of each read is the default passed to the profile reader.
            s.backColor = profile.ReadProfileColor(s.section, "backColor", plrHost ? Color.Black : SystemColors.Control);
            s.foreColor = profile.ReadProfileColor(s.section, "foreColor", plrHost ? Color.White : Color.Black);
            s.chartColor = profile.ReadProfileColor(s.section, "chartColor", plrHost ? Color.FromArgb(0x26, 0x26, 0x26) : Color.White);
            s.gridColor = profile.ReadProfileColor(s.section, "gridColor", plrHost ? Color.DarkGray : Color.LightGray);
            s.markerColor = profile.ReadProfileColor(s.section, "markerColor", Color.FromArgb(235, 0, 0));

            s.scaledFontAxis.LoadFromRegistry(profile, s.section, "font");
            s.scaledFontTimeParameters.LoadFromRegistry(profile, s.section, "fontTimeParameters");
            s.scaledFontLegend.LoadFromRegistry(profile, s.section, "fontLegend");
            s.scaledFontLabel.LoadFromRegistry(profile, s.section, "fontLabel");

            // Pool sizes come from DefaultColorPool's sixteen entries. The two-digit format gives
            // the keys color_00 to color_15.
            s.colorPool = new Color[DefaultColorPool.Length];
            for (int i = 0; i < s.colorPool.Length; i++)
                s.colorPool[i] = profile.ReadProfileColor(s.section, "color_" + i.ToString("00"), DefaultColorPool[i]);

            s.colorPoolMarkers = new Color[DefaultColorPool.Length];
            // Marker defaults run the default pool backwards: index 0 takes the last default and
            // index 15 the first.
            for (int i = 0; i < s.colorPoolMarkers.Length; i++)
                s.colorPoolMarkers[i] = profile.ReadProfileColor(s.section, "colorMarkers_" + i.ToString("00"), DefaultColorPool[s.colorPoolMarkers.Length - i - 1]);

            s.colorPoolBands = new Color[DefaultColorPool.Length];
            // Band defaults use the same reversed order as the marker defaults.
            for (int i = 0; i < s.colorPoolBands.Length; i++)
                s.colorPoolBands[i] = profile.ReadProfileColor(s.section, "colorBands_" + i.ToString("00"), DefaultColorPool[s.colorPoolBands.Length - i - 1]);

            return s;
        }
        
        /// <summary>
        /// Writes to the section chosen at load time, under the same key names LoadFromRegistry
        /// reads. LoadFromRegistry does not read the version entry, and allowTransparant is not
        /// saved.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler.WriteProfileInt(section, "version",              1);
            Profiler.WriteProfileColor(section, "backColor",          this.backColor);
            Profiler.WriteProfileColor(section, "foreColor",          this.foreColor);
            Profiler.WriteProfileColor(section, "chartColor",         this.chartColor);
            Profiler.WriteProfileColor(section, "gridColor",          this.gridColor);
            Profiler.WriteProfileColor(section, "markerColor",        this.markerColor);

            this.scaledFontAxis.SaveToRegistry(Profiler, section, "font");
            this.scaledFontTimeParameters.SaveToRegistry(Profiler, section, "fontTimeParameters");
            this.scaledFontLegend.SaveToRegistry(Profiler, section, "fontLegend");
            this.scaledFontLabel.SaveToRegistry(Profiler, section, "fontLabel");

            for (int i = 0; i < colorPool.Length; i++)
                Profiler.WriteProfileColor(section, "color_" + i.ToString("00"), colorPool[i]);

            for (int i = 0; i < colorPoolMarkers.Length; i++)
                Profiler.WriteProfileColor(section, "colorMarkers_" + i.ToString("00"), colorPoolMarkers[i]);

            for (int i = 0; i < colorPoolBands.Length; i++)
                Profiler.WriteProfileColor(section, "colorBands_" + i.ToString("00"), colorPoolBands[i]);
        }

        /// <summary>
        /// Reads the Resources child of xmlIn. If that child is missing, sOld itself is returned,
        /// not a copy. Otherwise each base color missing from the XML falls back to sOld's, and
        /// each pool is brought to sOld's pool length.
        /// </summary>
        public static ResourceSettings LoadFromXml(FFTView.ViewMode mode, XmlNode xmlIn, ResourceSettings sOld)
        {
            xmlIn = xmlIn[SECTION];
            ResourceSettings res;

            if (xmlIn != null)
            {
                // A new instance, so sOld is left unchanged.
                res = new ResourceSettings(mode);
                
                res.backColor = XmlHelper.LoadElementColor(xmlIn, "backColor", sOld.backColor);
                res.foreColor = XmlHelper.LoadElementColor(xmlIn, "foreColor", sOld.foreColor);
                res.chartColor = XmlHelper.LoadElementColor(xmlIn, "chartColor", sOld.chartColor);
                res.gridColor = XmlHelper.LoadElementColor(xmlIn, "gridColor", sOld.gridColor);
                res.markerColor = XmlHelper.LoadElementColor(xmlIn, "markerColor", sOld.markerColor);

                // Fonts are read by element name, using the same names SaveToXml writes.
                res.scaledFontAxis.LoadFromXml("font", xmlIn);
                res.scaledFontLegend.LoadFromXml("fontLegend", xmlIn);
                res.scaledFontTimeParameters.LoadFromXml("fontTimeParameters", xmlIn);
                res.scaledFontLabel.LoadFromXml("fontLabel", xmlIn);

                List<Color> colors = new List<Color>();
                // Pool entries are hexadecimal ARGB text. Int32.Parse with HexNumber reads an
                // eight-digit value with a high alpha byte as a negative int, and FromArgb turns
                // it back into the same bits.
                foreach (XmlNode colorNode in xmlIn["ColorPool"].SelectNodes("child::Color"))
                    colors.Add(Color.FromArgb(Int32.Parse(colorNode.InnerText, System.Globalization.NumberStyles.HexNumber)));
                // Padding takes default colors by index. With 3 stored colors and a 16-entry pool,
                // indices 3 to 15 get DefaultColorPool[3] to [15].
                for (int i = colors.Count; i < sOld.colorPool.Length; i++)
                    colors.Add(DefaultColorPool[i]);

                // Extra stored colors are dropped so the pool keeps sOld's length.
                if (colors.Count > sOld.colorPool.Length)
                    colors = colors.GetRange(0, sOld.colorPool.Length);
                res.colorPool = colors.ToArray();

                // Clearing is harmless because ToArray already copied the colors into
                // res.colorPool.
                colors.Clear();

                // The marker pool element is optional. When it is absent the list stays empty and
                // every entry comes from the defaults.
                XmlNode xClrPool = xmlIn.SelectSingleNode("child::ColorPoolMarkers");
                if (xClrPool != null)
                    foreach (XmlNode colorNode in xClrPool.SelectNodes("child::Color"))
                        colors.Add(Color.FromArgb(Int32.Parse(colorNode.InnerText, System.Globalization.NumberStyles.HexNumber)));

                // Padding runs the defaults backwards, matching the marker defaults in
                // LoadFromRegistry.
                for (int i = colors.Count; i < sOld.colorPoolMarkers.Length; i++)
                    colors.Add(DefaultColorPool[DefaultColorPool.Length - i - 1]);

                if (colors.Count > sOld.colorPoolMarkers.Length)
                    colors = colors.GetRange(0, sOld.colorPoolMarkers.Length);
                res.colorPoolMarkers = colors.ToArray();

                colors.Clear();

                XmlNode xClrPoolBands = xmlIn.SelectSingleNode("child::ColorPoolBands");
                if (xClrPoolBands != null)
                    foreach (XmlNode colorNode in xClrPoolBands.SelectNodes("child::Color"))
                        colors.Add(Color.FromArgb(Int32.Parse(colorNode.InnerText, System.Globalization.NumberStyles.HexNumber)));

                // Band padding also runs the defaults backwards, matching LoadFromRegistry.
                for (int i = colors.Count; i < sOld.colorPoolBands.Length; i++)
                    colors.Add(DefaultColorPool[DefaultColorPool.Length - i - 1]);

                if (colors.Count > sOld.colorPoolBands.Length)
                    colors = colors.GetRange(0, sOld.colorPoolBands.Length);
                res.colorPoolBands = colors.ToArray();
            }
            else
                res = sOld;

            return res;
        }

        /// <summary>
        /// Writes one Resources element with the child names LoadFromXml reads. allowTransparant
        /// and section are not written. The final WriteEndElement closes Resources, so every start
        /// element must stay paired with an end.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(SECTION);

            XmlHelper.AddElement(xmlOut, "backColor", this.backColor);
            XmlHelper.AddElement(xmlOut, "foreColor", this.foreColor);
            XmlHelper.AddElement(xmlOut, "chartColor", this.chartColor);
            XmlHelper.AddElement(xmlOut, "gridColor", this.gridColor);
            XmlHelper.AddElement(xmlOut, "markerColor", this.markerColor);

            scaledFontAxis.SaveToXml("font", xmlOut);
            scaledFontLegend.SaveToXml("fontLegend", xmlOut);
            scaledFontLabel.SaveToXml("fontLabel", xmlOut);
            scaledFontTimeParameters.SaveToXml("fontTimeParameters", xmlOut);

            xmlOut.WriteStartElement("ColorPool");
            for (int i = 0; i < colorPool.Length; i++)
                XmlHelper.AddElement(xmlOut, "Color", colorPool[i]);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("ColorPoolMarkers");
            for (int i = 0; i < colorPoolMarkers.Length; i++)
                XmlHelper.AddElement(xmlOut, "Color", colorPoolMarkers[i]);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("ColorPoolBands");
            for (int i = 0; i < colorPoolBands.Length; i++)
                XmlHelper.AddElement(xmlOut, "Color", colorPoolBands[i]);
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Returns the index of the pool color nearest to color, by squared distance over alpha,
        /// red, green and blue. The strict less-than keeps the first of equally near colors, and an
        /// empty pool returns 0. Example: with pool {(255,0,0,0), (255,200,0,0)} and color
        /// (255,150,0,0), the distances are 22500 and 2500, so the result is 1.
        /// </summary>
        public static int GetColorIndex(Color color, Color[] colorPool)
        {
            double smallestDistance = double.MaxValue;
            int nr = 0;
            for(int i=0; i<colorPool.Length; i++)
            {
                var c = colorPool[i];
                double distance = Math.Pow(c.A - color.A, 2) +
                                  Math.Pow(c.R - color.R, 2) + 
                                  Math.Pow(c.G - color.G, 2) + 
                                  Math.Pow(c.B - color.B, 2);
                if(distance<smallestDistance)
                {
                    smallestDistance = distance;
                    nr = i;
                }
            }
            return nr;
        }

        #endregion
    }
}
