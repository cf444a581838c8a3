/*
 * Presents teach-limit settings to TypeDescriptor consumers as exactly two properties, chosen by
 * the teach mode, the current event mode and the fixed-offset flag. The event mode is read from
 * the injected IEventModeGetter on every call, so a mode change alters the exposed properties
 * without rebuilding the object. In Simple mode, offset or percentage fields are exposed as
 * editable. Otherwise, read-only formula strings built by GetAdvancedFormulaString are exposed;
 * these come in current-culture and invariant-culture forms. The remaining ICustomTypeDescriptor
 * members delegate to TypeDescriptor with noCustomTypeDesc set to true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public class TeachLimitPercentagesDescriptor : TeachLimitPercentages, ICustomTypeDescriptor
    {
        /// <summary>
        /// Shared rather than copied: Clone and CopyTo hand the same instance to copies, so every
        /// copy follows the same event mode and read-only state.
        /// </summary>
        IEventModeGetter eventModeGetter;

        public TeachLimitPercentagesDescriptor(IEventModeGetter eventModeGetter, bool bUseFixedOffsetForSimpleMode)
            : base(bUseFixedOffsetForSimpleMode)
        {
            this.eventModeGetter = eventModeGetter;
        }

        /// <summary>
        /// True only in LowerUpper mode. It selects the lower/upper pair of properties over the
        /// alert/alarm pair, both in GetProperties and in the formula choice.
        /// </summary>
        public bool LowerAndUpper
        {
            get { return eventModeGetter.EventMode == InspectraEventMode.LowerUpper; }
        }

        public InspectraEventMode EventMode
        {
            get { return eventModeGetter.EventMode; }
        }

        /// <summary>
        /// Builds a fresh collection holding exactly two descriptors, each looked up by name in the
        /// reflected properties. Simple mode yields editable offsets or percentages whose read-only
        /// state follows eventModeGetter.IsReadOnly. Every other mode yields the two formula
        /// strings, which are always read-only.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Passing true reads the plain reflected properties and bypasses this class's own
            // descriptor, which would otherwise call back into this method.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);
            PropertyDescriptorCollection newProperties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);

            PropertyDescriptor cat;

            // Any TeachLimitMode other than Simple falls through to the formula display.
            if (this.Mode == TeachLimitMode.Simple)
            {
                if (UseFixedOffsetForSimpleMode)
                {
                    // One converter instance is shared by both descriptors, so both values are
                    // bounded to the same range of -10,000,000 to 10,000,000.
                    DoubleRangeTypeConverter range = new DoubleRangeTypeConverter(-10000000, 10000000);
                    cat = properties[LowerAndUpper ? nameof(LowerLimitOffset) : nameof(AlertLimitOffset)];
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, eventModeGetter.IsReadOnly, range));
                    cat = properties[LowerAndUpper ? nameof(UpperLimitOffset) : nameof(AlarmLimitOffset)];
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, eventModeGetter.IsReadOnly, range));
                }
                else
                {
                    DoublePercentageTypeConverter percentage = new DoublePercentageTypeConverter(-10000000, 10000000);
                    cat = properties[LowerAndUpper ? nameof(LowerLimitPercentage) : nameof(AlertLimitPercentage)];
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, eventModeGetter.IsReadOnly, percentage));
                    cat = properties[LowerAndUpper ? nameof(UpperLimitPercentage) : nameof(AlarmLimitPercentage)];
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, eventModeGetter.IsReadOnly, percentage));
                }
            }
            else
            {
                if (LowerAndUpper)
                {
                    // When the flag is true, the non-_Abs property is chosen; it passes true for
                    // bDislayAbsoluteValue, giving "ref + offset + k * |ref|". When the flag is
                    // false, the _Abs property gives "k * ref + offset".
                    cat = properties[UseFixedOffsetForSimpleMode ? nameof(AdvancedFormulaStringLower) : nameof(AdvancedFormulaStringLower_Abs)];
                    // The second argument true makes the formula read-only whatever IsReadOnly
                    // reports.
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, true));
                    cat = properties[UseFixedOffsetForSimpleMode ? nameof(AdvancedFormulaStringUpper) : nameof(AdvancedFormulaStringUpper_Abs)];
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, true));
                }
                else
                {
                    cat = properties[UseFixedOffsetForSimpleMode ? nameof(AdvancedFormulaStringAlert) : nameof(AdvancedFormulaStringAlert_Abs)];
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, true));
                    cat = properties[UseFixedOffsetForSimpleMode ? nameof(AdvancedFormulaStringAlarm) : nameof(AdvancedFormulaStringAlarm_Abs)];
                    newProperties.Add(new LocalizedPropertyDescriptor(cat, true));
                }
            }

            return newProperties;
        }

        public override TeachLimitPercentages Clone()
        {
            // The new instance is built with the same getter and flag first; CopyTo then transfers
            // the base state.
            var res = new TeachLimitPercentagesDescriptor(eventModeGetter, UseFixedOffsetForSimpleMode);
            CopyTo(res);
            return res;
        }

        /// <summary>
        /// The base class copies its own fields. The getter is copied only when the target is also
        /// a descriptor; a plain TeachLimitPercentages target receives just the base fields.
        /// </summary>
        protected override void CopyTo(TeachLimitPercentages target)
        {
            base.CopyTo(target);

            var target2 = target as TeachLimitPercentagesDescriptor;
            if (target2 != null)
            {
                target2.eventModeGetter = eventModeGetter;
            }
        }

        /// <summary>
        /// Uses the default numeric format, so 0.5 renders as "0,5" under a culture that uses a
        /// comma as its decimal separator.
        /// </summary>
        private static string FormatDouble(double d, CultureInfo c)
        {
            return d.ToString(c);
        }

        /// <summary>
        /// Passes false, so the formula is "p * ref" followed by the offset. The sign "-" makes
        /// each lower term subtract unless its value is negative.
        /// </summary>
        [LocalizedProperty("LowerLimit")]
        public string AdvancedFormulaStringLower_Abs
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, false, "-", lowerLimitPercentage, lowerLimitOffset, lowerStdPercentage, lowerLimitRangeFactor, lowerDistanceToAverageFactor);
            }
        }

        /// <summary>
        /// Passes true, so the formula starts from "ref", adds the offset, and adds the
        /// percentage's deviation from 100 as a fraction of |ref|.
        /// </summary>
        [LocalizedProperty("LowerLimit")]
        public string AdvancedFormulaStringLower
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, true, "-", lowerLimitPercentage, lowerLimitOffset, lowerStdPercentage, lowerLimitRangeFactor, lowerDistanceToAverageFactor);
            }
        }

        /// <summary>
        /// The upper, alert and alarm variants use sign "+", so positive factors are added to the
        /// reference.
        /// </summary>
        [LocalizedProperty("UpperLimit")]
        public string AdvancedFormulaStringUpper_Abs
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, false, "+", upperLimitPercentage, upperLimitOffset, upperStdPercentage, upperLimitRangeFactor, upperDistanceToAverageFactor);
            }
        }

        [LocalizedProperty("UpperLimit")]
        public string AdvancedFormulaStringUpper
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, true, "+", upperLimitPercentage, upperLimitOffset, upperStdPercentage, upperLimitRangeFactor, upperDistanceToAverageFactor);
            }
        }

        [LocalizedProperty("AlertLimit")]
        public string AdvancedFormulaStringAlert_Abs
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, false, "+", alertLimitPercentage, alertLimitOffset, alertStdPercentage, alertLimitRangeFactor, alertDistanceToAverageFactor);
            }
        }

        [LocalizedProperty("AlertLimit")]
        public string AdvancedFormulaStringAlert
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, true, "+", alertLimitPercentage, alertLimitOffset, alertStdPercentage, alertLimitRangeFactor, alertDistanceToAverageFactor);
            }
        }

        [LocalizedProperty("AlarmLimit")]
        public string AdvancedFormulaStringAlarm_Abs
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, false, "+", alarmLimitPercentage, alarmLimitOffset, alarmStdPercentage, alarmLimitRangeFactor, alarmDistanceToAverageFactor);
            }
        }

        [LocalizedProperty("AlarmLimit")]
        public string AdvancedFormulaStringAlarm
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentCulture;
                return GetAdvancedFormulaString(c, true, "+", alarmLimitPercentage, alarmLimitOffset, alarmStdPercentage, alarmLimitRangeFactor, alarmDistanceToAverageFactor);
            }
        }

        /// <summary>
        /// The _Invariant variants repeat the formulas in InvariantCulture, so the text does not
        /// depend on the user's locale. They carry no LocalizedProperty attribute and are never
        /// selected by GetProperties.
        /// </summary>
        public string AdvancedFormulaStringLower_Abs_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, false, "-", lowerLimitPercentage, lowerLimitOffset, lowerStdPercentage, lowerLimitRangeFactor, lowerDistanceToAverageFactor);
            }
        }

        public string AdvancedFormulaStringLower_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, true, "-", lowerLimitPercentage, lowerLimitOffset, lowerStdPercentage, lowerLimitRangeFactor, lowerDistanceToAverageFactor);
            }
        }

        public string AdvancedFormulaStringUpper_Abs_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, false, "+", upperLimitPercentage, upperLimitOffset, upperStdPercentage, upperLimitRangeFactor, upperDistanceToAverageFactor);
            }
        }

        public string AdvancedFormulaStringUpper_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, true, "+", upperLimitPercentage, upperLimitOffset, upperStdPercentage, upperLimitRangeFactor, upperDistanceToAverageFactor);
            }
        }

        public string AdvancedFormulaStringAlert_Abs_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, false, "+", alertLimitPercentage, alertLimitOffset, alertStdPercentage, alertLimitRangeFactor, alertDistanceToAverageFactor);
            }
        }

        public string AdvancedFormulaStringAlert_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, true, "+", alertLimitPercentage, alertLimitOffset, alertStdPercentage, alertLimitRangeFactor, alertDistanceToAverageFactor);
            }
        }

        public string AdvancedFormulaStringAlarm_Abs_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, false, "+", alarmLimitPercentage, alarmLimitOffset, alarmStdPercentage, alarmLimitRangeFactor, alarmDistanceToAverageFactor);
            }
        }

        public string AdvancedFormulaStringAlarm_Invariant
        {
            get
            {
                CultureInfo c = CultureInfo.InvariantCulture;
                return GetAdvancedFormulaString(c, true, "+", alarmLimitPercentage, alarmLimitOffset, alarmStdPercentage, alarmLimitRangeFactor, alarmDistanceToAverageFactor);
            }
        }

        /// <summary>
        /// Appends one term as " op [number] [* subject]". A coefficient of magnitude 1 is written
        /// only as the subject, while a term without a subject always shows its number. For
        /// example, sign "+" with value 1 and subject "std" gives " + std", and sign "+" with value
        /// -0.5 and subject "ref" gives " - 0.5 * ref".
        /// </summary>
        private static void AppendStringHelp(CultureInfo c, StringBuilder b, string sign, double value, string subject = null)
        {
            b.Append(' ');
            // A negative value under "-" turns into addition of its magnitude: value -2 with sign
            // "-" gives " + 2".
            if (sign == "-" && value < 0)
            {
                b.Append('+');
                if (Math.Abs(value) != 1 || string.IsNullOrEmpty(subject))
                {
                    b.Append(' ');
                    b.Append(FormatDouble(Math.Abs(value), c));
                }
            }
            else if (sign == "+" && value < 0)
            {
                b.Append('-');
                if (Math.Abs(value) != 1 || string.IsNullOrEmpty(subject))
                {
                    b.Append(' ');
                    b.Append(FormatDouble(Math.Abs(value), c));
                }
            }
            else
            {
                // Zero and positive values, and any sign other than "+" or "-", keep the given
                // sign and print the value as it is.
                b.Append(sign);
                if (Math.Abs(value) != 1 || string.IsNullOrEmpty(subject))
                {
                    b.Append(' ');
                    b.Append(FormatDouble(value, c));
                }
            }
            // The "*" is written only when a number precedes the subject, that is, when |value| is
            // not 1.
            if (!string.IsNullOrEmpty(subject))
            {
                if (Math.Abs(value) != 1)
                    b.Append(" *");
                b.Append(' ');
                b.Append(subject);
            }
        }

        /// <summary>
        /// Builds a readable limit formula in two layouts. Take true, "+", percentage 110 and
        /// offset 2, with the other inputs 0: the result is "ref + 2 + 0.1 * |ref|". Take false,
        /// "-", percentage 50 and offset 0: the result is " - 0.5 * ref - 0". The remaining factors
        /// are then appended with the given sign.
        /// </summary>
        public static string GetAdvancedFormulaString(CultureInfo c, bool bDislayAbsoluteValue, string sign,
            double percentage, double offset, double stdPercentage, double rangeFactor, double averageFactor)
        {
            StringBuilder b = new StringBuilder();
            if (bDislayAbsoluteValue)
            {
                b.Append("ref");
                // An offset of 0 and a percentage of 100 each mean no change, so neither adds a
                // term here.
                if (offset != 0)
                {
                    AppendStringHelp(c, b, sign, offset);
                }
                if (percentage != 100)
                {
                    // Converts the percentage to a deviation from 1, so 120 becomes 0.2 and 90
                    // becomes -0.1. It is always passed with "+", so 90 prints as " - 0.1 * |ref|"
                    // even for lower limits.
                    double percentage2 = (percentage - 100) / 100;
                    AppendStringHelp(c, b, "+", percentage2, "|ref|");
                }
            }
            else
            {
                if (percentage != 0)
                {
                    // Here the percentage is the whole coefficient of ref, so 25 becomes 0.25 and
                    // 0 omits the term.
                    double percentage2 = (percentage) / 100;
                    AppendStringHelp(c, b, sign, percentage2, "ref");
                }
                // In this layout the offset term is written even when it is 0.
                AppendStringHelp(c, b, sign, offset);
            }

            // The range and distance-to-average factors use the limit's sign, so for lower limits
            // they subtract from the reference.
            if (rangeFactor != 0)
            {
                AppendStringHelp(c, b, sign, rangeFactor, "(max - min)");
            }

            if (averageFactor != 0)
            {
                AppendStringHelp(c, b, sign, averageFactor, "(max - avg)");
            }

            if (stdPercentage != 0)
            {
                // stdPercentage is given in percent, so 50 appears as " + 0.5 * std" under sign
                // "+".
                AppendStringHelp(c, b, sign, stdPercentage / 100, "std");
            }

            string res = b.ToString();
            if (string.IsNullOrEmpty(res))
                return "0";
            return res;
        }

        /// <summary>
        /// This and the members below pass true to TypeDescriptor, returning the default metadata
        /// and avoiding recursion into this class's own descriptor.
        /// </summary>
        public virtual string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public virtual string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Returning this means every descriptor from GetProperties reads and writes this instance.
        /// </summary>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Forwards a null filter, so the same two-property selection is returned without attribute
        /// filtering.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }
    }
}
