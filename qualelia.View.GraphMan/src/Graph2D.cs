/*
 * Draws a 2D graph that has one value axis and a color axis, and tracks two optional zone channels
 * by id. The layout phases first add the color axis width to the base result, then place the axis
 * next to the y axis or the inner area. Zone ids set through the properties take data provider
 * references, and OnRemove gives them back. Each manager time advance adds pixels from a traverse
 * vector channel to a counter. UpdateContent and UpdateRange add that counter to the content's
 * invalid pixels for one redraw and then clear it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.GraphMan.Utility;

using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.GraphMan.Traverse;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    /// <summary>
    /// Adds a color axis, two zone channels and traverse pixel tracking to the base graph.
    /// </summary>
    public class Graph2D : Graph
    {
        /// <summary>
        /// Channel objects for the zones, obtained from the data provider; null while no reference
        /// is held.
        /// </summary>
        protected IChannelInfo2 beginZone;
        protected IChannelInfo2 endZone;
        /// <summary>
        /// Zone ids kept apart from the channel objects; Util.InvalidId means no zone and is what
        /// gets saved.
        /// </summary>
        protected string beginZoneId;
        protected string endZoneId;

        // Constructor(s)
        public Graph2D(GraphManager manager, XAxis xAxis)
            : this(manager, xAxis, -1)
        {
        }

        /// <summary>
        /// The shorter constructor passes -1 for pos. The Config2D setter stores value.Clone(), not
        /// the shared preferences object.
        /// </summary>
        public Graph2D(GraphManager manager, XAxis xAxis, int pos)
            : base(manager, xAxis, GraphType.T2D, pos)
        {
            Config2D = Preferences.Graph2D;

            // The instance is not kept here; later code reads yAxises[0] and expects a YAxis2D
            // there.
            new YAxis2D(this, new ScaleDouble(0, 1));
            ColorAxis = new ColorAxis(this, new ScaleDouble(0, 100));

            beginZone = null; endZone = null;
            beginZoneId = Util.InvalidId; endZoneId = Util.InvalidId;

            // Unsubscribed in OnRemove, so a removed graph no longer reacts to time advances.
            if (manager != null)
                manager.BeforeXAxisAdvanceTime += OnAdvanceTime;
        }

        /// <summary>
        /// Creates the content control only once, inside Suspend/ResumeLayout on the manager, but
        /// refreshes its layout on every call.
        /// </summary>
        protected override void CreateContent()
        {
            if (_content == null)
            {
                manager.SuspendLayout();
                _content = new Graph2DContent(this);
                manager.Controls.Add(content);
                manager.ResumeLayout(false);
            }
            _content.UpdateLayout();
        }

        /// <summary>
        /// The color axis lays itself out against rectAll and rectInner, and its size is added to
        /// the base result.
        /// </summary>
        public override int OnLayoutPhase1(Graphics gfx, Rectangle rectGraph, Size sizeFont, ref int barsWidth)
        {
            return base.OnLayoutPhase1(gfx, rectGraph, sizeFont, ref barsWidth) + ColorAxis.OnLayout(gfx, rectAll, rectInner);
        }

        public override void OnLayoutPhase2(Graphics gfx, int axisWidth, Size sizeFont, int barsWidth)
        {
            base.OnLayoutPhase2(gfx, axisWidth, sizeFont, barsWidth);

            // This describes the layout type of the x-axis, accounting for position switching of the signal bars / value axis
            LayoutType layoutType = manager.LayoutType;
            // When the switch flag is set, the direction is mirrored, so LeftToRight is treated as
            // RightToLeft and the color axis goes on the other side.
            if (SwitchValueAxisAndSignalBarsPosition)
            {
                switch (layoutType)
                {
                    case LayoutType.LeftToRight:
                        layoutType = LayoutType.RightToLeft;
                        break;
                    case LayoutType.RightToLeft:
                        layoutType = LayoutType.LeftToRight;
                        break;
                    case LayoutType.TopToBottom:
                        layoutType = LayoutType.BottomToTop;
                        break;
                    case LayoutType.BottomToTop:
                        layoutType = LayoutType.TopToBottom;
                        break;
                }
            }

            // Set the coordinates of the color axis
            // Regarding the y-axis: The layoutType variable is not used from here on, to decide in which direction the axis
            // should be drawn, because when the + - buttons are not visible, the y-axis is drawn on the correct side (instead of
            // over-drawing the + -)
            int colorAxisStart = 0;
            // With the y axis shown, the color axis sits right against it. With LeftToRight, y
            // axis X = 40 and color width 12, the start is 40 - 12 = 28. Without it, the axis
            // moves past the signal bars: rectInner.X = 100, width 12 and barsWidth 30 give 58.
            if (manager.Config.ShowYAxis)
            {
                switch (layoutType)
                {
                    case LayoutType.LeftToRight:
                        colorAxisStart = yAxises[0].RectAll.X - ColorAxis.RectAll.Width;
                        break;
                    case LayoutType.RightToLeft:
                        colorAxisStart = yAxises[0].RectAll.Right;
                        break;
                    case LayoutType.TopToBottom:
                        colorAxisStart = yAxises[0].RectAll.Top - ColorAxis.RectAll.Height;
                        break;
                    case LayoutType.BottomToTop:
                        colorAxisStart = yAxises[0].RectAll.Bottom;
                        break;
                }
            }
            else
            {
                switch (layoutType)
                {
                    case LayoutType.LeftToRight:
                        colorAxisStart = rectInner.X - ColorAxis.RectAll.Width - barsWidth;
                        break;
                    case LayoutType.RightToLeft:
                        colorAxisStart = rectInner.Right + barsWidth;
                        break;
                    case LayoutType.TopToBottom:
                        colorAxisStart = rectInner.Top - ColorAxis.RectAll.Height - barsWidth;
                        break;
                    case LayoutType.BottomToTop:
                        colorAxisStart = rectInner.Bottom + barsWidth;
                        break;
                }
            }
            // Rectangle is a struct, so the modified copy must be assigned back. Only X or Y
            // moves; the size from phase 1 is kept.
            Rectangle newRect = ColorAxis.RectAll;    // The previously calculated width (which is smaller than the axis height) remains
            if (manager.IsLayoutHorizontal)
                newRect.X = colorAxisStart;
            else
                newRect.Y = colorAxisStart;
            ColorAxis.RectAll = newRect;
        }

        public override void OnEndLayout()
        {
            base.OnEndLayout();
            ColorAxis.OnEndLayout();
        }

        /// <summary>
        /// Zone references are released only when channels are disposed; otherwise the zone fields
        /// keep their objects. The base removal runs last.
        /// </summary>
        public override void OnRemove(bool bDisposeChannels)
        {
            ColorAxis.OnRemove();

            if (bDisposeChannels)
            {
                if (beginZone != null)
                {
                    manager.DataProvider.RemoveReferences(new string[] { beginZone.Id });
                    beginZone = null;
                }
                if (endZone != null)
                {
                    manager.DataProvider.RemoveReferences(new string[] { endZone.Id });
                    endZone = null;
                }
            }

            if (manager != null)
                manager.BeforeXAxisAdvanceTime -= OnAdvanceTime;
            base.OnRemove(bDisposeChannels);
        }

        public ColorAxis ColorAxis
        {
            get;
        }

        /// <summary>
        /// Returns null when the new manager does not create a Graph2D. Expects the first y axis to
        /// hold at least one channel reference, and copies only that first one.
        /// </summary>
        protected override Graph CreateCopy(GraphManager newManager, int newPosition)
        {
            Graph2D destGraph = newManager.CreateGraph(GraphType, newPosition) as Graph2D;
            if (destGraph == null)
                return null;

            destGraph.GraphConfig = GraphConfig;
            destGraph.Config2D = Config2D;

            // ApplyScaleMode runs after Unzoomed and Config are set, so the copied scale mode
            // applies to the copied range.
            destGraph.yAxises[0].AddChannel(yAxises[0].channelRefs[0], -1);
            destGraph.yAxises[0].Unzoomed = yAxises[0].Unzoomed;
            destGraph.yAxises[0].Config = yAxises[0].Config;
            destGraph.yAxises[0].ApplyScaleMode();
            destGraph.ColorAxis.ColorList = ColorAxis.ColorList;
            destGraph.ColorAxis.Unzoomed = ColorAxis.Unzoomed;
            destGraph.ColorAxis.Config = ColorAxis.Config;
            destGraph.ColorAxis.ApplyScaleMode();
            // Assigning through the properties takes a provider reference of the copy's own for
            // each zone, so disposing the channels of either graph leaves the other's intact.
            destGraph.BeginZoneId = beginZoneId;
            destGraph.EndZoneId = endZoneId;

            return destGraph;
        }

        public PrefGraph2D Config2D
        {
            get
            {
                return config2D;
            }
            set
            {
                config2D = value.Clone();
            }
        }
        public IChannelInfo2 BeginZone
        {
            get
            {
                return beginZone;
            }
        }
        public IChannelInfo2 EndZone
        {
            get
            {
                return endZone;
            }
        }
        /// <summary>
        /// Setting the current value again returns early, so the same zone is not referenced twice.
        /// </summary>
        public string BeginZoneId
        {
            get
            {
                return beginZoneId;
            }
            set
            {
                if (beginZoneId == value)
                    return;

                beginZoneId = value;

                // Releases the old zone's reference before taking one for the new id.
                UpdateChannel(beginZoneId, ref beginZone);
            }
        }
        public string EndZoneId
        {
            get
            {
                return endZoneId;
            }
            set
            {
                if (endZoneId == value)
                    return;

                endZoneId = value;

                UpdateChannel(endZoneId, ref endZone);
            }
        }

        PrefGraph2D config2D;
        /// <summary>
        /// Largest pixel count returned by AdvanceTime since the last redraw; a redraw resets it to
        /// 0.
        /// </summary>
        int extraPixels;

        /// <summary>
        /// Returns null when there is no y axis or the first one is not a YAxis2D.
        /// </summary>
        internal VectorChannelRef GetVectorChannel()
        {
            if (yAxises.Count > 0)
                if (yAxises[0] is YAxis2D yaxis)
                    return yaxis.GetVectorChannel();
            return null;
        }

        internal ChannelRef Get2DChannel()
        {
            if (yAxises.Count > 0)
                if (yAxises[0] is YAxis2D yaxis)
                    return yaxis.GetFirstChannel();
            return null;
        }

        /// <summary>
        /// True only when the vector channel is a traverse channel; a null channel gives false.
        /// </summary>
        internal bool HasTraverseChannel => GetVectorChannel() is ITraverseVectorChannelRef;

        public override void AutoScale()
        {
            base.AutoScale();
            ColorAxis.AutoScale();
        }

        public override void ApplyScaleMode()
        {
            base.ApplyScaleMode();
            ColorAxis.ApplyScaleMode();
        }

        // Protected methods

        protected override void InternalSaveToXml(XmlWriter xmlOut)
        {
            // Writes a Config2D element with ShowCrossProfile and both zones, then a ColorAxis
            // element. InternalLoadFromXml reads back the same layout.
            base.InternalSaveToXml(xmlOut);

            xmlOut.WriteStartElement("Config2D");

            XmlHelper.AddElement(xmlOut, "ShowCrossProfile", config2D.ShowCrossProfile);

            SaveChannel(xmlOut, "BeginZone", beginZoneId);
            SaveChannel(xmlOut, "EndZone", endZoneId);

            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("ColorAxis");
            ColorAxis.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        protected override void InternalLoadFromXml(XmlNode graphNode, int version)
        {
            base.InternalLoadFromXml(graphNode, version);

            // If ShowCrossProfile is missing, the current setting is kept as the default.
            XmlNode n2D = graphNode["Config2D"];
            config2D.ShowCrossProfile = XmlHelper.LoadElementBool(n2D, "ShowCrossProfile", config2D.ShowCrossProfile);

            // Assigning through the properties takes provider references for the loaded ids.
            BeginZoneId = LoadChannel(n2D, "BeginZone");
            EndZoneId = LoadChannel(n2D, "EndZone");

            Axis.LoadFromXml(graphNode["ColorAxis"], manager, this, version);
        }

        /// <summary>
        /// Writes &lt;name&gt;&lt;Channel Id="id"/&gt;&lt;/name&gt;; an invalid id is written as it
        /// is.
        /// </summary>
        protected static void SaveChannel(XmlWriter xmlOut, string name, string id)
        {
            xmlOut.WriteStartElement(name);
            xmlOut.WriteStartElement("Channel");
            xmlOut.WriteAttributeString("Id", id);
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// A missing element, a missing Channel child or an empty Id attribute all give
        /// Util.InvalidId. XmlElement.GetAttribute returns an empty string when the attribute is
        /// absent.
        /// </summary>
        protected static string LoadChannel(XmlNode node, string name)
        {
            XmlNode child = node[name];
            if (child == null)
                return Util.InvalidId;

            if (child["Channel"] == null)
                return Util.InvalidId;

            string id = child["Channel"].GetAttribute("Id");
            if (string.IsNullOrEmpty(id))
                return Util.InvalidId;

            return id;
        }

        /// <summary>
        /// Appends only valid zone ids after the base channels; ids are not checked for duplicates.
        /// </summary>
        public override void GetAllChannels(List<string> channels)
        {
            base.GetAllChannels(channels);

            if (beginZoneId != Util.InvalidId)
                channels.Add(beginZoneId);

            if (endZoneId != Util.InvalidId)
                channels.Add(endZoneId);
        }

        /// <summary>
        /// The channel is left null when the provider returns no channel for the id.
        /// </summary>
        protected void UpdateChannel(string id, ref IChannelInfo2 channel)
        {
            if (channel != null)
            {
                manager.DataProvider.RemoveReferences(new string[] { channel.Id });
                channel = null;
            }

            IChannelInfo2[] channels;
            manager.DataProvider.AddReferencesEx(new string[] { id }, out channels);
            // Only the first returned channel is used, since one id was requested.
            if (channels != null && channels.Length > 0)
                channel = channels[0];
        }

        /// <summary>
        /// The color axis update runs even when the base already needs an update, so both scales
        /// are refreshed; the result is true if either changed.
        /// </summary>
        public override bool UpdateDynamicScales(long timeRef, bool updateManualScales = true)
        {
            bool bNeedUpdate = base.UpdateDynamicScales(timeRef, updateManualScales);
            if (ColorAxis.UpdateDynamicScale(timeRef))
                bNeedUpdate = true;
            return bNeedUpdate;           
        }

        /// <summary>
        /// Keeps the maximum across advances: returns of 5 and then 3 leave 5 until the next
        /// redraw.
        /// </summary>
        void OnAdvanceTime(long timeRef)
        {
            if (GetVectorChannel() is ITraverseVectorChannelRef traverseChannel)
                extraPixels = Math.Max(extraPixels, traverseChannel.AdvanceTime(timeRef));
        }


        /// <summary>
        /// Redraws extra pixels only on a real scroll. Example: extraPixels 5 and InvalidPixels 20
        /// give 25 during the base update, then 20 again.
        /// </summary>
        public override void UpdateContent(int deltaPixels)
        {
            if (!(content is Graph2DContent c))
                return;

            // The content must be widened before the base update so that the base redraw covers
            // the extra pixels.
            if (deltaPixels > 0)
                c.IncreaseInvalidPixels(extraPixels);

            base.UpdateContent(deltaPixels);

            if (deltaPixels > 0)
            {
                // Restoring and clearing only when deltaPixels > 0 keeps the counter for a later
                // scroll.
                c.RestoreInvalidPixels();
                extraPixels = 0;
            }
        }

        /// <summary>
        /// An empty range returns before the reset, so the pending extra pixels are kept.
        /// </summary>
        public override void UpdateRange(int pixelBegin, int pixelEnd)
        {
            if (pixelBegin == pixelEnd)
                return;

            Graph2DContent c = content as Graph2DContent;
            if (c == null)
                return;

            // Widening is done the same way as in UpdateContent, but without a delta check,
            // because any non-empty range redraws.
            c.IncreaseInvalidPixels(extraPixels);
            base.UpdateRange(pixelBegin, pixelEnd);

            c.RestoreInvalidPixels();
            extraPixels = 0;
        }
    }
}
