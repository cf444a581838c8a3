using qualelia.View.TimePeriodsTable.Data;
using System;
using System.Xml;
using qualelia.View.Utility;
using qualelia.HD.Common;
using qualelia.View.TimePeriodsTable.Properties;

namespace qualelia.View.TimePeriodsTable.Rules
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;

    /// <summary>
    /// A single test comparing one field of a time period against a string value.
    /// </summary>
    public class RuleExpression
    {
        #region Ctor

        public RuleExpression(RuleField field, string value)
        {
            Field = field;
            // Null values become empty strings so comparisons and serialization never see null.
            Value = value ?? string.Empty;
            SignalId = string.Empty;
            FieldName = string.Empty;
        }

        public RuleExpression(RuleExpression other)
        {
            Field = other.Field;
            Value = other.Value;
            SignalId = other.SignalId;
            FieldName = other.FieldName;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The value that to compare the rule to.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The field of the <see cref="TimePeriodData"/> to compare the value to.
        /// </summary>
        public RuleField Field { get; set; }

        /// <summary>
        /// The signal id of the signal to which the rule applies.
        /// Used only when field is TimePeriod.
        /// </summary>
        public string SignalId { get; set; }

        /// <summary>
        /// Name of the info filed on which the rule is applied.
        /// </summary>
        public string FieldName { get; set; }

        #endregion

        /// <summary>
        /// Do the given operation represent the same settings as this.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool IsSame(RuleExpression other)
        {
            if (other == null)
                return false;

            if (Value != other.Value || SignalId != other.SignalId ||
                 FieldName != other.FieldName || !Field.Equals(other.Field))
                return false;

            return true;
        }

        public RuleExpression Clone()
        {
            return new RuleExpression(this);
        }

        #region runtime execution

        /// <summary>
        /// Matches only when the info field exists and its string form equals Value exactly; a
        /// missing field gives false.
        /// </summary>
        private bool TestInfoField(TimePeriodData data)
        {
            object valueObj;
            bool result = false;

            if (data.GetInfoFieldValue(FieldName, out valueObj))
            {
                // The comparison is an exact, case-sensitive string match.
                result = valueObj.ToString() == Value;
            }

            return result;
        }

        /// <summary>
        /// Indicates whether the rule is true for the gievn data
        /// </summary>
        /// <param name="data">The data to test the rule against</param>
        /// <returns>True if the rule applies to the data</returns>
        public bool AppliesTo(TimePeriodData data)
        {
            bool result = false;

            switch (Field)
            {
                // Compare the time period folder path instead of the signal id to avoid mixing of different configurations
                case RuleField.TimePeriod:
                    {
                        // Value is ignored here; the store and config names taken from SignalId
                        // must both match the period's.
                        result = data.StoreName == HdId.GetStoreName(SignalId) && data.TimePeriodConfigName == HdId.GetTimePeriodStoreName(SignalId);
                    }
                    break;
                case RuleField.Name:
                    result = (data.Name == Value);
                    break;
                case RuleField.StartTime:
                    // Times and triggers are matched by their default ToString text, so the result
                    // depends on the current culture's formatting.
                    result = (data.StartTime.ToString() == Value);
                    break;
                case RuleField.EndTime:
                    result = (data.EndTime.ToString() == Value);
                    break;
                case RuleField.StartTrigger:
                    result = (data.StartTrigger.ToString() == Value);
                    break;
                case RuleField.StopTrigger:
                    result = (data.StopTrigger.ToString() == Value);
                    break;
                case RuleField.StoreName:
                    result = (data.StoreName == Value);
                    break;
                case RuleField.TimePeriodConfigName:
                    result = (data.TimePeriodConfigName == Value);
                    break;
                case RuleField.InfoField:
                    result = TestInfoField(data);
                    break;
            }

            return result;
        }

        #endregion

        #region Misc
        /// <summary>
        /// Renders as "[field label] = value"; info fields use their own FieldName as the label,
        /// and unknown fields give an empty string.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            switch (Field)
            {
                case RuleField.TimePeriod:
                    result = "[" + Properties.Resources.TimePeriod + "] = " + Value;
                    break;
                case RuleField.Name:
                    result = "[" + Properties.Resources.Name + "] = " + Value;
                    break;
                case RuleField.StartTime:
                    result = "[" + Properties.Resources.StartTime + "] = " + Value;
                    break;
                case RuleField.EndTime:
                    result = "[" + Properties.Resources.EndTime + "] = " + Value;
                    break;
                case RuleField.StartTrigger:
                    result = "[" + Properties.Resources.StartTrigger + "] = " + Value;
                    break;
                case RuleField.StopTrigger:
                    result = "[" + Properties.Resources.StopTrigger + "] = " + Value;
                    break;
                case RuleField.StoreName:
                    result = "[" + Properties.Resources.StoreName + "] = " + Value;
                    break;
                case RuleField.TimePeriodConfigName:
                    result = "[" + Properties.Resources.TimePeriodConfigName + "] = " + Value;
                    break;
                case RuleField.InfoField:
                    result = "[" + FieldName + "] = " + Value;
                    break;
            }

            return result;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Saves the expression to a given XmlWriter
        /// </summary>
        /// <param name="xmlOut">The writer to which the XML data is written.</param>
        /// <param name="outerTag">true to output the enclosing Xml tag, false to only output the values.</param>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Expression");

            XmlHelper.AddElement(xmlOut, "Value", Value);

            XmlHelper.AddElement(xmlOut, "Field", (int)Field);
            // Custom and CustomId are written only when non-empty, so loading leaves them as empty
            // strings.
            if (!string.IsNullOrEmpty(FieldName))
                XmlHelper.AddElement(xmlOut, "Custom", FieldName);
            if (!string.IsNullOrEmpty(SignalId))
                XmlHelper.AddElement(xmlOut, "CustomId", SignalId);

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Defaults to an InfoField expression with empty value when elements are missing, and
        /// never returns null.
        /// </summary>
        public static RuleExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Expression"];

            RuleExpression result = new RuleExpression(RuleField.InfoField, string.Empty);

            if (xmlIn == null)
                return result;

            result.Value = XmlHelper.LoadElementString(xmlIn, "Value", result.Value);
            // The field number is cast without range checks, so an unknown number loads and then
            // matches nothing.
            result.Field = (RuleField)XmlHelper.LoadElementInt(xmlIn, "Field", (int)result.Field);
            XmlNode temp = xmlIn["Custom"];
            if (temp != null)
                result.FieldName = temp.InnerText;
            temp = xmlIn["CustomId"];
            if (temp != null)
                result.SignalId = temp.InnerText;

            return result;
        }
        #endregion
    }
}
