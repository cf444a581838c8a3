using qualelia;
using qualelia.ComponentModel;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;


namespace cytaRio.Shared
{
    #region StaticOrDynamicValue

    [Serializable]
    abstract public class StaticOrDynamicValue : IContainsText
    {
        /// <summary>
        /// computed from the the gui, either this function or IsStatic IsDynamic
        /// </summary>
        /// <returns></returns>
        abstract public bool IsStatic();
        /// <summary>
        /// computed from the the gui, either this function or IsStatic IsDynamic
        /// </summary>
        /// <returns></returns>
        abstract public bool IsDefault();

        /// <summary>
        /// The field starts numeric and is overwritten in place by SetStatic through CopyTo, so the
        /// instance stays the same object for the lifetime of the value.
        /// </summary>
        protected StaticValue staticValue = new StaticValue(StaticValueType.Numeric);

        protected StaticOrDynamicValue()
        {
            // This is a virtual call from the base constructor. It runs before the derived field
            // initialisers such as stringId = "" have run, and those initialisers assign the id
            // again afterwards.
            SetToStatic(false);
        }

        /// <summary>
        ///  If the value is static and has the type "text"
        /// </summary>
        public bool IsText => IsStatic() && staticValue.ValueType == StaticValueType.Text;

        /// <summary>
        ///  If the value is static and has the type or text, else null
        /// </summary>
        public string Text
        {
            get => IsText ? staticValue.TextValue : null;
            // Assigning Text keeps the current default flag, because SetStatic(value) forwards
            // IsDefault().
            set => SetStatic(new StaticValue(value));
        }

        /// <summary>
        /// Get the static value for static values
        /// </summary>
        public StaticValue StaticValue => staticValue;
        /// <summary>
        /// Set the value to static and the StaticValue
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bDefault"></param>
        public void SetStatic(StaticValue value, bool bDefault)
        {
            SetToStatic(bDefault);
            // The given value's content is copied into the existing staticValue. Later changes to
            // the argument therefore do not reach this object.
            value.CopyTo(staticValue);
        }

        /// <summary>
        /// Set the value to static and the StaticValue
        /// </summary>
        /// <param name="value"></param>
        public void SetStatic(StaticValue value)
        {
            // Setting a static value this way keeps the current default flag. A dynamic value
            // counts as not default, so it becomes a plain static value.
            SetStatic(value, IsDefault());
        }

        /// <summary>
        /// The id of the value stored in this
        /// </summary>
        abstract public string IdAsString { get; }

        /// <summary>
        /// Set the value to static, optionally marking it as default
        /// </summary>
        /// <param name="bDefault"></param>
        abstract protected void SetToStatic(bool bDefault);

        /// <summary>
        /// Save the dynamic value to a string
        /// </summary>
        abstract protected string SaveDynamicValueString();
        /// <summary>
        /// Load the dynamic value from a string
        /// </summary>
        abstract protected void LoadDynamicValueString(string s);

        public virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            // The element is named StaticOrDynamicValue so that LoadFromXml can find it again by
            // tag name under whatever parent node the caller attaches it to.
            XmlElement node = pDoc.CreateElement("StaticOrDynamicValue");
            if (IsStatic())
            {
                XmlHelper.AddElement(node, "Type", "Static");
            }
            else
            {
                XmlHelper.AddElement(node, "Type", "Dynamic");
                XmlHelper.AddElement(node, "Value", SaveDynamicValueString());
            }
            // The static value is written in both modes, so a dynamic value keeps its fallback
            // number or text across a save and load.
            SaveStaticValue(node);
            return node;
        }
        
        public virtual void LoadFromXml(XmlNode node)
        {
            // Nothing is loaded when the node is not an element. The fields then keep whatever
            // they held before, which after construction is static and not default.
            if ((node as XmlElement)?.GetElementsByTagName("StaticOrDynamicValue") is not { } staticOrDynamicValueNodes)
                return;

            //there should just be one such xml element so just take the first one
            XmlNode staticOrDynamicValueNode = staticOrDynamicValueNodes[0];
            string tp = XmlHelper.LoadElementString(staticOrDynamicValueNode, "Type");
            // Equals is called on the loaded Type string, so it must not be null. Any value other
            // than "Static" goes down the dynamic branch.
            if (tp.Equals("Static"))
            {
                // Loading the static value before SetToStatic is harmless because SetToStatic only
                // touches the id, never the static value. Default is restored further down.
                LoadStaticValue(staticOrDynamicValueNode, true);
                SetToStatic(false);
            }
            else
            {
                string sDynVal = XmlHelper.LoadElementString(staticOrDynamicValueNode, "Value");
                // For a dynamic value the id is read first and the fallback static value second,
                // and the fallback is read from a "StaticValue" child instead of "Value".
                LoadDynamicValueString(sDynVal);
                LoadStaticValue(staticOrDynamicValueNode, false);
            }
            // This check covers both branches. A dynamic id that equals the default or unassigned
            // marker also counts as static here, and then the Default flag can still apply.
            if (IsStatic())
            {
                // Default is written only when true (see SaveStaticValue), so a missing element
                // means not default.
                if (XmlHelper.LoadElementBool(staticOrDynamicValueNode, "Default", false))
                {
                    SetToStatic(true);
                }
            }
        }

