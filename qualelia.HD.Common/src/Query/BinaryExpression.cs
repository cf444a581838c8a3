/*
 * A single comparison: a field on the left, an operator, and a right operand that may be another
 * field, a constant, a named variable or an aggregate. Variable handling looks only at the right
 * side, descending into an aggregate's subexpression so that nested variables are found, listed or
 * replaced. XML stores the operator as an int, the left field inside a Left element, and the right
 * operand under its own tag, which LoadFromXml uses to pick the concrete type.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.BinaryExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class BinaryExpression : GroupableExpression
    {
        [DataMember]
        public FieldExpression Left;
        [DataMember]
        public BinaryOperator Operator;
        [DataMember]
        public RightHandExpression Right;

        /// <summary>
        /// The defaults give a complete but empty comparison: an unnamed float field, Equals, and
        /// the constant 0.
        /// </summary>
        public BinaryExpression()
        {
            Left = new FieldExpression(FieldType.Float, "");
            Operator = new BinaryOperator();
            Right = new ValueExpression(0);
        }

        public override GroupableExpression Clone()
        {
            BinaryExpression tmp = new BinaryExpression();
            tmp.Right = Right.Clone();
            tmp.Left = (FieldExpression)Left.Clone();
            // The operator is rebuilt from its type, so the clone shares no mutable part with this
            // instance.
            tmp.Operator = new BinaryOperator(Operator.Type);
            return tmp;
        }

        public override bool Equals(GroupableExpression other)
        {
            BinaryExpression tmp = other as BinaryExpression;
            if (tmp == null)
                return false;
            if (!Left.Equals(tmp.Left))
                return false;
            if (!Operator.Equals(tmp.Operator))
                return false;
            if (!Right.Equals(tmp.Right))
                return false;
            return true;
        }

        public override bool ContainsVariables()
        {
            if (Right is VariableExpression)
                return true;
            if (Right is AggregateExpression)
            {
                return (Right as AggregateExpression).Expression.ContainsVariables();
            }
            return false;
        }

        public override void AddVariables(List<VariableExpression> variables)
        {
            // Appends every occurrence without checking for duplicates, so a variable used in two
            // comparisons is listed twice.
            if (Right is VariableExpression)
                variables.Add(Right as VariableExpression);
            else if (Right is AggregateExpression)
            {
                (Right as AggregateExpression).Expression.AddVariables(variables);
            }
        }

        public override void ResolveVariables()
        {
            // A direct variable is replaced by its ValueExpression, so afterwards Right holds the
            // constant, ContainsVariables no longer reports it, and the variable's name is no
            // longer part of the expression.
            if (Right is VariableExpression)
                Right = (Right as VariableExpression).Value;
            else if (Right is AggregateExpression)
            {
                (Right as AggregateExpression).Expression.ResolveVariables();
            }
        }

        public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Binary");
            XmlHelper.AddElement(xmlOut, "Operator", (int)Operator.Type);
            xmlOut.WriteStartElement("Left");
            Left.SaveToXml(xmlOut, false);
            xmlOut.WriteEndElement();
            // Right writes its own outer tag (Field, Value, Variable or Aggragate), which is how
            // LoadFromXml tells the operand kinds apart.
            Right.SaveToXml(xmlOut, true);
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static BinaryExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Binary"];
            BinaryExpression tmp = new BinaryExpression();
            tmp.Operator.Type = (OperatorType)XmlHelper.LoadElementInt(xmlIn, "Operator", 0);

            XmlNode node = xmlIn["Left"];
            tmp.Left = FieldExpression.LoadFromXml(node, false);

            // Each child tag that is present overwrites Right in this order, so when several are
            // present the last one wins. When none is present, the constructor's constant 0
            // remains.
            node = xmlIn.SelectSingleNode("child::Field");
            if (node != null)
                tmp.Right = FieldExpression.LoadFromXml(node, false);
            node = xmlIn.SelectSingleNode("child::Value");
            if (node != null)
                tmp.Right = ValueExpression.LoadFromXml(node, false);
            node = xmlIn.SelectSingleNode("child::Variable");
            if (node != null)
                tmp.Right = VariableExpression.LoadFromXml(node, false);
            // Both spellings are accepted; AggregateExpression.SaveToXml writes the second one.
            node = xmlIn.SelectSingleNode("child::Aggregate");
            if (node == null)
                node = xmlIn.SelectSingleNode("child::Aggragate");
            if (node != null)
                tmp.Right = AggregateExpression.LoadFromXml(node, false);
            return tmp;
        }
    }
}
