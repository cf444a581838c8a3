/*
 * Names a data field by its type, an internal field name and a display name, and serves both as
 * the left side of a comparison and as a right-hand operand. Predefined instances cover the event
 * fields and the time-period fields, with display names taken from resources. Equality and XML
 * loading go by FieldName. DisplayName is carried along but never compared. When older XML lacks
 * FName, the internal name is recovered from the display name.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using System.Xml;
using qualelia.HD.Common.Properties;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.FieldExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class FieldExpression : RightHandExpression, IEquatable<FieldExpression>
    {
        [DataMember]
        public FieldType Type;
        [DataMember]
        public string FieldName;
        [DataMember]
        public string DisplayName;
        [DataMember]
        public bool FixedField;

        /// <summary>
        /// Event fields are marked fixed while the time-period fields below are not. Equals
        /// compares FixedField, so the same FieldName with a different fixed flag counts as a
        /// different field.
        /// </summary>
        public static FieldExpression FieldMessage = new FieldExpression(FieldType.Text, "Mt", Resources.MessageTemplate, true);
        public static FieldExpression FieldComment1 = new FieldExpression(FieldType.Text, "C1", Resources.Comment1, true);
        public static FieldExpression FieldComment2 = new FieldExpression(FieldType.Text, "C2", Resources.Comment2, true);
        public static FieldExpression FieldPriority = new FieldExpression(FieldType.Text, "Prio", Resources.Priority, true);
        
        /// <summary>
        /// Get the fieldname used in old files (resources are localized)
        /// </summary>
        private static string GetLegacyFieldName(string displayName)
        {
            // The comparison uses the resource strings of the running process, so a display name
            // saved in another language matches none of them and is returned unchanged as the
            // field name.
            if (displayName == Resources.MessageTemplate)
                return "Mt";
            if (displayName == Resources.Comment1)
                return "C1";
            if (displayName == Resources.Comment2)
                return "C2";
            if (displayName == Resources.Priority)
                return "Prio";
            return displayName;
        }

        public static List<FieldExpression> EventFields = new List<FieldExpression> { 
            FieldMessage, FieldComment1, FieldComment2, FieldPriority
        };

        public static FieldExpression FieldStartTrigger = new FieldExpression(FieldType.Float, "_StartTrigger", Resources.StartTrigger, false);
        public static FieldExpression FieldStopTrigger = new FieldExpression(FieldType.Float, "_StopTrigger", Resources.StopTrigger, false);
        public static FieldExpression FieldTpName = new FieldExpression(FieldType.Text, "_Name", Resources.Name, false);

        public static List<FieldExpression> TimePeriodFields = new List<FieldExpression>
        {
            FieldStartTrigger, FieldStopTrigger, FieldTpName
        };
        
        public FieldExpression(FieldType type, string fieldName)
        {
            Type = type;
            FieldName = fieldName;
            FixedField = false;
            // DisplayName falls back to the field name when none is given.
            DisplayName = fieldName;
        }

        public FieldExpression(FieldType type, string fieldName, bool fixedField)
        {
            Type = type;
            FieldName = fieldName;
            FixedField = fixedField;
            DisplayName = fieldName;
        }

        public FieldExpression(FieldType type, string fieldName, string displayName, bool fixedField)
            : this(type, fieldName, fixedField)
        {
            DisplayName = displayName;
        }

        public override FieldType GetFieldType()
        {
            return Type;
        }

        public override RightHandExpression Clone()
        {
            return new FieldExpression(Type, FieldName, DisplayName, FixedField);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FieldExpression);
        }

        public override bool Equals(RightHandExpression other)
        {
            return Equals(other as FieldExpression);
        }

        /// <summary>
        /// DisplayName is left out, so a field loaded with a different localized label still
        /// matches.
        /// </summary>
        public bool Equals(FieldExpression other)
        {
            if (other == null)
                return false;
            if (Type != other.Type)
                return false;
            if (FieldName != other.FieldName)
                return false;
            if (FixedField != other.FixedField)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            return ((int)Type) << 16 + FieldName.GetHashCode();
        }

        public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Field");
            // Writes all four members as child elements; with outerTag false the caller supplies
            // the enclosing element, as BinaryExpression does with Left.
            XmlHelper.AddElement(xmlOut, "Type", (int)Type);
            XmlHelper.AddElement(xmlOut, "FName", FieldName);
            XmlHelper.AddElement(xmlOut, "Name", DisplayName);
            XmlHelper.AddElement(xmlOut, "Fixed", FixedField);
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static FieldExpression LoadFromXml(XmlNode XmlIn, bool outerTag)
        {
            if (outerTag)
                XmlIn = XmlIn["Field"];
            int _type = XmlHelper.LoadElementInt(XmlIn, "Type", 0);
            string fieldName = XmlHelper.LoadElementString(XmlIn, "FName", "");
            string fieldDName = XmlHelper.LoadElementString(XmlIn, "Name", "");
            // Example: a file with no FName and with Name equal to Resources.Priority loads with
            // FieldName "Prio". A missing Type reads as 0 and a missing Fixed reads as false.
            if (String.IsNullOrEmpty(fieldName))
                fieldName = GetLegacyFieldName(fieldDName);
            bool fixed_ = XmlHelper.LoadElementBool(XmlIn, "Fixed", false);
            return new FieldExpression((FieldType)_type, fieldName, fieldDName, fixed_);
        }
    }
}
