/*
 * Holds one history query made of a required signal expression plus an optional multi-signal
 * expression and an optional groupable expression, with clone, equality and XML support. The
 * DataMember fields are the state, and the IHdQuery properties read and write those same fields.
 * SaveToXml wraps the parts in a Query element, and the static LoadFromXml reads that layout back
 * by building a new instance and filling it through the explicit interface method. MultiHdQuery
 * stores its list of these under Query elements.
 */
#region Using directives

using System;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Xml;
using qualelia.HD.Common.Query;
using qualelia.Utilities;

#endregion

namespace qualelia.HD.Common
{
    [DataContract]
    public class HdQuery : IHdQuery, IEquatable<IHdQuery>
    {
        [DataMember]
        public SignalExpression HdSignal;

        [DataMember]
        public MultiExpression HdSignals;

        [DataMember]
        public GroupableExpression Expression;

        /// <summary>
        /// Only HdSignal gets a default object. The other two parts stay null, which is why Clone
        /// and SaveToXml test only those two for null.
        /// </summary>
        public HdQuery()
        {
            HdSignal = new SignalExpression();
            HdSignals = null;
            Expression = null;
        }

        #region Auto Properties

        /// <summary>
        /// Both accessors go straight to HdSignal, so the property and the field are always the
        /// same reference.
        /// </summary>
        public SignalExpression SignalExpression
        {
            set { HdSignal = value; }
            get { return HdSignal; }
        }

        public MultiExpression MultiExpression
        {
            set { HdSignals = value; }
            get { return HdSignals; }
        }

        public GroupableExpression GroupableExpression
        {
            set { Expression = value; }
            get { return Expression; }
        }

        #endregion

        #region ICloneable Members

        public HdQuery Clone()
        {
            return new HdQuery
            {
                HdSignal = HdSignal.Clone(),
                HdSignals = HdSignals == null ? null : HdSignals.Clone(),
                Expression = Expression == null ? null : Expression.Clone()
            };
        }

        IHdQuery IHdQuery.Clone()
        {
            return Clone();
        }

        #endregion

        #region IEquatable<IHdQuery> Members

        /// <summary>
        /// Uses the other query's interface properties, so an equal EventQuery also matches here;
        /// null parts match only null parts.
        /// </summary>
        public bool Equals(IHdQuery other)
        {
            if (other == null) return false;
            return (HdSignal == null ? other.SignalExpression == null : HdSignal.Equals(other.SignalExpression)) &&
                   (HdSignals == null ? other.MultiExpression == null : HdSignals.Equals(other.MultiExpression)) &&
                   (Expression == null ? other.GroupableExpression == null : Expression.Equals(other.GroupableExpression));
        }

        #endregion

        #region LoadFromXml

        public static HdQuery LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            var query = new HdQuery();
            ((IHdQuery) query).LoadFromXml(xmlIn, outerTag);
            return query;
        }

        void IHdQuery.LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            // The element name Query must match what SaveToXml writes and what MultiHdQuery
            // selects with child::Query, or loading finds nothing.
            if (outerTag) xmlIn = xmlIn["Query"];
            HdSignal = SignalExpression.LoadFromXml(xmlIn, true);
            HdSignals = MultiExpression.LoadFromXml(xmlIn, true);
            Expression = GroupableExpression.LoadFromXml(xmlIn);
        }

        /// <summary>
        /// Writing order is signal, then multi-signal, then groupable. The load side reads each by
        /// its own element, and the optional parts are skipped when null.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("Query");
            HdSignal.SaveToXml(xmlOut, true);
            if (HdSignals != null)
                HdSignals.SaveToXml(xmlOut, true);
            if (Expression != null)
                Expression.SaveToXml(xmlOut, true);
            if (outerTag) xmlOut.WriteEndElement();
        }

        #endregion
    }
}
