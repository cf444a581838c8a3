/*
 * Pre-welder level settings on top of MLConfiguration: an offset, a length base, a mode and five
 * signal ids, all starting Unassigned. It is saved as an element named XmlName that holds its own
 * fields followed by the base configuration's output, and loading reads its fields back before
 * passing the child element named MLConfiguration.XmlName to the base loader. Mode decides which
 * speed signals are written, which are compared in IsSame, and whether the compatibility number is
 * raised on saving.
 */
using System;
using System.Xml;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class MLPreWelderConfiguration : MLConfiguration
    {
        public const string XmlName = "MLPreWelderConfiguration";
        public MLPreWelderConfiguration(int index, QdrLevelConfiguration qdrLevel)
            : base(index, qdrLevel)
        {
            // Fields are set directly, bypassing the setter clamps; both start values are already
            // inside the clamped ranges.
            offset = 1;
            lBase = 0.1f;
            Mode = PreWelderMode.SpeedAndLength;

            ml_active = SignalId.Unassigned;
            ml_speed = SignalId.Unassigned;
            ml_speed2 = SignalId.Unassigned;
            ml_useSpeed1 = SignalId.Unassigned;
            ml_useSpeed2 = SignalId.Unassigned;
        }
        protected float offset;
        public float Offset
        {
            get { return offset; }
            // Lower bound of 1, so assigning 0.5 stores 1.
            set { offset = Math.Max(1f, value); }
        }
        protected float lBase;
        public virtual float LBase
        {
            get { return lBase; }
            // Lower bound of 0.001, so assigning 0 stores 0.001.
            set { lBase = Math.Max(0.001f, value); }
        }
        protected SignalId ml_active;
        public virtual SignalId ML_Active
        {
            get { return ml_active; }
            set { ml_active = value; }
        }
        protected SignalId ml_speed;
        public virtual SignalId ML_Speed
        {
            get { return ml_speed; }
            set { ml_speed = value; }
        }
        protected SignalId ml_speed2;
        public virtual SignalId ML_Speed2
        {
            get { return ml_speed2; }
            set { ml_speed2 = value; }
        }
        protected SignalId ml_useSpeed1;
        public virtual SignalId ML_UseSpeed1
        {
            get { return ml_useSpeed1; }
            set { ml_useSpeed1 = value; }
        }
        protected SignalId ml_useSpeed2;
        public virtual SignalId ML_UseSpeed2
        {
            get { return ml_useSpeed2; }
            set { ml_useSpeed2 = value; }
        }

        public virtual PreWelderMode Mode { get; set; }

        public override bool IsPreWelder { get { return true; } }
        public override MLType MLType { get { return MLType.PreWelder; } }

        #region save to xml
        public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
        {
            xmlOut.WriteStartElement(XmlName);
            // When requested, compatibility data is written first inside this element; the base
            // call below passes false so it is not written a second time.
            if (bAddVersionCompat)
                AddVersionCompatibility(xmlOut);
            XmlHelper.AddElement(xmlOut, "Offset", offset);
            XmlHelper.AddElement(xmlOut, "LBase", lBase);
            XmlHelper.AddElementEnum(xmlOut, "Mode", Mode);
            XmlHelper.AddElement(xmlOut, "ML_Active", ML_Active);
            XmlHelper.AddElement(xmlOut, "ML_Speed", ML_Speed);
            XmlHelper.AddElement(xmlOut, "ML_Speed2", ML_Speed2);
            // The two use-speed ids are written only in TwoSpeedsAndLength mode, which matches the
            // save branch of GetVersionCompatibilityNumber.
            if (Mode == PreWelderMode.TwoSpeedsAndLength)
            {
                XmlHelper.AddElement(xmlOut, "ML_UseSpeed1", ML_UseSpeed1);
                XmlHelper.AddElement(xmlOut, "ML_UseSpeed2", ML_UseSpeed2);
            }
            // The base data goes inside this element; LoadFromXml expects it there as a child
            // named MLConfiguration.XmlName.
            base.SaveToXml(xmlOut, bFull, config, false);
            xmlOut.WriteEndElement();
        }
        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version, bool bCheckVersionCompatibility)
        {
            // Loading goes through the setters, so the clamps apply; a missing Offset, LBase or
            // Mode keeps its current value, but a missing signal element resets that id to
            // Unassigned, e.g. the use-speed ids after a file saved in another mode.
            Offset = (float)XmlHelper.LoadElementDouble(mlNode, "Offset", Offset);
            LBase = (float)XmlHelper.LoadElementDouble(mlNode, "LBase", LBase);
            Mode = XmlHelper.LoadElementEnum(mlNode, "Mode", Mode);
            ML_Active = XmlHelper.LoadElementSignalId(mlNode, "ML_Active", SignalId.Unassigned);
            ML_Speed = XmlHelper.LoadElementSignalId(mlNode, "ML_Speed", SignalId.Unassigned);
            ML_Speed2 = XmlHelper.LoadElementSignalId(mlNode, "ML_Speed2", SignalId.Unassigned);
            ML_UseSpeed1 = XmlHelper.LoadElementSignalId(mlNode, "ML_UseSpeed1", SignalId.Unassigned);
            ML_UseSpeed2 = XmlHelper.LoadElementSignalId(mlNode, "ML_UseSpeed2", SignalId.Unassigned);

            // The XmlNode indexer returns the first child element with that name, or null when it
            // is absent.
            XmlNode mlBaseNode = mlNode[MLConfiguration.XmlName];
            base.LoadFromXml(archConfig, mlBaseNode, version, bCheckVersionCompatibility);
        }
        #endregion
        #region IsSame
        /// <summary>
        /// Offset and LBase are compared as exact floats; ML_Speed2 counts only in TwoSpeeds and
        /// TwoSpeedsAndLength, the use-speed ids only in TwoSpeedsAndLength, and ML_Active and
        /// ML_Speed in every mode.
        /// </summary>
        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLPreWelderConfiguration sec = level as MLPreWelderConfiguration;
            if (sec == null)
                return false;
            if (Offset != sec.Offset)
                return false;
            if (LBase != sec.LBase)
                return false;
            if (Mode != sec.Mode)
                return false;

            if (ML_Active != sec.ML_Active)
                return false;
            if (ML_Speed != sec.ML_Speed)
                return false;
            if (Mode == PreWelderMode.TwoSpeeds)
            {
                if (ML_Speed2 != sec.ML_Speed2)
                    return false;
            }
            else if (Mode == PreWelderMode.TwoSpeedsAndLength)
            {
                if (ML_UseSpeed1 != sec.ML_UseSpeed1)
                    return false;
                if (ML_UseSpeed2 != sec.ML_UseSpeed2)
                    return false;
                if (ML_Speed2 != sec.ML_Speed2)
                    return false;
            }

            // Base fields are compared only after every pre-welder field matched.
            if (!base.IsSame(level)) return false;
            return true;
        }
        #endregion

        internal override int GetVersionCompatibilityNumber(bool bLoading)
        {
            int number = base.GetVersionCompatibilityNumber(bLoading);
            // On loading the number is always raised with (8, 6), whatever the mode.
            if (bLoading)
                return VersionCompatibility.UpdateNumber(number, 8, 6);
            else
            {
                // On saving it is raised only for TwoSpeedsAndLength, the one mode that writes the
                // extra use-speed elements.
                if (Mode == PreWelderMode.TwoSpeedsAndLength)
                    number = VersionCompatibility.UpdateNumber(number, 8, 6);
                return number;
            }
        }
    }
}
