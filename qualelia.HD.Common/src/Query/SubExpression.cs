/*
 * Pairs a signal (store and ID), a field of that signal and a condition tree; AggregateExpression
 * uses this triple as its input. Variable queries and resolution go only to the condition, since
 * the signal and field hold no variables. XML writes the signal, the field and the condition, each
 * under its own tag, in that order.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.SubExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class SubExpression : IEquatable<SubExpression>
    {
        [DataMember]
        public SignalExpression Event;
        [DataMember]
        public FieldExpression Field;
        [DataMember]
        public GroupableExpression Expression;

        public SubExpression()
        {
            // The defaults leave no member null: an unnamed float field, a default comparison and
            // an empty signal.
            Field = new FieldExpression(FieldType.Float, "");
            Expression = new BinaryExpression();
            Event = new SignalExpression();
        }

        public SubExpression Clone()
        {
            SubExpression tmp = new SubExpression();
            // Clone returns the base operand type, so the cast restores FieldExpression.
            tmp.Field = (FieldExpression)Field.Clone();
            tmp.Expression = Expression.Clone();
            tmp.Event = Event.Clone();
            return tmp;
        }

        public bool Equals(SubExpression other)
        {
            if (other == null)
                return false;
            if (!Event.Equals(other.Event))
                return false;
            if (!Field.Equals(other.Field))
                return false;
            if (!Expression.Equals(other.Expression))
                return false;
            return true;
        }

        public bool ContainsVariables()
        {
            return Expression.ContainsVariables();
        }

        public void AddVariables(List<VariableExpression> variables)
        {
            Expression.AddVariables(variables);
        }

        public void ResolveVariables()
        {
            Expression.ResolveVariables();
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Sub");
            Event.SaveToXml(xmlOut, true);
            Field.SaveToXml(xmlOut, true);
            Expression.SaveToXml(xmlOut, true);
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static SubExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Sub"];
            // With outerTag false, xmlIn must be the element that directly holds the signal tag,
            // the Field tag and the condition tag, which is the layout AggregateExpression uses.
            return new SubExpression() { Event = SignalExpression.LoadFromXml(xmlIn, true), Field = FieldExpression.LoadFromXml(xmlIn, true), Expression = GroupableExpression.LoadFromXml(xmlIn) };
        }
    }
}
