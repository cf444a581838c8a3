/*
 * Extends the cycle profile with an ONNX model and a choice of feeding it raw cycle samples or
 * band function values. Changing that choice, or reading a new model file, runs
 * UpdateBandConfigurationType, which switches bands to equidistant for band input and off for
 * sample input. NumberOfAvailableInputs and GetInputName describe what the profile offers under
 * the chosen input type, and NumberOfRequiredInputs reports what the model expects. The model and
 * input type are saved after the base profile's XML.
 */
using System.Xml;
using qualelia.Definitions;
using qualelia.ProcessData;
using qualelia.Utility;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{
    public class InspectraCycleAIProfile : InspectraCycleProfile, IAIProfile
    {
        protected InCycleONNXInputType onnxInputType;

        protected readonly AIModelWithMetadata modelWithMetadata = new AIModelWithMetadata();

        public InspectraCycleAIProfile() : base(ProfileBaseType.CycleAI)
        {
            Init();
        }

        private void Init()
        {
            //we need an initial calculation properties to initialize the proper band configuration
            //we do not want the initialized bandsParameters to the profiles that are added to the calculation profile
            calculationProperties = new InspectraCycleCalculationProperties();
            calculationProperties.Identifier = Identifier;
            // Reading a model file through ModelWithMetadata triggers this handler; loading from
            // XML does not.
            modelWithMetadata.ModelChanged += ModelWithMetadata_ModelChanged;
            calculationProperties.BandFunctions.ChosenFunctions.Clear();
            calculationProperties.BandConfigurationType = IncycleBandConfigurationType.None;
            // "reset" the onnx input type
            this.onnxInputType = InCycleONNXInputType.SampledValues;
        }

        public InCycleONNXInputType ONNXInputType
        {
            get => onnxInputType;
            set
            {
                // Assigning the current value leaves the band configuration alone.
                if (onnxInputType != value)
                {
                    onnxInputType = value;
                    UpdateBandConfigurationType();
                }
            }
        }

        public AIModel Model => modelWithMetadata.Model;

        public AIModelWithMetadata ModelWithMetadata => modelWithMetadata;

        public int NumberOfAvailableInputs
        {
            get
            {
                if (ONNXInputType == InCycleONNXInputType.SampledValues)
                    return NrSamplesPerSubCycle;
                if (BandConfigurationType == IncycleBandConfigurationType.None)
                    return 0;
                // Bounded counts are bands times valid chosen functions, so 10 bands with 3
                // functions give 30 inputs; otherwise int.MaxValue sets no limit.
                if (CycleMode == InCycleMode.Cycle // shock analysis
                    || !UseVectorSizeForNumberOfBands || 
                    BandConfigurationType == IncycleBandConfigurationType.Custom)
                    return GetNumberOfBands(0) * CalculationProperties.BandFunctions.ValidChosenFunctions.Count;
                return int.MaxValue;
            }
        }

        public string GetInputName(int index)
        {
            if (this.ONNXInputType == InCycleONNXInputType.SampledValues)
            {
                // Indices past the samples of one sub-cycle have no name.
                if (index >= NrSamplesPerSubCycle)
                    return null;
                return Resources.CycleSample + " " + index;
            }

            var funs = this.CalculationProperties.BandFunctions.ValidChosenFunctions;
            if (funs.Count == 0)
                return null;

            // Indexes run function-first within each band: with 3 functions, index 7 is function 1
            // of band 2.
            var funIndex = index % funs.Count;
            var fun = funs[funIndex];

            var bandIndex = index / funs.Count;
            if (this.CycleMode == InCycleMode.Cycle ||
                !this.UseVectorSizeForNumberOfBands ||
                this.BandConfigurationType == IncycleBandConfigurationType.Custom)
            {
                var totalBands = GetNumberOfBands(0);// not subcycle related at all
                // Only this bounded case rejects indices past the last band; otherwise any band
                // index gets a name.
                if (bandIndex >= totalBands)
                    return null;
            }
            string bandName = bandIndex.ToString();
            return@$"{Resources.Band} {bandName}: {EnumUtilityShared.GetStringByEnum(fun)}";
        }

        public int NumberOfRequiredInputs => this.ModelWithMetadata.NumberOfInputSamples;

        public int NumberOfOutputs => modelWithMetadata.OutputMetadata.Length;

        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraCycleAIProfile();
        }

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement node = base.SaveToXml(doc, bHash, bFull);

            XmlNode modelNode = modelWithMetadata.SaveToXml(doc);
            node.AppendChild(modelNode);

            // Stored as its int value; LoadFromXml falls back to SampledValues when the element is
            // missing.
            XmlHelper.AddElement(node, "ONNXInputType", (int)onnxInputType);
            return node;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            modelWithMetadata.LoadFromXml(profileNode["ModelWithMetadata"]);

            // Assigned to the field, bypassing the setter, so the band configuration loaded by the
            // base class is kept as stored.
            this.onnxInputType = (InCycleONNXInputType)XmlHelper.LoadElementInt(profileNode, "ONNXInputType", (int)InCycleONNXInputType.SampledValues);
        }

        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            // Reuse passes false for both the new-internal-id and the version-check flags.
            LoadFromXml(profileNode, false, false);
        }


        private void ModelWithMetadata_ModelChanged(object sender, System.EventArgs e)
        {
            UpdateBandConfigurationType();
        }

        private void UpdateBandConfigurationType()
        {
            if (this.onnxInputType == InCycleONNXInputType.BandValues)
            {
                // Band input keeps any configuration other than None and replaces None with
                // Equidistant.
                if (BandConfigurationType == IncycleBandConfigurationType.None)
                    BandConfigurationType = IncycleBandConfigurationType.Equidistant;
            }
            else
            {
                BandConfigurationType = IncycleBandConfigurationType.None;
            }
        }
    }
}
