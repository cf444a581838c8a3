/*
 * Holds teach-time limit parameters for four limits: lower, upper, alert and alarm. Each limit has
 * a percentage, a standard-deviation percentage, an offset, a range factor and a
 * distance-to-average factor. The class also keeps a reference noise level with its enable flag,
 * and a TeachLimitMode. The constructor sets only the four percentages, choosing them by
 * UseFixedOffsetForSimpleMode. Clone builds a fresh instance with the same flag and then copies
 * every field over it. SaveToXml writes each value as a child element of the given node, and
 * LoadFromXml reads the same names back, using the class constants when an element is missing.
 */
using System.ComponentModel;
using System.Xml;
using System;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;


namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Class containing extra Limits settings during teach
    /// </summary>
    public class TeachLimitPercentages
    {
        /// <summary>
        /// Saved as its integer value under the TeachLimitMode element, and the only value ToString
        /// shows.
        /// </summary>
        public TeachLimitMode Mode;

        /// <summary>
        /// Picks the starting percentages in the constructor. CopyTo copies it, but SaveToXml does
        /// not write it and LoadFromXml does not read it, so it is kept only through the
        /// constructor argument and Clone.
        /// </summary>
        public bool UseFixedOffsetForSimpleMode;

        #region Default Values

        /// <summary>
        /// Starting percentages used by the constructor when UseFixedOffsetForSimpleMode is false.
        /// LoadFromXml also uses them as fallbacks whatever that flag is.
        /// </summary>
        public const double LowerLimitPercentageDefault = 75;
        public const double UpperLimitPercentageDefault = 125;
        public const double AlertLimitPercentageDefault = 120;
        public const double AlarmLimitPercentageDefault = 140;

        /// <summary>
        /// Used only as LoadFromXml fallbacks. The constructor leaves the standard-deviation,
        /// offset, range-factor and distance-to-average fields at their zero initial value, which
        /// matches these constants.
        /// </summary>
        public const int LowerStdPercentageDefault = 0;
        public const double UpperStdPercentageDefault = 0;
        public const double AlertStdPercentageDefault = 0;
        public const double AlarmStdPercentageDefault = 0;

        public const double LimitOffsetDefault = 0;

        public const double LimitRangeFactorDefault = 0;
        public const double LimitDistanceToAverageFactorDefault = 0;

        public const double ReferenceNoiseLevelForLimitAlertAlarmCalculationDefault = 0;
        #endregion

        #region Fields

        /// <summary>
        /// Each group below holds one value per limit (lower, upper, alert, alarm). The public
        /// properties read and write these fields with no range checks or side effects.
        /// </summary>
        protected double alarmLimitPercentage;
        protected double alertLimitPercentage;
        protected double lowerLimitPercentage;
        protected double upperLimitPercentage;

        protected double lowerStdPercentage;
        protected double upperStdPercentage;
        protected double alertStdPercentage;
        protected double alarmStdPercentage;

        /// <summary>
        /// Offsets, range factors and distance-to-average factors are all 0 after construction
        /// until a setter or LoadFromXml changes them.
        /// </summary>
        protected double lowerLimitOffset;
        protected double upperLimitOffset;
        protected double alertLimitOffset;
        protected double alarmLimitOffset;

        protected double lowerLimitRangeFactor;
        protected double upperLimitRangeFactor;
        protected double alertLimitRangeFactor;
        protected double alarmLimitRangeFactor;

        protected double lowerDistanceToAverageFactor;
        protected double upperDistanceToAverageFactor;
        protected double alertDistanceToAverageFactor;
        protected double alarmDistanceToAverageFactor;
        
        /// <summary>
        /// The level and its enable flag are separate fields. Both are saved and loaded, and the
        /// flag is false when its element is missing.
        /// </summary>
        protected double referenceNoiseLevelForAlertAlarmLimitCalculation;
        protected bool bReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled;
        #endregion
        #region Constructor / Cloning / Comparison

        /// <summary>
        /// Constructor of TeachLimitPercentages
        /// </summary>
        public TeachLimitPercentages(bool bUseFixedOffsetForSimpleMode)
        {
            // Only the four limit percentages depend on the flag. Every other field, Mode
            // included, starts at its type's zero value.
            this.UseFixedOffsetForSimpleMode = bUseFixedOffsetForSimpleMode;
            if (!UseFixedOffsetForSimpleMode)
            {
                this.alertLimitPercentage = AlertLimitPercentageDefault;
                this.alarmLimitPercentage = AlarmLimitPercentageDefault;

                this.lowerLimitPercentage = LowerLimitPercentageDefault;
                this.upperLimitPercentage = UpperLimitPercentageDefault;
            }
            else
            {
                // With the flag set, all four percentages start at 100 instead of 120, 140, 75 and
                // 125.
                this.alertLimitPercentage = 100;
                this.alarmLimitPercentage = 100;

                this.lowerLimitPercentage = 100;
                this.upperLimitPercentage = 100;
            }

        }

        /// <summary>
        /// Always creates a TeachLimitPercentages, so a subclass has to override this to keep its
        /// own type. The percentages that the constructor chose are overwritten by CopyTo straight
        /// away.
        /// </summary>
        public virtual TeachLimitPercentages Clone()
        {
            TeachLimitPercentages tlp = new TeachLimitPercentages(UseFixedOffsetForSimpleMode);
            CopyTo(tlp);
            return tlp;
        }

        /// <summary>
        /// Copy all fields to another TeachLimitPercentages object
        /// </summary>
        /// <param name="target">destination</param>
        protected virtual void CopyTo(TeachLimitPercentages target)
        {
            // A field added to the class also has to be copied here; otherwise Clone returns an
            // instance holding that field's initial value.
            target.alarmLimitPercentage = this.alarmLimitPercentage;
            target.alertLimitPercentage = this.alertLimitPercentage;
            target.lowerLimitPercentage = this.lowerLimitPercentage;
            target.upperLimitPercentage = this.upperLimitPercentage;

            target.lowerStdPercentage = this.lowerStdPercentage;
            target.upperStdPercentage = this.upperStdPercentage;
            target.alertStdPercentage = this.alertStdPercentage;
            target.alarmStdPercentage = this.alarmStdPercentage;

            target.lowerLimitOffset = this.lowerLimitOffset;
            target.upperLimitOffset = this.upperLimitOffset;
            target.alertLimitOffset = this.alertLimitOffset;
            target.alarmLimitOffset = this.alarmLimitOffset;

            target.lowerLimitRangeFactor = this.lowerLimitRangeFactor;
            target.upperLimitRangeFactor = this.upperLimitRangeFactor;
            target.alertLimitRangeFactor = this.alertLimitRangeFactor;
            target.alarmLimitRangeFactor = this.alarmLimitRangeFactor;

            target.lowerDistanceToAverageFactor = this.lowerDistanceToAverageFactor;
            target.upperDistanceToAverageFactor = this.upperDistanceToAverageFactor;
            target.alertDistanceToAverageFactor = this.alertDistanceToAverageFactor;
            target.alarmDistanceToAverageFactor = this.alarmDistanceToAverageFactor;

            target.bReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled = this.bReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled;

            target.referenceNoiseLevelForAlertAlarmLimitCalculation = this.referenceNoiseLevelForAlertAlarmLimitCalculation;
            target.Mode = this.Mode;
            target.UseFixedOffsetForSimpleMode = this.UseFixedOffsetForSimpleMode;
        }

        public override string ToString()
        {
            // Only the mode's text is shown, so instances that differ only in their limit values
            // display the same string.
            return EnumUtilityShared.GetStringByEnum(this.Mode);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The percentage and offset properties carry localization keys for display; the
        /// standard-deviation, range-factor and distance-to-average properties further down have
        /// none.
        /// </summary>
        [LocalizedProperty("CInspectraTeachModule.LowerLimitPercentage")]
        [DefaultValue(100D)]
        public double LowerLimitPercentage
        {
            get { return this.lowerLimitPercentage; }
            set
            {
                this.lowerLimitPercentage = value;
            }
        }

        [LocalizedProperty("CInspectraTeachModule.UpperLimitPercentage")]
        [DefaultValue(100D)]
        public double UpperLimitPercentage
        {
            get { return this.upperLimitPercentage; }
            set
            {
                this.upperLimitPercentage = value;
            }
        }

        [LocalizedProperty("CInspectraTeachModule.AlertLimitPercentage")]
        [DefaultValue(100D)]
        public double AlertLimitPercentage
        {
            get { return this.alertLimitPercentage; }
            set
            {
                this.alertLimitPercentage = value;
            }
        }

        [LocalizedProperty("CInspectraTeachModule.AlarmLimitPercentage")]
        [DefaultValue(100D)]
        public double AlarmLimitPercentage
        {
            get { return this.alarmLimitPercentage; }
            set
            {
                this.alarmLimitPercentage = value;
            }
        }

        /// <summary>
        /// All four offsets share the single fallback LimitOffsetDefault of 0 when loaded from XML.
        /// </summary>
        [LocalizedProperty("CInspectraTeachModule.LowerLimitOffset")]
        [DefaultValue(100D)]
        public double LowerLimitOffset
        {
            get { return this.lowerLimitOffset; }
            set
            {
                this.lowerLimitOffset = value;
            }
        }

        [LocalizedProperty("CInspectraTeachModule.UpperLimitOffset")]
        [DefaultValue(100D)]
        public double UpperLimitOffset
        {
            get { return this.upperLimitOffset; }
            set
            {
                this.upperLimitOffset = value;
            }
        }

        [LocalizedProperty("CInspectraTeachModule.AlertLimitOffset")]
        [DefaultValue(100D)]
        public double AlertLimitOffset
        {
            get { return this.alertLimitOffset; }
            set
            {
                this.alertLimitOffset = value;
            }
        }

        [LocalizedProperty("CInspectraTeachModule.AlarmLimitOffset")]
        [DefaultValue(100D)]
        public double AlarmLimitOffset
        {
            get { return this.alarmLimitOffset; }
            set
            {
                this.alarmLimitOffset = value;
            }
        }

        /// <summary>
        /// Standard-deviation percentages have no attributes and are saved under element names that
        /// match these properties.
        /// </summary>
        public double LowerStdPercentage
        {
            get { return this.lowerStdPercentage; }
            set
            {
                this.lowerStdPercentage = value;
            }
        }

        public double UpperStdPercentage
        {
            get { return this.upperStdPercentage; }
            set
            {
                this.upperStdPercentage = value;
            }
        }

        public double AlertStdPercentage
        {
            get { return this.alertStdPercentage; }
            set
            {
                this.alertStdPercentage = value;
            }
        }

        public double AlarmStdPercentage
        {
            get { return this.alarmStdPercentage; }
            set
            {
                this.alarmStdPercentage = value;
            }
        }

        /// <summary>
        /// Range factors are saved by SaveToXml straight from the backing fields. Because the
        /// properties only pass values through, the written values are the same as the property
        /// values.
        /// </summary>
        public double LowerLimitRangeFactor
        {
            get { return this.lowerLimitRangeFactor; }
            set
            {
                this.lowerLimitRangeFactor = value;
            }
        }

        public double UpperLimitRangeFactor
        {
            get { return this.upperLimitRangeFactor; }
            set
            {
                this.upperLimitRangeFactor = value;
            }
        }

        public double AlertLimitRangeFactor
        {
            get { return this.alertLimitRangeFactor; }
            set
            {
                this.alertLimitRangeFactor = value;
            }
        }

        public double AlarmLimitRangeFactor
        {
            get { return this.alarmLimitRangeFactor; }
            set
            {
                this.alarmLimitRangeFactor = value;
            }
        }

        public double LowerDistanceToAverageFactor
        {
            get { return this.lowerDistanceToAverageFactor; }
            set
            {
                this.lowerDistanceToAverageFactor = value;
            }
        }

        public double UpperDistanceToAverageFactor
        {
            get { return this.upperDistanceToAverageFactor; }
            set
            {
                this.upperDistanceToAverageFactor = value;
            }
        }

        public double AlertDistanceToAverageFactor
        {
            get { return this.alertDistanceToAverageFactor; }
            set
            {
                this.alertDistanceToAverageFactor = value;
            }
        }

        public double AlarmDistanceToAverageFactor
        {
            get { return this.alarmDistanceToAverageFactor; }
            set
            {
                this.alarmDistanceToAverageFactor = value;
            }
        }

        /// <summary>
        /// Saved and loaded under ReferenceNoiseLevelForLimitCalculationEnabled, a name that
        /// differs from this property's name.
        /// </summary>
        public bool ReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled
        {
            get { return this.bReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled; }
            set { this.bReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled = value; }
        }

        public double ReferenceNoiseLevelForAlertAlarmLimitCalculation
        {
            get { return this.referenceNoiseLevelForAlertAlarmLimitCalculation; }
            set { this.referenceNoiseLevelForAlertAlarmLimitCalculation = value; }
        }
        #endregion
        #region Load/Save
        /// <summary>
        /// Writes one child element per value; these element names make up the file format that
        /// LoadFromXml reads. Percentages and standard-deviation percentages are written in lower,
        /// alert, upper, alarm order, and the other groups in lower, upper, alert, alarm order.
        /// </summary>
        public void SaveToXml(XmlNode n)
        {
            XmlHelper.AddElement(n, "LowerLimitPercentage", this.LowerLimitPercentage);
            XmlHelper.AddElement(n, "AlertLimitPercentage", this.AlertLimitPercentage);
            XmlHelper.AddElement(n, "UpperLimitPercentage", this.UpperLimitPercentage);
            XmlHelper.AddElement(n, "AlarmLimitPercentage", this.AlarmLimitPercentage);

            XmlHelper.AddElement(n, "LowerStdPercentage", LowerStdPercentage);
            XmlHelper.AddElement(n, "AlertStdPercentage", AlertStdPercentage);
            XmlHelper.AddElement(n, "UpperStdPercentage", UpperStdPercentage);
            XmlHelper.AddElement(n, "AlarmStdPercentage", AlarmStdPercentage);

            XmlHelper.AddElement(n, "LowerLimitOffset", this.LowerLimitOffset);
            XmlHelper.AddElement(n, "UpperLimitOffset", this.UpperLimitOffset);
            XmlHelper.AddElement(n, "AlertLimitOffset", this.AlertLimitOffset);
            XmlHelper.AddElement(n, "AlarmLimitOffset", this.AlarmLimitOffset);

            XmlHelper.AddElement(n, "LowerLimitRangeFactor", this.lowerLimitRangeFactor);
            XmlHelper.AddElement(n, "UpperLimitRangeFactor", this.upperLimitRangeFactor);
            XmlHelper.AddElement(n, "AlertLimitRangeFactor", this.alertLimitRangeFactor);
            XmlHelper.AddElement(n, "AlarmLimitRangeFactor", this.alarmLimitRangeFactor);

            XmlHelper.AddElement(n, "LowerDistanceToAverageFactor", this.lowerDistanceToAverageFactor);
            XmlHelper.AddElement(n, "UpperDistanceToAverageFactor", this.upperDistanceToAverageFactor);
            XmlHelper.AddElement(n, "AlertDistanceToAverageFactor", this.alertDistanceToAverageFactor);
            XmlHelper.AddElement(n, "AlarmDistanceToAverageFactor", this.alarmDistanceToAverageFactor);

            // These element names drop the AlertAlarm part of the property names. Renaming the
            // properties must leave these strings unchanged, or stored files lose both values on
            // load.
            XmlHelper.AddElement(n, "ReferenceNoiseLevelForLimitCalculationEnabled", this.bReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled);
            XmlHelper.AddElement(n, "ReferenceNoiseLevelForLimitCalculation", this.referenceNoiseLevelForAlertAlarmLimitCalculation);

            // Cast to int so that LoadFromXml can read it back with LoadElementInt and cast it to
            // the enum again.
            XmlHelper.AddElement(n, "TeachLimitMode", (int)this.Mode);

        }

        public void LoadFromXml(XmlNode pModNode)
        {
            // Assigns through the property setters. Missing percentage elements become 75, 120,
            // 125 and 140, even on an instance built with UseFixedOffsetForSimpleMode, whose
            // constructor chose 100.
            this.LowerLimitPercentage = XmlHelper.LoadElementDouble(pModNode, "LowerLimitPercentage", LowerLimitPercentageDefault);
            this.AlertLimitPercentage = XmlHelper.LoadElementDouble(pModNode, "AlertLimitPercentage", AlertLimitPercentageDefault);
            this.UpperLimitPercentage = XmlHelper.LoadElementDouble(pModNode, "UpperLimitPercentage", UpperLimitPercentageDefault);
            this.AlarmLimitPercentage = XmlHelper.LoadElementDouble(pModNode, "AlarmLimitPercentage", AlarmLimitPercentageDefault);

            // All four standard-deviation fallbacks are 0; the integer LowerStdPercentageDefault
            // is widened to double here. A node without these elements therefore loads zero
            // standard-deviation percentages.
            this.LowerStdPercentage = XmlHelper.LoadElementDouble(pModNode, "LowerStdPercentage", LowerStdPercentageDefault);
            this.AlertStdPercentage = XmlHelper.LoadElementDouble(pModNode, "AlertStdPercentage", AlertStdPercentageDefault);
            this.UpperStdPercentage = XmlHelper.LoadElementDouble(pModNode, "UpperStdPercentage", UpperStdPercentageDefault);
            this.AlarmStdPercentage = XmlHelper.LoadElementDouble(pModNode, "AlarmStdPercentage", AlarmStdPercentageDefault);

            this.LowerLimitOffset = XmlHelper.LoadElementDouble(pModNode, "LowerLimitOffset", LimitOffsetDefault);
            this.UpperLimitOffset = XmlHelper.LoadElementDouble(pModNode, "UpperLimitOffset", LimitOffsetDefault);
            this.AlertLimitOffset = XmlHelper.LoadElementDouble(pModNode, "AlertLimitOffset", LimitOffsetDefault);
            this.AlarmLimitOffset = XmlHelper.LoadElementDouble(pModNode, "AlarmLimitOffset", LimitOffsetDefault);

            // Range factors and the distance-to-average factors below fall back to 0 when their
            // elements are absent.
            this.LowerLimitRangeFactor = XmlHelper.LoadElementDouble(pModNode, "LowerLimitRangeFactor", LimitRangeFactorDefault);
            this.UpperLimitRangeFactor = XmlHelper.LoadElementDouble(pModNode, "UpperLimitRangeFactor", LimitRangeFactorDefault);
            this.AlertLimitRangeFactor = XmlHelper.LoadElementDouble(pModNode, "AlertLimitRangeFactor", LimitRangeFactorDefault);
            this.AlarmLimitRangeFactor = XmlHelper.LoadElementDouble(pModNode, "AlarmLimitRangeFactor", LimitRangeFactorDefault);

            this.LowerDistanceToAverageFactor = XmlHelper.LoadElementDouble(pModNode, "LowerDistanceToAverageFactor", LimitDistanceToAverageFactorDefault);
            this.UpperDistanceToAverageFactor = XmlHelper.LoadElementDouble(pModNode, "UpperDistanceToAverageFactor", LimitDistanceToAverageFactorDefault);
            this.AlertDistanceToAverageFactor = XmlHelper.LoadElementDouble(pModNode, "AlertDistanceToAverageFactor", LimitDistanceToAverageFactorDefault);
            this.AlarmDistanceToAverageFactor = XmlHelper.LoadElementDouble(pModNode, "AlarmDistanceToAverageFactor", LimitDistanceToAverageFactorDefault);

            // A missing flag element leaves the reference noise level disabled, whatever level
            // value is loaded after it.
            this.ReferenceNoiseLevelForAlertAlarmLimitCalculationEnabled = XmlHelper.LoadElementBool(pModNode, "ReferenceNoiseLevelForLimitCalculationEnabled", false);
            this.ReferenceNoiseLevelForAlertAlarmLimitCalculation = XmlHelper.LoadElementDouble(pModNode, "ReferenceNoiseLevelForLimitCalculation", ReferenceNoiseLevelForLimitAlertAlarmCalculationDefault);

            // A missing element gives the enum's zero value, the same Mode a freshly constructed
            // instance has.
            this.Mode = (TeachLimitMode)XmlHelper.LoadElementInt(pModNode, "TeachLimitMode", 0);

        }
        #endregion
    }
}
