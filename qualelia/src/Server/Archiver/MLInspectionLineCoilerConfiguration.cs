/*
 * Configures an inspection line coiler ML that keeps its speed and length-base settings in step
 * with the pre-welder MLs of the owning QdrLevel. Each overridden setter stores the value on
 * itself, then copies it to the level's other MLPreWelderConfiguration instances, inspection lines
 * and other coilers among them. Persistence nests the base element inside an own element that adds
 * ProductId.
 */
using qualelia.Utility;
using System;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    public class MLInspectionLineCoilerConfiguration : MLInspectionLineConfiguration
    {

        /// <summary>
        /// Hides the base constant, so this level writes its own outer element while loading still
        /// looks up the base name for the nested element.
        /// </summary>
        public new const string XmlName = "MLInspectionLineCoilerConfiguration";

        public MLInspectionLineCoilerConfiguration(int index, QdrLevelConfiguration qdrLevel) 
            : base(index, qdrLevel)
        {
            ProductId = SignalId.Unassigned;
            // These assignments go through the forwarding setters, so constructing a coiler also
            // sets both use-speed signals to AlwaysEnable on the other pre-welder MLs already in
            // QdrLevel.MLs.
            ML_UseSpeed1 = AlwaysEnable;
            ML_UseSpeed2 = AlwaysEnable;
        }

        public override bool IsPreWelder => false;
        public SignalId ProductLength
        {
            // Product length is the same stored signal as the base's L_Out, not a separate value.
            get => L_Out;
            set => L_Out = value;
        }
        public SignalId ProductId { get; set; }

        public override float LBase
        {
            get => base.LBase;
            set
            {
                // The base is set first, so this instance already holds the new value while the
                // other MLs are being updated.
                base.LBase = value;
                ApplyToAllMLs(ml => ml.LBase = value);
            }
        }

        public override SignalId ML_Active
        {
            get => base.ML_Active;
            set
            {
                base.ML_Active = value;
                ApplyToAllMLs(ml => ml.ML_Active = value);
            }
        }
        public override SignalId ML_Speed
        {
            get => base.ML_Speed;
            set
            {
                base.ML_Speed = value;
                ApplyToAllMLs(ml => ml.ML_Speed = value);
            }
        }
        public override SignalId ML_Speed2  
        {
            get => base.ML_Speed2;
            set
            {
                base.ML_Speed2 = value;
                ApplyToAllMLs(ml => ml.ML_Speed2 = value);
            }
        }
        public override SignalId ML_UseSpeed1
        {
            get => base.ML_UseSpeed1;
            set
            {
                base.ML_UseSpeed1 = value;
                ApplyToAllMLs(ml => ml.ML_UseSpeed1 = value);
            }
        }
        public override SignalId ML_UseSpeed2
        {
            get => base.ML_UseSpeed2;
            set
            {
                base.ML_UseSpeed2 = value;
                ApplyToAllMLs(ml => ml.ML_UseSpeed2 = value);
            }
        }


        /// <summary>
        /// Skips this instance to avoid setting itself twice. Targets of this type forward again,
        /// so a copy that comes back while this instance is still copying goes no further.
        /// </summary>
        private void ApplyToAllMLs(Action<MLPreWelderConfiguration> applicator)
        {
            if (applying)
                return;
            applying = true;
            foreach (MLPreWelderConfiguration m in QdrLevel.MLs.OfType<MLPreWelderConfiguration>())
                if ((object)m != this)
                    applicator(m);
            applying = false;
        }

        /// <summary>
        /// Each instance has its own flag, so it only stops copies that return to the instance that
        /// started them.
        /// </summary>
        private bool applying;

        public override MLType MLType => MLType.InspectionLineCoiler;

        public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
        {
            xmlOut.WriteStartElement(XmlName);

            if (bAddVersionCompat)
            {
                AddVersionCompatibility(xmlOut);
            }
            XmlHelper.AddElement(xmlOut, "ProductId", ProductId);

            // Passes false so version compatibility is written only once, in this outer element.
            base.SaveToXml(xmlOut, bFull, config, false);

            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version, bool bCheckVersionCompatibility)
        {
            ProductId = XmlHelper.LoadElementSignalId(mlNode, "ProductId", ProductId);

            // Reads ProductId at this level, then hands the base only the nested element that the
            // base's save wrote.
            base.LoadFromXml(archConfig, mlNode[MLInspectionLineConfiguration.XmlName], version, bCheckVersionCompatibility);
        }

        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLInspectionLineCoilerConfiguration config = level as MLInspectionLineCoilerConfiguration;
            if (config == null)
                return false;
            if (ProductId != config.ProductId) return false;

            return base.IsSame(level);
        }
    }
}
