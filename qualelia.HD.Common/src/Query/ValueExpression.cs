/*
 * A constant operand holding either a float or a text, with Type saying which one is in use. Only
 * the active member is cloned and written to XML, but Equals compares both. The unused member must
 * therefore keep its constructor default for equal values to match.
 */
using System;

using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.ValueExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class ValueExpression : RightHandExpression
    {
        [DataMember]
        public FieldType Type;

        [DataMember]
        public float Float;

        [DataMember]
        public string Text;

        public ValueExpression(float value)
        {
            Type = FieldType.Float;
            // The string constructor leaves Float at 0, and this one leaves Text null.
            Float = value;
        }

        public ValueExpression(string value)
        {
            Type = FieldType.Text;
            Text = value;
        }

        public override FieldType GetFieldType()
        {
            return Type;
        }

        public override RightHandExpression Clone()
        {
            if (Type == FieldType.Float)
                return new ValueExpression(Float);
            else
                return new ValueExpression(Text);
        }

        public override bool Equals(RightHandExpression other)
        {
            ValueExpression tmp = other as ValueExpression;
            if (tmp == null)
                return false;
            if (Type != tmp.Type)
                return false;
            // Both members are compared whatever the type. Values made by the constructors or by
            // Clone keep the unused member at its default, so the comparison reduces to the active
            // member.
            if (Float != tmp.Float)
                return false;
            if (Text != tmp.Text)
                return false;
            return true;
        }

        public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Value");
            XmlHelper.AddElement(xmlOut, "Type", (int)Type);
            if (Type == FieldType.Float)
                XmlHelper.AddElement(xmlOut, "Float", (double)Float);
            else
                XmlHelper.AddElement(xmlOut, "Text", Text);
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static ValueExpression LoadFromXml(XmlNode XmlIn, bool outerTag)
        {
            if (outerTag)
                XmlIn = XmlIn["Value"];
            // A missing Type element reads as 0. Any stored type other than Float takes the text
            // branch, and a missing Text element loads as "".
            if ((FieldType)XmlHelper.LoadElementInt(XmlIn, "Type", 0) == FieldType.Float)
                return new ValueExpression((float)XmlHelper.LoadElementDouble(XmlIn, "Float", 0.0));
            else
                return new ValueExpression(XmlHelper.LoadElementString(XmlIn, "Text", ""));
        }
    }
}
