/*
 * Abstract base for slave curve settings that adds a band function and its difference
 * configuration to SlaveCurveSettings. The constructor sets main-window curve and fill styles, no
 * band function, and a fresh difference config. CloneHelp and the XML methods call the base
 * versions first and then handle these two members.
 */
using System;
using System.Xml;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Inspectra.CurveData;

namespace qualelia.View.FFT
{
    public abstract class ValueSlaveCurveSettings : SlaveCurveSettings
    {
        protected InspectraAnalogSignalFunction bandFunction;
        protected DifferenceConfig differenceConfig;

        #region Construction
        protected ValueSlaveCurveSettings(Guid id)
            : base(id)
        {
            this.curveStyle = CurveStyle.MainWindow;
            this.fillStyle = FillStyle.MainWindow;

            this.bandFunction = InspectraAnalogSignalFunction.None;
            this.differenceConfig = new DifferenceConfig();
        }
        #endregion
        #region Properties
        public InspectraAnalogSignalFunction BandFunction
        {
            get { return this.bandFunction; }
            set { this.bandFunction = value; }
        }

        public DifferenceConfig BandFunctionDifferenceConfig
        {
            get { return this.differenceConfig; }
            set { this.differenceConfig = value; }
        }
        #endregion
        #region Clone
        /// <summary>
        /// A target that is not a ValueSlaveCurveSettings makes the as-cast yield null, and the
        /// assignments then throw. The difference config is cloned, so the copy can change it
        /// without affecting this object.
        /// </summary>
        protected override void CloneHelp(SlaveCurveSettings slaveCurveSettings)
        {
            base.CloneHelp(slaveCurveSettings);
            var Target = (slaveCurveSettings as ValueSlaveCurveSettings);
            Target.BandFunction = this.bandFunction;
            Target.BandFunctionDifferenceConfig = this.differenceConfig.Clone();
        }
        #endregion
        #region Load/Save
        /// <summary>
        /// Loads the base fields, then the band function from its int element, defaulting to None.
        /// The difference config is neither read here nor written by SaveToXml. Returns s itself.
        /// </summary>
        public static ValueSlaveCurveSettings LoadFromXml(ValueSlaveCurveSettings s, XmlNode node)
        {
            SlaveCurveSettings.LoadFromXml(s, node);
            s.bandFunction = (InspectraAnalogSignalFunction)Utility.XmlHelper.LoadElementInt(node, "BandCurveFunction", (int)InspectraAnalogSignalFunction.None);
            return s;
        }

        public override void SaveToXml(XmlWriter xmlOut)
        {
            base.SaveToXml(xmlOut);
            Utility.XmlHelper.AddElement(xmlOut, "BandCurveFunction", (int)this.bandFunction);
        }
        #endregion
        #region Abstract Methods
        public abstract double GetRealMaxBaseWithoutBandSpectrum();
        #endregion
    }
}
