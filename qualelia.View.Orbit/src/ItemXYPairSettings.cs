/*
 * Holds the configurable state of an XY pair item: axes, colour, trail length, dot and line size,
 * the X, Y, enable and reset channel IDs, trajectory mode and sampling. Init sets defaults, and
 * Clone copies each property into a fresh instance. SaveToXml and LoadFromXml use the same element
 * names. LoadFromXml also reads an older layout that kept the enable channel under triggerId and
 * the signal IDs as flat elements.
 */
using qualelia.View.Orbit.Dialogs;
using qualelia.Utility;
using System.Xml;
using cytaRio.Shared;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    #region ItemXYPairSettings
    class ItemXYPairSettings: IItemSettingsWithColorIndex
    {
        /// <summary>
        /// Defaults used by Init and by LoadFromXml when samplingMethod or samplingPeriod is
        /// absent.
        /// </summary>
        public static int DefaultSamplingPeriod = 50;
        public static XYSamplingMethod DefaultSamplingMethod = XYSamplingMethod.EveryPeriod;

        public int TrackWidth { get; set; }
        public int DotSize { get; set; }
        /// <summary>
        /// Cap on the pairs ItemXYPair keeps; the default 1 keeps only the newest point.
        /// </summary>
        public int TrackedPairs{ get; set; }
        public XYSamplingMethod SamplingMethod { get; set; }
        /// <summary>
        /// Used when SamplingMethod is not EverySample; ItemXYPair raises it to at least 1 and
        /// multiplies it by 10000 to get its step.
        /// </summary>
        public int SamplingPeriod { get; set; }
        public string YSignalID { get; set; }
        public string XSignalID { get; set; }

        public int ColorIndex { get; set; }

        /// <summary>
        /// Empty means no enable gate, so ItemXYPair takes every step.
        /// </summary>
        public string EnableID { get; set; }
        public string ResetId { get; set; }

        /// <summary>
        /// When true, ItemXYPair leaves the track unconnected across a disabled step.
        /// </summary>
        public bool TrajectoryMode { get; set; }

        #region Constructors
        /// <summary>
        /// The number only feeds the initial name.
        /// </summary>
        public ItemXYPairSettings(int number)
        {
            Init(number);
        }

        /// <summary>
        /// Starts from defaults, then replaces the name with one AcManager finds free in
        /// acSettings.
        /// </summary>
        public ItemXYPairSettings(AcSettings acSettings)
        {
            Init(0);
            Name = AcManager.GetAvailableName(acSettings, typeof (ItemXYPair));
        }

        void Init(int number)
        {
            Name = AcManager.GetInitialName(typeof (ItemXYPair), number);
            YAxis = 0;
            XAxis = 0;
            DrawPosition = 1;
            ColorIndex = 0;

            DotSize = 8;
            TrackedPairs = 1;
            TrackWidth = 2;
            YSignalID = "";
            XSignalID = "";
            EnableID = string.Empty;
            ResetId = string.Empty;
            TrajectoryMode = false;
            SamplingMethod = DefaultSamplingMethod;
            SamplingPeriod = DefaultSamplingPeriod;
        }
        #endregion

        #region IItemSettings Members

        public IItemSettings Clone()
        {
            // Built through the number 0 constructor so Init runs first; every property is then
            // overwritten by the initializer.
            return new ItemXYPairSettings(0)
            {
                Name = Name,
                YAxis = YAxis,
                YSignalID = YSignalID,
                XAxis = XAxis,
                XSignalID = XSignalID,
                DrawPosition = DrawPosition,
                ColorIndex = ColorIndex,
                TrackedPairs = TrackedPairs,
                DotSize = DotSize,
                TrackWidth = TrackWidth,
                EnableID = EnableID,
                ResetId = ResetId,
                TrajectoryMode = TrajectoryMode,
                SamplingMethod = SamplingMethod,
                SamplingPeriod = SamplingPeriod
            };
        }

        public int XAxis { get; set; }

        public int YAxis { get; set; }

        public string Name { get; set; }

        public int DrawPosition { get; set; }

        /// <summary>
        /// The node carries the item's name and icon; the ControlXYPair editor is created only when
        /// the lambda is invoked.
        /// </summary>
        public DynamicViewPropertiesNode CreatePropertiesNode(ControlDialogInfo info, ManagerSettings managerSettings, ProfileBaseType profileType)
        {
            return new DynamicViewPropertiesNode(FDPropertiesForm.GetItemName(this), Icons.Gui.All.Images.PairXY(16), () => new ControlXYPair(info, managerSettings, this));
        }

        /// <summary>
        /// Element names must match those read in LoadFromXml; signal IDs are nested under XSignal
        /// and YSignal, and samplingMethod is written as its integer value.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "name", Name);
            XmlHelper.AddElement(xmlOut, "yAxis", YAxis);
            XmlHelper.AddElement(xmlOut, "xAxis", XAxis);
            XmlHelper.AddElement(xmlOut, "drawPosition", DrawPosition);
            XmlHelper.AddElement(xmlOut, "colorIndex", ColorIndex);
            XmlHelper.AddElement(xmlOut, "trackedPairs", TrackedPairs);
            XmlHelper.AddElement(xmlOut, "dotSize", DotSize);
            XmlHelper.AddElement(xmlOut, "trackWidth", TrackWidth);

            xmlOut.WriteStartElement("XSignal");
            XmlHelper.AddElement(xmlOut, "ChannelID", XSignalID);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("YSignal");
            XmlHelper.AddElement(xmlOut, "ChannelID", YSignalID);
            xmlOut.WriteEndElement();

            XmlHelper.AddElement(xmlOut, "enableId", EnableID);
            XmlHelper.AddElement(xmlOut, "resetId", ResetId);
            XmlHelper.AddElement(xmlOut, "trajectoryMode", TrajectoryMode);
            XmlHelper.AddElement(xmlOut, "samplingMethod", (int) SamplingMethod);
            XmlHelper.AddElement(xmlOut, "samplingPeriod", SamplingPeriod);
        }

        /// <summary>
        /// Starts from the Init defaults for number, so any element missing from node keeps its
        /// default.
        /// </summary>
        public static ItemXYPairSettings LoadFromXml(XmlNode node, int number)
        {
            var itemProps = new ItemXYPairSettings(number);
            itemProps.Name = XmlHelper.LoadElementString(node, "name", itemProps.Name);
            itemProps.YAxis = XmlHelper.LoadElementInt(node, "yAxis", itemProps.YAxis);
            itemProps.XAxis = XmlHelper.LoadElementInt(node, "xAxis", itemProps.XAxis);
            itemProps.DrawPosition = XmlHelper.LoadElementInt(node, "drawPosition", itemProps.DrawPosition);
            itemProps.ColorIndex = XmlHelper.LoadElementInt(node, "colorIndex", itemProps.ColorIndex);
            itemProps.TrackedPairs = XmlHelper.LoadElementInt(node, "trackedPairs", itemProps.TrackedPairs);
            itemProps.DotSize = XmlHelper.LoadElementInt(node, "dotSize", itemProps.DotSize);
            itemProps.TrackWidth = XmlHelper.LoadElementInt(node, "trackWidth", itemProps.TrackWidth);

            // old is true when the triggerId lookup yields anything but its fallback "old",
            // marking the older layout; EnableID is then taken from triggerId and the sampling
            // method is forced to EverySample.
            var old = XmlHelper.LoadElementString(node, "triggerId", "old") != "old";
            if (old)
                itemProps.EnableID = XmlHelper.LoadElementString(node, "triggerId", string.Empty);
            else
                itemProps.EnableID = XmlHelper.LoadElementString(node, "enableId", itemProps.EnableID);

            // An enable ID containing "valid" is dropped, which leaves the item ungated.
            if (itemProps.EnableID.Contains("valid")) //do not save this pseudochannel anymore
                itemProps.EnableID = string.Empty;

            itemProps.ResetId = XmlHelper.LoadElementString(node, "resetId", itemProps.ResetId);
            itemProps.TrajectoryMode = XmlHelper.LoadElementBool(node, "trajectoryMode", itemProps.TrajectoryMode);

            #region Load Signal IDs
            // The newer layout nests the ID in XSignal/ChannelID; without that child the flat
            // xSignalID element is read.
            XmlNode xSignalNode = node["XSignal"];
            if (xSignalNode != null)
            {
                itemProps.XSignalID = XmlHelper.LoadElementString(xSignalNode, "ChannelID", itemProps.XSignalID);
            }
            else
            {
                ////for backwards compatibility
                itemProps.XSignalID = XmlHelper.LoadElementString(node, "xSignalID", itemProps.XSignalID);
            }

            XmlNode ySignalNode = node["YSignal"];
            if (ySignalNode != null)
            {
                itemProps.YSignalID = XmlHelper.LoadElementString(ySignalNode, "ChannelID", itemProps.YSignalID);
            }
            else
            {
                ////for backwards compatibility
                itemProps.YSignalID = XmlHelper.LoadElementString(node, "ySignalID", itemProps.YSignalID);
            }
            #endregion

            if (old)
                itemProps.SamplingMethod = XYSamplingMethod.EverySample;
            else
                itemProps.SamplingMethod = (XYSamplingMethod) XmlHelper.LoadElementInt(node, "samplingMethod", (int) DefaultSamplingMethod);
            itemProps.SamplingPeriod = XmlHelper.LoadElementInt(node, "samplingPeriod",
                                                                ItemXYPairSettings.DefaultSamplingPeriod);

            if (XmlHelper.LoadElementString(node, "triggerId", "old") != "old")
                itemProps.SamplingMethod = XYSamplingMethod.EverySample;


            return itemProps;
        }
        #endregion
    }


    #endregion
}
