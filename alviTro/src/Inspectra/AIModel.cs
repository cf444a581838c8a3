/*
 * Holds an ONNX model file's bytes with the file's short name and an uppercase hash of those
 * bytes, and moves them between disk and XML. Read builds a fresh instance and hashes the bytes;
 * Write puts the bytes back into a file; LoadFromXml restores the stored hash rather than
 * recomputing it.
 */
using System;
using System.IO;

using qualelia.ExternalAssemblyException;
using qualelia.Utility;
using qualelia.Definitions;
using System.Xml;
using System.Windows.Forms;
using cytaRio.Shared.Properties;
using qualelia.ProcessData;

namespace cytaRio.Shared.Inspectra
{
    public class AIModel
    {
        public string OriginalShortFilename { get; private set; }

        public string Hash { get; private set; }

        public byte[] ModelBytes { get; private set; }

        public AIModel()
        {
            Reset();
        }

        public static string CalculateHash(byte[] bytes)
        {
            return CSimpleByteHasher.HashToString(bytes, 20).ToUpper();
        }

        public void CalculateHash()
        {
            // An empty model gets an empty hash instead of a hash of zero bytes.
            if (ModelBytes.Length == 0)
            {
                Hash = string.Empty;
                return;
            }
            Hash = CalculateHash(ModelBytes);
        }

        public bool Write(string fullFileName_OnnxFile)
        {
            // Empty models and null or empty file names are refused before touching the disk; any
            // exception while writing also becomes false.
            if (ModelBytes == null || ModelBytes.Length == 0)
                return false;
            if (string.IsNullOrEmpty(fullFileName_OnnxFile))
                return false;
            try
            {
                File.WriteAllBytes(fullFileName_OnnxFile, ModelBytes);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any read failure returns null.
        /// </summary>
        public static AIModel Read(string fullFileName_OnnxFile)
        {
            var model = new AIModel();
            try
            {
                var fi = new FileInfo(fullFileName_OnnxFile);
                // FileInfo.Name keeps only the file name, dropping the directory.
                model.OriginalShortFilename = fi.Name;
                model.ModelBytes = File.ReadAllBytes(fullFileName_OnnxFile);
                if (model.ModelBytes == null)
                    model.ModelBytes = Array.Empty<byte>();
                model.CalculateHash();
                return model;
            }
            catch (Exception)
            {
                // Any exception, such as a missing file or a bad path, discards the partial
                // instance so the caller gets null.
                model = null;
            }

            return model;
        }

        public void Reset()
        {
            OriginalShortFilename = "";
            Hash = "";
            ModelBytes = Array.Empty<byte>();
        }

        public void SaveToXml(XmlNode modelNode)
        {
            XmlHelper.AddElement(modelNode, "Hash", Hash);
            XmlHelper.AddElement(modelNode, "ModelBytes", ModelBytes);
            XmlHelper.AddElement(modelNode, "ShortFilename", OriginalShortFilename);
        }

        public void LoadFromXml(XmlNode modelNode)
        {
            // The hash comes from the XML as stored, so it matches the bytes only if it was saved
            // from them.
            Hash = XmlHelper.LoadElementString(modelNode, "Hash");
            ModelBytes = XmlHelper.LoadElementByteArray(modelNode, "ModelBytes", Array.Empty<byte>());
            OriginalShortFilename = XmlHelper.LoadElementString(modelNode, "ShortFilename");
        }
    }
}
