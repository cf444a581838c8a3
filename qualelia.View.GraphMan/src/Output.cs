/*
 * Provides two axes for two-dimensional graphs and the layouts that draw one of them. YAxis2D maps
 * the index range of a vector channel to zone values. ColorAxis turns the value range of the first
 * channel on the graph's first Y axis into a table of ARGB colors. ColorAxis.OnLayout picks a
 * vertical (not inline) or horizontal (inline) layout from the manager's layout direction,
 * measures it, and then rebuilds the color table. While painting, each layout calls back into
 * ColorAxis.GetChannel for the label brush and into GetColor for every bar column or row. Both
 * axes write their extra settings after the base axis XML and read them back in the same order.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using qualelia.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Summary description for YAxis.
    /// </summary>
    internal class YAxis2D : YAxis
    {
        /// <summary>
        /// Chains with no graph; InitializeScale skips autoscaling as long as graph is null.
        /// </summary>
        public YAxis2D(Scale scale) : this((Graph)null, scale) {}
        public YAxis2D(Graph graph, Scale scale) 
            : base(graph, scale)
        {
            // Sets automatic scaling on config after the base constructor has run, so GetMinMax
            // supplies the range unless the mode is later switched to manual.
            config.ScaleMode = ScaleModeEnum.Auto;
        }

        public override AxisType AxisType
        {
            // Reports the Z axis type even though the class derives from YAxis.
            get { return AxisType.Z; }
        }

        /// <summary>
        /// On read, a traverse vector channel in the first channel slot overrides the stored
        /// preference. Writes always go to the preference, so while such a channel is attached the
        /// getter does not return a value that was just set.
        /// </summary>
        public double FirstZone
        {
            get 
            {
                if (GetVectorChannel() is Traverse.ITraverseVectorChannelRef tTemp)
                {
                    return tTemp.GetFirstZone();
                }
                return ((PrefYAxis2D)config).FirstZone;
            }
            set { ((PrefYAxis2D)config).FirstZone = value; }
        }

        /// <summary>
        /// Follows the same rule as FirstZone: the traverse channel wins on read, and the
        /// preference is the only target of writes.
        /// </summary>
        public double ZoneWidth
        {
            get
            {
                if (GetVectorChannel() is Traverse.ITraverseVectorChannelRef tTemp)
                {
                    return tTemp.GetZoneWidth();
                }
                return ((PrefYAxis2D)config).ZoneWidth;
            }
            set { ((PrefYAxis2D)config).ZoneWidth = value; }
        }

        /// <summary>
        /// Only the first channel reference is checked; the result is null when the list is empty
        /// or that entry is not a VectorChannelRef.
        /// </summary>
        public VectorChannelRef GetVectorChannel()
        {
            if (channelRefs.Count > 0)
                return channelRefs[0] as VectorChannelRef;
            return null;
        }

        /// <summary>
        /// Returns the first channel reference of any kind, or null when there are none.
        /// </summary>
        public ChannelRef GetFirstChannel()
        {
            if (channelRefs.Count > 0)
                return channelRefs[0];
            return null;
        }

        protected override void InitializeScale()
        {
            // Autoscaling needs the graph's X axis, so it is skipped while graph or its xAxis is
            // null, and in manual mode, where the user's range stands.
            if (graph?.xAxis == null || ScaleMode == ScaleModeEnum.Manual)
                return;
            AutoScale();
        }

        protected override void GetMinMax(Client.Data.TimeRange range, out double min, out double max)
        {
            // The range runs from the first zone to the highest zone index times the zone width;
            // the time range argument is not used.
            min = FirstZone;
            max = 1;
            //optionally get max (ZoneWidth) and min (FirstZone) from Vectorchannel if supported
            foreach (var chref in channelRefs)
            {
                // Only the first vector channel counts. Its dimension minus one is the highest
                // zone index, with a floor of 1. Its autoscale request is cleared because this
                // call serves it.
                if (chref is VectorChannelRef vcref)
                {
                    max = Math.Max(1, vcref.GetDimension() - 1);
                    vcref.RequiresAutoscale = false;
                    break;
                }
            }

            // Example: FirstZone 0, ZoneWidth 2 and a 5-dimension vector give index 4 and max 8;
            // with no vector channel, max is FirstZone plus one ZoneWidth.
            max = FirstZone + max * ZoneWidth;
        }

        public override PrefYAxis GetPreferences()
        {
            // HD graph managers use their own preference set.
            if (Manager is HdGraphManager)
                return Preferences.HdYAxis2D;
            return Preferences.YAxis2D;
        }

        protected override void InternalSaveToXml(XmlWriter xmlOut)
        {
            // Base settings are written first; the zone elements follow only when config is a
            // PrefYAxis2D.
            base.InternalSaveToXml(xmlOut);

            if (!(config is PrefYAxis2D prefAxis))
                return;
            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "FirstZone", prefAxis.FirstZone);
            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "ZoneWidth", prefAxis.ZoneWidth);
        }

        protected override void InternalLoadFromXml(XmlNode axisNode, int version)
        {
            base.InternalLoadFromXml(axisNode, version);

            if (!(config is PrefYAxis2D prefAxis))
                return;

            // The current preference values are passed as fallbacks for the two elements.
            prefAxis.FirstZone = qualelia.View.Utility.XmlHelper.LoadElementDouble(axisNode, "FirstZone", prefAxis.FirstZone);
            prefAxis.ZoneWidth = qualelia.View.Utility.XmlHelper.LoadElementDouble(axisNode, "ZoneWidth", prefAxis.ZoneWidth);

            // In auto mode every channel is flagged to autoscale again, so the range is recomputed
            // with the loaded zone settings.
            if (config.ScaleMode == ScaleModeEnum.Auto)
            {
                foreach (ChannelRef chref in channelRefs)
                {
                    chref.RequiresAutoscale = true;
                }
            }
        }

        public override Func<Common.IViewPropertiesNode> CreatePropertiesNode(Client.View.IViewHost3 host, bool isPlr, HD.View.HdSignalTree.Properties hdProp)
        {
            // The returned delegate creates the tab when invoked; the HD flag is true whenever HD
            // properties are supplied, and isPlr is not used.
            return () => new YAxis2DPropertiesTab(host, hdProp != null);
        }
    }



    /// <summary>
    /// Axis whose range comes from the first channel of the graph's first Y axis; values on it are
    /// shown as colors from a ColorList.
    /// </summary>
    public class ColorAxis : YAxis
    {
        /// <summary>
        /// ARGB lookup table with one entry per axis pixel and at least 1000 entries; it stays null
        /// until UpdateColorRange first runs.
        /// </summary>
        int[] colorRange;

        public ColorAxis(Scale scale) : this((Graph2D)null, scale) {}
        public ColorAxis(Graph2D graph, Scale scale) : base(graph, scale) {}

        public override PrefYAxis GetPreferences()
        {
            if (Manager is HdGraphManager)
                return Preferences.HdColorAxis;
            return Preferences.ColorAxis;
        }

        public ChannelRef GetChannel()
        {
            // The color axis holds no channels of its own and borrows the first channel of the
            // graph's first Y axis, so yAxises needs at least one entry.
            var list = Graph.yAxises[0].channelRefs;
            if (list.Count > 0)
                return list[0];
            return null;
        }

        /// <summary>
        /// The analog count mirrors the channel count of that first Y axis.
        /// </summary>
        public override int NrAnalog { get { return Graph.yAxises[0].channelRefs.Count; } }

        //The only things that you are allowed to do with the "Color Axis" is to view the min and max values
        public override bool AllowScaleChanges
        {
            get { return config.ScaleMode != ScaleModeEnum.Manual; }
        }

        //we are dependent on the preferences of the main graph window
        public override bool IsCreateControlAllowed()
        {
            return Manager.Config.ShowColorAxis;
        }

        public override int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner)
        {
            // A new layout is created on every layout pass. Left-to-right and right-to-left give
            // the vertical bar; top-to-bottom and bottom-to-top give the horizontal bar. The
            // second direction of each pair inverts the alignment flag, and bReverse is set only
            // for the vertical cases.
            switch (Manager.LayoutType)
            {
                case LayoutType.LeftToRight:
                    layout = new ColorAxisLayoutNotInline(this, graph.SwitchValueAxisAndSignalBarsPosition);
                    bReverse = true;
                    break;
                case LayoutType.RightToLeft:
                    layout = new ColorAxisLayoutNotInline(this, !graph.SwitchValueAxisAndSignalBarsPosition);
                    bReverse = true;
                    break;
                case LayoutType.TopToBottom:
                    layout = new ColorAxisLayoutInline(this, graph.SwitchValueAxisAndSignalBarsPosition);
                    bReverse = false;
                    break;
                case LayoutType.BottomToTop:
                    layout = new ColorAxisLayoutInline(this, !graph.SwitchValueAxisAndSignalBarsPosition);
                    bReverse = false;
                    break;
            }
            // rectAll takes the measured size along the layout direction and keeps the inner
            // rectangle's extent across it.
            layout.SetDrawingLimits(rectOuter, rectInner);
            int nSize = layout.OnLayout(g, ZoomedScale);
            if (Manager.IsLayoutHorizontal)
                rectAll = new Rectangle(rectInner.Location, new Size(nSize, rectInner.Height));
            else
                rectAll = new Rectangle(rectInner.Location, new Size(rectInner.Width, nSize));

            // The color table is rebuilt after the new layout has been measured.
            CreateControl();
            UpdateColorRange();

            // A hidden color axis is still laid out and given colors, but it claims no space.
            return Manager.Config.ShowColorAxis ? nSize : 0;
        }

        public override void OnChange()
        {
            if (layout == null)
                return;
            // A temporary Graphics is created only to remeasure the labels and is disposed right
            // after.
            var gfx = Manager.CreateGraphics();
            int nSize = layout.OnLayout(gfx, ZoomedScale);
            gfx.Dispose();

            UpdateColorRange();
            UpdateScalingFactors();

            // The graph content is refreshed after the colors and scaling factors, since those
            // decide how it is drawn.
            Graph.UpdateContent();

            control?.Invalidate();

            // Only horizontal managers compare the new size with the stored width; in vertical
            // layouts no layout change is ever reported.
            bool bLayoutChanged = false;
            if (Manager.IsLayoutHorizontal)
                bLayoutChanged = nSize != rectAll.Width;

            Manager.OnChanged(bLayoutChanged);
        }
        public override AxisType AxisType
        {
            get { return AxisType.Color; }
        }
        /// <summary>
        /// The setter stores a clone, so later edits to the passed list do not reach the axis. The
        /// getter returns the stored list itself, which InternalLoadFromXml edits in place.
        /// </summary>
        public qualelia.View.Utility.ColorList ColorList 
        { 
            get { return ((PrefColorAxis)config).ColorList; } 
            set { ((PrefColorAxis)config).ColorList = value.Clone(); } 
        }

        /// <summary>
        /// Takes a fraction of the axis and clamps out-of-range values to the end entries. Example:
        /// 1000 entries and 0.5 give index 500, and 1.2 gives the last entry. colorRange must
        /// already be built.
        /// </summary>
        public int GetColor(double percentage)
        {
            int index = (int)(percentage * colorRange.Length);
            if (index < 0)
                return colorRange[0];
            if (index >= colorRange.Length)
                return colorRange[colorRange.Length - 1];
            return colorRange[index];
        }

        public int GetNrColors()
        {
            if (colorRange == null) 
                return 1; 
            //yes, it can be null at creation
            return colorRange.Length;
        }

        protected void UpdateColorRange()
        {
            // The table is at least 1000 entries long and longer when the axis spans more pixels,
            // so short axes still get a fine gradient.
            int c = Math.Max(PixelRange, 1000);
            colorRange = new int[c];

            qualelia.View.Utility.ColorList list = ColorList;
            // With positions, the list is sampled over the axis values from X to Y. Example: X 0,
            // Y 100, 1000 entries, i 250 gives value 25. Without positions, the list is sampled
            // over fractions from 0 to 1.
            if (list.UsePositions)
            {
                double x = X, d = Y - X;

                //evaluate color list at each pixel
                for (int i = 0; i < colorRange.Length; i++)
                    colorRange[i] = list.GetColor(((double)i / c) * d + x).ToArgb();
                //evaluate color list at defined positions
                //if they are on a pixel, then override that pixel with the exact color defined by the position
                //this way, that color is not changed by sampling
                for (int i = 0; i < list.Positions.Count; i++)
                {
                    // Maps a position value back to an index. Example: X 0, Y 100, 1000 entries
                    // and position 40 give 400. A position equal to Y lands exactly at the length
                    // and is placed on the last entry; other positions outside the range are
                    // dropped.
                    int pp = (int)(((list.Positions[i] - x) / d) * colorRange.Length);
                    if (pp >= 0 && pp < colorRange.Length)
                        colorRange[pp] = list.Colors[i].ToArgb();
                    else if (pp == colorRange.Length) //right end of range
                        colorRange[colorRange.Length - 1] = list.Colors[i].ToArgb();
                }
            }
            else
                for (int i = 0; i < colorRange.Length; i++)
                    colorRange[i] = list.GetColor((double)i / c).ToArgb();
        }

        protected override void GetMinMax(Client.Data.TimeRange range, out double min, out double max)
        {
            // Starting from inverted extremes means no range is reported when there is no channel
            // or the channel returns no values.
            min = double.MaxValue;
            max = double.MinValue;
            ChannelRef chanRef = GetChannel();
            if (chanRef == null) 
                return;

            // The channel's values are taken only when bVP comes back true.
            chanRef.GetMinMax(range, true, out var bVP, out var fMin, out var fMax);
            if (bVP)
            {
                min = fMin;
                max = fMax;
            }
        }

        protected override void InternalSaveToXml(XmlWriter xmlOut)
        {
            base.InternalSaveToXml(xmlOut);

            // The list writes its colors and positions as two strings; the intermediate-colors
            // flag is a separate element.
            var list = ColorList;
            list.SaveToStrings(out string as1, out string as2);
            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "Colors", as1);
            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "Positions", as2);
            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "UseIntermediateColors", list.UseIntermediateColors);
        }

        protected override void InternalLoadFromXml(XmlNode axisNode, int version)
        {
            base.InternalLoadFromXml(axisNode, version);

            var as1 = qualelia.View.Utility.XmlHelper.LoadElementString(axisNode, "Colors", "");
            var as2 = qualelia.View.Utility.XmlHelper.LoadElementString(axisNode, "Positions", "");
            var list = ColorList;
            // The list is filled in place using the axis range X and Y, after the base settings
            // have been loaded.
            list.LoadFromStrings(as1, as2, X, Y);
            list.UseIntermediateColors = qualelia.View.Utility.XmlHelper.LoadElementBool(axisNode, "UseIntermediateColors", list.UseIntermediateColors);
            // Positions are used only when the range is fully manual and neither limit comes from
            // a channel; otherwise UpdateColorRange samples the list over 0 to 1.
            list.UsePositions = config.ScaleMode == ScaleModeEnum.Manual && !config.ManualScaleMin.UseChannel && !config.ManualScaleMax.UseChannel;
        }

        public override Func<Common.IViewPropertiesNode> CreatePropertiesNode(Client.View.IViewHost3 host, bool isPlr, HD.View.HdSignalTree.Properties hdProp)
        {
            return () => new ColorAxisPropertiesControl(host, hdProp != null);
        }
    }

    /// <summary>
    /// Summary description for YAxisNotInlineLayout.
    /// </summary>
    public class ColorAxisLayoutNotInline : AxisLayout
    {
        int colorBarWidth; //the current width of the color bar
        const int barMargin = 3; //margin between the color bar and the axis

        /// <summary>
        /// Passes true as the second base argument, where the inline layout passes false.
        /// </summary>
        public ColorAxisLayoutNotInline(Axis axis, bool bAlignLeftOrTop) : base(axis, true, bAlignLeftOrTop)
        {
        }

        public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner)
        {
            //only the inner rect is interesting!
            pixelRange = rectInner.Height - 1;
            // pixelRange is the inner height minus one, and drawingOffset holds that same distance
            // measured from the top.
            drawingOffset = (rectInner.Bottom - rectInner.Top - 1);
        }

        public override int OnLayout(Graphics gfx, Scale scale)
        {
            //take the size of the string "0" as a minimum
            sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();

            // Ticks are half the width of "0".
            tickSize = sizeFont.Width / 2;

            //get divisions
            int nRange;
            double mul;
            // mul times pixelRange gives the pixel spacing between ticks, and nRange seeds the
            // counter that decides which labels survive thinning.
            divisions = scale.CreateDivisions(axis, pixelRange, out nRange, out mul);
            // The label column is at least two "0" widths and grows to fit the widest label.
            int size = sizeFont.Width * 2;

            //now check how many fit in the visible range
            foreach (Scale.Division division in divisions)
            {
                float dsize = size;
                dsize = Math.Max(dsize, gfx.MeasureString(division.Text, gdi.fontAxis).Width);
                size = (int)dsize;
            }

            size += tickSize;

            if (divisions.Length > 1)
            {
                // Example: with ticks 6 px apart and a 15 px font, nReq is ceil(12/6) = 2, so
                // every second label is cleared.
                int n = (int)Math.Abs(pixelRange * mul);		//# pixels between two ticks
                int nReq = (int)Math.Ceiling(sizeFont.Height * 0.8 / n);
                if (nReq > 1)
                {
                    foreach (Scale.Division division in divisions)
                    {
                        if ((nRange-- % nReq) != 0)		//characteristic modulation alignment
                        {
                            division.Text = string.Empty;
                        }
                    }
                }
            }

            //determine the visible percentage range
            colorBarWidth = sizeFont.Width * 3 / 2;
            // Total width is labels plus tick plus bar plus margin. Example: with "0" 8 px wide,
            // that is 16 + 4 + 12 + 3 = 35.
            size += colorBarWidth;

            size += barMargin;

            return size;
        }

        /// <summary>
        /// Draws the labels and ticks at each division position down the tick area, then the axis
        /// line along the bar-side edge and the zoom arrows.
        /// </summary>
        private void DrawTicks(Graphics gfx, Rectangle rect)
        {
            //determine the position of the axis with ticks
            Point ptBigTick = new Point (bAlignLeftOrTop ?
                            rect.X + tickSize * 2 / 3 : rect.Right - tickSize * 2 / 3, 0);
            // A labeled division gets a tick of the full tickSize (medium to small point). An
            // unlabeled one gets a shorter two-thirds tick (big to small point). Labels start at
            // the medium point.
            Point ptMedTick = new Point(bAlignLeftOrTop ? 
                            rect.X + tickSize : rect.Right - tickSize, 0);
            Point ptSmlTick = new Point(bAlignLeftOrTop ? 
                            rect.X : rect.Right - 1, 0);

            Brush brushText = gdi.brushText;
            ChannelRef chref = ((ColorAxis)axis).GetChannel();
            // When a channel is assigned, the labels use that channel's color.
            if (chref != null)
                brushText = gdi.brushChannel[chref.ColorIndex];

            StringFormat format = new StringFormat();
            format.Alignment = bAlignLeftOrTop ? StringAlignment.Near : StringAlignment.Far;
            format.LineAlignment = StringAlignment.Center;

            Point ptText = new Point(ptMedTick.X, 0);
            int nFontHeight2 = ((int)(gfx.MeasureString("0", gdi.fontAxis).Height / 2.0F));
            int nTickSize2 = (int)(tickSize / 2f + 0.5f);
            foreach (Scale.Division division in divisions)
            {
                ptSmlTick.Y = ptText.Y = ptMedTick.Y = division.Pos;
                ptBigTick.Y = ptMedTick.Y;

                //the text -------------------------------------------------------
                if (division.Text.Length != 0)
                {
                    // Labels near the ends are clamped. One that would run past the bottom is
                    // anchored half a tick below it and aligned far; one that would run past the
                    // top is anchored half a tick above it and aligned near.
                    if (ptText.Y + nFontHeight2 > rect.Height + nTickSize2)
                    {
                        ptText.Y = rect.Bottom + nTickSize2;
                        format.LineAlignment = StringAlignment.Far;
                    }
                    else if (ptText.Y - nFontHeight2 < rect.Top - nTickSize2)
                    {
                        ptText.Y = rect.Top - nTickSize2;
                        format.LineAlignment = StringAlignment.Near;
                    }
                    else
                        format.LineAlignment = StringAlignment.Center;
                    gfx.DrawString(division.Text, gdi.fontAxis, brushText, ptText, format);

                    //the ticks-----------------------------------------------------
                    gfx.DrawLine(gdi.penAxis, ptMedTick, ptSmlTick);
                }
                else
                    gfx.DrawLine(gdi.penAxis, ptBigTick, ptSmlTick);
            }

            //the axis itself
            gfx.DrawLine(gdi.penAxis, ptSmlTick.X, rect.Y, ptSmlTick.X, rect.Bottom);

            //draw the zoom arrows
            if (zoomArrowIndex >= 0)
                gfx.DrawImageUnscaled(GdiResources.zoomVertical.Images[zoomArrowIndex], rect.X + 2, rect.Y + 2);
        }

        /// <summary>
        /// Fills a pixel buffer and wraps it in a 32-bit premultiplied ARGB Bitmap with a stride of
        /// four bytes per pixel. The bitmap is drawn and disposed inside the fixed block, while the
        /// buffer is still pinned.
        /// </summary>
        protected unsafe void DrawColorBar(Graphics gfx, Rectangle rect)
        {
            ColorAxis colorAxis = (ColorAxis)axis;
            int[] pixels = new int[rect.Width * rect.Height];
            unsafe
            {
                fixed (int* iPixels = &pixels[0])
                {
                    int* p = iPixels;

                    //draw the bar itself
                    double z = rect.Height - 1;
                    //draw the values from the top to the bottom
                    for (int y = rect.Height - 1; y >= 0; y--)
                    {
                        // Buffer rows are written starting with the largest y, so the top of the
                        // bar shows the high end of the range. Example: with height 101, z is 100,
                        // y = 100 gives 1.0099, clamped to the last color, and y = 0 gives 0.0099.
                        int i = colorAxis.GetColor((y + 0.99) / z);

                        for (int x = 0; x < rect.Width; x++)
                            *p++ = i;
                    }

                    using (Bitmap bmp = new Bitmap(rect.Width, rect.Height,
                                rect.Width * 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, (IntPtr)iPixels))
                    {
                        gfx.DrawImage(bmp, rect);
                    }
                }
            }
        }

        /// <summary>
        /// Translates to rect's origin so the bar and tick helpers can use zero-based coordinates,
        /// then restores the previous transform.
        /// </summary>
        public override void OnPaint(Graphics gfx, Rectangle rect)
        {
            Matrix oldTransform = gfx.Transform;
            if (rect.Left != 0 || rect.Top != 0)
            {
                Matrix trans = new Matrix();
                trans.Translate(rect.Left, rect.Top);
                gfx.Transform = trans;
            }

            gfx.FillRectangle(gdi.brushBackground, 0, 0, rect.Width, rect.Height);

            // With left alignment the bar sits after the margin, and ticks and labels follow to
            // its right; otherwise the order is mirrored.
            if (bAlignLeftOrTop)
            {
                DrawColorBar(gfx, new Rectangle(barMargin, 0, colorBarWidth, rect.Height));
                DrawTicks(gfx, new Rectangle(barMargin + colorBarWidth, 0,
                    rect.Width - barMargin - colorBarWidth, rect.Height));
            }
            else
            {
                DrawColorBar(gfx, new Rectangle(rect.Width - barMargin -
                    colorBarWidth, 0, colorBarWidth, rect.Height));
                DrawTicks(gfx, new Rectangle(0, 0, rect.Width - barMargin - colorBarWidth, rect.Height));
            }

            gfx.Transform = oldTransform;
        }

        #region Zoom

        /// <summary>
        /// Matches where DrawTicks draws the vertical zoom arrows: 2 px into the tick area, 17 by
        /// 35.
        /// </summary>
        public override Rectangle RectZoom
        {
            get
            {
                if (bAlignLeftOrTop)
                    return new Rectangle(barMargin + 2 + colorBarWidth, 2, 17, 35);
                return new Rectangle(2, 2, 17, 35);

            }
        }

        #endregion

        public override AxisLayout Clone()
        {
            // Copies the drawing limits, the zoom arrow index and the bar width; divisions and
            // font measures are set by OnLayout.
            return new ColorAxisLayoutNotInline(axis, bAlignLeftOrTop) { drawingOffset = this.drawingOffset, pixelRange = this.pixelRange, zoomArrowIndex = this.zoomArrowIndex, colorBarWidth = this.colorBarWidth };
        }
    }

    /// <summary>
    /// Summary description for YAxisInlineLayout.
    /// </summary>
    public class ColorAxisLayoutInline : AxisLayout
    {
        int colorBarHeight; //the current width of the color bar
        const int barMargin = 3; //margin between the color bar and the axis

        /// <summary>
        /// The base receives false here, while the vertical layout passes true.
        /// </summary>
        public ColorAxisLayoutInline(Axis axis, bool bAlignLeftOrTop) : base(axis, false, bAlignLeftOrTop)
        {}

        public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner)
        {
            //only the inner rect is interesting!
            pixelRange = rectInner.Width - 1;
            // Horizontal positions start at the left edge, so there is no offset, and pixelRange
            // is the inner width minus one.
            drawingOffset = 0;
        }

        public override int OnLayout(Graphics gfx, Scale scale)
        {
            //take the size of the string "0" as a minimum
            sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();

            tickSize = sizeFont.Width / 2;

            //get divisions
            int nRange;
            double mul;
            divisions = scale.CreateDivisions(axis, pixelRange, out nRange, out mul);
            // The label width starts at one "0" width and grows to the widest label.
            float fontSize = sizeFont.Width;

            //now check how many fit in the visible range
            foreach (Scale.Division division in divisions)
            {
                float dsize = fontSize;
                dsize = Math.Max(dsize, gfx.MeasureString(division.Text, gdi.fontAxis).Width);
                fontSize = dsize;
            }

            if (divisions.Length > 1)
            {
                // Tick spacing is cut to 80% and compared with the widest label. Example: 10 px
                // spacing gives n = 8; labels 20 px wide give nReq = ceil(2.5) = 3, so every third
                // label is kept.
                int n = (int)Math.Abs(pixelRange * mul * 0.8);		//# pixels between two ticks
                int nReq = (int)Math.Ceiling(fontSize / n);
                if (nReq > 1)
                {
                    foreach (Scale.Division division in divisions)
                    {
                        if ((nRange-- % nReq) != 0)		//characteristic modulation alignment
                        {
                            division.Text = string.Empty;
                        }
                    }
                }
            }

            //determine the visible percentage range
            colorBarHeight = sizeFont.Width * 3 / 2;
            // Height is 1.5 font heights for labels, plus the bar, plus the margin. Example: for a
            // "0" of 8 by 15 px that is 22 + 12 + 3 = 37.
            return sizeFont.Height * 3 / 2 + colorBarHeight + barMargin;
        }

        /// <summary>
        /// With top alignment the ticks hang from the top edge and the text sits below them;
        /// otherwise the ticks rise from the bottom and the text is placed above them.
        /// </summary>
        private void DrawTicks(Graphics gfx, Rectangle rect)
        {
            //determine the position of the axis with ticks
            Point ptBigTick = new Point(0, (bAlignLeftOrTop ? rect.Y + tickSize * 2 / 3 : rect.Bottom - tickSize * 2 / 3));
            Point ptMedTick = new Point(0, bAlignLeftOrTop ? rect.Y + tickSize : rect.Bottom - tickSize);
            Point ptSmlTick = new Point(0, bAlignLeftOrTop ? rect.Y : rect.Bottom - 1);

            // With bottom alignment the text top sits one font height plus one tick above the
            // bottom.
            Point ptText = new Point(0, bAlignLeftOrTop ? rect.Y + tickSize : rect.Bottom - sizeFont.Height - tickSize);
            
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;

            Brush brushText = gdi.brushText;
            ChannelRef chref = ((ColorAxis)axis).GetChannel();
            if (chref != null)
                brushText = gdi.brushChannel[chref.ColorIndex];

            int nTickSize2 = (int)(tickSize / 2f + 0.5f);
            foreach (Scale.Division division in divisions)
            {
                ptSmlTick.X = ptText.X = ptBigTick.X = division.Pos;
                ptMedTick.X = ptBigTick.X;

                //the text -------------------------------------------------------
                if (division.Text.Length != 0)
                {
                    //the ticks-----------------------------------------------------
                    gfx.DrawLine(gdi.penAxis, ptMedTick, ptSmlTick);
                    SizeF sizeDiv = gfx.MeasureString(division.Text, gdi.fontAxis);
                    // A label that would run past either end by more than half a tick is anchored
                    // to that end with near or far alignment instead of being centered.
                    if (ptText.X - sizeDiv.Width / 2.0f < -nTickSize2)
                    {
                        format.Alignment = StringAlignment.Near;
                        ptText.X = -nTickSize2;
                    }
                    else if (ptText.X + sizeDiv.Width / 2.0f > pixelRange + nTickSize2)
                    {
                        format.Alignment = StringAlignment.Far;
                        ptText.X = pixelRange + nTickSize2;
                    }
                    else
                        format.Alignment = StringAlignment.Center;

                    gfx.DrawString(division.Text, gdi.fontAxis, brushText, ptText, format);
                }
                else
                    gfx.DrawLine(gdi.penAxis, ptBigTick, ptSmlTick);
            }

            //the axis itself
            gfx.DrawLine(gdi.penAxis, 0, ptSmlTick.Y, pixelRange, ptSmlTick.Y);

            //draw the zoom arrows
            if (zoomArrowIndex >= 0)
                gfx.DrawImageUnscaled(GdiResources.zoom.Images[zoomArrowIndex], pixelRange - 35 - 2, rect.Y + 2);
        }

        /// <summary>
        /// Fills the buffer column by column, writing each column's color into every row at a
        /// stride of rect.Width; the low end of the range is on the left.
        /// </summary>
        protected unsafe void DrawColorBar(Graphics gfx, Rectangle rect)
        {
            ColorAxis colorAxis = (ColorAxis)axis;
            int[] pixels = new int[rect.Width * rect.Height];
            unsafe
            {
                fixed (int* iPixels = &pixels[0])
                {
                    //draw the bar itself
                    double w = rect.Width - 1;
                    //draw the values from left ro right
                    for (int x = 0; x < rect.Width; x++)
                    {
                        // Example: with width 101, w is 100, so x = 100 gives 1.0099, clamped to
                        // the last color, and x = 0 gives 0.0099.
                        int c = colorAxis.GetColor((x + 0.99) / w);

                        int* p = iPixels + x;

                        for (int y = 0; y < rect.Height; y++)
                        {
                            *(p + y * rect.Width) = c;
                        }
                    }
                    using (Bitmap bmp = new Bitmap(rect.Width, rect.Height,
                                rect.Width * 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, (IntPtr)iPixels))
                    {
                        gfx.DrawImage(bmp, rect);
                    }
                }
            }
        }

        /// <summary>
        /// Translates to rect's origin and restores the old transform afterwards, as in the
        /// vertical layout.
        /// </summary>
        public override void OnPaint(Graphics gfx, Rectangle rect)
        {
            Matrix oldTransform = gfx.Transform;
            if (rect.Left != 0 || rect.Top != 0)
            {
                Matrix trans = new Matrix();
                trans.Translate(rect.Left, rect.Top);
                gfx.Transform = trans;
            }

            gfx.FillRectangle(gdi.brushBackground, 0, 0, rect.Width, rect.Height);

            // With top alignment the bar sits below the margin and the ticks go under it;
            // otherwise the bar sits at the bottom with the ticks above.
            if (bAlignLeftOrTop)
            {
                DrawColorBar(gfx, new Rectangle(0, barMargin, rect.Width, colorBarHeight));
                DrawTicks(gfx, new Rectangle(0, barMargin + colorBarHeight,
                    rect.Width, rect.Height - barMargin - colorBarHeight));
            }
            else
            {
                DrawColorBar(gfx, new Rectangle(0, rect.Height - barMargin - 
                    colorBarHeight, rect.Width, colorBarHeight));
                DrawTicks(gfx, new Rectangle(0, 0, rect.Width, rect.Height - barMargin - colorBarHeight));
            }

            gfx.Transform = oldTransform;
        }

        #region Zoom

        /// <summary>
        /// Matches where DrawTicks draws the horizontal zoom arrows: 37 px in from the right end of
        /// the range and 2 px into the tick area, 35 by 17.
        /// </summary>
        public override Rectangle RectZoom
        {
            get
            {
                if (bAlignLeftOrTop)
                    return new Rectangle(pixelRange - 2 - 35, barMargin + 2 + colorBarHeight, 35, 17);
                return new Rectangle(pixelRange - 2 - 35, 2, 35, 17);
            }
        }

        #endregion

        public override AxisLayout Clone()
        {
            // Copies the drawing limits, the zoom arrow index and the bar height; divisions and
            // font measures are set by OnLayout.
            return new ColorAxisLayoutInline(axis, bAlignLeftOrTop) { drawingOffset = this.drawingOffset, pixelRange = this.pixelRange, zoomArrowIndex = this.zoomArrowIndex, colorBarHeight = this.colorBarHeight };
        }
    }

}
