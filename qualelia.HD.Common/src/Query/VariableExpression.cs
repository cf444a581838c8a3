/*
 * A named placeholder operand whose Value holds its current assignment;
 * BinaryExpression.ResolveVariables swaps the placeholder for that Value. Its type follows the
 * Value. Equality considers the name and the value type but not the assigned value.
 */
using System;

using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.VariableExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class VariableExpression : RightHandExpression
    {
        [DataMember]
        public string Name;
        [DataMember]
        public ValueExpression Value;

        public VariableExpression(string name, FieldType type)
        {
            Name = name;
            // Any type other than Float gets a text value of "".
            if (type == FieldType.Float)
                Value = new ValueExpression(0);
            else Value = new ValueExpression("");
        }

        public override FieldType GetFieldType()
        {
            return Value.GetFieldType();
        }

        public override RightHandExpression Clone()
        {
            // Copies both members, so the clone keeps whatever the source Value holds, including
            // the inactive member.
            VariableExpression tmp = new VariableExpression(Name, Value.Type);
            tmp.Value.Float = Value.Float;
            tmp.Value.Text = Value.Text;
            return tmp;
        }

        public override bool Equals(RightHandExpression other)
        {
            VariableExpression tmp = other as VariableExpression;
            if (tmp == null)
                return false;
            if (Name != tmp.Name)
                return false;
            // The assigned Float or Text is ignored, so the same variable holding different values
            // counts as equal.
            return Value.Type == tmp.Value.Type;
        }

        public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Variable");
            XmlHelper.AddElement(xmlOut, "Name", Name);
            // The value's Type, and its Float or Text, are written inline next to Name, so
            // LoadFromXml reads them from the same element.
            Value.SaveToXml(xmlOut, false);
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static VariableExpression LoadFromXml(XmlNode XmlIn, bool outerTag)
        {
            if (outerTag)
                XmlIn = XmlIn["Variable"];
            string name = XmlHelper.LoadElementString(XmlIn, "Name", "");
            ValueExpression value = ValueExpression.LoadFromXml(XmlIn, false);
            VariableExpression v = new VariableExpression(name, value.Type);
            // The default Value created by the constructor is discarded in favour of the loaded
            // one.
            v.Value = value;
            return v;
        }
    }
}