        private void SaveStaticValue(XmlElement element)
        {
            staticValue.SaveToXml(element);
            // This is the counterpart of the Default check in LoadFromXml. Only the true case is
            // written.
            if (IsDefault())
            {
                XmlHelper.AddElement(element, "Default", true);
            }
        }


        private void LoadStaticValue(XmlNode staticOrDynValueNode, bool bReallyStatic)
        {
            // In the static case "Value" is tried as a plain child element. In the dynamic case
            // "Value" already holds the id, so "StaticValue" is looked for instead.
            string valueName = bReallyStatic ? "Value" : "StaticValue";
            // When the plain child element exists, it is read as a double. Otherwise the full
            // StaticValue layout is loaded from the node itself.
            if (staticOrDynValueNode.SelectSingleNode("child::" + valueName) is not null)
            {
                //Workaround for bug when saving all values as double staticly
                double dTemp = XmlHelper.LoadElementDouble(staticOrDynValueNode, valueName);
                staticValue.SetValue(dTemp);
            }
            else
            {
                staticValue.LoadFromXml(staticOrDynValueNode);
            }
        }
    }
    #endregion

    #region StaticOrSignalValue

    [Serializable]
    public class StaticOrSignalValue : StaticOrDynamicValue
    {
        protected SignalId signalId;

        public StaticOrSignalValue()
        {
        }

        public SignalId SignalId => signalId;

        public override string IdAsString => signalId.ToString();
        public override bool IsStatic()
        {
            // Both the unassigned marker and the default marker mean static. Every other id is a
            // dynamic signal.
            return signalId.Equals(SignalId.Unassigned)
                || signalId.Equals(SpecialSignalValues.DefaultValueId);
        }
        public override bool IsDefault()
        {
            return signalId.Equals(SpecialSignalValues.DefaultValueId);
        }
        protected override void SetToStatic(bool bDefault)
        {
            if (bDefault) signalId = SpecialSignalValues.DefaultValueId;
            else signalId = SpecialSignalValues.UnassignedId;
        }

        /// <summary>
        /// Set to a dynamic Signal
        /// </summary>
        /// <param name="s"></param>
        public void SetDynamic(SignalId s)
        {
            // Assigning either marker id here makes the value static again, with no change to
            // staticValue.
            signalId = s;
        }

        /// <summary>
        /// This is where the Values Editor gets its display value
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (IsStatic())
            {
                // Static values show their static content, and dynamic values show the signal id.
                return staticValue.ToString();
            }
            return signalId.ToString();
        }

        /// <summary>
        /// Convert the static value to an string that is usable in an expression 
        /// (i.e. where the decimal separator must be '.' [dot] and there must be no additional hex-number-identifier)
        /// </summary>
        /// <returns></returns>
        public string ToInvariantString()
        {
            if (IsStatic())
            {
                return staticValue.ToStringForExpression();
            }

            return signalId.ToString();
        }

        protected override string SaveDynamicValueString()
        {
            return signalId.IdString;
        }

        protected override void LoadDynamicValueString(string s)
        {
            // The id is stored as parsed, so a parsed marker id makes the value static.
            SignalId id = SignalId.Parse(s, false);
            signalId = id;
        }

        #region operator
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (obj is not StaticOrSignalValue other) return false;

            // Two static values are equal only if their content and their default flag match. Two
            // dynamic values are compared by signal id alone, and their fallback static values are
            // ignored.
            if (IsStatic())
            {
                return other.IsStatic()
                    && other.staticValue == staticValue
                    && other.IsDefault() == IsDefault();
            }

            // A static value is never equal to a dynamic one.
            return !other.IsStatic()
                && other.signalId == signalId;
        }

        public override int GetHashCode()
        {
            // StaticValue and signalId
            if (IsStatic()) return staticValue.GetHashCode() + signalId.GetHashCode();

            // Just signalId
            return signalId.GetHashCode();
        }

        #endregion

        public StaticOrSignalValue Clone()
        {
            StaticOrSignalValue clone = new();
            clone.signalId = signalId;
            // The static value is cloned so the copy does not share the mutable staticValue
            // instance with the original.
            clone.staticValue = staticValue.Clone();
            return clone;
        }

        public StaticOrStringValue ConvertToStaticOrStringValueWithBrackets()
        {
            StaticOrStringValue clone = new StaticOrStringValue();
            // The static content and the default flag are always carried over. The signal id, when
            // present, then replaces the marker through its ToString text.
            clone.SetStatic(staticValue, IsDefault());

            if (!IsStatic())
            {
                // For a dynamic value the string id becomes the signal id's display text. That is
                // the same text ToString shows.
                clone.SetDynamic(signalId.ToString());
            }

            return clone;
        }

    }
    #endregion

    #region StaticOrStringValue

    [Serializable]
    public class StaticOrStringValue : StaticOrDynamicValue
    {
        /// <summary>
        /// This initialiser runs after the base constructor's SetToStatic(false), so a new instance
        /// starts with "" as its id. It counts as static only if "" equals one of the marker
        /// strings.
        /// </summary>
        protected string stringId = "";

        public StaticOrStringValue()
        {
        }
        
        /// <summary>
        /// shortcut to get a StaticOrStringValue object with a static double value
        /// </summary>
        /// <param name="v"></param>
        /// <param name="bStaticIsDefault"></param>
        public StaticOrStringValue(double v, bool bStaticIsDefault = false)
        {
            // SetStatic both marks the value as static (optionally default) and copies v into the
            // static value.
            SetStatic(new StaticValue(v), bStaticIsDefault);
        }

        /// <summary>
        /// shortcut to get a StaticOrStringValue object with a static boolean value
        /// </summary>
        /// <param name="v"></param>
        /// <param name="bStaticIsDefault"></param>
        public StaticOrStringValue(bool v, bool bStaticIsDefault = false)
        {
            SetStatic(new StaticValue(v), bStaticIsDefault);
        }

        public string StringId => stringId;

        public override string IdAsString => stringId;
        public override bool IsStatic()
        {
            // Static means the id is exactly one of the two marker strings. Any other string,
            // including one that differs only in case, is treated as a dynamic id.
            return stringId == SpecialSignalValues.UnassignedIdString
                || stringId == SpecialSignalValues.DefaultValueIdString;
        }

        public override bool IsDefault()
        {
            return stringId == SpecialSignalValues.DefaultValueIdString;
        }

        protected override void SetToStatic(bool bDefault)
        {
            if (bDefault) stringId = SpecialSignalValues.DefaultValueIdString;
            else stringId = SpecialSignalValues.UnassignedIdString;
        }
        
        /// <summary>
        /// Set to a dynamic value with an string id
        /// </summary>
        /// <param name="id"></param>
        public void SetDynamic(string id)
        {
            // Passing a marker string makes the value static again, and staticValue is kept
            // unchanged.
            stringId = id;
        }

        public override string ToString()
        {
            if (IsStatic())
            {
                return staticValue.ToString();
            }
            return stringId;
        }

        protected override string SaveDynamicValueString()
        {
            return stringId;
        }

        protected override void LoadDynamicValueString(string s)
        {
            stringId = s;
        }

        #region operator
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (obj is not StaticOrStringValue other) return false;

            if (IsStatic())
            {
                // The static comparison uses EqualsNotOverride on the static values, while
                // StaticOrSignalValue compares them with ==.
                return other.IsStatic()
                    && other.staticValue.EqualsNotOverride(staticValue)
                    && IsDefault() == other.IsDefault();
            }

            return !other.IsStatic()
                && other.stringId == stringId;
        }

        public override int GetHashCode()
        {
            if (IsStatic())
            {
                // The default flag is part of the hash because Equals distinguishes default from
                // non-default static values.
                return staticValue.GetHashCode() + IsDefault().GetHashCode();
            }
            // A dynamic value hashes by its id only, matching Equals, which ignores the fallback
            // static value.
            return stringId.GetHashCode();
        }
        #endregion

        public StaticOrStringValue Clone()
        {
            StaticOrStringValue clone = new();
            // The id is a string and is shared. The static value is cloned because it is mutable.
            clone.stringId = stringId;
            clone.staticValue = staticValue.Clone();
            return clone;
        }
    }
    #endregion

    #region Converters and Editors

    /// <summary>
    /// Converter for displaying the enum values in the proper cultural style and in a dropdown list.
    /// </summary>
    public class EnumOrStringConverterShared<EnumType> : TypeConverter
    {
        readonly Type _enumType;
        private List<EnumType> standardValues;
        private bool exclusiveStandardValues;

        /// <summary>
        /// Constructs a new converter
        /// </summary>
        public EnumOrStringConverterShared()
        {
            _enumType = typeof(EnumType);
        }

        /// <summary>
        /// Checks whether casting to different type is possible.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string);
        }

        /// <summary>
        /// Cast to different type.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            // Only EnumOrString values are handled here. Anything else falls back to the base
            // converter.
            if(value is EnumOrString<EnumType> enumOrString)
            {
                if (enumOrString.IsStringValue)
                    return enumOrString.StringValue;
                else
                    return EnumUtilityShared.GetStringByEnum(enumOrString.EnumValue);
            }

            return base.ConvertTo(context, culture, value, destType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The result holds either an enum value with a null StringValue, or only free text.
            var temp = new EnumOrString<EnumType>();
            // Check if the globylized value mathes any of the enum values, and if so, converts id to enum
            foreach (FieldInfo namedEnumFields in _enumType.GetFields())
            {
                // try to find the field of our enum with the correct value converted to string
                DescriptionAttribute descriptionAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(namedEnumFields, typeof(DescriptionAttribute));
                if (descriptionAttribute != null)
                {
                    // The description is looked up through EnumUtilityShared first and then in
                    // this assembly's resources. A description found in neither place gives null
                    // and matches only a null input.
                    string resourceLocalization = EnumUtilityShared.GetStringById(descriptionAttribute.Description);
                    if (resourceLocalization == null)
                      resourceLocalization = Properties.Resources.ResourceManager.GetString(descriptionAttribute.Description);
                    // This cast throws when a non-string value arrives and any field carries a
                    // DescriptionAttribute.
                    if ((string)value == resourceLocalization)
                    {
                        // GetFields also returns the enum's instance value field, but that field
                        // has no DescriptionAttribute and is skipped above.
                        EnumType t = (EnumType)namedEnumFields.GetValue(_enumType);
                        // A localized name that matches an enum member outside the allowed list is
                        // kept as free text, not as that enum value.
                        if (standardValues != null && !standardValues.Contains(t))
                        {
                            temp.StringValue = (string)value;
                        }
                        else
                        {
                            temp.StringValue = null;
                            temp.EnumValue = t;
                        }
                        return temp;
                    }
                }
            }

            // otherwise return string representation of value
            string str = value as string;
            // Text that matches no enum name is accepted as a free string. Only non-string input
            // reaches the base converter.
            if (str != null)
            {
                temp.StringValue = str;
                return temp;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<EnumOrString<EnumType>> displayEnumObjects = new List<EnumOrString<EnumType>>();

            // No restriction set, all enum values
            if (standardValues == null)
            {
                // Without a restriction the dropdown lists every value of the enum in declaration
                // order.
                foreach (var enumObject in Enum.GetValues(_enumType))
                {
                    var temp = new EnumOrString<EnumType>();
                    temp.EnumValue = (EnumType) enumObject;
                    temp.StringValue = null;
                    displayEnumObjects.Add(temp);
                }
            }
            // use those defined in standardValues
            else
            {
                foreach (var enumObject in standardValues)
                {
                    var temp = new EnumOrString<EnumType>();
                    temp.EnumValue = enumObject;
                    temp.StringValue = null;
                    displayEnumObjects.Add(temp);
                }
            }
            return new StandardValuesCollection(displayEnumObjects);

        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // This is false until ChangeStandardValueCollectionExclusive(true) is called, so the
            // grid accepts typed text by default.
            return exclusiveStandardValues;
        }

        /// <summary>
        ///     Changes the contents of the dropdown menu but does not affect the standard values
        /// </summary>
        /// <param name="enumObjects"></param>
        public void ChangeStandardValueCollection(List<EnumType> enumObjects)
        {
            // The list is stored by reference, so later changes the caller makes to it affect both
            // the dropdown and ConvertFrom.
            this.standardValues = enumObjects;
            
        }

        /// <summary>
        ///     Makes it possible to enter other values than those displayed in the dropdown menu
        /// </summary>
        /// <param name="exclusiveStandardValues"></param>
        public void ChangeStandardValueCollectionExclusive(bool exclusiveStandardValues)
        {
            this.exclusiveStandardValues = exclusiveStandardValues;
        }
    }

    /// <summary>
    ///     A converter to make all enums show up as text and other such things.
    /// </summary>
    public class EnumConverterShared : EnumConverter
    {
        private readonly Type _enumType;
        private Dictionary<object, string> overruledEnumNames;

        /// <summary>
        /// Constructs a new converter.
        /// </summary>
        public EnumConverterShared(Type type) : base(type)
        {
            _enumType = type;
        }

        /// <summary>
        ///     Sets the possible values of the dropdown menu
        /// </summary>
        /// <param name="enumObjects"></param>
        public void ChangeStandardValueCollection(List<object> enumObjects)
        {
            StandardValuesCollection valueCollection = new StandardValuesCollection(enumObjects);
            // This replaces the base EnumConverter's cached Values, so the dropdown shows only
            // these objects.
            Values = valueCollection;
        }

        /// <summary>
        /// Conversion from enum to string for the properties grid
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            // Null goes straight to the base converter, before any name lookup.
            if (value == null) return base.ConvertTo(context, culture, null, destType);

            // Overruled enums
            if (overruledEnumNames != null)
            {
                // Overridden names take precedence over localized descriptions and over the plain
                // enum name.
                if (overruledEnumNames.TryGetValue(value, out string retValue))
                    return retValue;
            }

            // Enums with names defined by default Culture variable
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(_enumType.GetField(Enum.GetName(_enumType, value)), typeof(DescriptionAttribute));
            if (descriptionAttribute != null)
            {
                string resourceLocalization = EnumUtilityShared.GetStringById(descriptionAttribute.Description);
                // When no localization is found, the plain enum name is used.
                if (resourceLocalization != null) return resourceLocalization;
            }

            // Enums without previously set names
            return value.ToString();
        }

        /// <summary>
        /// Conversion from string to enum in the properties grid. The resulting object is assigned to PropertyValueEditor.Value
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Check if overruled enums match
            if (overruledEnumNames != null)
            {
                // Find the enumValues associated with the name
                foreach (var valuePair in overruledEnumNames)
                {
                    if (valuePair.Value == (string)value)
                    {
                        // Find one that is in the values array
                        foreach (var enumVal in Values)
                        {
                            // An overridden name maps back only to a key that is in the current
                            // dropdown values. This lets two enum values share a custom name while
                            // only the visible one is chosen.
                            if (valuePair.Key.Equals(enumVal))
                                return valuePair.Key;
                        }
                    }
                }
            }

            // Check if the globylized value mathes any of the enum values, and if so, converts id to enum
            foreach (FieldInfo namedEnumFields in _enumType.GetFields())
            {
                // try to find the field of our enum with the correct value converted to string
                DescriptionAttribute descriptionAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(namedEnumFields, typeof(DescriptionAttribute));
                if (descriptionAttribute != null)
                {
                    string resourceLocalization = EnumUtilityShared.GetStringById(descriptionAttribute.Description);
                    // If the lookup returns null for a field, this matches a null input, and
                    // Enum.Parse then receives that field's name.
                    if ((value as string) == resourceLocalization)
                    {
                        return Enum.Parse(_enumType, namedEnumFields.Name);
                    }
                }
            }

            // otherwise parse value as enum
            return Enum.Parse(_enumType, (string)value);
        }

        /// <summary>
        ///     Enables you to overrule the name of a specific enum value.
        /// </summary>
        /// <param name="enumValue">The specific value of the enum</param>
        /// <param name="enumName">The custom name of this enum value</param>
        public void OverruleEnumName(object enumValue, string enumName)
        {
            if (overruledEnumNames == null) overruledEnumNames = new Dictionary<object, string>();
            // A repeated call for the same enum value replaces the earlier name.
            overruledEnumNames[enumValue] = enumName;
        }
    }


    /// <summary>
    /// Special DoubleConverter, allows CSV like behaviour bei forbbing negative, zero, or positive values.
    /// </summary>
    public class CustomDoubleConverter : DoubleConverter
    {
        public bool ForbidZero { get; set; }

        public bool ForbidNegative { get; set; }

        public bool ForbidPositive { get; set; }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // just to validate to double conversion valid
            double dValue = Convert.ToDouble(base.ConvertFrom(context, culture, value));

            if (dValue < 0 && ForbidNegative)
                throw new NotSupportedException(Properties.Resources.ValueCannotBeNegative);
            // Zero is tested exactly. Negative zero also counts as zero, and NaN passes all three
            // checks.
            if (dValue == 0 && ForbidZero)
                throw new NotSupportedException(Properties.Resources.ValueCannotBeZero);
            if (dValue > 0 && ForbidPositive)
                throw new NotSupportedException(Properties.Resources.ValueCannotBePositive);

            return dValue;
        }
    }

    /// <summary>
    /// Double converter which uses a format string in ConvertTo
    /// </summary>
    public class FormattedDoubleConverter : DoubleConverter
    {
        private readonly string formatString;

        public FormattedDoubleConverter(string formatString)
        {
            this.formatString = formatString;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only doubles are formatted. Boxed floats or other numbers go to the base
            // DoubleConverter unformatted.
            if (destinationType == typeof(string) && value is double)
                return ((double)value).ToString(formatString);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Integer converter 2^n for creating a dropdown menu with available sample counts.
    /// </summary>
    public class NumberOfSamplesIntegerDropdownConverter : IntegerDropdownConverter
    {
        /// <summary>
        /// The empty array passed to the base constructor is replaced by the list built below.
        /// </summary>
        public NumberOfSamplesIntegerDropdownConverter(bool bLimited) : base(Array.Empty<int>())
        {
            int[] values;
            if (bLimited)
            {
                values = new int[]
                {
                    512,
                    1024,
                    2048,
                    4096,
                    8192,
                    16384,
                    32768,
                    65536,
                    131072,
                    262144,
                    524288,
                };
            }
            else
            {
                // 2^20 samples, equivalent to 58.25 minutes at 300 samples/s
                values = new int[]
                {
                    512,
                    1024,
                    2048,
                    4096,
                    8192,
                    16384,
                    32768,
                    65536,
                    131072,
                    262144,
                    524288,
                    1048576,
                };
            }

            standardValues = new StandardValuesCollection(values);
        }
    }

    /// <summary>
    /// Converter for creating dropdown menus.
    /// </summary>
    public class IntegerDropdownConverter : TypeConverter
    {
        protected StandardValuesCollection standardValues;
        protected IIntegerRetriever integerRetriever;
        
        public IntegerDropdownConverter(int[] values)
        {
            // A null array leaves standardValues null, so GetStandardValues falls back to the
            // retriever or to an empty list.
            if (values != null)
            {
                standardValues = new StandardValuesCollection(values);
            }
        }

        /// <summary>
        /// Use IIntegerRetriever to get the possible values in the dropdown menu
        /// </summary>
        /// <param name="integerRetriever"></param>
        public IntegerDropdownConverter(IIntegerRetriever integerRetriever)
        {
            this.integerRetriever = integerRetriever;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive, so the grid offers only the listed values for selection. Typed text still
            // reaches ConvertFrom, which does not check list membership.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (standardValues != null) return standardValues;
            // The retriever is asked each time the dropdown opens, so its values can change
            // between edits. A fixed array set at construction takes precedence.
            if (integerRetriever != null) return new StandardValuesCollection(integerRetriever.GetIntegers());   
            return new StandardValuesCollection(Array.Empty<int>());
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // This is a plain int.TryParse under the current culture. Text that fails to parse
            // goes to the base TypeConverter, which cannot convert strings and throws.
            if (value is string s && int.TryParse(s, out int i)) return i;
            return base.ConvertFrom(context, culture, value);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string) || base.CanConvertFrom(context, srcType);
        }
    }

    /// <summary>
    /// A TypeConverter meant to be used with int properties that should have a certain numeric range.
    /// Forces the int property value to be between the given minimum and maximum.
    /// </summary>
    public class IntegerRangeConverter : Int32Converter
    {
        /// <summary>
        /// By default Min has value 0 and can be set in the constructor.
        /// </summary>
        public int Min = 0;

        /// <summary>
        /// By default Max has value 1000 and can be set in the constructor.
        /// </summary>
        public int Max = 1000;

        public const int DefaultMin = 0;
        public const int DefaultMax = 1000;

        public IntegerRangeConverter(int minimum, int maximum)
        {
            Min = minimum;
            Max = maximum;
        }
        
        public IntegerRangeConverter()
        {
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The value is clamped instead of rejected, so 1500 becomes Max (1000 by default) and
            // -5 becomes Min (0). Parse errors from the base converter still throw.
            object cfValue = base.ConvertFrom(context, culture, value);
            if (cfValue is not int) return cfValue;

            int intVal = (int)cfValue;

            // Min is tested first, so if Min is greater than Max every value below Min becomes
            // Min.
            if (intVal < Min)
                cfValue = Min;
            else if (intVal > Max)
                cfValue = Max;

            return cfValue;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string) || base.CanConvertFrom(context, srcType);
        }
    }

    /// <summary>
    /// Integer converter for creating a dropdown menu with available line counts.
    /// </summary>
    public class NumberOfLinesIntegerDropdownConverter : IntegerDropdownConverter
    {
        /// <summary>
        /// The list doubles from 200 up to 204800 when limited and 409600 when unlimited.
        /// </summary>
        public NumberOfLinesIntegerDropdownConverter(bool bLimited) : base(Array.Empty<int>())
        {
            int[] values;
            if (bLimited)
            {
                values = new int[]
                {
                    200,
                    400,
                    800,
                    1600,
                    3200,
                    6400,
                    12800,
                    25600,
                    51200,
                    102400,
                    204800,
                };
            }
            else
            {
                values = new int[]
                {
                    200,
                    400,
                    800,
                    1600,
                    3200,
                    6400,
                    12800,
                    25600,
                    51200,
                    102400,
                    204800,
                    409600,
                };
            }

            standardValues = new StandardValuesCollection(values);
        }
    }

    public class NumberOfAveragesIntegerDropdownConverter : IntegerDropdownConverter
    {
        public NumberOfAveragesIntegerDropdownConverter() : base(Array.Empty<int>())
        {
            // This dropdown offers averages from 2 to 10.
            standardValues = new StandardValuesCollection(new int[] { 2, 3, 4, 5, 6, 7, 8, 9, 10 });
        }
    }

    /// <summary>
    /// Converter to convert a double value to a percentage string in the properties window.
    /// </summary>
    public class DoublePercentageTypeConverter : TypeConverter
    {
        private const int DefaultMinPercentage = 0;
        private const int DefaultMaxPercentage = 95;

        public DoublePercentageTypeConverter() 
        {
            this.minPercentage = DefaultMinPercentage;
            this.maxPercentage = DefaultMaxPercentage;
        }

        public DoublePercentageTypeConverter(double minPercentage, double maxPercentage)
        {
            this.minPercentage = minPercentage;
            this.maxPercentage = maxPercentage;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string))
            {
                // The number is formatted under the current culture, not the culture argument,
                // followed by a space and the percent sign. For example, 12.5 is shown as "12.5
                // %".
                return Convert.ToString(value) + " " + Properties.Resources.PercentageSign;
            }
            return base.ConvertTo(context, culture, value, destType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string stri))
                return base.ConvertFrom(context, culture, value);

            string sPercentageSign = Properties.Resources.PercentageSign;
            if (stri.Contains(sPercentageSign))
            {
                stri = stri.Replace(sPercentageSign, "");
            }

            double doublePercentage;
            try {
                doublePercentage = Convert.ToDouble(stri);
            }
            catch(FormatException fe)
            {
                throw new FormatException(string.Format(Properties.Resources.InspectraValueBetween, getMinPercentage(), getMaxPercentage()), fe);
            }

            // Both limits are inclusive, so the default range accepts 0 to 95. The values are
            // percent numbers, not fractions: 50 means 50 %.
            if (doublePercentage > getMaxPercentage() || doublePercentage < getMinPercentage())
                throw new FormatException(string.Format(Properties.Resources.InspectraValueBetween, getMinPercentage(), getMaxPercentage()));

            return doublePercentage;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string) || base.CanConvertFrom(context, srcType);
        }

        /// <summary>
        /// These getters are virtual so a subclass can supply limits that are decided at edit time.
        /// </summary>
        public virtual double getMinPercentage()
        {
            return this.minPercentage;
        }

        public virtual double getMaxPercentage()
        {
            return this.maxPercentage;
        }

        private readonly double minPercentage;
        private readonly double maxPercentage;
    }

    public class DoubleRangeTypeConverter : DoubleConverter
    {
        private const double DefaultMin = double.MinValue;
        private const double DefaultMax = double.MaxValue;
        
        public DoubleRangeTypeConverter()
        {
            min = DefaultMin;
            max = DefaultMax;
        }

        public DoubleRangeTypeConverter(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string doubleString))
                return base.ConvertFrom(context, culture, value);

            double doubleValue;
            try
            {
                // Parsing uses the current culture and ignores the culture argument.
                doubleValue = Convert.ToDouble(doubleString);
            }
            catch (FormatException fe)
            {
                throw new FormatException(
                    string.Format(Properties.Resources.InspectraValueBetween, min, max), fe);
            }

            // Both limits are inclusive. With the default range every finite value passes, and NaN
            // passes in any range because both comparisons are false.
            if (doubleValue > max || doubleValue < min)
                throw new FormatException(
                    string.Format(Properties.Resources.InspectraValueBetween, min, max));

            return doubleValue;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string) || base.CanConvertFrom(context, srcType);
        }

        private readonly double min;
        private readonly double max;
    }

    /// <summary>
    /// To set the color of an enum option in the dropdown list.
    /// Attribute [Editor(typeof(EnumColorEditor<EnumType>), typeof(UITypeEditor)), DefaultValue(EnumType.EnumValue0)] should be set at the property level.
    /// Call AddColoredEnum in the constructor for the enum options that need to be in color.
    /// </summary>
    public class EnumColorEditor<EnumType> : UITypeEditor
    {
        /// <summary>
        /// Constructs a new EnumColorEditor.
        /// </summary>
        public EnumColorEditor()
        {
            coloredEnums = new List<EnumType>();
        }

        /// <summary>
        /// The value is edited in a dropdown list.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Returns the value to display in the properties window.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            EnumType enumValue;
            // Values that are not of the enum type are returned unchanged, without opening the
            // dropdown.
            if (value is EnumType)
            {
                enumValue = (EnumType) value;
            }
            else
            {
                return value;
            }
            
            // Without the editor service no dropdown is shown, and the original value is returned.
            svc = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // create listbox
            listBox = new ListBox();
            listBox.DrawMode = DrawMode.OwnerDrawFixed;
            listBox.DrawItem += listBox_DrawItem;
            
            // Populate the items of the listbox
            foreach (EnumType eType in Enum.GetValues(typeof(EnumType)))
            {
                listBox.Items.Add(eType);
            }
            // Contains boxes enumValue, and ListBox compares items with Equals, so a boxed copy of
            // the same value matches.
            if (listBox.Items.Contains(enumValue))
                listBox.SelectedItem = value;
            
             // Add button event
             listBox.SelectedIndexChanged += ListBox_SelectedIndexChanged;

            // Show the listbox editor
            svc?.DropDownControl(listBox);

            // Remove event - very important
            listBox.SelectedIndexChanged -= ListBox_SelectedIndexChanged;

            // The selection is read before the items are cleared, because clearing resets it.
            object selectedItem = listBox.SelectedItem;

            // we're done with our listbox
            listBox.Items.Clear();
            listBox.Dispose(); listBox = null;
            svc = null;

            // return the selected value, if a selection was made - else the original value
            return selectedItem is EnumType selectedValue ? selectedValue : enumValue;
        }

        private void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A negative index occurs when the list is empty. Drawing it would index out of range.
            if (e.Index < 0) return;

            ListBox lb = (ListBox)sender;
            EnumType cEnumValue = (EnumType)lb.Items[e.Index];

            bool bContains = coloredEnums.Contains(cEnumValue);

            Color textColor = bContains ? Color.Red : e.ForeColor;

            e.DrawBackground();

            // Marked items are indented by 20 pixels so the text starts to the right of the cross.
            int paintSpare = bContains ? 20 : 0;

            // paint cross sign in a rectangle with a width of paintSpace starting at top left corner of the list box item
            if (bContains)
            {
                Rectangle rect = e.Bounds;
                rect.Width = paintSpare;
                CrossPainter.PaintCross(e.Graphics, rect, textColor, true);
            }

            object cItemObj = lb.Items[e.Index];
            string sItemName;
            if (cItemObj is EnumType typed)
            {
                EnumType myenum = typed;

                // Convert enum to string
                sItemName = EnumUtilityShared.GetStringByEnum(myenum);
            }
            else
            {
                // String value, or something else
                sItemName = cItemObj.ToString();
            }
           
            SolidBrush brush = new SolidBrush(e.ForeColor);
            // draw item name
            e.Graphics.DrawString(sItemName, e.Font, brush, new PointF(e.Bounds.X + paintSpare, e.Bounds.Y));

            e.DrawFocusRectangle();
        }

        private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            svc.CloseDropDown();
        }

        /// <summary>
        /// Overwrites UITypeEditor GetPaintValue. Is called when an object is shown in the properties window.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // The paint check works only when the context is a GridItem, as it is in the property
            // grid. Any other context gets no painted value.
            if (!(context is GridItem item)) return false;

            object cValue = item.Value;
            if (cValue is not EnumType enume) return false;

            return coloredEnums.Contains(enume);
        }

        /// <summary>
        /// Overwrites UITypeEditor PaintValue. Shows the painted value in the properties window.
        /// </summary>
        public override void PaintValue(PaintValueEventArgs e)
        {
            object cValue = e.Value;
            if (cValue is EnumType typedValue)
            {
                EnumType eType = typedValue;
                if (coloredEnums.Contains(eType))
                {
                    // The static Color field is used here, so changing it affects every instance
                    // of every EnumColorEditor type. The dropdown always uses red instead.
                    CrossPainter.PaintCross(e.Graphics, e.Bounds, Color, false);
                }
            }

            base.PaintValue(e);
        }

        /// <summary>
        /// Adds an enum option that is shown in color with a cross sign.
        /// </summary>
        public void AddColoredEnum(EnumType enumType)
        {
            // Duplicates are allowed and have no extra effect, because only Contains is used.
            coloredEnums.Add(enumType);
        }

        #region variables
        public static Color Color = Color.Red;

        protected bool bEditing;
        protected List<EnumType> coloredEnums;
        
        protected ListBox listBox;
        private IWindowsFormsEditorService svc;

        #endregion
    }

    #endregion
}
