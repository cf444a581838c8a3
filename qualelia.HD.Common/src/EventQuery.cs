/*
 * Holds one event query made of a required signal expression plus an optional multi-signal
 * expression and an optional groupable expression, and supports copying, comparing and XML
 * round-trips of those three parts. The public DataMember fields are the state. The properties
 * alias those fields, so code working through IHdQuery reaches the same objects. SaveToXml writes
 * the parts inside an EventQuery element, and the static LoadFromXml reads that layout back by
 * filling a fresh instance through the explicit interface method.
 */
#region Using directives

using System;
using System.Runtime.Serialization;
using System.Xml;
using qualelia.HD.Common.Query;
using qualelia.Utilities;
using qualelia.SqlDialect;

#endregion

namespace qualelia.HD.Common
{
    [DataContract]
    public class EventQuery : IHdQuery, IEquatable<IHdQuery>
    {
        [DataMember]
        public SignalExpression Event;

        [DataMember]
        public MultiExpression Events;

        [DataMember]
        public GroupableExpression Expression;

        /// <summary>
        /// Event starts as a new SignalExpression while the two optional parts stay null. This
        /// matches SaveToXml and Clone, which null-check only Events and Expression.
        /// </summary>
        public EventQuery()
        {
            Event = new SignalExpression();
            Events = null;
            Expression = null;
        }

        #region Auto Properties

        /// <summary>
        /// The setter stores into the Event field, so a value assigned through IHdQuery is the
        /// object that the DataMember field serializes.
        /// </summary>
        public SignalExpression SignalExpression
        {
            set { Event = value; }
            get { return Event; }
        }

        public MultiExpression MultiExpression
        {
            set { Events = value; }
            get { return Events; }
        }

        public GroupableExpression GroupableExpression
        {
            set { Expression = value; }
            get { return Expression; }
        }

        #endregion

        #region ICloneable Members

        public EventQuery Clone()
        {
            return new EventQuery
            {
                Event = Event.Clone(),
                Events = Events == null ? null : Events.Clone(),
                Expression = Expression == null ? null : Expression.Clone()
            };
        }

        IHdQuery IHdQuery.Clone()
        {
            return Clone();
        }

        #endregion

        #region IXMLable Members

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("EventQuery");
            Event.SaveToXml(xmlOut, true);
            if (Events != null)
                Events.SaveToXml(xmlOut, true);
            if (Expression != null)
                Expression.SaveToXml(xmlOut, true);
            if (outerTag) xmlOut.WriteEndElement();
        }

        #endregion

        #region IEquatable<IHdQuery> Members

        /// <summary>
        /// Compares through the other query's IHdQuery properties, so any implementation with equal
        /// parts matches, and a null part equals only a null part.
        /// </summary>
        public bool Equals(IHdQuery other)
        {
            if (other == null) return false;
            return
                (Event == null ? other.SignalExpression == null : Event.Equals(other.SignalExpression)) &&
                (Events == null ? other.MultiExpression == null : Events.Equals(other.MultiExpression)) &&
                (Expression == null ? other.GroupableExpression == null : Expression.Equals(other.GroupableExpression));
        }

        #endregion

        public static EventQuery LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            var query = new EventQuery();
            ((IHdQuery) query).LoadFromXml(xmlIn, outerTag);
            return query;
        }

        void IHdQuery.LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            // With outerTag true, reading starts at the EventQuery child of xmlIn. MultiEventQuery
            // passes false because it has already selected each EventQuery element itself.
            if (outerTag) xmlIn = xmlIn["EventQuery"];
            Event = SignalExpression.LoadFromXml(xmlIn, true);
            Events = MultiExpression.LoadFromXml(xmlIn, true);
            Expression = GroupableExpression.LoadFromXml(xmlIn);
        }
    }
}
