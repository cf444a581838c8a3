using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    /// <summary>
    /// Base of the query conditions that can be grouped: AND/OR groups and binary comparisons.
    /// The KnownType attributes let the data contract serializer send either subtype.
    /// </summary>
    [DataContract(Name = "EventQuery.GroupableExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    [KnownType(typeof(GroupExpression))]
    [KnownType(typeof(BinaryExpression))]
    public abstract class GroupableExpression : IEquatable<GroupableExpression>
    {
        public abstract GroupableExpression Clone();

        public abstract bool Equals(GroupableExpression other);

        public override bool Equals(object obj) => Equals(obj as GroupableExpression);

        public override int GetHashCode() => GetType().GetHashCode();

        public abstract void ResolveVariables();

        public abstract bool ContainsVariables();

        public abstract void AddVariables(List<VariableExpression> variables);

        /// <summary>
        /// With outerTag true each subtype writes its own element (Group or Binary), which
        /// LoadFromXml uses to choose the type.
        /// </summary>
        public abstract void SaveToXml(XmlWriter xmlOut, bool outerTag);

        /// <summary>
        /// Reads the Group or Binary child of xmlIn; null when it has neither.
        /// </summary>
        public static GroupableExpression LoadFromXml(XmlNode xmlIn)
        {
            if (xmlIn == null)
                return null;
            if (xmlIn["Group"] != null)
                return GroupExpression.LoadFromXml(xmlIn, true);
            if (xmlIn["Binary"] != null)
                return BinaryExpression.LoadFromXml(xmlIn, true);
            return null;
        }
    }
}
