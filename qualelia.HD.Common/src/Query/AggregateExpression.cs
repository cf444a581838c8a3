/*
 * Represents an aggregate of an AggregateType over a SubExpression, used as the right-hand operand
 * of a comparison. Its field type is the type of the inner subexpression's field. In XML it writes
 * its Type element, followed by the subexpression's elements, directly inside the same parent
 * element.
 */
using System;

using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.AggregateExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class AggregateExpression : RightHandExpression
    {
        [DataMember]
        public AggregateType Type;
        [DataMember]
        public SubExpression Expression;

        public AggregateExpression()
        {
            Type = AggregateType.Avg;
            Expression = new SubExpression();
        }

        /// <summary>
        /// Reports the type of the field being aggregated, so a comparison against an aggregate is
        /// typed like that field.
        /// </summary>
        public override FieldType GetFieldType()
        {
            return Expression.Field.Type;
        }

        public override RightHandExpression Clone()
        {
            AggregateExpression tmp = new AggregateExpression();
            // The subexpression is cloned deeply, so editing the copy's condition tree leaves this
            // instance untouched.
            tmp.Expression = Expression.Clone();
            tmp.Type = Type;
            return tmp;
        }

        public override bool Equals(RightHandExpression other)
        {
            AggregateExpression tmp = other as AggregateExpression;
            if (tmp == null)
                return false;
            if (Type != tmp.Type)
                return false;
            return Expression.Equals(tmp.Expression);
        }

        public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Aggragate");
            XmlHelper.AddElement(xmlOut, "Type", (int)Type);
            Expression.SaveToXml(xmlOut, false);
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads Type and the subexpression from XmlIn itself, so the caller passes the aggregate's
        /// own element. A missing Type element yields 2 cast to AggregateType.
        /// </summary>
        public static AggregateExpression LoadFromXml(XmlNode XmlIn, bool outerTag)
        {
            return new AggregateExpression() { Type = (AggregateType)XmlHelper.LoadElementInt(XmlIn, "Type", 2), Expression = SubExpression.LoadFromXml(XmlIn, false) };
        }
    }
}
