/*
 * Pairs a loaded ONNX model's raw bytes with the metadata describing its input and outputs, and
 * persists both to XML. Read replaces the AIModel from a file, has the static MetadataReader
 * derive fresh metadata from the model bytes, then raises ModelChanged so listeners can react.
 * MetadataReader must be assigned before Read for metadata to be filled; without it the metadata
 * is just reset. XML loading restores the stored metadata directly and raises no event.
 */
using System;
using qualelia.ExternalAssemblyException;
using qualelia.ProcessData;
using cytaRio.Interfaces;
using System.Collections.Generic;
using qualelia.Utility;
using cytaRio.Shared.Properties;
using qualelia.OutputConfiguration;
using System.Windows.Forms;
using System.Xml;

namespace cytaRio.Shared.Inspectra
{
    public class AIMetadata
    {
        public AIOutputMetadata[] OutputMetadata;

        public int NrInputSamples;

        public string InputName;
        public AIMetadata()
        {
            Reset();
        }

        public void Reset()
        {
            // An empty array rather than null lets NumberOfOutputs, NumberOfOutputSignals and
            // SaveToXml run on an empty model without null checks.
            OutputMetadata = Array.Empty<AIOutputMetadata>();
            NrInputSamples = 0;
            InputName = string.Empty;
        }
    }

    public class AIModelWithMetadata
    {
        protected AIModel model = new AIModel();
        protected AIMetadata metadata = new AIMetadata();
        public event System.EventHandler ModelChanged;

        public AIModel Model => model;

        /// <summary>
        /// Models with special elements are not supported (time input, output shape [numberOfSignals] ...)
        /// </summary>
        public bool Valid => NumberOfOutputSignals > 0 && NumberOfInputSamples > 0
            && model.ModelBytes.Length != 0;

        public int NumberOfInputSamples => metadata.NrInputSamples;

        public string InputName => metadata.InputName;

        public int NumberOfOutputs => metadata.OutputMetadata.Length;

        public int NumberOfOutputSignals
        {
            get
            {
                var count = 0;
                // Signals of all outputs are summed; outputs of 4 and 12 signals give 16.
                foreach (var omd in metadata.OutputMetadata)
                    count += omd.NumberOfSignals;
                return count;
            }
        }

        /// <summary>
        /// Static and writable, so one value caps every instance at once.
        /// </summary>
        public static int MaxNumberOfOutputSignals = 1600;

        public int NumberOfOutputSignalsToUse
        {
            get
            {
                // Invalid models yield 0; otherwise the total is capped, so outputs of 1000 and
                // 900 signals (1900) give 1600.
                return this.Valid ? Math.Min(NumberOfOutputSignals, MaxNumberOfOutputSignals) : 0;
            }
        }

        public AIMetadata Metadata => metadata;

        public AIOutputMetadata[] OutputMetadata => metadata.OutputMetadata;

        public bool Write(string fullFileName_OnnxFile)
        {
            return model?.Write(fullFileName_OnnxFile) ?? false;
        }

        /// <summary>
        /// A failed file read leaves an empty model, reports false and raises no ModelChanged.
        /// </summary>
        public bool Read(string fullFileName_OnnxFile)
        {
            model = AIModel.Read(fullFileName_OnnxFile);
            // An empty AIModel is put back so the model field stays non-null after a failed read.
            if (model == null)
            {
                model = new AIModel();
                return false;
            }
            // Metadata is refreshed before the event fires so handlers see counts that match the
            // new model; this path returns true even if UpdateMetadata cleared the model.
            UpdateMetadata();
            OnModelUpdated();
            return true;
        }

        private void OnModelUpdated()
        {
            ModelChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public AIOutputMetadata GetOutputMetadata(int outputIndex)
        {
            // Out-of-range indices, negative ones included, return null rather than throwing.
            if (outputIndex >= 0 && outputIndex < this.metadata.OutputMetadata.Length)
                return this.metadata.OutputMetadata[outputIndex];
            return null;
        }

        public void Reset()
        {
            model.Reset();
            metadata.Reset();
        }

        public static IAIMetadataReader MetadataReader;

        public void UpdateMetadata()
        {
            if (MetadataReader == null)
            {
                metadata.Reset();
                return;
            }
            // A null result is treated as failure, and the reader's message is shown to the user.
            metadata = MetadataReader.ReadMetadata(model.ModelBytes, out string message);
            if (metadata == null)
            { 

                MessageBox.Show(message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A fresh AIMetadata replaces the null result, and Reset then also clears the
                // model bytes, leaving Valid false.
                metadata = new AIMetadata();
                Reset();
            }
        }

        public XmlNode SaveToXml(XmlDocument doc)
        {
            var modelNode = doc.CreateElement("ModelWithMetadata");
            // The model's own elements go straight into ModelWithMetadata, beside the
            // OutputMetadata, NrInputSamples and InputName elements added below; LoadFromXml reads
            // the same names back.
            model.SaveToXml(modelNode);

            var metadataNode = doc.CreateElement("OutputMetadata");
            foreach (var omd in metadata.OutputMetadata)
            {
                var metadataChildNode = omd.SaveToXml(doc);
                metadataNode.AppendChild(metadataChildNode);
            }
            modelNode.AppendChild(metadataNode);

            XmlHelper.AddElement(modelNode, "NrInputSamples", metadata.NrInputSamples);
            XmlHelper.AddElement(modelNode, "InputName", metadata.InputName);

            return modelNode;
        }

        public void LoadFromXml(XmlNode modelNode)
        {
            model.LoadFromXml(modelNode);

            var metadataNode = modelNode["OutputMetadata"];
            // Without an OutputMetadata element the model is already replaced but the earlier
            // metadata stays unchanged.
            if (metadataNode == null)
                return;

            var list = new List<AIOutputMetadata>();
            var outputNodes = metadataNode.SelectNodes("child::Output");
            if (outputNodes != null)
            {
                foreach (XmlNode outputNode in outputNodes)
                {
                    var omd = new AIOutputMetadata();
                    omd.LoadFromXml(outputNode);
                    list.Add(omd);
                }
            }

            // Stored metadata is taken as is rather than rederived through MetadataReader; a
            // missing NrInputSamples becomes 0.
            metadata.OutputMetadata = list.ToArray();
            metadata.NrInputSamples = XmlHelper.LoadElementInt(modelNode, "NrInputSamples", 0);
            metadata.InputName = XmlHelper.LoadElementString(modelNode, "InputName");
        }
    }
}
