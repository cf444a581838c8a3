/*
 * Shared helper types for an expression and channel layer. It has a validation collector, and two
 * generic values that hold either an enum member or a string or double and store themselves as
 * small XML elements. It also turns enum values into text through Description attributes and the
 * resource manager, and provides a localized exception, an input filter for expression controls,
 * and idle channel objects. The enum side of the two generic values gets its display text from
 * EnumUtilityShared.GetStringByEnum, so that text depends on the attribute and the resource
 * lookup. The channel classes fill a WinForms TreeNodeCollection during diagnosis and return false
 * to end further diagnosis.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Globalization;
using qualelia;
using qualelia.Expressions;
using qualelia.Expressions.Data;
using qualelia.Logging;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Preprocessing;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared
{
    /// <summary>
    /// Plain holder pairing a unit and an id with an iterator over channel data; it has no behavior
    /// of its own.
    /// </summary>
    public class VectorSignal
    {
        public string Unit;
        public string Id;
        public IChannelDataIterator Iterator;
    }

    /// <summary>
    /// Collects distinct error messages; adding any message sets Valid to false, and nothing in
    /// this class sets it back to true.
    /// </summary>
    public class Validation : ISimpleValidationReporter
    {
        private readonly List<string> validationMessages = new List<string>();
        public bool Valid = true;

        // ISimpleValidationReporter Members
        public void AddErrorMessage(string messageString)
        {
            Valid = false;
            // Duplicate text is dropped, so adding the same error twice still yields one line, but
            // the instance is marked invalid either way.
            if (!validationMessages.Contains(messageString))
                validationMessages.Add(messageString);
        }


        /// <summary>
        /// Joins the messages in insertion order with a single space or a CRLF between them and no
        /// trailing separator; with no messages it returns an empty string. Example: ["a","b"] in
        /// single-line mode gives "a b".
        /// </summary>
        public string GetAllMessages(bool bSingleLine)
        {
            StringBuilder output = new StringBuilder();

            for (int i = 0; i < validationMessages.Count; i++)
            {
                if (i != 0)
                {
                    if (bSingleLine)
                        output.Append(' ');
                    else
                        output.Append("\r\n");
                }
                output.Append(validationMessages[i]);
            }

            return output.ToString();
        }

        public void AddValidation(Validation other, string title)
        {
            if (other == null || (other.Valid && other.validationMessages.Count == 0))
                return;
            // A valid other without messages adds nothing; otherwise AddErrorMessage marks
            // this instance invalid.
            AddErrorMessage(title + ":");
            // AddRange skips the duplicate check, so merged messages may repeat existing ones.
            // Because the title goes through AddErrorMessage, merging twice under the same title
            // adds the header only once, and the second set of messages lands at the end without
            // its own header.
            validationMessages.AddRange(other.validationMessages);
            Valid = Valid && other.Valid;
        }
    }

    // Defines a value that can either be an enum value or a string for Inspectra
    // PresetNames which are now saved in text
    [Serializable]
    public class EnumOrString<EnumType>
    {
        /// <summary>
        /// Only meaningful while stringValue is null; in string mode it is kept but ignored by
        /// ToString and SaveToXml.
        /// </summary>
        protected EnumType enumValue;
        protected string stringValue;

        /// <summary>
        /// Defaults to the first entry Enum.GetValues returns; an enum with no members leaves
        /// enumValue at default(EnumType).
        /// </summary>
        public EnumOrString()
        {
            stringValue = null; // indicates that enum val will be used
            Array values = Enum.GetValues(typeof(EnumType));
            if (values.Length > 0)
                enumValue = (EnumType)values.GetValue(0);
        }

        /// <summary>
        /// A null argument yields an enum-mode instance holding default(EnumType), because null is
        /// the mode marker.
        /// </summary>
        public EnumOrString(string stringValue)
        {
            this.stringValue = stringValue;
        }

        public EnumOrString(EnumType enumValue)
        {
            this.enumValue = enumValue;
            stringValue = null; // indicates that enum val will be used
        }

        /// <summary>
        /// Assigning null switches the instance back to enum mode; assigning text keeps enumValue
        /// unchanged, only hidden behind the string.
        /// </summary>
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }

        public bool IsStringValue
        {
            get { return stringValue != null; }
        }

        public bool IsEnumValue
        {
            get { return stringValue == null; }
        }

        public EnumType EnumValue
        {
            get { return enumValue; }
            set { enumValue = value; }
        }

        /// <summary>
        /// Returns stringValue, the same as StringValue, so it is null in enum mode.
        /// </summary>
        public string EnumString
        {
            get { return stringValue; }
        }

        /// <summary>
        /// In enum mode the text comes from the Description and resource lookup, which can return
        /// null when the described resource id is missing.
        /// </summary>
        public override string ToString()
        {
            if (stringValue == null)
                return EnumUtilityShared.GetStringByEnum(enumValue);
            else
                return stringValue;
        }

        /// <summary>
        /// Both parts are copied, including an enum member hidden behind a string, so
        /// EqualsNotOverride between the original and the clone returns true.
        /// </summary>
        public EnumOrString<EnumType> Clone()
        {
            return new EnumOrString<EnumType>
            {
                StringValue = StringValue,
                EnumValue = EnumValue
            };
        }

        /// <summary>
        /// Two instances match only when both string sides are equal (two nulls count as equal) and
        /// both enum members are equal, so string-mode values with different hidden enum members
        /// differ. The hard cast means other must be null or this exact generic type.
        /// </summary>
        public bool EqualsNotOverride(object other)
        {
            EnumOrString<EnumType> eosOther = (EnumOrString<EnumType>)other;
            if (eosOther == null)
                return false;
            if (eosOther.StringValue == StringValue)
                return eosOther.EnumValue.Equals(EnumValue);

            return false;
        }

        /// <summary>
        /// save to xml
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="name">name of the xml element</param>
        /// <returns></returns>
        public virtual XmlElement SaveToXml(XmlDocument pDoc, string name)
        {
            // Writes exactly one child: <string> in string mode, or <enumInt> holding the
            // underlying integer in enum mode. The (int)(object) unboxing requires EnumType to
            // have int as its underlying type.
            XmlElement ret = pDoc.CreateElement(name);
            if (stringValue != null)
                AddElement(ret, "string", stringValue);
            else
                AddElement(ret, "enumInt", (int)(object)enumValue);

            return ret;
        }

        /// <summary>
        /// loads values from xml
        /// </summary>
        /// <param name="node">parentNode</param>
        /// <param name="name">name of the xml element</param>
        public virtual void LoadFromXml(XmlNode node, string name)
        {
            // Looks only at direct children with that name; if none exists, the current state is
            // left unchanged.
            XmlNode retNode = node.SelectSingleNode("child::" + name);
            if (retNode != null)
            {
                // -1 marks an absent or non-numeric enumInt. Example: <enumInt>3</enumInt> sets
                // enumValue to the value 3 by a plain cast, with no check that such a member is
                // declared.
                int val = LoadElementInt(retNode, "enumInt", -1);
                // Otherwise string mode is chosen. A missing <string> child gives an empty string
                // rather than null, so the instance still reports IsStringValue. A negative enum
                // value saved earlier also ends up on this path.
                if (val >= 0)
                {
                    enumValue = (EnumType)(object)val;
                    stringValue = null;
                }
                else
                    stringValue = LoadElementString(retNode, "string", string.Empty);
            }
        }

        #region Xml Helper methodss

        /// <summary>
        /// Returns null without adding anything when the parent or its owner document is null; an
        /// XmlDocument passed as parent has no OwnerDocument and is one such case.
        /// </summary>
        private static XmlNode AddElement(XmlNode pParent, string name, string val)
        {
            XmlElement node = pParent?.OwnerDocument?.CreateElement(name);
            if (node == null) return null;
            node.InnerText = val;
            pParent.AppendChild(node);
            return node;
        }

        public static XmlNode AddElement(XmlNode pParent, string name, int val)
        {
            return AddElement(pParent, name, val.ToString());
        }

        public static int LoadElementInt(XmlNode pParent, string name)
        {
            return LoadElementInt(pParent, name, 0);
        }

        public static int LoadElementInt(XmlNode pParent, string name, int defaultValue)
        {
            int ret = defaultValue;
            // The indexer returns the first direct child element with that name; deeper
            // descendants are not searched.
            XmlNode node = pParent[name];
            // TryParse writes 0 into ret on failure, so the default is restored explicitly; text
            // such as "abc" yields defaultValue, not 0.
            if (node != null)
                if (!int.TryParse(node.InnerText, out ret))
                    ret = defaultValue;
            return ret;
        }

        public static string LoadElementString(XmlNode pParent, string name)
        {
            return LoadElementString(pParent, name, string.Empty);
        }

        public static string LoadElementString(XmlNode pParent, string name, string defaultValue)
        {
            string ret = defaultValue;
            // A present but empty element returns an empty string, not the default.
            XmlNode node = pParent[name];
            if (node != null)
                ret = node.InnerText;
            return ret;
        }

        #endregion
    }

    // Defines a value that can either be an enum value or a double
    [Serializable]
    public class EnumOrDouble<EnumType>
    {
        protected EnumType enumValue;
        /// <summary>
        /// null means enum mode; the DoubleValue setter and the loader both map NaN to null.
        /// </summary>
        protected double? doubleValue;

        public EnumOrDouble()
        {
            doubleValue = null; 
            Array values = Enum.GetValues(typeof(EnumType));
            if (values.Length > 0)
                enumValue = (EnumType)values.GetValue(0);
        }

        public EnumOrDouble(double doubleValue)
        {
            this.doubleValue = doubleValue;
        }

        public EnumOrDouble(EnumType enumValue)
        {
            this.enumValue = enumValue;
            doubleValue = null; // indicates that enum val will be used
        }

        public bool IsDoubleValue
        {
            get { return doubleValue != null; }
        }

        public bool IsEnumValue
        {
            get { return doubleValue == null; }
        }

        public EnumType EnumValue
        {
            get { return enumValue; }
            // Assigning an enum member clears any double, so the last setter used decides the
            // mode; EnumOrString has no such coupling.
            set { enumValue = value; doubleValue = null; }
        }

        /// <summary>
        /// NaN serves as "no double" in both directions. Reading in enum mode returns NaN, and
        /// writing NaN switches to enum mode while keeping the current enum member.
        /// </summary>
        public double DoubleValue
        {
            get 
            { 
                return doubleValue == null ? double.NaN : doubleValue.Value; 
            }
            set 
            {
                if (double.IsNaN(value))
                    doubleValue = null;
                else
                    this.doubleValue = value; 
            }
        }

        public override string ToString()
        {
            // The invariant culture keeps '.' as the decimal point, e.g. 2.5 prints "2.5" whatever
            // the machine locale.
            return doubleValue == null ? EnumUtilityShared.GetStringByEnum(enumValue) : doubleValue.Value.ToString(CultureInfo.InvariantCulture);
        }

        public EnumOrDouble<EnumType> Clone()
        {
            // Fields are set directly rather than through EnumValue, whose setter would clear the
            // copied double.
            return new EnumOrDouble<EnumType>
            {
                doubleValue = doubleValue,
                enumValue = EnumValue
            };
        }

        public bool EqualsNotOverride(object other)
        {
            EnumOrDouble<EnumType> eosOther = (EnumOrDouble<EnumType>)other;
            if (eosOther == null)
                return false;
            // Nullable equality treats two nulls as equal, so two enum-mode values compare by enum
            // only; two double-mode values need equal doubles and equal hidden enum members.
            if (eosOther.doubleValue == doubleValue)
                return eosOther.EnumValue.Equals(EnumValue);

            return false;
        }

        /// <summary>
        /// save to xml
        /// </summary>
        /// <param name="pDoc"></param>
        /// <param name="name">name of the xml element</param>
        /// <returns></returns>
        public virtual XmlElement SaveToXml(XmlDocument pDoc, string name)
        {
            XmlElement ret = pDoc.CreateElement(name);
            // G17 writes enough digits that LoadElementDouble parses back exactly the same double.
            if (doubleValue != null)
                AddElement(ret, "double", doubleValue.Value.ToString("G17", CultureInfo.InvariantCulture));
            else
                AddElement(ret, "enumInt", (int)(object)enumValue);

            return ret;
        }

        /// <summary>
        /// Same selection rule as EnumOrString: a non-negative &lt;enumInt&gt; picks enum mode;
        /// otherwise &lt;double&gt; is read, and defaultValue is used when it is missing or cannot
        /// be parsed.
        /// </summary>
        public virtual void LoadFromXml(XmlNode node, string name, double defaultValue)
        {
            XmlNode retNode = node.SelectSingleNode("child::" + name);
            if (retNode != null)
            {
                int val = LoadElementInt(retNode, "enumInt", -1);
                if (val >= 0)
                {
                    enumValue = (EnumType)(object)val;
                    doubleValue = null;
                }
                else
                {
                    doubleValue = LoadElementDouble(retNode, "double", defaultValue);
                    if(double.IsNaN(doubleValue.Value)) // from older cytaRio Versions
                        doubleValue = null;
                }
            }
        }

        public virtual void LoadFromXml(XmlNode node, string name)
        {
            // With 0.0 as the default, an element that has neither a usable enumInt nor a double
            // ends in double mode with value 0.
            LoadFromXml(node, name, 0.0);
        }


        // Xml Helper methodss
        private static XmlNode AddElement(XmlNode pParent, string name, string val)
        {
            XmlElement node = pParent?.OwnerDocument?.CreateElement(name);
            if (node == null) return null;
            node.InnerText = val;
            pParent.AppendChild(node);
            return node;
        }

        public static XmlNode AddElement(XmlNode pParent, string name, int val)
        {
            return AddElement(pParent, name, val.ToString());
        }

        public static int LoadElementInt(XmlNode pParent, string name)
        {
            return LoadElementInt(pParent, name, 0);
        }

        public static int LoadElementInt(XmlNode pParent, string name, int defaultValue)
        {
            int ret = defaultValue;
            XmlNode node = pParent[name];
            if (node != null)
                if (!int.TryParse(node.InnerText, out ret))
                    ret = defaultValue;
            return ret;
        }

        public static string LoadElementString(XmlNode pParent, string name, string defaultValue)
        {
            string ret = defaultValue;
            XmlNode node = pParent[name];
            if (node != null)
                ret = node.InnerText;
            return ret;
        }

        public static double LoadElementDouble(XmlNode pParent, string name, double defaultValue)
        {
            XmlNode node = pParent[name];
            if (node == null)
                return defaultValue;

            double val;
            // NumberStyles.Float accepts a sign, a decimal point and an exponent but no thousands
            // separators, e.g. "1.5E3" parses to 1500 while "1,500" returns defaultValue.
            if (double.TryParse(node.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                return val;
            return defaultValue;
        }
    }

    // Helper to get localized strings for enumeration values
    public sealed class EnumUtilityShared
    {
        // gets the localized String to an enum by its Description attribute
        public static string GetStringByEnum(object enumObject, string descriptionSuffix, out bool bOk)
        {
            bOk = false;
            Type type;
            string enumString;

            type = enumObject.GetType();
            // Enum.GetName returns null for a value that is not a single named member, such as an
            // undeclared number, and GetField then throws.
            enumString = Enum.GetName(type, enumObject);
            FieldInfo typeField = type.GetField(enumString);
            DescriptionAttribute da =
                Attribute.GetCustomAttribute(typeField,
                                             typeof(DescriptionAttribute)) as DescriptionAttribute;
            // Without a Description attribute, the plain enum name is returned and bOk stays
            // false.
            if (da != null)
            {
                // The suffix lets one description select several resource strings, e.g.
                // description "X" with suffix "_Short" looks up "X_Short".
                string strId = da.Description + descriptionSuffix;
                string resString = Resources.ResourceManager.GetString(strId);
                // When the resource is missing or empty, an id that starts with the
                // three-character %%% marker falls back to the text after the marker, e.g.
                // "%%%Speed" returns "Speed" with bOk true.
                if (string.IsNullOrEmpty(resString))
                {
                    //this is for debug purposes as long as none localized strings are needed
                    if (strId.Length > 3 && strId.StartsWith("%%%"))
                    {
                        resString = strId.Substring(3, strId.Length - 3);
                        bOk = true;
                    }
                }
                else
                {
                    bOk = true;
                }
                // Also reached with null or empty text and bOk false when neither the resource nor
                // the marker applies, so callers must check bOk or the result.
                return resString;
            }
            return enumObject.ToString();
        }

        public static string GetStringByEnum(object enumObject, out bool bOk)
        {
            return GetStringByEnum(enumObject, string.Empty, out bOk);
        }

        public static string GetStringByEnum(object enumObject)
        {
            return GetStringByEnum(enumObject, string.Empty, out _);
        }

        public static string GetStringByEnum(object enumObject, string suffix)
        {
            return GetStringByEnum(enumObject, suffix, out _);
        }

        public static string GetStringById(string id)
        {
            // Same %%% marker rule as GetStringByEnum, but checked before the resource lookup; an
            // unknown id returns what ResourceManager.GetString gives for a missing name, which is
            // null.
            if (id.StartsWith("%%%") && id.Length > 3)
                return id.Substring(3, id.Length-3);

            return Resources.ResourceManager.GetString(id);
        }

        // get an enum name without description attribute
        public static string GetNonLocalizedStringByEnum(object enumObject)
        {
            // Returns the raw Description text with no resource lookup; any failure, such as a
            // value with no matching field, falls back to ToString.
            try
            {
                FieldInfo typeField = enumObject.GetType().GetField(enumObject.ToString());
                DescriptionAttribute da = 
                    Attribute.GetCustomAttribute(typeField, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (da != null)
                    return da.Description;
            }
            catch (Exception)
            {
                // just return enumString
            }
            return enumObject.ToString();
        }

    }

    /// <summary>
    /// Base class for Exception classes for cytaRio concerning tasks in cytaRio and the 
    /// </summary>
    [Serializable]
    public class AlviTroException : ApplicationException
    {
        /// <summary>
        /// Holds the localized text that Message returns in place of the base message.
        /// </summary>
        protected string myMessage;

        public AlviTroException()
            : base()
        {
            // The parameterless form keeps the default message text of the base class.
            myMessage = base.Message;
        }

        public AlviTroException(string resId)
            : base()
        {
            // A null or empty id gives an empty message instead of a lookup.
            if (!string.IsNullOrEmpty(resId))
                myMessage = AlviTroLocalizer.instance.GetString(resId);
            else
                myMessage = string.Empty;
        }

        public AlviTroException(string resId, object arg1)
            : base()
        {
            myMessage = AlviTroLocalizer.instance.Format(resId, arg1);
        }

        public AlviTroException(string resId, object arg1, object arg2)
            : base()
        {
            myMessage = AlviTroLocalizer.instance.Format(resId, arg1, arg2);
        }

        public AlviTroException(string resId, object arg1, object arg2, object arg3)
            : base()
        {
            myMessage = AlviTroLocalizer.instance.Format(resId, arg1, arg2, arg3);
        }

        public AlviTroException(string resId, object arg1, object arg2, object arg3, object arg4)
            : base()
        {
            // Packs the four arguments into an array and uses the array form of Format.
            object[] args = new object[4] {arg1, arg2, arg3, arg4};
            myMessage = AlviTroLocalizer.instance.Format(resId, args);
        }

        public AlviTroException(string resId, params object[] args)
            : base()
        {
            myMessage = AlviTroLocalizer.instance.Format(resId, args);
        }

        public void Report(Level level)
        {
            // Passes only the localized message text, at the given level.
            garroVik.Log(level, myMessage);
        }

        public override string Message
        {
            get 
            {
                return myMessage;
            }
        }

        /// <summary>
        /// The base constructor does not restore myMessage, so it is stored under "MyMessage" and
        /// the protected constructor reads back that same key; renaming one side breaks
        /// deserialization.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MyMessage", myMessage);
            base.GetObjectData(info, context);
        }

        protected AlviTroException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            myMessage = info.GetString("MyMessage");
        }
    }

    /// <summary>
    /// Filter what should be supported and what not in an expression control
    /// </summary>
    public class ExpressionInputFilter
    {
        public bool SignalsSupported;
        public bool PlaceholdersSupported;
        public bool TechnoStringsSupported;
        public bool CenterDeltaPlaceholdersSupported;
        public bool ResultPlaceholdersSupported;

        protected List<string> specialPlaceholders;

        /// <summary>
        /// A new filter accepts signals only; every placeholder kind and techno strings start
        /// disabled.
        /// </summary>
        public ExpressionInputFilter()
        {
            SignalsSupported = true;
            PlaceholdersSupported = false;
            TechnoStringsSupported = false;
            CenterDeltaPlaceholdersSupported = false;
            ResultPlaceholdersSupported = false;
            specialPlaceholders = new List<string>();
        }

        public ExpressionInputFilter(ExpressionInputFilter other)
        {
            SignalsSupported = other.SignalsSupported;
            PlaceholdersSupported = other.PlaceholdersSupported;
            TechnoStringsSupported = other.TechnoStringsSupported;
            CenterDeltaPlaceholdersSupported = other.CenterDeltaPlaceholdersSupported;
            ResultPlaceholdersSupported = other.ResultPlaceholdersSupported;
            // The list is copied, so later additions to one filter do not affect the other.
            specialPlaceholders = new List<string>(other.specialPlaceholders);
        }


        public bool SpecialPlaceholdersSupported
        {
            get { return specialPlaceholders.Count > 0; }
        }

        /// <summary>
        /// Returns the live list, so changes made through it alter this filter directly.
        /// </summary>
        public List<string> SpecialPlaceholders
        {
            get { return specialPlaceholders; }
        }

        public bool IsSupportedSpecialPlaceholder(string name)
        {
            // string.Compare with ignoreCase true, so "Speed" matches "speed"; an empty list
            // always gives false.
            return specialPlaceholders.Exists(delegate(string el)
            {
                return string.Compare(el, name, true) == 0;
            });
        }

        public bool AllPlaceholders
        {
            // Write-only switch for the three placeholder flags. It always clears the special list
            // first, so custom entries added earlier are dropped either way. False leaves the list
            // empty; true refills it with the three predefined names. SignalsSupported and
            // TechnoStringsSupported are not touched.
            set 
            { 
                PlaceholdersSupported = value;
                CenterDeltaPlaceholdersSupported = value;
                ResultPlaceholdersSupported = value;
                specialPlaceholders.Clear();
                if (value)
                    AddSpecialPlaceholders(PlaceholderDefinition.FMaxPlaceholderName, PlaceholderDefinition.FResolutionPlaceholderName
                        , PlaceholderDefinition.SpeedPlaceholderName);
            }
        }
        public void AddSpecialPlaceholders(params string[] placeholders)
        {
            // Duplicates are not filtered, and a null array is ignored.
            if (placeholders != null)
                specialPlaceholders.AddRange(placeholders);
        }
    }



    /// <summary>
    /// to be used when expression logic changes
    /// does nothing just returns idle values
    /// </summary>
    public class DummyChannelData : IChannelData
                                        , IChannelDiagnose
                                        , IChannelAmbiguousReference
                                        , ITempDisabledChannel
    {
        protected string id;
        protected bool digital;
        protected bool bText;
        protected bool bTempDisabled = false;
        protected int xbase;

        /// <summary>
        /// null means not ambiguous; set only by AddAmbiguousReferences.
        /// </summary>
        protected List<qualelia.ISignal> ambiguousRefs;

        public DummyChannelData(string id, bool digital, bool bText, int xbase)
        {
            this.id = id;
            this.digital = digital;
            this.bText = bText;
            this.xbase = xbase;
        }

        #region IChannelData Members

        public virtual string Id
        {
            get { return id; }
            // Writes are ignored, so the id changes only through AddAmbiguousReferences.
            set { /* do nothing */ }
        }

        public virtual int xBase
        {
            get { return xbase; }
            set {  }
        }

        public virtual bool Digital
        {
            get { return digital; }
        }

        public virtual bool IsText
        {
            get
            {
                return bText;
            }
        }

        public virtual qualelia.TimeRange AvailableTime
        {
            // Each call returns a new fixed range built from 0 and 100 seconds, independent of any
            // data.
            get { return new qualelia.TimeRange(0, TimeSpan.FromSeconds(100)); }
        }

        public virtual IChannelDataIterator CreateIterator(qualelia.TimeRange range)
        {
            // Callers get null instead of an iterator or inserter and must handle that.
            return null;
        }

        public virtual IChannelDataInserter CreateInserter()
        {
            return null;
        }
        #endregion
        #region IChannelAmbiguousReference
        public virtual bool IsAmbiguous
        {
            // Any non-null list, even an empty one, counts as ambiguous.
            get { return ambiguousRefs != null; }
        }


        public virtual string GetAmbiguousWarningText()
        {
            if (ambiguousRefs != null)
            {
                StringBuilder result = new StringBuilder();
                // One header line with the id, then one "id: name" line per candidate signal.
                result.AppendLine(string.Format(Resources.ExpressionAmbiguousReference, Id));
                foreach (ISignal s in ambiguousRefs)
                    result.AppendFormat("{0}: {1}\r\n", s.Id.ToString(), s.Name);
                return result.ToString();
            }
            return null;
        }

        public void AddAmbiguousReferences(string ambiguousId, List<qualelia.ISignal> signals)
        {
            // Replaces the id, so the warning header and the diagnosis tree show the ambiguous
            // reference; the caller's list is stored as is, so later changes to it show here.
            id = ambiguousId;
            ambiguousRefs = signals;
        }

        #endregion
        #region ITempDisabledChannel
        public virtual bool TempDisabled
        {
            get { return bTempDisabled; }
            set { bTempDisabled = value; }
        }
        #endregion
        #region IChannelDiagnose Members

        // try to diagnose the channel and add diagnosis information to Nodes
        // return if diagnosis may be continued
        public virtual bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
        {
            //add diagnose information to nodes
            if (Nodes != null)
            {
                // An ambiguous channel gets a parent node with one child per candidate, each
                // tagged with that signal's id string and given a digital or analog icon;
                // otherwise a single leaf tagged with Id is added.
                if (IsAmbiguous)
                {
                    TreeNode ambiguousTop = new TreeNode(string.Format(Resources.ExpressionAmbiguousReference, Id)
                        , DiagnoseTreeImageList.Ambiguous, DiagnoseTreeImageList.Ambiguous);
                    foreach (ISignal s in ambiguousRefs)
                    {
                        int imageIndex = s.Digital ? DiagnoseTreeImageList.TimeDigitalOk : DiagnoseTreeImageList.TimeAnalogOk;
                        TreeNode ambiguousSignal = new TreeNode(string.Format("{0}: {1}", s.Id, s.Name), imageIndex, imageIndex);
                        ambiguousSignal.Tag = s.Id.ToString() ;
                        ambiguousTop.Nodes.Add(ambiguousSignal);
                    }
                    Nodes.Add(ambiguousTop);
                }
                else if (!Digital)
                {
                    Nodes.Add(new TreeNode(Id, DiagnoseTreeImageList.TimeAnalogOk
                        , DiagnoseTreeImageList.TimeAnalogOk) { Tag = Id });
                }
                else
                {
                    Nodes.Add(new TreeNode(Id, DiagnoseTreeImageList.TimeDigitalOk
                        , DiagnoseTreeImageList.TimeDigitalOk) { Tag = Id });
                }
            }

            // The tree is filled even for a temp-disabled channel; the false return only signals
            // that diagnosis should not continue.
            if (bTempDisabled)
                return false;
            return true;
        }
        #endregion
    }

    /// <summary>
    /// to be used when expression logic changes, our analysis values have circular references
    /// </summary>
    public class DummyCircularChannelData : DummyChannelData
    {
        readonly IConfig ioConfig;
        protected ICircularReferenceSignal signal;

        /// <summary>
        /// The base receives the signal's id text, its digital and text flags, and its Timebase as
        /// xbase.
        /// </summary>
        public DummyCircularChannelData(ICircularReferenceSignal signal, IConfig ioConfig) 
            : base(signal.Id.ToString(), signal.Digital, signal.IsText, signal.Timebase)
        {
            this.signal = signal;
            this.ioConfig = ioConfig;
        }

        public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
        {
            //try to find circular ref.
            List<ISignal> CircPassedSignals = new List<ISignal>();  
            
            // A fresh cache is created on each call; HasCircRef fills CircPassedSignals with the
            // signals it passed through.
            CircularReferenceCacheBase cache = ioConfig.CreateCircularCache(false);
            if (CircularReferenceCommon.HasCircRef(signal, CircPassedSignals, cache))
            {
                //add diagnose information to nodes
                if (Nodes != null)
                {
                    // When the caller passes the ids already shown, the loop is cut at the first
                    // one found in that history before it is rendered.
                    if (idHistory != null)
                        PrunePassedSignals(CircPassedSignals, idHistory);
                    List<string> loopInfo = CircularReferenceCommon.GetLoopStringList(CircPassedSignals);
                    if (loopInfo.Count > 0)
                    {
                        // The first loop line gets the circular icon and carries id as its tag;
                        // later lines use the empty icon and have no tag.
                        TreeNode node = new TreeNode(loopInfo[0], DiagnoseTreeImageList.CircularRef, DiagnoseTreeImageList.CircularRef);
                        node.Tag = id;
                        Nodes.Add(node);
                        for (int i = 1; i < loopInfo.Count; i++)
                        {
                            node = new TreeNode(loopInfo[i], DiagnoseTreeImageList.Empty, DiagnoseTreeImageList.Empty);
                            Nodes.Add(node);
                        }
                    }
                }

                // A circular reference ends diagnosis even when Nodes is null, and the ambiguity
                // and temp-disabled handling of the base is skipped.
                return false;
            }
            return base.Diagnose(Nodes, ref idHistory);
        }

        /// <summary>
        /// Searches from index 1 for the first signal whose id text or name appears in idHistory,
        /// then removes everything after it. Example: [A,B,C,D] with "C" in the history becomes
        /// [A,B,C]. Index 0 is never matched, and without a match the list is unchanged.
        /// </summary>
        protected static void PrunePassedSignals(List<ISignal> copyPassedSignals, List<string> idHistory)
        {
            for (int i = 1; i < copyPassedSignals.Count; i++)
            {
                ISignal Attr = copyPassedSignals[i];
                bool bMatch = false;
                foreach (string s in idHistory)
                {
                    if (Attr.Id.ToString() == s || Attr.Name == s)
                    {
                        bMatch = true;
                        break;
                    }
                }
                if (bMatch)
                {
                    while (i + 1 < copyPassedSignals.Count)
                        copyPassedSignals.RemoveAt(copyPassedSignals.Count - 1);
                    return;
                }
            }
        }
    }
}
