/*
 * Describes one view perspective: two factors placing the centre of the back plane, horizontally
 * and vertically, plus a name and a type (Default, Front or Custom). Every new instance first
 * reads the factors from the registry "Layout" section, so defaults come from the stored profile.
 * XML stores the factors and the name but not the type, so loaded perspectives come back as
 * Custom. CreateCurrentPerspective produces the unnamed Custom working copy that LayoutSettings
 * keeps, and HasEqualFactors compares only the two factors.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class PerspectiveSettings : MainRegistrySettings
    {
       #region Members
        public double fctBackPlaneCenterH;
        public double fctBackPlaneCenterV;
        public string name;
        public PerspectiveType perspectiveType;
        #endregion

        /// <summary>
        /// Mutable static fields used as fallbacks for missing registry values and missing XML
        /// elements.
        /// </summary>
        public static double fctBackPlaneCenterHDefault = 0.75;
        public static double fctBackPlaneCenterVDefault = 0.25;

        /// <summary>
        /// Reads the factors and the name from the registry, then clears the name and marks the
        /// instance Custom. A fresh instance therefore keeps only the stored factors.
        /// </summary>
        public PerspectiveSettings(FFTView.ViewMode mode) : base(mode)
        {
            LoadFromRegistry();
            perspectiveType = PerspectiveType.Custom;
            name = string.Empty;
        }

        #region Properties

        public PerspectiveType PerspectiveType 
        { 
            get { return perspectiveType; }
            set { perspectiveType = value; }
        }
        

        public double FctBackPlaneCenterH
        {
            get { return fctBackPlaneCenterH; }
            set { fctBackPlaneCenterH = value; }
        }

        public double FctBackPlaneCenterV
        {
            get { return fctBackPlaneCenterV; }
            set { fctBackPlaneCenterV = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Default and Front show fixed resource strings whatever their name is; a Custom
        /// perspective shows its name, or a generic resource string when the name is empty.
        /// </summary>
        public override string ToString()
        {
            if (perspectiveType == PerspectiveType.Default)
                return Properties.Resources.DefaultPerspective;
            if (perspectiveType == PerspectiveType.Front)
                return Properties.Resources.FrontPerspective;
            if (string.IsNullOrEmpty(name))
                return Properties.Resources.CustomPerspective;
            else
                return name;
        }

        #region Data manipulation

        /// <summary>
        /// The registry read in the constructor is overwritten by the initializer, which copies all
        /// four fields.
        /// </summary>
        public PerspectiveSettings Clone()
        {
            return new PerspectiveSettings(Mode)
                   {
                       perspectiveType = this.perspectiveType,
                       FctBackPlaneCenterH = this.fctBackPlaneCenterH,
                       fctBackPlaneCenterV = fctBackPlaneCenterV,
                       Name = this.name
                   };
        }

        /// <summary>
        /// Keeps the factors but drops the identity, so the result is always an unnamed Custom
        /// perspective.
        /// </summary>
        public PerspectiveSettings CreateCurrentPerspective()
        {
            PerspectiveSettings currentPerspective = this.Clone();
            currentPerspective.Name = string.Empty;
            currentPerspective.perspectiveType = PerspectiveType.Custom;
            return currentPerspective;
        }

        #endregion
        #region Load and Save

        /// <summary>
        /// Uses the same element names as the old flat layout format, "fctPlaneH" and "fctPlaneV",
        /// inside a "Perspective" element.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Perspective");
            XmlHelper.AddElement(xmlOut, "fctPlaneH", fctBackPlaneCenterH);
            XmlHelper.AddElement(xmlOut, "fctPlaneV", fctBackPlaneCenterV);
            XmlHelper.AddElement(xmlOut, "name", name);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Writes the elements back to back with no wrapper; the caller supplies any enclosing
        /// element.
        /// </summary>
        public static void SaveToXml(XmlWriter xmlOut, List<PerspectiveSettings> settings)
        {
            foreach (var perspective in settings)
            {
                perspective.SaveToXml(xmlOut);
            }
        }

        /// <summary>
        /// A null node yields a registry-initialised Custom instance. A missing "name" element
        /// becomes the generic perspective resource string rather than empty.
        /// </summary>
        public static PerspectiveSettings LoadFromXml(FFTView.ViewMode mode, XmlNode perspectiveNode)
        {
            PerspectiveSettings settings = new PerspectiveSettings(mode);
            
            if (null == perspectiveNode)
                return settings;

            settings.FctBackPlaneCenterH = XmlHelper.LoadElementDouble(perspectiveNode, "fctPlaneH", fctBackPlaneCenterHDefault);
            settings.FctBackPlaneCenterV = XmlHelper.LoadElementDouble(perspectiveNode, "fctPlaneV", fctBackPlaneCenterVDefault);
            settings.Name = XmlHelper.LoadElementString(perspectiveNode, "name", Properties.Resources.Perspective);
            return settings;
        }

        public static List<PerspectiveSettings> LoadListFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            var listSettings = new List<PerspectiveSettings>();
            // Only direct "Perspective" children are taken, in document order.
            var perspectiveNodes = node.SelectNodes("child::Perspective");
            foreach (XmlNode perspectiveNode in perspectiveNodes)
            {
                PerspectiveSettings settings = LoadFromXml(mode, perspectiveNode);
                listSettings.Add(settings);
            }
            return listSettings;
        }

        /// <summary>
        /// Shares the "Layout" section with LayoutSettings, so these keys sit next to the general
        /// layout keys.
        /// </summary>
        public void LoadFromRegistry()
        {
            fctBackPlaneCenterH = Profiler.ReadProfileDouble("Layout", "fctPlaneH", fctBackPlaneCenterHDefault);
            fctBackPlaneCenterV = Profiler.ReadProfileDouble("Layout", "fctPlaneV", fctBackPlaneCenterVDefault);
            name = Profiler.ReadProfileString("Layout", "perspectiveName", string.Empty);
        }

        public void SaveToRegistry()
        {
            Profiler.WriteProfileDouble("Layout", "fctPlaneH", fctBackPlaneCenterH);
            Profiler.WriteProfileDouble("Layout", "fctPlaneV", fctBackPlaneCenterV);
            Profiler.WriteProfileString("Layout", "perspectiveName", name);
        }
        #endregion

        #region Comparison

        /// <summary>
        /// Uses exact double equality, so factors that differ only by rounding count as different;
        /// name and type are ignored.
        /// </summary>
        public bool HasEqualFactors(PerspectiveSettings other)
        {
            if (null == other)
                return false;
            return (other.fctBackPlaneCenterH == this.fctBackPlaneCenterH && other.fctBackPlaneCenterV == this.fctBackPlaneCenterV);
        }

        #endregion
        #region Copying

        /// <summary>
        /// Overwrites all four fields of an existing instance instead of creating a new one, so
        /// holders of that reference see the change.
        /// </summary>
        public void CopyTo(PerspectiveSettings other)
        {
            other.perspectiveType = this.perspectiveType;
            other.fctBackPlaneCenterH = this.fctBackPlaneCenterH;
            other.fctBackPlaneCenterV = this.fctBackPlaneCenterV;
            other.name = this.name;
        }

        #endregion

        #endregion

    }
}
