/*
 * Builds and owns the GDI+ pens, brushes and fonts a graph draws with, plus cursors and image
 * lists that every instance shares. CreateResources first releases the previous set through
 * CleanupResources, then derives each object from a PrefGraphMan and measures the axis font on the
 * given Graphics, so it can be called again when preferences change. GetCustomBrush and
 * GetCustomPen create per-color objects on demand and keep them in caches that the next cleanup
 * disposes and empties. The static constructor fills the cursor array and image lists once, and
 * nothing here disposes them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using qualelia.Icons.Gui.All;
using qualelia.View.Properties;
using qualelia.View.Utility;
using StandardImages = qualelia.Icons.Gui.Standard.Images;

namespace qualelia.View.GraphMan
{
    public class GdiResources
    {
        public Brush brushBackground = null;
        /// <summary>
        /// Stays null when the inner-rectangle blend holds more than one distinct color, so drawing
        /// code must handle a null brush here.
        /// </summary>
        public Brush brushInnerRect = null;
        public ColorBlend colorInnerRect = null;

        /// <summary>
        /// Sixteen slots per kind, indexed by a color's position in config.SignalColors;
        /// CreateResources fills each slot from the color at the same index.
        /// </summary>
        public Pen[] penChannel = new Pen[16];
        public Brush[] brushChannel = new Brush[16];
        public Brush[] fillBrush = new Brush[16];

        public Brush brushText = null;
        public Font fontAxis = null;
        /// <summary>
        /// Size of the string "0" in fontAxis, measured on the Graphics passed to CreateResources,
        /// so it depends on that device.
        /// </summary>
        public SizeF axisFontSize;
		public Font fontLegend = null;
        public Font fontText = null;

        public Pen penAxis = null;
        public Pen penGrid = null;
        public Pen penGridMinor = null;
        public Pen penDragImage = null;

        public Brush brushLegendBack = null;

        public Brush GripperDarkDark = null;
        public Brush GripperLightLight = null;

        /// <summary>
        /// Null unless config.UseFixedLegendColorForDigitals is set.
        /// </summary>
        public Brush BrushLegendDigitalText = null;

        /// <summary>
        /// Caches keyed by Color; Color equality compares name and state as well as ARGB, so
        /// Color.Red and Color.FromArgb(255, 0, 0) get separate entries.
        /// </summary>
        private readonly Dictionary<Color, Brush> customBrushes = new Dictionary<Color, Brush>();
        private readonly Dictionary<Color, Pen> customPens = new Dictionary<Color, Pen>();

        /// <summary>
        /// Shared by all instances; the slot order set in the static constructor is the index
        /// callers use.
        /// </summary>
        public static Cursor[] cursors = new Cursor[9];

        public static ImageList arrows;
        public static ImageList zoom;
        public static ImageList zoomVertical;
        public static ImageList close;

        public static Size iconSize = new Size(15, 15);

        public static Image error;
        public static Image warning;

        public static ImageList LargeToolbar;
        public static ImageList SmallToolbar;



        public GdiResources()
        {
            
        }

        /// <summary>
        /// Disposes every owned pen and brush, including the cached custom ones, and empties both
        /// caches. The fields are not reset, so nothing may draw with them until CreateResources
        /// runs again. Fonts are references taken from the preferences and are not disposed here.
        /// </summary>
        public void CleanupResources()
        {
            if (brushBackground    != null) brushBackground   .Dispose();
            if (brushInnerRect     != null) brushInnerRect    .Dispose();
            if (brushText          != null) brushText         .Dispose();
            if (penAxis            != null) penAxis           .Dispose();
            if (penGrid            != null) penGrid           .Dispose();
            if (penGridMinor       != null) penGridMinor      .Dispose();
            if (penDragImage       != null) penDragImage      .Dispose();
            if (brushLegendBack    != null) brushLegendBack   .Dispose();
            if (GripperDarkDark    != null) GripperDarkDark   .Dispose();
            if (GripperLightLight  != null) GripperLightLight .Dispose();
            if (BrushLegendDigitalText != null) BrushLegendDigitalText.Dispose();
            for (int i = 0; i < penChannel.Length; i++)
                if (penChannel[i] != null) penChannel[i].Dispose();
            for (int i = 0; i < brushChannel.Length; i++)
                if (brushChannel[i] != null) brushChannel[i].Dispose();
            for (int i = 0; i < fillBrush.Length; i++)
                if (fillBrush[i] != null) fillBrush[i].Dispose();

            foreach (var kvp in customBrushes)
                kvp.Value.Dispose();
            customBrushes.Clear();

            foreach (var kvp in customPens)
                kvp.Value.Dispose();
            customPens.Clear();
        }

        public void CreateResources(PrefGraphMan config, System.Drawing.Graphics g, bool bAllowTransparent)
        {
            // Releasing first keeps repeated calls from leaking the earlier objects; any brush or
            // pen a caller obtained before, including from GetCustomBrush or GetCustomPen, is
            // disposed here and must be fetched again.
            CleanupResources();

            brushBackground = new SolidBrush(config.BackgroundColor);
            colorInnerRect = config.BackColor;

            // A blend whose colors are all equal is drawn with one solid brush. Example: {White,
            // White} gives a White SolidBrush, while {White, LightGray} stops at i = 1 and leaves
            // the brush null. A single-color blend skips the loop and counts as plain.
            bool bPlain = true;
            for (int i = 1; i < colorInnerRect.Colors.Length; i++)
            {
                if (colorInnerRect.Colors[i-1] != colorInnerRect.Colors[i])
                {
                    bPlain = false;
                    break;
                }
            }
            if (bPlain)
                brushInnerRect = new SolidBrush(colorInnerRect.Colors[0]);
            else
                brushInnerRect = null;

            brushText        = new SolidBrush(config.AxisColor);
            penAxis          = new Pen(config.AxisColor);
            penGrid          = new Pen(config.GridColor);
            penGridMinor     = new Pen(config.MinorGridColor);
            penDragImage     = new Pen(Color.Black);
            brushLegendBack  = new SolidBrush(Color.Lavender);

            BrushLegendDigitalText = config.UseFixedLegendColorForDigitals ? 
                                        new SolidBrush(config.LegendColorForDigitals) : null;

            // config.SignalColors must hold exactly 16 colors: the pen loop runs over
            // colors.Length and writes into the 16-slot array, while the brush and fill loops run
            // to penChannel.Length and read colors at each of those indexes.
            Color[] colors = config.SignalColors;
            for (int i = 0; i < colors.Length; i++)
                penChannel[i] = new Pen(colors[i]);
            for (int i = 0; i < penChannel.Length; i++)
                brushChannel[i] = new SolidBrush(colors[i]);

            // With transparency each fill uses alpha 164 of 255, about 64 percent opaque, so
            // overlapping fills and lines beneath stay visible; otherwise an opaque color from
            // PrintHelper.Lighten is used.
            if (bAllowTransparent)
            {
                for (int i = 0; i < penChannel.Length; i++)
                    fillBrush[i] = new SolidBrush(Color.FromArgb(164,colors[i]));
            }
            else
            {
                for (int i = 0; i < penChannel.Length; i++)
                    fillBrush[i] = new SolidBrush(PrintHelper.Lighten(colors[i]));
            }

            GripperDarkDark    = new SolidBrush(SystemColors.ControlDarkDark);
            GripperLightLight  = new SolidBrush(SystemColors.ControlLightLight);

            // Taken from the preferences' scaled font objects rather than created here, which is
            // why CleanupResources leaves them alone.
            fontAxis = config.ScaledAxisFont.ActualFont;
            fontLegend = config.ScaledLegendFont.ActualFont;
            fontText = config.ScaledTextFont.ActualFont;
            
            axisFontSize = g.MeasureString("0", fontAxis);
        }

        /// <summary>
        /// Runs once, before the first instance is created or any static member is used. Cursor
        /// slots 0 to 8 come either from QualeliaCursors or from cursor data embedded as resources
        /// and read through a MemoryStream.
        /// </summary>
        static GdiResources()
        {
            // init Cursors
            cursors[0] = QualeliaCursors.DragAnalog;
            cursors[1] = QualeliaCursors.DragDigital;
            cursors[2] = QualeliaCursors.DragAxisHorz;
            cursors[3] = QualeliaCursors.DragAxisVert;
            cursors[4] = new Cursor(new MemoryStream(Resources.drag_Y));
            cursors[5] = QualeliaCursors.Axis;
            cursors[6] = QualeliaCursors.DragCopy;
            cursors[7] = new Cursor(new MemoryStream(qualelia.View.Utility.Properties.Resources.drag_mx1_cursor_32));
            cursors[8] = new Cursor(new MemoryStream(qualelia.View.Utility.Properties.Resources.drag_mx2_cursor_32));

            // AddStrip cuts the strip bitmap into frames of ImageSize width, so each strip's width
            // must be a multiple of the frame width, 12 pixels here, and its height must match;
            // white pixels render transparent.
            arrows = new ImageList();
            arrows.ColorDepth = ColorDepth.Depth32Bit;
            arrows.ImageSize = new Size(12, 10);
            arrows.TransparentColor = Color.White;
            arrows.Images.AddStrip(Resources.arrows);

            zoom = new ImageList();
            zoom.ColorDepth = ColorDepth.Depth32Bit;
            zoom.ImageSize = new Size(35, 17);
            zoom.TransparentColor = Color.White;
            zoom.Images.AddStrip(Resources.zoom);

            zoomVertical = new ImageList();
            zoomVertical.ColorDepth = ColorDepth.Depth32Bit;
            zoomVertical.ImageSize = new Size(17, 35);
            zoomVertical.TransparentColor = Color.White;
            zoomVertical.Images.AddStrip(Resources.zoomVertical);

            close = new ImageList();
            close.ColorDepth = ColorDepth.Depth8Bit;
            close.ImageSize = new Size(7, 5);
            close.TransparentColor = Color.White;
            close.Images.AddStrip(qualelia.View.Utility.Properties.Resources.close_7x5);

            // The 16-pixel icons are first scaled down to iconSize, 15 by 15, so
            // ImageHelper.FillSemitransparentPixel works on the scaled bitmap.
            error = ImageHelper.FillSemitransparentPixel(ImageHelper.ScaleImage(Images.CircleWarningFilledRed(16), iconSize), 128);
            warning = ImageHelper.FillSemitransparentPixel(ImageHelper.ScaleImage(Images.WarningYellowFilled(16), iconSize), 128);

            // Image indexes follow the order of the Add calls, 0 for StartPlayOutline through 17
            // for PDASignalTree; inserting or moving an entry shifts every later index.
            LargeToolbar = new ImageList();
            LargeToolbar.ColorDepth = ColorDepth.Depth32Bit;
            LargeToolbar.ImageSize = new Size(24, 24);
            LargeToolbar.TransparentColor = Color.Transparent;

            // add images
            LargeToolbar.Images.Add(Images.StartPlayOutline(24));
            LargeToolbar.Images.Add(Images.PauseOutline(24));
            LargeToolbar.Images.Add(Images.PieChart(24));
            LargeToolbar.Images.Add(Images.AxisY(24));
            LargeToolbar.Images.Add(Images.GridRaster(24));
            LargeToolbar.Images.Add(Images.GridRasterFilledBlue(24));
            LargeToolbar.Images.Add(Images.ZoomOut(24));
            LargeToolbar.Images.Add(Images.ZoomOutAll(24));
            LargeToolbar.Images.Add(Images.MarkerMoveRed(24));
            LargeToolbar.Images.Add(Images.TypoBoxed(24));
            LargeToolbar.Images.Add(Images.TypoBoxedFilledGrey(24));
            LargeToolbar.Images.Add(Images.BoxSquareOutline(24));
            LargeToolbar.Images.Add(StandardImages.ArrowRight(24));
            LargeToolbar.Images.Add(StandardImages.ArrowLeft(24));
            LargeToolbar.Images.Add(StandardImages.ArrowDown(24));
            LargeToolbar.Images.Add(StandardImages.ArrowUp(24));
            LargeToolbar.Images.Add(Images.AxisGrabAxisMove(24));
            LargeToolbar.Images.Add(StandardImages.PDASignalTree(24));

            // Holds the same four arrows as LargeToolbar indexes 12 to 15, in the same right,
            // left, down, up order, at 16 pixels.
            SmallToolbar = new ImageList();
            SmallToolbar.ColorDepth = ColorDepth.Depth32Bit;
            SmallToolbar.ImageSize = new Size(16, 16);
            SmallToolbar.TransparentColor = Color.Transparent;

            SmallToolbar.Images.Add(StandardImages.ArrowRight(16));
            SmallToolbar.Images.Add(StandardImages.ArrowLeft(16));
            SmallToolbar.Images.Add(StandardImages.ArrowDown(16));
            SmallToolbar.Images.Add(StandardImages.ArrowUp(16));
        }

        /// <summary>
        /// Returns the cached brush for the color or creates and caches one; callers must not
        /// dispose it, because CleanupResources disposes every cached brush.
        /// </summary>
        internal Brush GetCustomBrush(Color c)
        {
            if (customBrushes.TryGetValue(c, out var brush))
                return brush;

            brush = new SolidBrush(c);
            customBrushes.Add(c, brush);
            return brush;
        }

        /// <summary>
        /// Same caching as GetCustomBrush, for pens of the default width 1 that Pen(Color) gives.
        /// </summary>
        internal Pen GetCustomPen(Color c)
        {
            if (customPens.TryGetValue(c, out var pen))
                return pen;

            pen = new Pen(c);
            customPens.Add(c, pen);
            return pen;
        }
    }
}
