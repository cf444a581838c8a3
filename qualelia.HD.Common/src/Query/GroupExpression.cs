/*
 * Combines child conditions (comparisons or nested groups) under one GroupType. Clone, Equals and
 * the variable methods all recurse through the children, so a whole condition tree is copied,
 * compared or resolved from its root. XML writes the type followed by each child under its own
 * Group or Binary tag, and loading rebuilds the children from those tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.GroupExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    public class GroupExpression : GroupableExpression
    {
        [DataMember]
        public GroupType Type;
        [DataMember]
        public List<GroupableExpression> Expressions;

        public GroupExpression()
        {
            Type = GroupType.And;
            Expressions = new List<GroupableExpression>();
        }

        public override GroupableExpression Clone()
        {
            GroupExpression tmp = new GroupExpression();
            tmp.Type = this.Type;
            foreach (GroupableExpression item in this.Expressions)
            {
                tmp.Expressions.Add(item.Clone());
            }
            return tmp;
        }

        /// <summary>
        /// Children are compared position by position, so the same conditions in a different order
        /// are not equal.
        /// </summary>
        public override bool Equals(GroupableExpression other)
        {
            GroupExpression tmp = other as GroupExpression;
            if (tmp == null)
                return false;
            if (Type != tmp.Type)
                return false;
            if (Expressions.Count != tmp.Expressions.Count)
                return false;
            for (int i = 0; i < Expressions.Count; i++)
            {
                if (!Expressions[i].Equals(tmp.Expressions[i]))
                    return false;
            }
            return true;
        }

        public override void ResolveVariables()
        {
            // Recurses into every child; BinaryExpression performs the actual replacement.
            foreach (GroupableExpression item in Expressions)
            {
                item.ResolveVariables();
            }
        }

        public override bool ContainsVariables()
        {
            foreach (GroupableExpression item in Expressions)
            {
                if (item.ContainsVariables())
                    return true;
            }
            return false;
        }

        public override void AddVariables(List<VariableExpression> variables)
        {
            foreach (GroupableExpression item in Expressions)
            {
                // Collects variables in depth-first child order into the caller's list.
                item.AddVariables(variables);
            }
        }

        public override void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Group");
            XmlHelper.AddElement(xmlOut, "Type", (int)Type);
            foreach (GroupableExpression item in Expressions)
            {
                item.SaveToXml(xmlOut, true);
            }
            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static GroupExpression LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Group"];
            GroupExpression tmp = new GroupExpression();
            tmp.Type = (GroupType)XmlHelper.LoadElementInt(xmlIn, "Type", 0);
            // All Group children are read before all Binary children. A group saved as Binary,
            // Group therefore comes back as Group, Binary, and because Equals checks positions the
            // reloaded tree then compares unequal to the source.
            XmlNodeList list = xmlIn.SelectNodes("child::Group");
            foreach (XmlNode node in list)
            {
                // The node is already the Group element, so the recursive call passes false.
                tmp.Expressions.Add((GroupableExpression)LoadFromXml(node, false));
            }
            list = xmlIn.SelectNodes("child::Binary");
            foreach (XmlNode node in list)
            {
                tmp.Expressions.Add((GroupableExpression)BinaryExpression.LoadFromXml(node, false));
            }
            return tmp;
        }
    }
}
