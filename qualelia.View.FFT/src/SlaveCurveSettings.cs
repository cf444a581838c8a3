/*
 * Holds the display and identification settings of one slave curve, and moves them to and from
 * XML, between copies, or in from an FFTCurveSettings source. LoadFromXml fills an instance the
 * caller has already built, and it reads back the layout that SaveToXml writes. SaveToXml writes
 * only child content, so the caller opens and closes the enclosing element. Clone creates the new
 * instance with the same curve id and then calls the virtual CloneHelp to copy every other field;
 * a subclass can override that method to copy more.
 */
using System;
using System.Xml;

using qualelia.View.Utility;

namespace qualelia.View.FFT
{	
	public class SlaveCurveSettings 
	{
		#region member variables

        /// <summary>
        /// The id strings start as empty strings, not null, which are the same values LoadFromXml
        /// assigns when their XML is missing.
        /// </summary>
        protected string dataId = "";
        protected string advanceId = "";
        protected string inspectraId = "";
        protected int colorIndex = 0;
        protected CurveStyle curveStyle = CurveStyle.Curve;
        protected FillStyle fillStyle = FillStyle.None;
        protected bool hidden = false;
        protected Guid curveId;
        protected double maxBase;
        protected double deltaBase;

        #endregion

        #region construction and io

        /// <summary>
        /// The id is the only value the constructor takes; every other field keeps its declared
        /// default, and both bases are set to zero.
        /// </summary>
        public SlaveCurveSettings(Guid id)
        {            
            curveId = id;
            this.maxBase = 0;
            this.deltaBase = 0;
        }

        public Guid CurveId
        {
            get { return curveId; }
            set { curveId = value; }
        }
        public string DataId
        {
            get { return dataId; }
            set { dataId = value; }
        }
        public string AdvanceId
        {
            get { return advanceId; }
            set { advanceId = value; }
        }
        public string InspectraId
        {
            get { return inspectraId; }
            set { inspectraId = value; }
        }
        public int ColorIndex
        {
            get { return colorIndex; }
            set { colorIndex = value; }
        }

        public CurveStyle CurveStyle
        {
            get { return curveStyle; }
            set { curveStyle = value; }
        }

        public FillStyle FillStyle
        {
            get { return fillStyle; }
            set { fillStyle = value; }
        }

        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        public double MaxBase { get => maxBase; set => maxBase = value; }

        public double DeltaBase { get => deltaBase; set => deltaBase = value; }

        /// <summary>
        /// Changes and returns the instance passed in; it does not create a new one. When their
        /// elements are missing, color index, curve style and fill keep the values s already holds,
        /// but the two bases fall back to 0 and hidden to false, whatever s held before.
        /// </summary>
        public static SlaveCurveSettings LoadFromXml(SlaveCurveSettings s, XmlNode node)
		{
            // SaveToXml nests the inspectra id inside an Inspectra element, so it is read back as
            // the inner text of that element's first child.
            var inspectraNode = node.SelectSingleNode("child::Inspectra");

            if (inspectraNode != null && inspectraNode.ChildNodes != null && inspectraNode.ChildNodes.Count > 0)
            {
                s.inspectraId = inspectraNode.ChildNodes[0].InnerText;
            }
            else
            {
                s.inspectraId = "";
            }

			s.dataId = XmlHelper.LoadElementString(node, "ChannelIdThatMustNotBeLoaded", "");

            // The advance id is stored as an attribute of the Channel element, not as a child
            // element, to match the WriteAttributeString call in SaveToXml.
            var advanceNode = node.SelectSingleNode("child::Channel");

            if (advanceNode != null && advanceNode.Attributes != null && advanceNode.Attributes.Count > 0)
            {
                s.advanceId = advanceNode.Attributes["ChannelIdThatMustNotBeLoaded"].InnerText;
            }
            else
            {
                s.advanceId = "";
            }
            
			s.colorIndex = XmlHelper.LoadElementInt(node, "colorIndex", s.colorIndex);
			s.curveStyle = (CurveStyle)XmlHelper.LoadElementInt(node, "style", (int)s.curveStyle);
			s.fillStyle = (FillStyle)XmlHelper.LoadElementInt(node, "fill", (int)s.fillStyle);
            s.deltaBase = XmlHelper.LoadElementDouble(node, "deltaBase", 0);
            s.maxBase = XmlHelper.LoadElementDouble(node, "maxBase", 0);
			s.hidden = XmlHelper.LoadElementBool(node, "hidden", false);
            // TryParse assigns its out argument whether or not parsing succeeds, so a missing or
            // malformed id still replaces the id given to the constructor.
            Guid.TryParse(XmlHelper.LoadElementString(node, "id", ""),out s.curveId);

            return s;
		}

