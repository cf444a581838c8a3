/*
 * Holds one graph window's channel and title preferences: pen widths, paint styles for analog,
 * digital and text channels, title colors, title font and alignment. It moves them to and from the
 * shared profiler under the section name given to the constructor. LoadFromRegistry fills every
 * field from stored keys or defaults, and SaveToRegistry writes them back under the same keys, so
 * the two methods must change together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utilities.Interfaces;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Contains GraphWindow wide preferences.
    /// </summary>
    [Serializable]
    public class PrefGraph
    {
        /// <summary>
        /// Starts from the Windows Forms default font. LoadFromRegistry updates this object through
        /// its own TitleFont load and does not replace the field.
        /// </summary>
        public ScaledFont ScaledFont = new ScaledFont(Control.DefaultFont);
        public int DigitalPenWidth;
        public int TextPenWidth;

        public int AnalogPenWidth;
        
        public ChannelPaintStyle AnalogPaintStyle;
        public ChannelPaintStyle DigitalPaintStyle;
        public ChannelPaintStyle TextPaintStyle;


        public Color TitleColor;
        public Color TitleBackgroundColor;
        public ContentAlignment Alignment;
        /// <summary>
        /// Profile section that every key of this class is read from and written to. Its text also
        /// decides the title color defaults in LoadFromRegistry.
        /// </summary>
        protected string section;

        public PrefGraph(string section)
        {
            this.section = section;
        }

        public PrefGraph Clone()
        {
            return (PrefGraph)(CloneHelper.Clone(this));
        }

        public void LoadFromRegistry()
        {
            IProfiler p = Util.profiler;
            AnalogPenWidth = p.ReadProfileInt(section, "AnalogPenWidth", 1);

            // If no AnalogPaintStyle is stored, the AnalogFilled flag picks the default: true
            // gives FilledArea, false or missing gives Line.
            bool analogFilled = p.ReadProfileBool(section, "AnalogFilled", false);
            AnalogPaintStyle = (ChannelPaintStyle)p.ReadProfileInt(section, "AnalogPaintStyle", analogFilled ? (int)ChannelPaintStyle.FilledArea : (int)ChannelPaintStyle.Line);

            DigitalPenWidth = p.ReadProfileInt(section, "DigitalPenWidth", 1);
            
            // Same fallback as for analog channels, but a missing DigitalFilled flag counts as
            // true, so digital channels default to FilledArea.
            bool digitalFilled = p.ReadProfileBool(section, "DigitalFilled", true);
            DigitalPaintStyle = (ChannelPaintStyle)p.ReadProfileInt(section, "DigitalPaintStyle", digitalFilled ? (int)ChannelPaintStyle.FilledArea : (int)ChannelPaintStyle.Line);

            TextPenWidth = p.ReadProfileInt(section, "TextPenWidth", 1);
            
            TextPaintStyle = (ChannelPaintStyle)p.ReadProfileInt(section, "TextPaintStyle", (int)ChannelPaintStyle.FilledAreaPealingOnly);
            
            // A section name containing "Plr" gets white title text on black. Any other section
            // gets black text on the control default back color.
            Color def = section.Contains("Plr") ? Color.White : Color.Black;
            TitleColor = p.ReadProfileColor(section, "TitleColor", def);
            Color defaultBackColor = section.Contains("Plr") ? Color.Black : Control.DefaultBackColor;
            TitleBackgroundColor = p.ReadProfileColor(section, "TitleBackColor", defaultBackColor);
            ScaledFont.LoadFromRegistry(p, section, "TitleFont");

            Alignment = (ContentAlignment)p.ReadProfileInt(section, "TitleAlignment", (int)ContentAlignment.MiddleLeft);
        }

        public void SaveToRegistry()
        {
            IProfiler p = Util.profiler;
            p.WriteProfileInt(section, "AnalogPenWidth", AnalogPenWidth);
            // The Filled flag is written next to the paint style so the fallback in
            // LoadFromRegistry agrees with it. Any style other than Line, FilledAreaPealingOnly
            // included, is stored as true.
            p.WriteProfileBool(section, "AnalogFilled", AnalogPaintStyle != ChannelPaintStyle.Line);
            p.WriteProfileInt(section, "AnalogPaintStyle", (int)AnalogPaintStyle);

            p.WriteProfileInt(section, "DigitalPenWidth", DigitalPenWidth);
            
            p.WriteProfileBool(section, "DigitalFilled", DigitalPaintStyle != ChannelPaintStyle.Line);
            p.WriteProfileInt(section, "DigitalPaintStyle", (int)DigitalPaintStyle);
            
            p.WriteProfileInt(section, "TextPenWidth", TextPenWidth);
            p.WriteProfileInt(section, "TextPaintStyle", (int)TextPaintStyle);
            
            p.WriteProfileColor(section, "TitleColor", TitleColor);
            p.WriteProfileColor(section, "TitleBackColor", TitleBackgroundColor);
            ScaledFont.SaveToRegistry(p, section, "TitleFont");
            
            p.WriteProfileInt(section, "TitleAlignment", (int)Alignment);
        }
    }
}
