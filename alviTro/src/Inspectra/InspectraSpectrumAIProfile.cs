/*
 * Extends the spectrum profile with an AI model and a choice of what the model is fed: either raw
 * spectrum lines, or per-band function values followed by combination values. The input type
 * decides which bands and combinations count as used, and that in turn sets
 * NumberOfAvailableInputs and the name GetInputName gives each input index. The model with its
 * metadata, and then the input type, are written after the base profile's XML and read back in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia;
using qualelia.ProcessingDiagnostics;
using qualelia.Utility;
using qualelia.Data;

namespace cytaRio.Shared.Inspectra
{
    public class InspectraSpectrumAIProfile : InspectraSpectrumProfile, IAIProfile
    {
        protected InSpectraONNXInputType onnxInputType;

        protected readonly AIModelWithMetadata modelWithMetadata = new AIModelWithMetadata();

        public InspectraSpectrumAIProfile() : base(ProfileBaseType.SpectrumAI)
        {
            Init();
        }

        private void Init()
        {
            // Band functions start with Peak in the first slot and Invalid in the next two.
            calculationProperties = new InspectraSpectrumCalculationProperties();
            calculationProperties.Identifier = Identifier;
            calculationProperties.BandFunctions.ChosenFunctions[0] = InspectraAnalogSignalFunction.Peak;
            calculationProperties.BandFunctions.ChosenFunctions[1] = InspectraAnalogSignalFunction.Invalid;
            calculationProperties.BandFunctions.ChosenFunctions[2] = InspectraAnalogSignalFunction.Invalid;

            modelWithMetadata.ModelChanged += ModelWithMetadata_ModelChanged;

            // Spectrum lines are the default model input.
            onnxInputType = InSpectraONNXInputType.FFTValues;
        }

        public InSpectraONNXInputType ONNXInputType
        {
            get
            {
                return onnxInputType;
            }
            set
            {
                // Changing the input type changes what GetUsedBands and GetUsedCombinations
                // return, and with them NumberOfAvailableInputs and the input names.
                if(onnxInputType != value)
                {
                    onnxInputType = value;
                }
            }
        }

        public AIModel Model => modelWithMetadata.Model;

        public AIModelWithMetadata ModelWithMetadata => modelWithMetadata;

        public int NumberOfAvailableInputs
        {
            get
            {
                if(ONNXInputType == InSpectraONNXInputType.BandValuesAndCharacteristicValues)
                {
                    // For example, 3 used bands with 1 valid function and 2 used combinations give
                    // 3 * 1 + 2 = 5 inputs.
                    return GetUsedBands().Count * CalculationProperties.BandFunctions.ValidChosenFunctions.Count + GetUsedCombinations().Count;
                }
                else
                {
                    return NumberOfLines;
                }
            }
        }

        public int NumberOfRequiredInputs => ModelWithMetadata.NumberOfInputSamples;

        public string GetInputName(int index)
        {
            // In this mode only indexes below NumberOfLines are named; any other index gets null.
            if(ONNXInputType == InSpectraONNXInputType.FFTValues)
            {
                if(index < NumberOfLines)
                {
                    return Properties.Resources.SpectrumValue + " " + index;
                }

                return null;
            }

            var usedChosenFunctions = CalculationProperties.BandFunctions.ValidChosenFunctions;
            var usedBands = GetUsedBands();

            int numberOfFunctions = usedChosenFunctions.Count;
            int bandCount = usedBands.Count * numberOfFunctions;

            // Band inputs come first, band by band with the functions inside each band. With 2
            // functions, index 5 gives band 2 and function 1.
            if(index < bandCount)
            {
                // the input is a combination of band number and function

                int bandIndex = index / numberOfFunctions;
                int characteristicIndex = index % numberOfFunctions;
                var characteristic = usedChosenFunctions[characteristicIndex];

                string bandName = usedBands[bandIndex].Name;
                // An unnamed band is labelled by its position in the used-band list.
                if(string.IsNullOrEmpty(bandName))
                {
                    bandName = bandIndex.ToString();
                }

                return Properties.Resources.Band + " " + bandName + ": " + EnumUtilityShared.GetStringByEnum(characteristic);
            }

            // Combination inputs follow all band inputs, so their index is counted from bandCount.
            index -= bandCount;
            var allCombinations = GetUsedCombinations();

            if(index < allCombinations.Count)
            {
                string name = allCombinations[index].Name;
                if(string.IsNullOrEmpty(name))
                {
                    name = allCombinations[index].Number.ToString();
                }

                return Properties.Resources.CharacteristicValue + " " + name;
            }

            return null;
        }

        public int NumberOfOutputs => modelWithMetadata.OutputMetadata.Length;

        #region Overrides from InspectraSpectrumProfile

        /// <summary>
        /// Returns a fresh instance of this type, built with the defaults that Init sets.
        /// </summary>
        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraSpectrumAIProfile();
        }

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            // The model node and ONNXInputType are appended after everything the base writes.
            XmlElement root = base.SaveToXml(doc, bHash, bFull);

            var node = modelWithMetadata.SaveToXml(doc);

            root.AppendChild(node);

            XmlHelper.AddElement(root, "ONNXInputType", (int)ONNXInputType);

            return root;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            // Looks up the child element named "ModelWithMetadata"; if it is missing, the XmlNode
            // indexer yields null, and that null is what is passed on.
            var node = profileNode["ModelWithMetadata"];

            modelWithMetadata.LoadFromXml(node);

            onnxInputType = (InSpectraONNXInputType)XmlHelper.LoadElementInt(profileNode, "ONNXInputType", 0);            
        }

        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            // Passes false for both bCreateNewInternalId and bCheckVersionCompatibility.
            LoadFromXml(profileNode, false, false);
        }
        #endregion
        /// <summary>
        /// Subscribed in Init; it takes no action.
        /// </summary>
        private void ModelWithMetadata_ModelChanged(object sender, EventArgs e)
        {            
        }

        public override List<CInspectraBand> GetUsedBands()
        {
            // Bands count as used only in the band-values mode; every other input type reports
            // none, so band inputs drop out of the input count and the input names.
            if(onnxInputType == InSpectraONNXInputType.BandValuesAndCharacteristicValues)
            {
                return base.GetUsedBands();
            }
            else
            {
                return new List<CInspectraBand>();
            }
        }

        public override List<CInspectraCombination> GetUsedCombinations()
        {
            if(onnxInputType == InSpectraONNXInputType.BandValuesAndCharacteristicValues)
            {
                return base.GetUsedCombinations();
            }
            else
            {
                return new List<CInspectraCombination>();
            }
        }
    }
}
