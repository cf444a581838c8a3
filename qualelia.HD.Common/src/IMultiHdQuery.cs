using System;
using System.Xml;
using qualelia.HD.Common.General;
using qualelia.HD.Common.Query;
using System.Collections.Generic;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Interface for a multi query.
    /// </summary>
    public interface IMultiHdQuery : IEquatable<IMultiHdQuery>
    {
        /// <summary>
        /// Name of query
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Group/folder of query
        /// </summary>
        string Group { get; set; }
        /// <summary>
        /// Query type
        /// </summary>
        HdQueryType QueryType { get; }
        /// <summary>
        /// Recorded data or last slice
        /// </summary>
        QueryRange Range { get; set; }
        /// <summary>
        /// Queries
        /// </summary>
        List<IHdQuery> Queries { get; set; }

        /// <summary>
        /// Writes query to an xml node.
        /// </summary>
        void SaveToXml(XmlWriter xmlOut, bool outerTag);

        /// <summary>
        /// Loads query.
        /// </summary>
        void LoadFromXml(XmlNode xmlIn, bool outerTag);


        /// <summary>
        /// Fullname, group and name concatenated
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Returns true if there aany variables in the query
        /// </summary>
        /// <returns></returns>
        bool ContainsVariables();

        /// <summary>
        /// gets a list of all variables in the query
        /// </summary>
        /// <returns></returns>
        List<VariableExpression> GetVariables();

        /// <summary>
        /// Resolves all variables in the query
        /// They will be replaced by their current value
        /// </summary>
        void ResolveVariables();


        /// <summary>
        /// Clones this instance
        /// </summary>
        IMultiHdQuery Clone();

        /// <summary>
        /// Determines whether the specified <see cref="IMultiHdQuery"/> is equal to the current query.
        /// </summary>
        /// <param name="other">query to compare to the current query</param>
        /// <param name="compareRange">Whether to compare the <see cref="Range"/> properties of both queries. If false, the ranges will be ignored during comparison.</param>
        /// <returns></returns>
        bool Equals(IMultiHdQuery other, bool compareRange);
    }
}
