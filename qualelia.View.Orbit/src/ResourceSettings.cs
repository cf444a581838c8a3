/*
 * Holds the colour scheme and fonts of the orbit view: background, foreground, chart, grid and
 * marker colours plus a pool of series colours. Instances are created only inside the class, by
 * LoadFromRegistry, LoadFromXml or Clone, because the constructor is private. Registry and XML
 * reads and writes use matching key and element names, so a value saved one way is read back under
 * the same name. ApplyPrintSettings overwrites the colours in place, so it is meant for a copy
 * made with Clone. A static image list supplies the toolbar icons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.Icons;

namespace qualelia.View.Orbit
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    /// <summary>
    /// Colour fields and colorPool are not set by the constructor. They hold their values only
    /// after one of the load methods or Clone has filled them.
    /// </summary>
    class ResourceSettings : RegistrySettings, IDisposable
    {
        /// <summary>
        /// Icons are added in a fixed order, so each icon's index in this list depends on the order
        /// of the Add calls below.
        /// </summary>
        public static ImageList ToolbarImages;
        
        /// <summary>
        /// Each scaled font owns a Font that Dispose releases.
        /// </summary>
        public ScaledFont scaledFontAxis = new ScaledFont(new Font("Arial", 8));
        public ScaledFont scaledFontLegend = new ScaledFont(new Font("Arial", 9));
        
        const string SECTION = "Resources";

        private string section;
        private readonly bool plrHost;

        public Color backColor;
        public Color foreColor;
        public Color chartColor;
        public Color gridColor;
        public Color markerColor;
        public Image backgroundImage;
        public bool useBackgroundimage;
        public string pathBackgroundImage;
        public Color[] colorPool;
        public bool allowTransparant;

        /// <summary>
        /// Its length sets how many series colours are read from the registry and how far an XML
        /// pool is padded.
        /// </summary>
        static readonly Color[] DefaultColorPool = new Color[] {
            Color.FromArgb(-11184641), Color.FromArgb(-43691),     Color.FromArgb(-11141291), Color.FromArgb(-5614336),
            Color.FromArgb(-16777046), Color.FromArgb(-16733696),  Color.FromArgb(-16733526), Color.FromArgb(-5636096),
            Color.FromArgb(-5635926),  Color.FromArgb(-9404272),   Color.FromArgb(-11141121), Color.FromArgb(-43521),
            Color.FromArgb(-18751),    Color.FromArgb(-2450656),   Color.FromArgb(-7667573),  Color.FromArgb(-171)
        };

        static ResourceSettings()
        {
            ToolbarImages = new ImageList();
            ToolbarImages.TransparentColor = Color.Transparent;
            ToolbarImages.ColorDepth = ColorDepth.Depth32Bit;
            ToolbarImages.ImageSize = new Size(24, 24);
            ToolbarImages.Images.Add(Icons.Gui.All.Images.PieChart(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.AxisY(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.AxisGrabAxisMove(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.ZoomOut(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.ZoomOutAll(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.StartPlayOutline(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.PauseOutline(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.Waterfall(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.Parallel(24));
            ToolbarImages.Images.Add(Icons.Gui.All.Images.Table(24));
        }

        private ResourceSettings(OrbitView.ViewMode mode, bool plrHost)
            : base(mode)
        {
            allowTransparant = true;

            backgroundImage = null;
            pathBackgroundImage = "";
            useBackgroundimage = false;

            this.plrHost = plrHost;
            // The registry section name depends on plrHost, so the two host kinds keep separate
            // stored settings.
            section = Manager.GetRegistrySection(SECTION, plrHost);
        }
        public ResourceSettings Clone()
        {
            ResourceSettings r = new ResourceSettings(Mode, plrHost);
            r.section = section;

            r.backColor = backColor;
            r.foreColor = foreColor;
            r.chartColor = chartColor;
            r.gridColor = gridColor;
            r.markerColor = markerColor;
            // The pool array is copied, not shared. ApplyPrintSettings on the clone therefore
            // leaves this instance's pool untouched.
            r.colorPool = (Color[])colorPool.Clone();

            r.scaledFontAxis = scaledFontAxis.Clone();
            r.scaledFontLegend = scaledFontLegend.Clone();

            return r;
        }
        public void ApplyPrintSettings(PrintSettings s)
        {
            // backColor is assigned before the loop because each pool colour is adjusted against
            // the new background.
            backColor = s.BackColor;
            foreColor = s.ForeColor;
            chartColor = s.ChartColor;
            gridColor = s.GridColor;
            markerColor = s.MarkerColor;
            // Rewrites the existing pool array in place.
            for (int i = 0; i < colorPool.Length; i++)
            {
                colorPool[i] = PrintHelper.EnsureVisibility(colorPool[i], backColor);
            }
            allowTransparant = s.AllowTransparent;
        }

        public void Dispose()
        {
            scaledFontAxis.InternalFont.Dispose();
            scaledFontLegend.InternalFont.Dispose();
        }

        /// <summary>
        /// Compares only the five base colours and the pool, not fonts or transparency. It walks
        /// this instance's pool length, so s.colorPool must be at least as long.
        /// </summary>
        public bool ColorsEqual(ResourceSettings s)
        {
            bool prop = true;
            prop = prop && backColor == s.backColor;
            prop = prop && foreColor == s.foreColor;
            prop = prop && chartColor == s.chartColor;
            prop = prop && gridColor == s.gridColor;
            prop = prop && markerColor == s.markerColor;
            for(int i = 0; i < colorPool.Length; i++)
            {
                prop = prop && colorPool[i] == s.colorPool[i];
            }
            return prop;
        }

        public static ResourceSettings LoadFromRegistry(OrbitView.ViewMode mode, bool plrHost)
        {
            qualelia.Utilities.Interfaces.IProfiler profiler = OrbitViewPlugin.GetProfiler(mode);
            ResourceSettings s = new ResourceSettings(mode, plrHost);
            
            // The fallbacks differ by host: plrHost gets a dark scheme (black background, white
            // text, dark grey chart), otherwise the system control colour with black text and a
            // white chart.
            s.backColor = profiler.ReadProfileColor(s.section, "backColor", plrHost ? Color.Black : SystemColors.Control);
            s.foreColor = profiler.ReadProfileColor(s.section, "foreColor", plrHost ? Color.White : Color.Black);
            s.chartColor = profiler.ReadProfileColor(s.section, "chartColor", plrHost ? Color.FromArgb(38, 38, 38) : Color.White);
            s.gridColor = profiler.ReadProfileColor(s.section, "gridColor", plrHost ? Color.DarkGray : Color.LightGray);
            s.markerColor = profiler.ReadProfileColor(s.section, "markerColor", Color.FromArgb(235, 0, 0));
            s.scaledFontAxis.LoadFromRegistry(profiler, s.section, "font");
            s.scaledFontLegend.LoadFromRegistry(profiler, s.section, "fontLegend");

            s.colorPool = new Color[DefaultColorPool.Length];
            for (int i = 0; i < s.colorPool.Length; i++)
            {
                // The "00" format gives two-digit key names; for example i = 3 reads "color_03".
                // These are the same names SaveToRegistry writes.
                s.colorPool[i] = profiler.ReadProfileColor(s.section, "color_" + i.ToString("00"), DefaultColorPool[i]);
            }

            return s;
        }
        public void SaveToRegistry()
        {
            // Writes a version value of 1 alongside the colours. LoadFromRegistry does not read
            // it.
            Profiler.WriteProfileInt(section, "version", 1);
            Profiler.WriteProfileColor(section, "backColor", backColor);
            Profiler.WriteProfileColor(section, "foreColor", foreColor);
            Profiler.WriteProfileColor(section, "chartColor", chartColor);
            Profiler.WriteProfileColor(section, "gridColor", gridColor);
            Profiler.WriteProfileColor(section, "markerColor", markerColor);
            scaledFontAxis.SaveToRegistry(Profiler, section, "font");
            scaledFontLegend.SaveToRegistry(Profiler, section, "fontLegend");

            for (int i = 0; i < colorPool.Length; i++)
            {
                Profiler.WriteProfileColor(section, "color_" + i.ToString("00"), colorPool[i]);
            }
        }
        /// <summary>
        /// Reads the child element named by SECTION. If it is absent, sOld itself is returned, not
        /// a copy. Each missing colour element falls back to the matching colour in sOld.
        /// </summary>
        public static ResourceSettings LoadFromXml(XmlNode xmlIn, OrbitView.ViewMode mode, ResourceSettings sOld)
        {
            ResourceSettings s;
            xmlIn = xmlIn[SECTION];
            if (xmlIn != null)
            {
                s = new ResourceSettings(mode, sOld.plrHost);

                s.backColor = XmlHelper.LoadElementColor(xmlIn, "backColor", sOld.backColor);
                s.foreColor = XmlHelper.LoadElementColor(xmlIn, "foreColor", sOld.foreColor);
                s.chartColor = XmlHelper.LoadElementColor(xmlIn, "chartColor", sOld.chartColor);
                s.gridColor = XmlHelper.LoadElementColor(xmlIn, "gridColor", sOld.gridColor);
                s.markerColor = XmlHelper.LoadElementColor(xmlIn, "markerColor", sOld.markerColor);
                s.scaledFontAxis.LoadFromXml("font", xmlIn); 
                s.scaledFontLegend.LoadFromXml("fontLegend", xmlIn);

                List<Color> colorPoolXml = new List<Color>();
                XmlNodeList nodes = xmlIn["ColorPool"].SelectNodes("child::Color");
                foreach (XmlNode node in nodes)
                {
                    // Each Color element's text is parsed as a hexadecimal ARGB integer. For
                    // example, "FFFF0000" gives -65536, which is opaque red.
                    colorPoolXml.Add(Color.FromArgb(Int32.Parse(node.InnerText, System.Globalization.NumberStyles.HexNumber)));
                }

                // A shorter XML pool is padded from the defaults. For example, 10 stored colours
                // against a pool of 16 take indices 10 to 15 from DefaultColorPool.
                for (int i = colorPoolXml.Count; i < sOld.colorPool.Length; i++)
                {
                    colorPoolXml.Add(DefaultColorPool[i]);
                }

                // A longer XML pool is cut to the old length, so the pool size stays the same
                // across loads.
                if (colorPoolXml.Count > sOld.colorPool.Length)
                    colorPoolXml = colorPoolXml.GetRange(0, sOld.colorPool.Length);

                s.colorPool = colorPoolXml.ToArray();
            }
            else
            {
                s = sOld;
            }
            return s;
        }
        /// <summary>
        /// Writes the structure LoadFromXml reads back: one SECTION element with the colour
        /// elements, both fonts, and a ColorPool element holding one Color element per pool entry.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(SECTION);

            XmlHelper.AddElement(xmlOut, "backColor", backColor);
            XmlHelper.AddElement(xmlOut, "foreColor", foreColor);
            XmlHelper.AddElement(xmlOut, "chartColor", chartColor);
            XmlHelper.AddElement(xmlOut, "gridColor", gridColor);
            XmlHelper.AddElement(xmlOut, "markerColor", markerColor);
            scaledFontAxis.SaveToXml("font", xmlOut);
            scaledFontLegend.SaveToXml("fontLegend", xmlOut);

            xmlOut.WriteStartElement("ColorPool");
            for (int i = 0; i < colorPool.Length; i++)
            {
                XmlHelper.AddElement(xmlOut, "Color", colorPool[i]);
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Steps round the pool cyclically. With 16 entries, index 3 gives 4 and index 15 wraps to
        /// 0.
        /// </summary>
        public int GetNextColorIndex(int colorIndex)
        {
            int calcColorIndex = colorIndex + 1;
            if (calcColorIndex >= colorPool.Length)
                calcColorIndex = 0;
            return calcColorIndex;
        }
    }
}
