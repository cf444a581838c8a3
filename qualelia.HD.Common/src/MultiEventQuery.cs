/*
 * Groups a named list of event queries with a shared time range and exposes them through
 * IMultiHdQuery, which reports its type as Event. Callers can clone the whole set, compare it with
 * or without the range, and save it to or load it from XML. Saving writes Name, Group, the range
 * and then each EventQuery under a MultiQuery element, and loading reads the same elements back.
 * Variable handling walks every query's groupable expression and skips the null ones. FullName
 * builds a slash path from the group and the name.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using qualelia.HD.Common.Query;
using qualelia.Utilities;

#endregion

namespace qualelia.HD.Common
{
    [DataContract]
    public class MultiEventQuery : IMultiHdQuery, IEquatable<IMultiHdQuery>
    {
        [DataMember]
        public string Name;

        [DataMember]
        public string Group;

        [DataMember]
        public QueryRange Range;

        [DataMember]
        public List<EventQuery> Queries;

        #region Constructors

        /// <summary>
        /// The default range covers the 14 days before construction. TimeSpan.FromDays(14).Ticks is
        /// 14 × 864,000,000,000 = 12,096,000,000,000 ticks, which is subtracted from the current
        /// UTC ticks.
        /// </summary>
        public MultiEventQuery(string name, string group)
        {
            Name = name;
            Group = group;
            Queries = new List<EventQuery>();
            Range =
                new QueryRange(false, true,
                    new TimeRangeUtc(DateTime.UtcNow.Ticks - TimeSpan.FromDays(14).Ticks, DateTime.UtcNow.Ticks, true),
                    QueryRange.RangeUnit.Days);
        }

        #endregion

        #region Auto Properties

        string IMultiHdQuery.Name
        {
            set { Name = value; }
            get { return Name; }
        }

        string IMultiHdQuery.Group
        {
            set { Group = value; }
            get { return Group; }
        }

        /// <summary>
        /// The type is fixed rather than stored, so it is not written to XML, unlike in
        /// MultiHdQuery.
        /// </summary>
        public HdQueryType QueryType => HdQueryType.Event;

        QueryRange IMultiHdQuery.Range
        {
            set { Range = value; }
            get { return Range; }
        }

        /// <summary>
        /// The setter's Cast throws InvalidCastException when it is given a query that is not an
        /// EventQuery. The getter returns a new list, so adding to it leaves Queries unchanged.
        /// </summary>
        List<IHdQuery> IMultiHdQuery.Queries
        {
            set { Queries = value.Cast<EventQuery>().ToList(); }
            get { return Queries.ToList<IHdQuery>(); }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Each EventQuery is cloned into a list presized to the same count. Range is assigned from
        /// this instance rather than cloned, which replaces the default range that the constructor
        /// built.
        /// </summary>
        public MultiEventQuery Clone()
        {
            var clone = new MultiEventQuery(Name, Group);
            clone.Queries = new List<EventQuery>(Queries.Count);
            Queries.ForEach(q => clone.Queries.Add(q.Clone()));
            clone.Range = Range;
            return clone;
        }


        IMultiHdQuery IMultiHdQuery.Clone()
        {
            return Clone();
        }

        #endregion

        #region IXMLable Members

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("MultiQuery");
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Group", Group);

            Range.SaveToXml(xmlOut, true);

            foreach (var query in Queries)
                query.SaveToXml(xmlOut, true);

            if (outerTag) xmlOut.WriteEndElement();
        }

        public static MultiEventQuery LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            var query = new MultiEventQuery(string.Empty, string.Empty);
            ((IMultiHdQuery) query).LoadFromXml(xmlIn, outerTag);
            return query;
        }

        /// <summary>
        /// Queries are appended to the existing list rather than replacing it. The static
        /// LoadFromXml starts from an empty list, so there the result holds only the loaded
        /// queries.
        /// </summary>
        void IMultiHdQuery.LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag) xmlIn = xmlIn["MultiQuery"];
            Name = XmlHelper.LoadElementString(xmlIn, "Name", string.Empty);
            Group = XmlHelper.LoadElementString(xmlIn, "Group", string.Empty);

            Range = QueryRange.LoadFromXml(xmlIn, true);

            var nodeList = xmlIn.SelectNodes("child::EventQuery");
            // Math.Max keeps the list from shrinking its capacity below what it already had before
            // the loaded elements are added.
            Queries.Capacity = Math.Max(Queries.Capacity, Queries.Count + nodeList.Count);
            foreach (XmlNode child in nodeList)
                Queries.Add(EventQuery.LoadFromXml(child, false));
        }

        #endregion

        #region Misc.

        /// <summary>
        /// Returns at the first query whose expression contains variables; queries without an
        /// expression never count.
        /// </summary>
        public bool ContainsVariables()
        {
            foreach (var q in Queries)
            {
                if (q.Expression != null && q.Expression.ContainsVariables())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// All queries add into one shared result list, in query order.
        /// </summary>
        public List<VariableExpression> GetVariables()
        {
            var result = new List<VariableExpression>();
            foreach (var q in Queries)
                if(q.Expression != null)
                    q.Expression.AddVariables(result);
            return result;
        }

        public void ResolveVariables()
        {
            foreach (var q in Queries)
            {
                if (q.Expression != null)
                    q.Expression.ResolveVariables();
            }

        }

        /// <summary>
        /// If Escaper.Replace yields null, empty or whitespace, the name stands alone; otherwise,
        /// for example, a group result of A/B and a Name of Q give A/B/Q.
        /// </summary>
        public string FullName
        {
            get
            {
                var group = Escaper.Replace(Group, '/');
                if (string.IsNullOrWhiteSpace(group))
                    return Name;

                return group + '/' + Name;
            }
        }

        #endregion

        #region IEquatable<IMultiHdQuery> Members

        public bool Equals(IMultiHdQuery other)
        {
            return Equals(other, true);
        }

        /// <summary>
        /// Name and Group use ordinal string equality. Passing compareRange false lets two sets
        /// match when only their time ranges differ. Queries are compared pairwise by index, so the
        /// same queries in a different order are unequal.
        /// </summary>
        public bool Equals(IMultiHdQuery other, bool compareRange)
        {
            if (other == null) return false;

            if (Name != other.Name
                || Group != other.Group)
                return false;

            if (compareRange)
            {
                if (!Range.Equals(other.Range))
                    return false;
            }

            if (Queries == null && other.Queries == null) return true;
            if (Queries == null || other.Queries == null) return false;

            if (Queries.Count != other.Queries.Count)
                return false;

            for (int i = 0; i < Queries.Count; i++)
            {
                if (!Queries[i].Equals(other.Queries[i]))
                    return false;
            }
            return true;
        }

        #endregion
    }
}
