/*
 * Draws a translucent filled rectangle on the chart whose four edges follow dynamic values, each a
 * fixed default or a channel from the view's provider. ItemRegionSettings holds the configuration,
 * writes it to XML and rebuilds it from XML. ItemRegion takes one settings object, binds one
 * DynValue per edge to the provider, and builds the fill brush once. Each AdvanceTime call updates
 * the four values and invalidates the chart. The next Paint converts the current values to pixels
 * through the tick and value axes and fills the rectangle. Dispose releases the brush and the four
 * provider bindings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Utility;
using cytaRio.Shared;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// ItemRegion reads Color, Intensity and the four DynValueSettings only in its constructor, so
    /// changing them later leaves an existing item's brush and bindings as they were. DrawPosition,
    /// Name, the axis indices and both flags are read each time they are used.
    /// </summary>
    internal class ItemRegionSettings : IItemSettings
    {
        #region IItemSettings member

        /// <summary>
        /// Opacity as a percentage of full alpha; ItemRegion converts it with integer arithmetic
        /// when building its brush.
        /// </summary>
        public int Intensity { get; set; }

        public Color Color { get; set; }
        public int DrawPosition { get; set; }
        public string Name { get; set; }
        public int XAxis { get; set; }
        public int YAxis { get; set; }
        /// <summary>
        /// Left/right bound the region along the tick axis and top/bottom along the value axis;
        /// each edge pairs a channel id with a default value.
        /// </summary>
        public DynValueSettings DynLeft { get; set; }
        public DynValueSettings DynRight { get; set; }
        public DynValueSettings DynTop { get; set; }
        public DynValueSettings DynBottom { get; set; }
        /// <summary>
        /// When false the region spans the whole clip extent in the tick direction and
        /// DynLeft/DynRight are not used.
        /// </summary>
        public bool BindToTicks { get; set; }
        /// <summary>
        /// When true the region spans the whole clip extent in the value direction and
        /// DynTop/DynBottom are not used; in the vertical layout that is the full width, not the
        /// height.
        /// </summary>
        public bool FullHeight { get; set; }

        /// <summary>
        /// The lambda hands the ControlRegion editor this same instance, so its edits land on this
        /// object rather than on a copy.
        /// </summary>
        public DynamicViewPropertiesNode CreatePropertiesNode(ControlDialogInfo info, ManagerSettings managerSettings, ProfileBaseType profileType)
        {
            return new DynamicViewPropertiesNode(FDPropertiesForm.GetItemName(this), qualelia.View.Utility.Properties.Resources.region_16,
                                                 () => new ControlRegion(info, managerSettings, this), false);
        }

        #endregion IItemSettings member

        #region constructors

        /// <summary>
        /// Init runs first and sets a number-based name, which is then replaced by a name not yet
        /// used in acSettings.
        /// </summary>
        public ItemRegionSettings(AcSettings acSettings)
        {
            Init(0);
            Name = AcManager.GetAvailableName(acSettings, typeof(ItemRegion));
        }

        /// <summary>
        /// Used by Clone and LoadFromXml, which overwrite most members right afterwards.
        /// </summary>
        public ItemRegionSettings(int number)
        {
            Init(number);
        }

        /// <summary>
        /// Both constructors come through here, so every instance starts with its own non-null
        /// DynValueSettings for all four edges.
        /// </summary>
        private void Init(int number)
        {
            Color = System.Windows.Forms.Control.DefaultForeColor;
            Name = AcManager.GetInitialName(typeof(ItemRegion), number);
            XAxis = 0;
            YAxis = 0;
            DrawPosition = -50;
            DynTop = new DynValueSettings(0.0);
            DynBottom = new DynValueSettings(0.0);
            DynLeft = new DynValueSettings(0.0);
            DynRight = new DynValueSettings(0.0);
            BindToTicks = false;
            FullHeight = false;
            Intensity = 40;
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// The four DynValueSettings are cloned so that editing the copy cannot move the edges of
        /// the item that owns this instance; the other members are value types or strings.
        /// </summary>
        public IItemSettings Clone()
        {
            return new ItemRegionSettings(0)
            {
                Color = Color,
                Name = Name,
                XAxis = XAxis,
                YAxis = YAxis,
                DrawPosition = DrawPosition,
                DynTop = DynTop.Clone(),
                DynBottom = DynBottom.Clone(),
                BindToTicks = BindToTicks,
                DynLeft = DynLeft.Clone(),
                DynRight = DynRight.Clone(),
                FullHeight = FullHeight,
                Intensity = Intensity
            };
        }

        /// <summary>
        /// Writes child elements only, with each edge stored as a channel-id and default-value pair
        /// under the names LoadFromXml reads back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Color", Color);
            XmlHelper.AddElement(xmlOut, "drawPosition", DrawPosition);
            XmlHelper.AddElement(xmlOut, "name", Name);
            XmlHelper.AddElement(xmlOut, "xAxis", XAxis);
            XmlHelper.AddElement(xmlOut, "yAxis", YAxis);
            XmlHelper.AddElement(xmlOut, "rightChannelID", DynRight.ChannelId);
            XmlHelper.AddElement(xmlOut, "rightDefaultValue", DynRight.DefaultValue);
            XmlHelper.AddElement(xmlOut, "leftChannelID", DynLeft.ChannelId);
            XmlHelper.AddElement(xmlOut, "leftDefaultValue", DynLeft.DefaultValue);
            XmlHelper.AddElement(xmlOut, "topChannelID", DynTop.ChannelId);
            XmlHelper.AddElement(xmlOut, "topDefaultValue", DynTop.DefaultValue);
            XmlHelper.AddElement(xmlOut, "bottomChannelID", DynBottom.ChannelId);
            XmlHelper.AddElement(xmlOut, "bottomDefaultValue", DynBottom.DefaultValue);
            XmlHelper.AddElement(xmlOut, "bindToTicks", BindToTicks);
            XmlHelper.AddElement(xmlOut, "fullHeight", FullHeight);
            XmlHelper.AddElement(xmlOut, "intensity", Intensity);
        }

        /// <summary>
        /// Starts from the number-based defaults and overwrites each member from its element. Color
        /// and DrawPosition fall back to Color.Empty and 0 rather than Init's values, while name,
        /// edges, flags and intensity keep what Init set. Any exception ends loading silently:
        /// members read before it keep their loaded values and the rest keep defaults.
        /// </summary>
        public static ItemRegionSettings LoadFromXml(XmlNode node, int number)
        {
            var settings = new ItemRegionSettings(number);
            try
            {
                settings.Color = XmlHelper.LoadElementColor(node, "Color", Color.Empty);
                settings.DrawPosition = XmlHelper.LoadElementInt(node, "drawPosition", 0);
                settings.Name = XmlHelper.LoadElementString(node, "name", settings.Name);
                settings.XAxis = XmlHelper.LoadElementInt(node, "xAxis", 0);
                settings.YAxis = XmlHelper.LoadElementInt(node, "yAxis", 0);
                settings.DynRight.ChannelId = XmlHelper.LoadElementString(node, "rightChannelID", settings.DynRight.ChannelId);
                settings.DynLeft.ChannelId = XmlHelper.LoadElementString(node, "leftChannelID", settings.DynLeft.ChannelId);
                settings.DynTop.ChannelId = XmlHelper.LoadElementString(node, "topChannelID", settings.DynTop.ChannelId);
                settings.DynBottom.ChannelId = XmlHelper.LoadElementString(node, "bottomChannelID", settings.DynBottom.ChannelId);
                settings.DynRight.DefaultValue = XmlHelper.LoadElementDouble(node, "rightDefaultValue", settings.DynRight.DefaultValue);
                settings.DynLeft.DefaultValue = XmlHelper.LoadElementDouble(node, "leftDefaultValue", settings.DynLeft.DefaultValue);
                settings.DynTop.DefaultValue = XmlHelper.LoadElementDouble(node, "topDefaultValue", settings.DynTop.DefaultValue);
                settings.DynBottom.DefaultValue = XmlHelper.LoadElementDouble(node, "bottomDefaultValue", settings.DynBottom.DefaultValue);
                settings.BindToTicks = XmlHelper.LoadElementBool(node, "bindToTicks", settings.BindToTicks);
                settings.FullHeight = XmlHelper.LoadElementBool(node, "fullHeight", settings.FullHeight);
                settings.Intensity = XmlHelper.LoadElementInt(node, "intensity", settings.Intensity);
            }
            catch (System.Exception)
            {
            }
            return settings;
        }

        /// <summary>
        /// Maps a stored colorIndex into the pool. A missing element reads as 0, so a non-empty
        /// pool then supplies its first color. An index not below the pool length, such as 5 with a
        /// four-entry pool, leaves Color unchanged.
        /// </summary>
        public void EnsureCompatibility(XmlNode node, Color[] colorPool)
        {
            int temp = XmlHelper.LoadElementInt(node, "colorIndex", 0);
            if (temp < colorPool.Length)
                Color = colorPool[temp];
        }

        #endregion public methods
    }

    /// <summary>
    /// The settings object is shared with the caller, not copied, so the XAxis/YAxis setters write
    /// straight into it.
    /// </summary>
    internal class ItemRegion : IItem, IDisposable
    {
        #region fields

        private readonly Manager manager;
        private readonly ItemRegionSettings settings;
        /// <summary>
        /// One DynValue per edge, bound to the provider in the constructor and released in Dispose;
        /// CurrentValue moves only through AdvanceTime.
        /// </summary>
        private readonly DynValue dynLeft;
        private readonly DynValue dynRight;
        private readonly DynValue dynTop;
        private readonly DynValue dynBottom;
        /// <summary>
        /// Rebuilt by every Paint from the current values and axis scales; it holds no usable
        /// rectangle before the first Paint.
        /// </summary>
        private Rectangle regionRectangle;

        private readonly SolidBrush brush;

        #endregion fields

        #region constructors

        public ItemRegion(Manager manager, ItemRegionSettings settings)
        {
            this.manager = manager;
            this.settings = settings;
            dynLeft = new DynValue();
            dynRight = new DynValue();
            dynTop = new DynValue();
            dynBottom = new DynValue();
            dynLeft.ApplyConfiguration(settings.DynLeft, manager.View.Provider, null);
            dynRight.ApplyConfiguration(settings.DynRight, manager.View.Provider, null);
            dynTop.ApplyConfiguration(settings.DynTop, manager.View.Provider, null);
            dynBottom.ApplyConfiguration(settings.DynBottom, manager.View.Provider, null);
            // FromArgb replaces only the alpha of the chosen color; Intensity 40 gives 255 * 40 /
            // 100 = 102, and Intensity 100 gives 255.
            brush = new SolidBrush(Color.FromArgb(255 * settings.Intensity / 100, settings.Color));
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Returns a deep clone, so the caller can edit it while this item keeps drawing from its
        /// own settings.
        /// </summary>
        public ItemRegionSettings CreateSettings()
        {
            return ((ItemRegionSettings)settings.Clone());
        }

        public static string InitialName = Properties.Resources.Region;

        /// <summary>
        /// Each bound extent takes its origin from one edge and its size as the absolute pixel
        /// distance to the other edge, so swapped edge values never produce a negative size. The
        /// axis' Flipped flag decides which edge supplies the origin. An unbound extent covers
        /// ClipBounds from 0, truncated to int.
        /// </summary>
        private void CreateRectangle(Graphics gfx)
        {
            int y, width, x, height;
            // In the normal layout the tick axis runs horizontally and the value axis
            // vertically. In the other layout the roles swap, so left/right values map to y and
            // bottom/top values map to x.
            if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal)
            {
                // Tick extent: the full clip width unless BindToTicks is set, in which case
                // DynLeft/DynRight are placed on the tick axis chosen by XAxis.
                if (!settings.BindToTicks)
                {
                    x = 0;
                    width = (int) gfx.ClipBounds.Width;
                }
                else
                {
                    // Unflipped tick axis: x comes from the smaller of left/right; for example,
                    // left 5 and right 2 give x = pixel(2) and width = |pixel(5) - pixel(2)|.
                    if (!manager.AbManager.Axes[settings.XAxis].Flipped)
                    {
                        if (dynLeft.CurrentValue <= dynRight.CurrentValue)
                        {
                            x = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynLeft.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynRight.CurrentValue) - x);
                        }
                        else
                        {
                            x = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynRight.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynLeft.CurrentValue) - x);
                        }
                    }
                    else
                    {
                        // Flipped tick axis: x comes from the larger of left/right, and the width
                        // is still the absolute distance.
                        if (dynLeft.CurrentValue <= dynRight.CurrentValue)
                        {
                            x = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynRight.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynLeft.CurrentValue) - x);
                        }
                        else
                        {
                            x = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynLeft.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynRight.CurrentValue) - x);
                        }
                    }
                }
                // Value extent: the full clip height when FullHeight is set, otherwise
                // DynTop/DynBottom are placed on the value axis chosen by YAxis.
                if (settings.FullHeight)
                {
                    y = 0;
                    height = (int) gfx.ClipBounds.Height;
                }
                else
                {
                    // Unflipped value axis: y comes from the larger of top/bottom; for example,
                    // bottom 1 and top 3 give y = pixel(3) and height = |pixel(1) - pixel(3)|.
                    if (!manager.AcManager.ValueAxes[settings.YAxis].Flipped)
                    {
                        if (dynBottom.CurrentValue <= dynTop.CurrentValue)
                        {
                            y = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynTop.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynBottom.CurrentValue) - y);
                        }
                        else
                        {
                            y = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynBottom.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynTop.CurrentValue) - y);
                        }
                    }
                    else
                    {
                        // Flipped value axis: y comes from the smaller of top/bottom.
                        if (dynBottom.CurrentValue <= dynTop.CurrentValue)
                        {
                            y = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynBottom.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynTop.CurrentValue) - y);
                        }
                        else
                        {
                            y = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynTop.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynBottom.CurrentValue) - y);
                        }
                    }
                }
            }

            else
            {
                // In this layout FullHeight fills the full clip width, and top/bottom set x on the
                // value axis.
                if (settings.FullHeight)
                {
                    x = 0;
                    width = (int) gfx.ClipBounds.Width;
                }
                else
                {
                    // Unflipped value axis here: x comes from the smaller of top/bottom, the
                    // reverse of the y rule in the horizontal layout.
                    if (!manager.AcManager.ValueAxes[settings.YAxis].Flipped)
                    {
                        if (dynBottom.CurrentValue <= dynTop.CurrentValue)
                        {
                            x = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynBottom.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynTop.CurrentValue) - x);
                        }
                        else
                        {
                            x = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynTop.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynBottom.CurrentValue) - x);
                        }
                    }
                    else
                    {
                        // Flipped value axis here: x comes from the larger of top/bottom.
                        if (dynBottom.CurrentValue <= dynTop.CurrentValue)
                        {
                            x = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynTop.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynBottom.CurrentValue) - x);
                        }
                        else
                        {
                            x = manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.TransformToPixel(dynBottom.CurrentValue);
                            width =
                                Math.Abs(
                                manager.AcManager.ValueAxes[settings.YAxis].CurrentScale.
                                    TransformToPixel(dynTop.CurrentValue) - x);
                        }
                    }
                }
                // Here BindToTicks off fills the full clip height; when it is on, left/right set y
                // on the tick axis.
                if (!settings.BindToTicks)
                {
                    y = 0;
                    height = (int) gfx.ClipBounds.Height;
                }
                else
                {
                    // Unflipped tick axis here: y comes from the larger of left/right, the reverse
                    // of the x rule in the horizontal layout.
                    if (!manager.AbManager.Axes[settings.XAxis].Flipped)
                    {
                        if (dynLeft.CurrentValue <= dynRight.CurrentValue)
                        {
                            y = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynRight.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynLeft.CurrentValue) - y);
                        }
                        else
                        {
                            y = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynLeft.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynRight.CurrentValue) - y);
                        }
                    }
                    else
                    {
                        // Flipped tick axis here: y comes from the smaller of left/right.
                        if (dynLeft.CurrentValue <= dynRight.CurrentValue)
                        {
                            y = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynLeft.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynRight.CurrentValue) - y);
                        }
                        else
                        {
                            y = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(dynRight.CurrentValue);
                            height =
                                Math.Abs(
                                manager.AbManager.Axes[settings.XAxis].CurrentScale.
                                    TransformToPixel(dynLeft.CurrentValue) - y);
                        }
                    }
                }
            }

            regionRectangle = new Rectangle(x, y, width, height);
        }

        #endregion public methods

        #region IItems member

        public Manager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Regions take no pool color index: reads return 0, writes are ignored, and the color
        /// comes from settings.Color.
        /// </summary>
        public int ColorIndex
        {
            get { return 0; }
            set { }
        }

        public int DrawPosition
        {
            get { return settings.DrawPosition; }
        }

        public string Name
        {
            get { return settings.Name; }
        }

        public Bitmap Bitmap
        {
            get { return qualelia.View.Utility.Properties.Resources.region_16; }
        }

        public ProfileBaseType ProfileType
        {
            get { return ProfileBaseType.Line; }
        }

        /// <summary>
        /// Always reports active, including when no edge has a channel.
        /// </summary>
        public bool IsActive()
        {
            var test = regionRectangle; // to prevent constant is always (true)
            return true;
        }

        /// <summary>
        /// Fills only for zIndex 0 or below, so the region lies beneath items that paint in higher
        /// planes. The rectangle is rebuilt first because values or scales may have changed since
        /// the last paint.
        /// </summary>
        public void Paint(Graphics gfx, int zIndex)
        {
            if (zIndex > 0)
                return;
            CreateRectangle(gfx);
            gfx.FillRectangle(brush, regionRectangle);
        }

        /// <summary>
        /// Supplies the enclosing Region element around the children that the settings write.
        /// </summary>
        public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Region");
            settings.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Moves all four edges to timestamp x, then invalidates the chart so the next Paint
        /// recomputes the rectangle from the new values.
        /// </summary>
        public void AdvanceTime(long x)
        {
            dynRight.UpdateValue(x);
            dynLeft.UpdateValue(x);
            dynTop.UpdateValue(x);
            dynBottom.UpdateValue(x);
            manager.Chart.Invalidate();
        }

        /// <summary>
        /// Writes through to the shared settings, so the next Paint and any later save use the new
        /// axis index.
        /// </summary>
        public int XAxis
        {
            get { return settings.XAxis; }
            set { settings.XAxis = value; }
        }

        public int YAxis
        {
            get { return settings.YAxis; }
            set { settings.YAxis = value; }
        }

        public bool LicenseRequired
        {
            get { return false; }
        }

        /// <summary>
        /// Adds each non-empty edge channel id in bottom, top, left, right order; an id used by two
        /// edges is added twice.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (!string.IsNullOrEmpty(dynBottom.ChannelId))
                channels.Add(dynBottom.ChannelId);
            if (!string.IsNullOrEmpty(dynTop.ChannelId))
                channels.Add(dynTop.ChannelId);
            if (!string.IsNullOrEmpty(dynLeft.ChannelId))
                channels.Add(dynLeft.ChannelId);
            if (!string.IsNullOrEmpty(dynRight.ChannelId))
                channels.Add(dynRight.ChannelId);
        }

        public void ThrowAwayUnnecessaryData(int nrPlanes)
        {
        }

        /// <summary>
        /// Frees the brush and detaches each DynValue from the provider it was configured with in
        /// the constructor.
        /// </summary>
        public void Dispose()
        {
            if (brush != null)
                brush.Dispose();
            if (dynRight != null)
                dynRight.Remove(manager.View.Provider);
            if (dynLeft != null)
                dynLeft.Remove(manager.View.Provider);
            if (dynTop != null)
                dynTop.Remove(manager.View.Provider);
            if (dynBottom != null)
                dynBottom.Remove(manager.View.Provider);
        }

        #endregion IItems member
    }
}
