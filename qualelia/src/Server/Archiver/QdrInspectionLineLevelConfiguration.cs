/*
 * Inspection-line QDR level settings: the constructor replaces the inherited level list with a
 * fixed pair, an inspection-line level and a coiler level, and gives the coiler a product file. It
 * adds a sample skip count, an allowed inaccuracy, two length tolerances and an optional debug
 * directory. These are saved, loaded and compared after the base data on the same node, and the
 * debug fields are written and compared only while enabled.
 */
using System.Xml;
using qualelia.Data;
using System.IO;
using qualelia.Utility;
using qualelia.Logging;

namespace qualelia.Server.Archiver
{
    public class QdrInspectionLineLevelConfiguration : QdrLevelConfiguration
    {
        //Default Values, may be used in code
        public const int SkipFirstSamplesDefault = 0;
        /// <summary>
        /// Properties below start from these constants; SkipFirstSamples starts at the int default
        /// 0, which equals SkipFirstSamplesDefault.
        /// </summary>
        public const int AllowedInaccuracyDefault = 20;
        public const float NormalLengthToleranceDefault = 0.8f;
        public const float ExtendedLengthToleranceDefault = 1.5f;

        public QdrInspectionLineLevelConfiguration(int index = 0)
            : base(index)
        {
            // The first line (index 0) gets the plain name; later lines are numbered from 2, e.g.
            // index 1 gives "qualeliaQDR inspection line 2".
            Name = (index == 0) ? "qualeliaQDR inspection line" : string.Format("qualeliaQDR inspection line {0}", index + 1);
            
            // Clears whatever the base constructor put in mls so the list holds exactly these two
            // levels, at indices 0 and 1.
            mls.Clear();
            mls.Add(new MLInspectionLineConfiguration(0, this));
            mls.Add(new MLInspectionLineCoilerConfiguration(1, this));
            // The product file goes to the last level, the coiler at index 1.
            mls[mls.Count - 1].AddProductFile(true);

            // Path.Combine gives "C:\qualelia\QDR\DebugProduct" as the initial value.
            DebugDirectory = Path.Combine("C:\\qualelia\\", @"QDR\DebugProduct");
        }

        public override DataStoreType StoreType { get { return DataStoreType.QdrInspectionLine; } }

        public int SkipFirstSamples { get; set; }

        public int AllowedInaccuracy { get; set; } = AllowedInaccuracyDefault;

        public float NormalLengthTolerance { get; set; } = NormalLengthToleranceDefault;

        public float ExtendedLengthTolerance { get; set; } = ExtendedLengthToleranceDefault;

        public bool DebugDirectoryEnabled { get; set; }

        public string DebugDirectory { get; set; }

        public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config)
        {
            base.SaveToXml(xmlOut, bFull, config);
            XmlHelper.AddElement(xmlOut, "SkipFirstSamples", SkipFirstSamples);
            XmlHelper.AddElement(xmlOut, "AllowedInaccuracy", AllowedInaccuracy);
            XmlHelper.AddElement(xmlOut, "NormalLengthTolerance", NormalLengthTolerance);
            XmlHelper.AddElement(xmlOut, "ExtendedLengthTolerance", ExtendedLengthTolerance);
            // When disabled neither debug element is written, so loading keeps the loader's
            // current DebugDirectoryEnabled and DebugDirectory values.
            if(DebugDirectoryEnabled)
            {
                XmlHelper.AddElement(xmlOut, "DebugDirectoryEnabled", DebugDirectoryEnabled);
                XmlHelper.AddElement(xmlOut, "DebugDirectory", DebugDirectory);
            }
            
        }
        /// <summary>
        /// The base data is loaded first from the same node; each element here, when missing, keeps
        /// the property's current value.
        /// </summary>
        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode qdrNode, int version = 21, bool bCheckVersionCompatibility = false)
        {
            base.LoadFromXml(archConfig, qdrNode, version, bCheckVersionCompatibility);
            SkipFirstSamples = XmlHelper.LoadElementInt(qdrNode, "SkipFirstSamples", SkipFirstSamples);
            AllowedInaccuracy = XmlHelper.LoadElementInt(qdrNode, "AllowedInaccuracy", AllowedInaccuracy);
            NormalLengthTolerance = (float)XmlHelper.LoadElementDouble(qdrNode, "NormalLengthTolerance", NormalLengthTolerance);
            ExtendedLengthTolerance = (float)XmlHelper.LoadElementDouble(qdrNode, "ExtendedLengthTolerance", ExtendedLengthTolerance);
            DebugDirectoryEnabled = XmlHelper.LoadElementBool(qdrNode, "DebugDirectoryEnabled", DebugDirectoryEnabled);
            DebugDirectory = XmlHelper.LoadElementString(qdrNode, "DebugDirectory", DebugDirectory);
            
        }

        public override bool IsSame(QdrLevelConfiguration level)
        {
            // The base comparison runs first, then the type check, so a level of another type is
            // rejected.
            if (!base.IsSame(level)) return false;
            QdrInspectionLineLevelConfiguration qdrLevel = level as QdrInspectionLineLevelConfiguration;
            if (qdrLevel == null)
                return false;
            if (SkipFirstSamples != qdrLevel.SkipFirstSamples)
                return false;
            if (AllowedInaccuracy != qdrLevel.AllowedInaccuracy)
                return false;
            // The tolerances are compared as exact floats.
            if (NormalLengthTolerance != qdrLevel.NormalLengthTolerance)
                return false;
            if (ExtendedLengthTolerance != qdrLevel.ExtendedLengthTolerance)
                return false;

            if (DebugDirectoryEnabled != qdrLevel.DebugDirectoryEnabled)
                return false;
            // The directory counts only while enabled, matching SaveToXml, so two disabled levels
            // with different paths are equal.
            if (DebugDirectoryEnabled && DebugDirectory != qdrLevel.DebugDirectory)
                return false;

            return true;
        }
    }
}
