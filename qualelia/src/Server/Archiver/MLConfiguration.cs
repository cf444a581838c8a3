using qualelia.IoConfiguration;
using qualelia.Utility;
using qualelia.Utility.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// A MLConfiguration contains all settings for a measuring stand. 
    /// Special measuring stand types derive from this class and contain the additional data for the special measuring stand.
    /// </summary>
    [Serializable]
    public class MLConfiguration : ArchiverLevelConfiguration
    {
        public const string XmlName = "MLConfiguration";

        /// <summary>
        /// Sentinel signals for Enable. AlwaysEnable also overrides TempDisabled, and NeverEnable
        /// disables the ML.
        /// </summary>
        public static readonly SignalId AlwaysEnable = new SignalId(4294967295ul);
        public static readonly SignalId NeverEnable = new SignalId(4503599627370494ul);

        /// <summary>
        /// A measuring stand can be disabled
        /// </summary>
        public virtual bool IsDisabled { get { return enable != AlwaysEnable && (TempDisabled || enable == NeverEnable); } }
        public override bool TempDisabled
        {
            // An ML whose Enable signal is AlwaysEnable never reports TempDisabled, even if the
            // flag is set.
            get { return tempDisabled && enable != AlwaysEnable; }
            set { tempDisabled = value; }
        }


        /// <summary>
        /// Entry length signal
        /// </summary>
        protected SignalId l_in;
        public SignalId L_In
        {
            get { return l_in; }
            set { l_in = value; }
        }

        /// <summary>
        /// Exit length signal
        /// </summary>
        protected SignalId l_out;
        public SignalId L_Out
        {
            get { return l_out; }
            set { l_out = value; }
        }

        /// <summary>
        /// Coil id signal (string)
        /// </summary>
        protected SignalId coilId;
        public SignalId CoilId
        {
            get { return coilId; }
            set { coilId = value; }
        }

        /// <summary>
        /// A measuring stand can be enabled when an analog boolean signal is true. When the signal is absent it's always enabled
        /// </summary>
        protected SignalId enable;
        public SignalId Enable
        {
            get { return enable; }
            set { enable = value; }
        }


        protected int estimatedElongation;
        /// <summary>
        /// Estimated elongation between in and out signal.
        /// </summary>
        public int EstimatedElongation
        {
            get { return estimatedElongation; }
            // Negative values are clamped to 0.
            set { estimatedElongation = Math.Max(0, value); }
        }

        /// <summary>
        /// 1 for a signle measuring stand, multiple for a multiple measuring stand.
        /// </summary>
        public virtual int NrSubMLs { get { return 1; } }

        /// <summary>
        /// ML's can have several product files
        /// </summary>
        protected List<QdrProductFileConfig> productFiles;
        public List<QdrProductFileConfig> ProductFiles { get { return productFiles; } }

        protected bool isOptional;
        /// <summary>
        /// A measuring location can be defined as optional, which means that for a certain type you can not expect to receive a 
        /// value for this ML.
        /// </summary>
        public bool IsOptional
        {
            get { return isOptional; }
            set { isOptional = value; }
        }

        protected bool swapHeadAndTail;
        /// <summary>
        /// When set a coil is cut at its end on tail coil cut cond. 
        /// In other words: coil start and end are swapped for cutting.
        /// </summary>
        public bool SwapHeadAndTail
        {
            get { return swapHeadAndTail; }
            set { swapHeadAndTail = value; }
        }

        protected SignalId headCutLength;
        /// <summary>
        /// The length to be cut off at the head/start of the coil/pass.
        /// </summary>
        public SignalId HeadCutLength
        {
            get { return headCutLength; }
            set { headCutLength = value; }
        }

        protected SignalId tailCutLength;
        /// <summary>
        /// The length to be cut off the tail/end of the coil/pass.
        /// </summary>
        public SignalId TailCutLength
        {
            get { return tailCutLength; }
            set { tailCutLength = value; }
        }

        /// <summary>
        /// True when this ML has the subtype prewelder
        /// </summary>
        public virtual bool IsPreWelder { get { return false; } }

        /// <summary>
        /// Type of the ML depends on the measuring stand type. It determines which data is saved per ML and how the ML is handled.
        /// </summary>
        public virtual MLType MLType => MLType.Standard;

        /// <summary>
        /// Owner QDR level of this ML.
        /// </summary>
        public QdrLevelConfiguration QdrLevel { get; private set; }
        public MLConfiguration(int index, QdrLevelConfiguration qdrLevel) : base(index)
        {
            QdrLevel = qdrLevel;

            name = "ML" + index;

            l_in = SignalId.Unassigned;
            l_out = SignalId.Unassigned;
            coilId = SignalId.Unassigned;
            enable = AlwaysEnable;

            estimatedElongation = 0;
            productFiles = new List<QdrProductFileConfig>(2);

            swapHeadAndTail = false;
            headCutLength = SignalId.Unassigned;
            tailCutLength = SignalId.Unassigned;
        }

        /// <summary>
        /// Save this measuring stand's configuration to the passed XML writer
        /// </summary>
        /// <param name="xmlOut">Writer to store the configuration to</param>
        /// <param name="bFull">A full configuration is being written, otherwise only the settings are being written</param>
        /// <param name="config">Archiver configuration this ML belongs to</param>
        public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
        {
            xmlOut.WriteStartElement(XmlName);

            if (bAddVersionCompat)
                AddVersionCompatibility(xmlOut);

            xmlOut.WriteElementString("L_In", l_in.ToString());
            xmlOut.WriteElementString("L_Out", l_out.ToString());
            xmlOut.WriteElementString("CoilId", coilId.ToString());
            xmlOut.WriteElementString("Enable", enable.ToString());
            xmlOut.WriteElementString("EstimatedElongation", estimatedElongation.ToString());
            XmlHelper.AddElement(xmlOut, "IsOptional", IsOptional);
            // Written only when it differs from the default, matching the feature numbers in
            // GetVersionCompatibilityNumber.
            if (SwapHeadAndTail)
                XmlHelper.AddElement(xmlOut, "SwapHeadAndTail", SwapHeadAndTail);
            if (HeadCutLength != SignalId.Unassigned)
                XmlHelper.AddElement(xmlOut, "HeadCutLength", HeadCutLength);
            if (TailCutLength != SignalId.Unassigned)
                XmlHelper.AddElement(xmlOut, "TailCutLength", TailCutLength);

            if ( productFiles.Count > 0 )
            {
                xmlOut.WriteStartElement("ProductFiles");
                foreach (QdrProductFileConfig fileConfig in productFiles)
                {
                    xmlOut.WriteStartElement("ProductFile");
                    fileConfig.SaveToXml(xmlOut, bFull, config);
                    xmlOut.WriteEndElement();
                }
                xmlOut.WriteEndElement();
            }

            // Base data is nested inside this element and written without its own VersionCompat.
            // LoadFromXml reads it back from the ArchiverLevelConfiguration child.
            base.SaveToXml(xmlOut, bFull, config, false);
            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version, bool bCheckVersionCompatibility)
        {
            // These elements have no fallback value. What a missing element gives depends on
            // SignalId.Parse.
            L_In = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "L_In"));
            L_Out = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "L_Out"));
            CoilId = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "CoilId"));
            Enable = SignalId.Parse(XmlHelper.LoadElementString(mlNode, "Enable"));
            EstimatedElongation = XmlHelper.LoadElementInt(mlNode, "EstimatedElongation", EstimatedElongation);
            IsOptional = XmlHelper.LoadElementBool(mlNode, "IsOptional", IsOptional);

            SwapHeadAndTail = XmlHelper.LoadElementBool(mlNode, "SwapHeadAndTail", SwapHeadAndTail);
            HeadCutLength = XmlHelper.LoadElementSignalId(mlNode, "HeadCutLength", HeadCutLength);
            TailCutLength = XmlHelper.LoadElementSignalId(mlNode, "TailCutLength", TailCutLength);

            // Loaded product files are appended to the current list, so it has to be empty before
            // loading, as it is for a new instance.
            XmlNode fileConfigsNode = mlNode["ProductFiles"];
            if (fileConfigsNode != null)
                foreach (XmlNode fileNode in fileConfigsNode)
                {
                    QdrProductFileConfig p = new QdrProductFileConfig();
                    p.LoadFromXml(fileNode, version);
                    productFiles.Add(p);
                }
            base.LoadFromXml(archConfig, mlNode["ArchiverLevelConfiguration"], version, bCheckVersionCompatibility);
        }

        public override void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            base.ConvertTechnostrings(convert);
            foreach (var productFile in productFiles)
                productFile.FileConfig.ConvertTechnostrings(convert);
        }

        /// <summary>
        /// Compare this ML to another level. Returns true of both levels are the same and no 
        /// reading from the configuration file is needed.
        /// 
        /// Note that a disabled level is considered the same as an enabled one
        /// </summary>
        /// <param name="level">Level to compare to</param>
        /// <returns>True when no reload is needed</returns>
        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLConfiguration configuration = level as MLConfiguration;
            if (configuration == null)
                return false;

            if (L_In != configuration.L_In)
                return false;
            if (L_Out != configuration.L_Out)
                return false;
            if (CoilId != configuration.CoilId)
                return false;
            if (Enable != configuration.Enable)
                return false;
            if (EstimatedElongation != configuration.EstimatedElongation)
                return false;
            if (IsOptional != configuration.IsOptional)
                return false;
            if (SwapHeadAndTail != configuration.SwapHeadAndTail)
                return false;
            if (HeadCutLength != configuration.HeadCutLength)
                return false;
            if (TailCutLength != configuration.TailCutLength)
                return false;

            // Product files are compared in order.
            if (productFiles.Count != configuration.productFiles.Count)
                return false;
            for (int i = 0; i < productFiles.Count; i++)
            {
                if (!productFiles[i].IsSame(configuration.productFiles[i]))
                    return false;
            }

            return base.IsSame(level);
        }

        /// <summary>
        /// Adds a product file to this ML's configuration.
        /// </summary>
        /// <param name="bLast">Last file to be added -> at the end of the list, if set to false it will be inserted at the beginning of the list.</param>
        /// <returns>Newly created product file</returns>
        public QdrProductFileConfig AddProductFile(bool bLast)
        {
            QdrProductFileConfig pfile = new QdrProductFileConfig();
            if (bLast)
            {
                productFiles.Add(pfile);
                // Only a file appended at the end gets AlwaysLeaving. A file inserted at the front
                // keeps the defaults set by its constructor.
                pfile.LeaveSignal = QdrProductFileConfig.AlwaysLeaving;
            }
            else
            {
                productFiles.Insert(0, pfile);
            }
            return pfile;
        }

        /// <summary>
        /// The length base of the signal with the smallest length base in this MLConfiguration.
        /// </summary>
        /// <returns>Smallest length base in signals</returns>
        public int GetSmallestLengthBase()
        {
            int nBase = int.MaxValue;

            foreach (ArchiverSignal sig in Signals)
            {
                var prof = sig.Profile;
                if (prof.LengthBased && prof.Lengthbase < nBase)
                    nBase = prof.Lengthbase;
            }

            if (nBase != int.MaxValue)
                return nBase;
            else
                return 1000;
        }

        /// <summary>
        /// Generate version compatibility number for this ml.
        /// </summary>
        /// <returns></returns>
        internal override int GetVersionCompatibilityNumber(bool bLoading)
        {
            int nWrite = base.GetVersionCompatibilityNumber(bLoading);

            if (bLoading)
                return VersionCompatibility.UpdateNumber(nWrite, 8,4,0);

            // ml specific additions to the feature number
            if (IsOptional)
                nWrite = VersionCompatibility.UpdateNumber(nWrite, 8, 0, 0);

            if (SwapHeadAndTail)
                nWrite = VersionCompatibility.UpdateNumber(nWrite, 8, 2, 0);

            if (HeadCutLength != SignalId.Unassigned || TailCutLength != SignalId.Unassigned)
                nWrite = VersionCompatibility.UpdateNumber(nWrite, 8, 4, 0);

            return nWrite;
        }

    }
}