        /// <summary>
        /// Writes no wrapping element of its own, so the caller must open and close the element
        /// that LoadFromXml later receives as its node. Because the method is virtual, a subclass
        /// can override it to write more elements.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "ChannelIdThatMustNotBeLoaded", dataId);
            xmlOut.WriteStartElement("Inspectra");
            XmlHelper.AddElement(xmlOut, "ChannelIdThatMustNotBeLoaded", inspectraId);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("Channel");
            xmlOut.WriteAttributeString("ChannelIdThatMustNotBeLoaded", advanceId);
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "colorIndex", colorIndex);
            XmlHelper.AddElement(xmlOut, "style", (int)curveStyle);
            XmlHelper.AddElement(xmlOut, "fill", (int)fillStyle);
            XmlHelper.AddElement(xmlOut, "hidden", hidden);
            XmlHelper.AddElement(xmlOut, "id", curveId.ToString());
            XmlHelper.AddElement(xmlOut, "deltaBase", deltaBase);
            XmlHelper.AddElement(xmlOut, "maxBase", maxBase);
        }

		public virtual SlaveCurveSettings Clone()
		{
			// The curve id is passed through the constructor because CloneHelp does not copy it.
			SlaveCurveSettings s = new SlaveCurveSettings(curveId);
			CloneHelp(s);
			return s;
		}

		/// <summary>
		/// Copies every field except curveId onto the target, so callers must set that id
		/// themselves, as Clone does through the constructor.
		/// </summary>
		protected virtual void CloneHelp(SlaveCurveSettings slaveCurveSettings)
		{            
            slaveCurveSettings.dataId = dataId;
            slaveCurveSettings.advanceId = advanceId;
            slaveCurveSettings.inspectraId = inspectraId;
			slaveCurveSettings.colorIndex = colorIndex;
			slaveCurveSettings.curveStyle = curveStyle;
			slaveCurveSettings.fillStyle = fillStyle;
			slaveCurveSettings.hidden = hidden;
            slaveCurveSettings.maxBase = maxBase;
            slaveCurveSettings.deltaBase = deltaBase;
		}

        /// <summary>
        /// Builds a new instance from an FFTCurveSettings. The ids, color and styles come from the
        /// source, but the two bases come from the arguments.
        /// </summary>
        public static SlaveCurveSettings GetSlaveCurveSettings(FFTCurveSettings curveSettings, double deltaBase, double maxBase, bool portHiddenParameter)
        {
            SlaveCurveSettings s = new SlaveCurveSettings(curveSettings.CurveId);
            s.AdvanceId = curveSettings.AdvanceId;
            s.ColorIndex = curveSettings.ColorIndex;
            s.DataId = curveSettings.DataId;
            s.InspectraId = curveSettings.InspectraId;
            s.FillStyle = curveSettings.FillStyle;
            s.CurveStyle = curveSettings.CurveStyle;
            s.CurveId = curveSettings.CurveId;
            s.DeltaBase = deltaBase;
            s.MaxBase = maxBase;
            if (portHiddenParameter)
            {
                // When the flag is set, Hidden is copied from the source curve; otherwise it keeps
                // the constructor default of false.
                s.Hidden = curveSettings.Hidden;
            }
            return s;
        }
		#endregion
	}
}
