/*
 * Base for the operand types that can stand on the right of a comparison. The KnownType attributes
 * let data-contract serialization carry any of the four subclasses through a member typed as this
 * base. Each subclass supplies its own static XML loader.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common.Query
{
    [DataContract(Name = "EventQuery.RightHandExpression", Namespace = "http://schemas.datacontract.org/2004/07/qualelia.HD.Common")]
    [KnownTypeAttribute(typeof(FieldExpression))]
    [KnownTypeAttribute(typeof(ValueExpression))]
    [KnownTypeAttribute(typeof(VariableExpression))]
    [KnownTypeAttribute(typeof(AggregateExpression))]
    public abstract class RightHandExpression : IEquatable<RightHandExpression>
    {
        public abstract FieldType GetFieldType();

        public abstract RightHandExpression Clone();

        public abstract bool Equals(RightHandExpression other);

        public abstract void SaveToXml(XmlWriter xmlOut, bool outerTag);
    }
}
