/*
 * Groups a named list of history queries with a shared time range and a query type, and exposes
 * them through IMultiHdQuery. The type is kept as an int field for serialization and turned back
 * into HdQueryType by the QueryType property. SaveToXml writes Name, Group, Type, the range and
 * then each HdQuery under a MultiHdQuery element, and LoadFromXml reads those elements back in the
 * same shape. Clone copies every contained query, and Equals checks the type as well as the name,
 * group, range and queries. The variable helpers walk each query's groupable expression and skip
 * the null ones.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using qualelia.HD.Common.Query;
using qualelia.SqlDialect;
using qualelia.Utilities;

#endregion

namespace qualelia.HD.Common
{
    [DataContract]
    public class MultiHdQuery : IMultiHdQuery, IEquatable<IMultiHdQuery>
    {
        [DataMember]
        public string Name;

        [DataMember]
        public string Group;

        [DataMember]
        public QueryRange Range;

        [DataMember]
        public List<HdQuery> Queries;

        /// <summary>
        /// Holds the HdQueryType as its integer value. Equality and the Type XML element both go
        /// through this field.
        /// </summary>
        [DataMember]
        public int queryType;

        #region Constructors

        /// <summary>
        /// The range defaults to the 14 days before construction, ending at the current UTC time,
        /// with the same tick arithmetic as MultiEventQuery.
        /// </summary>
        public MultiHdQuery(string name, string group, HdQueryType queryType)
        {
            Name = name;
            Group = group;
            Queries = new List<HdQuery>();
            Range =
                new QueryRange(false, true,
                    new TimeRangeUtc(DateTime.UtcNow.Ticks - TimeSpan.FromDays(14).Ticks, DateTime.UtcNow.Ticks, true),
                    QueryRange.RangeUnit.Days);
            this.queryType = (int)queryType;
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

        QueryRange IMultiHdQuery.Range
        {
            set { Range = value; }
            get { return Range; }
        }

        /// <summary>
        /// Cast throws when the supplied list holds anything but HdQuery objects. The getter hands
        /// back a copied list, so changes to it do not reach Queries.
        /// </summary>
        List<IHdQuery> IMultiHdQuery.Queries
        {
            set { Queries = value.Cast<HdQuery>().ToList(); }
            get { return Queries.ToList<IHdQuery>(); }
        }

        /// <summary>
        /// Converts the stored integer back to the enum. After loading, this is whatever number the
        /// Type element held, or 0 when it was absent.
        /// </summary>
        public HdQueryType QueryType => (HdQueryType) queryType;

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The query type is passed to the constructor so that the clone keeps it. Range is then
        /// taken from this instance in place of the constructor's default.
        /// </summary>
        public MultiHdQuery Clone()
        {
            var clone = new MultiHdQuery(Name, Group, QueryType);
            clone.Queries = new List<HdQuery>(Queries.Count);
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
            if (outerTag) xmlOut.WriteStartElement("MultiHdQuery");
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Group", Group);
            // Written as its integer value so that LoadFromXml can read it with LoadElementInt.
            XmlHelper.AddElement(xmlOut, "Type", queryType);

            Range.SaveToXml(xmlOut, true);

            foreach (var query in Queries)
                query.SaveToXml(xmlOut, true);

            if (outerTag) xmlOut.WriteEndElement();
        }

        /// <summary>
        /// TimePeriod is only a placeholder here, because the interface load overwrites queryType
        /// from the Type element.
        /// </summary>
        public static MultiHdQuery LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            var query = new MultiHdQuery(string.Empty, string.Empty, HdQueryType.TimePeriod);
            ((IMultiHdQuery) query).LoadFromXml(xmlIn, outerTag);
            return query;
        }

        void IMultiHdQuery.LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag) xmlIn = xmlIn["MultiHdQuery"];
            Name = XmlHelper.LoadElementString(xmlIn, "Name", string.Empty);
            Group = XmlHelper.LoadElementString(xmlIn, "Group", string.Empty);
            // With no Type element, 0 is used as the fallback value.
            queryType = XmlHelper.LoadElementInt(xmlIn, "Type", 0);

            Range = QueryRange.LoadFromXml(xmlIn, true);

            var nodeList = xmlIn.SelectNodes("child::Query");
            // Count plus the node count is never below Count, so setting Capacity this way cannot
            // throw. Loaded queries are appended after any that already exist.
            Queries.Capacity = Queries.Count + nodeList.Count;
            foreach (XmlNode child in nodeList)
                Queries.Add(HdQuery.LoadFromXml(child, false));
        }

        #endregion

        #region Misc.

        /// <summary>
        /// Stops at the first query whose expression reports variables; null expressions are passed
        /// over.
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
        /// Collects into one list that every query's expression adds to, in query order.
        /// </summary>
        public List<VariableExpression> GetVariables()
        {
            var result = new List<VariableExpression>();
            foreach (var q in Queries)
                if(q.Expression != null)
                    q.Expression.AddVariables(result);
            return result;
        }

        /// <summary>
        /// Resolves the variables in place in each query's expression; this method returns nothing.
        /// </summary>
        public void ResolveVariables()
        {
            foreach (var q in Queries)
            {
                if (q.Expression != null)
                    q.Expression.ResolveVariables();
            }

        }

        /// <summary>
        /// A null, empty or whitespace result from Escaper.Replace makes FullName just the Name. A
        /// group result of Plant with the name Load gives Plant/Load.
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
        /// Unlike MultiEventQuery, a QueryType mismatch makes the sets unequal before the range or
        /// queries are checked. Queries must match one to one at the same index.
        /// </summary>
        public bool Equals(IMultiHdQuery other, bool compareRange)
        {
            if (other == null) return false;

            if (Name != other.Name
                || Group != other.Group
                || QueryType != other.QueryType)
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
