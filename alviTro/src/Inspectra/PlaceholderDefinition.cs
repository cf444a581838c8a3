/*
 * Describes a named placeholder that expressions refer to in curly brackets, with its value type,
 * comment, unit and a typed default value held in StaticValue. Static helpers check names against
 * forbidden characters and the reserved names fmax, fres, speed and slen, add these reserved
 * placeholders to a profile's list, and multiply each occurrence of a placeholder in an expression
 * by a scaling factor. Cloning and copying go through the XML form, so only what SaveToXml writes
 * is carried over. StaticValue stores a double, bool or string and derives its type from the
 * runtime type of that value.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using cytaRio.Shared.Properties;
using qualelia.Utility;
using System.Globalization;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// This class is used for PlaceholderListener as well as for PlaceholderConfigurator.
    /// It is possible to check if the knowledge about a placeholder has been changed since the last time you checked it.
    /// To do so you can read the PlaceholderDefinitionResult and compare it to your last known version.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class PlaceholderDefinition
    {
        /// <summary>
        /// Reserved names, matched case-insensitively by IsValidPlaceholderName and added as
        /// built-in placeholders by AddSpecialPlaceholdersStatic.
        /// </summary>
        public static string FMaxPlaceholderName = "fmax";
        public static string FResolutionPlaceholderName = "fres";
        public static string SpeedPlaceholderName = "speed";
        public static string SnapshotDurationPlaceholderName = "slen";

        public const PlaceholderValueType DefaultPlaceholderType = PlaceholderValueType.Any_DefaultValueNumeric;

        /// <summary>
        /// Curly brackets delimit placeholders in expressions. Names containing them, square
        /// brackets or a colon are rejected by both name checks.
        /// </summary>
        private static readonly char[] forbiddenPlaceholderChars = { '{', '}', '[', ']', ':' };

        protected PlaceholderValueType valueType;

        #region constructor and properties

        /// <summary>
        /// The default value starts as the type's neutral value: 0.0, false or the empty string.
        /// </summary>
        public PlaceholderDefinition(PlaceholderValueType type)
        {
            this.valueType = type;
            this.DefaultValue = new StaticValue(type);
            Comment = String.Empty;
            PlaceholderString = String.Empty;
            Unit = String.Empty;
        }

        public virtual bool IsSpecificPlaceholder => false;

        public PlaceholderValueType ValueType
        {
            get { return valueType; }
            // The default value is reset only when the mapped value type changes. Numeric to
            // Any_DefaultValueNumeric keeps the current default, while Numeric to Text resets it
            // to the empty string.
            set
            {
                if (valueType != value)
                {
                    valueType = value;
                    var newType = ValueTypeConverter.GetStaticValueType(value);
                    if (newType != DefaultValue.ValueType)
                        DefaultValue.Initialize(newType);
                }
            }
        }
        /// <summary>
        /// It is assured that the DefaultValue is in accordance with the ValueType.
        /// </summary>
        public StaticValue DefaultValue { get; set; }

        /// <summary>
        /// This property contains the string to be reported in the list of placeholders. For example, "fileName"
        /// </summary>   
        public string PlaceholderString { get; set; }

        public virtual string DisplayName => PlaceholderString;

        /// <summary>
        /// This property returns the PlaceholderString with curly brackets around it. For example, "{fileName}" 
        /// </summary>    
        public string PlaceholderStringWithBrackets => GetPlaceholderStringWithBrackets(PlaceholderString);

        public string Comment { get; set; }

        public string Unit { get; set; }
        #endregion


        public static string GetPlaceholderStringWithBrackets(string placeholderString)
        {
            return "{" + placeholderString + "}";
        }

        #region IsValidPlaceholderName
        /// <summary>
        /// Rejects names that are empty, contain a forbidden character, or equal, ignoring case, a
        /// name reserved for the profile type. SnapshotComputation reserves only slen;
        /// SnapshotSpectrum reserves slen, fmax, fres and speed; every other type reserves fmax,
        /// fres and speed. Example: "Speed" is invalid for a spectrum profile but valid for
        /// SnapshotComputation.
        /// </summary>
        public static bool IsValidPlaceholderName(string name, ProfileBaseType profileType)
        {
            if (String.IsNullOrEmpty(name))
                return false;

            if (name.IndexOfAny(forbiddenPlaceholderChars) != -1)
                return false;

            switch (profileType)
            {
                case ProfileBaseType.SnapshotComputation:
                    return !name.Equals(SnapshotDurationPlaceholderName, StringComparison.InvariantCultureIgnoreCase);
                case ProfileBaseType.SnapshotSpectrum:
                    return !name.Equals(SnapshotDurationPlaceholderName, StringComparison.InvariantCultureIgnoreCase)
                           && !name.Equals(FMaxPlaceholderName, StringComparison.InvariantCultureIgnoreCase)
                           && !name.Equals(FResolutionPlaceholderName, StringComparison.InvariantCultureIgnoreCase)
                           && !name.Equals(SpeedPlaceholderName, StringComparison.InvariantCultureIgnoreCase);
                default:
                    return !name.Equals(FMaxPlaceholderName, StringComparison.InvariantCultureIgnoreCase) 
                           && !name.Equals(FResolutionPlaceholderName, StringComparison.InvariantCultureIgnoreCase)
                           && !name.Equals(SpeedPlaceholderName, StringComparison.InvariantCultureIgnoreCase);
            }
        }
        #endregion

        #region XML

        /// <summary>
        /// Type is written as the integer of ValueType, and the default value adds one element
        /// whose name depends on its stored type.
        /// </summary>
        internal virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            var placeholderNode = pDoc.CreateElement("Placeholder");

            XmlHelper.AddElement(placeholderNode, "Name", PlaceholderString);
            XmlHelper.AddElement(placeholderNode, "Comment", Comment);
            XmlHelper.AddElement(placeholderNode, "Type", (int)ValueType);
            XmlHelper.AddElement(placeholderNode, "Unit", Unit);
            DefaultValue.SaveToXml(placeholderNode);

            return placeholderNode;
        }

        internal virtual void LoadFromXml(XmlNode placeholderNode)
        {
            PlaceholderString = XmlHelper.LoadElementString(placeholderNode, "Name", "");
            Comment = XmlHelper.LoadElementString(placeholderNode, "Comment", "");
            // ValueType is set before the default value is read: a type change first resets the
            // default, and the loaded value then overwrites it. A missing Unit keeps the current
            // unit, while a missing Name or Comment becomes empty.
            ValueType = (PlaceholderValueType)XmlHelper.LoadElementInt(placeholderNode, "Type", (int)DefaultPlaceholderType);
            Unit = XmlHelper.LoadElementString(placeholderNode, "Unit", Unit);
            DefaultValue.LoadFromXml(placeholderNode);
        }
        #endregion

        /// <summary>
        /// A name with colons has all of them removed and is returned at once. Otherwise a name
        /// equal to speed, ignoring case, becomes "speed_custom". Examples: "a:b" gives "ab", and
        /// "SPEED" gives "speed_custom".
        /// </summary>
        public static string AdaptInvalidPlaceholderName(string invalidPlaceholderName)
        {
            if (invalidPlaceholderName.Contains(":"))
                return invalidPlaceholderName.Replace(":", "");

            if (String.Compare(invalidPlaceholderName, PlaceholderDefinition.SpeedPlaceholderName, ignoreCase: true) == 0)
                return PlaceholderDefinition.SpeedPlaceholderName + "_" + @"custom";

            return invalidPlaceholderName;
        }

        #region special Placeholder

        /// <summary>
        /// Differs from IsValidPlaceholderName: numbers are rejected, and reserved names are
        /// matched as case-sensitive substrings, so "fmax2" is rejected here. Speed is not checked.
        /// </summary>
        internal static bool IsValidNameInSpecialPlaceholder(string name, ProfileBaseType profileType)
        {
            if (String.IsNullOrEmpty(name))
                return false;

            //do not allow valid numbers to be used as special placeholders
            if (int.TryParse(name, out _))
                return false;

            if (name.IndexOfAny(forbiddenPlaceholderChars) != -1)
                return false;

            switch (profileType)
            {
                case ProfileBaseType.SnapshotComputation:
                    return !name.Contains(SnapshotDurationPlaceholderName);
                case ProfileBaseType.SnapshotSpectrum:
                    return !name.Contains(SnapshotDurationPlaceholderName)
                           && !name.Contains(FMaxPlaceholderName)
                           && !name.Contains(FResolutionPlaceholderName);
                default:
                    return !name.Contains(FMaxPlaceholderName)
                           && !name.Contains(FResolutionPlaceholderName);
            }
        }

        /// <summary>
        /// Existing placeholders take priority: a built-in one is added only if no entry has
        /// exactly the same PlaceholderString, compared case-sensitively. SnapshotComputation gets
        /// only slen, SnapshotSpectrum gets slen, fmax, fres and speed, and every other profile
        /// type gets fmax, fres and speed.
        /// </summary>
        public static void AddSpecialPlaceholdersStatic(List<PlaceholderDefinition> placeholders, ProfileBase profile)
        {
            List<PlaceholderDefinition> specialPlaceholders = new List<PlaceholderDefinition>();

            //snapshot profiles always have their snapshot duration placeholder
            if (profile.ProfileType == ProfileBaseType.SnapshotComputation || profile.ProfileType == ProfileBaseType.SnapshotSpectrum)
            {
                PlaceholderDefinition pd1 = new PlaceholderDefinition(PlaceholderValueType.Numeric);
                pd1.PlaceholderString = SnapshotDurationPlaceholderName;
                pd1.Comment = Resources.SnapshotDurationComment;
                specialPlaceholders.Add(pd1);
            }

            if (profile.ProfileType != ProfileBaseType.SnapshotComputation)
            {
                // fmax ist immer verfuegbar
                PlaceholderDefinition pd2 = new PlaceholderDefinition(PlaceholderValueType.Numeric);
                pd2.PlaceholderString = FMaxPlaceholderName;
                pd2.Comment = Resources.FMaxPlaceholderComment;
                specialPlaceholders.Add(pd2);

                // fres ist immer verfuegbar
                PlaceholderDefinition pd3 = new PlaceholderDefinition(PlaceholderValueType.Numeric);
                pd3.PlaceholderString = FResolutionPlaceholderName;
                pd3.Comment = Resources.FResPlaceholderComment;
                specialPlaceholders.Add(pd3);

                // speed speed is an analog value, even if speed is a digital signal
                PlaceholderDefinition pd4 = new PlaceholderDefinition(PlaceholderValueType.Numeric);
                pd4.PlaceholderString = SpeedPlaceholderName;
                pd4.Comment = Resources.SpeedPlaceholderComment;
                specialPlaceholders.Add(pd4);
            }

            foreach (PlaceholderDefinition phDef in specialPlaceholders)
                if (!placeholders.Exists(el => el.PlaceholderString == phDef.PlaceholderString))
                    placeholders.Add(phDef);
        }

        // the scaling factor shall only be added to the placeholder, but not to numbers
        public static ExpressionInfo AddScalingFactorToPlaceholder(string placeholderName, ExpressionInfo expressionInfo, double scalingFactor, bool bCloneExpressionInfo)
        {
            // A factor of exactly 1 leaves the expression untouched and returns the same instance.
            if (scalingFactor == 1)
                return expressionInfo;

            var expression = AddScalingFactorToPlaceholder(placeholderName, expressionInfo.Expression, scalingFactor);

            // If no occurrence was found, the same instance is returned even when a clone was
            // requested, so a caller cannot assume it received a copy.
            if (expressionInfo.Expression == expression)
                return expressionInfo;

            // Without cloning, the computed expression is written into the given instance, which is
            // returned.
            if (!bCloneExpressionInfo)
            {
                expressionInfo.Expression = expression;
                return expressionInfo;
            }

            var clonedInfo = expressionInfo.Clone();
            clonedInfo.Expression = expression;
            return clonedInfo;
        }

        /// <summary>
        /// Finds occurrences case-insensitively from the end towards the start. Each is replaced by
        /// the bracketed placeholderName, then " * ", then the factor in invariant culture.
        /// Example: "{speed}+{Speed}" with 0.5 gives "{speed} * 0.5+{speed} * 0.5".
        /// </summary>
        public static string AddScalingFactorToPlaceholder(string placeholderName, string expression, double scalingFactor)
        {
            if (scalingFactor == 1)
                return expression;

            var placeholderStringWithBrackets = GetPlaceholderStringWithBrackets(placeholderName);
            var scalingString = scalingFactor.ToString(CultureInfo.InvariantCulture);

            var newExpressionString = expression;
            // Moving leftwards from the last character keeps inserted text to the right of the
            // next search range, so it is never scanned again and earlier positions do not shift.
            // An empty expression skips the loop.
            int index = expression.Length - 1;
            while (index >= 0)
            {
                int currentindex = newExpressionString.LastIndexOf(placeholderStringWithBrackets, index, StringComparison.InvariantCultureIgnoreCase);
                if (currentindex < 0)
                    break;

                newExpressionString = newExpressionString.Remove(currentindex, placeholderStringWithBrackets.Length);
                newExpressionString = newExpressionString.Insert(currentindex, placeholderStringWithBrackets + " * " + scalingString);

                // The next search must end before the occurrence just replaced.
                index = currentindex - 1;
            }

            return newExpressionString;
        }
        #endregion

        #region Clone

        /// <summary>
        /// The clone is always a plain PlaceholderDefinition, even when this is a subclass, and it
        /// carries exactly what SaveToXml writes.
        /// </summary>
        public PlaceholderDefinition Clone()
        {
            var doc = new XmlDocument();
            var node = this.SaveToXml(doc);

            var clone = new PlaceholderDefinition(this.ValueType);
            clone.LoadFromXml(node);

            return clone;
        }


        /// <summary>
        /// The target's own LoadFromXml reads the data, so a subclass target uses its override.
        /// </summary>
        public void CopyTo(PlaceholderDefinition placeholderDefintion)
        {
            var doc = new XmlDocument();
            var node = this.SaveToXml(doc);

            placeholderDefintion.LoadFromXml(node);
        }
        #endregion
    }

    /// <summary>
    /// The single-value constructors take the type from their argument, while the type-based
    /// constructors set the type's neutral value.
    /// </summary>
    public class StaticValue
    {
        public StaticValue(StaticValueType type)
        {
            Initialize(type);
        }

        public StaticValue(PlaceholderValueType type)
        {
            Initialize(ValueTypeConverter.GetStaticValueType(type));
        }

        public StaticValue(double v)
        {
            Value = v;
        }

        public StaticValue(bool v)
        {
            Value = v;
        }

        public StaticValue(string t)
        {
            Value = t;
        }

        public object Value { get; private set; }

        /// <summary>
        /// Any type other than the three concrete ones throws, which is why placeholder types go
        /// through ValueTypeConverter first.
        /// </summary>
        public void Initialize(StaticValueType type)
        {
            switch (type)
            {
                case StaticValueType.Numeric:
                    Value = 0.0d;
                    break;
                case StaticValueType.Text:
                    Value = string.Empty;
                    break;
                case StaticValueType.Digital:
                    Value = false;
                    break;
                default:
                    throw new ArgumentException("The Any type is not allowed here");
            }
        }

        /// <summary>
        /// Anything that is neither string nor bool, including a null Value, reports as Numeric.
        /// </summary>
        public StaticValueType ValueType
        {
            get
            {
                if (Value is string)
                    return StaticValueType.Text;
                return (Value is bool) ? StaticValueType.Digital : StaticValueType.Numeric;
            }
        }

        public void CopyTo(StaticValue v)
        {
            v.Value = Value;
        }

        /// <summary>
        /// Only a boxed string, double or bool is kept; anything else, such as an int 5 or null,
        /// stores 0.0.
        /// </summary>
        public void SetValue(object v)
        {
            if (v is string s)
            {
                Value = s;
            }
            else if (v is double)
            {
                double d = (double)v;
                Value = d;
            }
            else if (v is bool)
            {
                bool b = (bool)v;
                Value = b;
            }
            else
            {
                Value = 0.0;
            }
        }

        public string TextValue => (Value as string) ?? string.Empty;

        public bool DigitalValue => (Value is bool a && a);
        /// <summary>
        /// A bool maps to 1 or 0, and text or any other value gives 0.
        /// </summary>
        public double NumericValue
        {
            get
            {
                if (Value is double d)
                {
                    return d;
                }
                else if (Value is bool)
                {
                    return (DigitalValue ? 1 : 0);
                }
                return 0d;
            }
        }

        /// <summary>
        /// The element name records the type: DefaultValue for double, DefaultValueBool for bool
        /// and DefaultValueText for string.
        /// </summary>
        internal void SaveToXml(System.Xml.XmlElement e)
        {
            if (Value is double a)
            {
                XmlHelper.AddElement(e, "DefaultValue", a);
            }
            else if (Value is bool b)
            {
                XmlHelper.AddElement(e, "DefaultValueBool", b);
            }
            else if (Value is string s)
            {
                XmlHelper.AddElement(e, "DefaultValueText", s);
            }
        }

        /// <summary>
        /// The type follows whichever element exists, checking bool first and then text. With
        /// neither, DefaultValue is read as a double with fallback 0.0, so an empty node yields
        /// Numeric 0.
        /// </summary>
        internal void LoadFromXml(XmlNode n)
        {
            if (n.SelectSingleNode("child::DefaultValueBool") != null)
            {
                Value = XmlHelper.LoadElementBool(n, "DefaultValueBool", false);
            }
            else if (n.SelectSingleNode("child::DefaultValueText") != null)
            {
                Value = XmlHelper.LoadElementString(n, "DefaultValueText", string.Empty);
            }
            else
            {
                Value = XmlHelper.LoadElementDouble(n, "DefaultValue", 0.0);
            }
        }

        /// <summary>
        /// Digital gives "True()" or "False()", text is wrapped in double quotes, and numbers use
        /// invariant culture, so 1.5 gives "1.5".
        /// </summary>
        public string ToStringForExpression()
        {
            switch (ValueType)
            {
                case StaticValueType.Digital:
                    return this.DigitalValue.ToString() + "()";
                case StaticValueType.Text:
                    return "\"" + this.TextValue + "\"";
                case StaticValueType.Numeric:
                    return this.NumericValue.ToString(CultureInfo.InvariantCulture);
                default:
                    return Value.ToString();
            }
        }

        /// <summary>
        /// Unlike ToStringForExpression, numbers here use the current culture and text is not
        /// quoted.
        /// </summary>
        public override string ToString()
        {
            if (ValueType == StaticValueType.Text)
                return TextValue;

            return Value.ToString();
        }

        /// <summary>
        /// Uses object.Equals on the boxed values, so type and value must both match: 1.0 and true
        /// are not equal.
        /// </summary>
        internal bool EqualsNotOverride(StaticValue other)
        {
            if (other == null)
                return false;

            if (!Equals(Value, other.Value))
                return false;

            return true;
        }

        /// <summary>
        /// The neutral value of the same type is replaced at once by this value. Since double, bool
        /// and string are immutable, the clone shares no changeable state.
        /// </summary>
        public StaticValue Clone()
        {
            var t = new StaticValue(ValueType);
            CopyTo(t);
            return t;
        }
    }
}
