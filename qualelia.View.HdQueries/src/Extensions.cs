/*
 * Converts between the query-expression objects and flat id strings that HdId builds from a server
 * host, a store name and a sub id. The Get methods build one id per expression, or one per store
 * entry of a MultiExpression, and pick the HdId builder by query type. The Set methods split ids
 * back into store name and sub id.
 */
using System.Collections.Generic;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;

namespace qualelia.View.HdQueries
{
    public static class Extensions
    {
        /// <summary>
        /// In an event query the sub id "[*]" stands for a whole store and gets an asterisk id
        /// instead of an event id. Query types other than Event and TimePeriod yield null.
        /// </summary>
        public static string GetHdId(this SignalExpression expr, string serverHost, QueryType queryType) =>
            queryType == QueryType.Event
                ? expr.Id != "[*]"
                      ? HdId.GetEventId(serverHost, expr.StoreName, expr.Id)
                      : HdId.GetAsteriskId(serverHost, expr.StoreName)
                : queryType == QueryType.TimePeriod
                    ? HdId.GetTimePeriodStoreId(serverHost, expr.StoreName, expr.Id)
                    : null;


        public static void SetHdId(this SignalExpression expr, string hdId)
        {
            // A string HdId does not recognise is kept whole as the Id. The store name is cleared
            // so that no store from an earlier id remains.
            if (HdId.IsHdId(hdId))
            {
                expr.Id = HdId.GetSubId(hdId);
                expr.StoreName = HdId.GetStoreName(hdId);
            }
            else
            {
                expr.Id = hdId;
                expr.StoreName = string.Empty;
            }
        }

        public static List<string> GetHdIds(this MultiExpression expr, string serverHost, QueryType queryType)
        {
            var hdIds = new List<string>();
            // Ids come out grouped by store, in the dictionary's enumeration order. Any other
            // query type returns an empty list, not null.
            if (queryType == QueryType.Event)
                foreach (var store in expr.IdsPerStore)
                    foreach (string id in store.Value)
                        hdIds.Add(id != "[*]" ? HdId.GetEventId(serverHost, store.Key, id) : HdId.GetAsteriskId(serverHost, store.Key));
            else if (queryType == QueryType.TimePeriod)
                foreach (var store in expr.IdsPerStore)
                    foreach (string id in store.Value)
                        hdIds.Add(HdId.GetTimePeriodStoreId(serverHost, store.Key, id));
            return hdIds;
        }

        public static void SetHdIds(this MultiExpression expr, IEnumerable<string> hdIds)
        {
            // A null sequence leaves the expression unchanged. Any other sequence replaces all
            // stores, and strings HdId does not recognise are dropped, so an input containing none
            // of them empties the expression.
            if (hdIds == null)
                return;
            expr.IdsPerStore.Clear();
            foreach (string hdId in hdIds)
            {
                if (HdId.IsHdId(hdId))
                {
                    string storeName = HdId.GetStoreName(hdId);
                    // Ids of the same store are gathered in one list in input order. A repeated id
                    // is added again, not merged.
                    if (!expr.IdsPerStore.TryGetValue(storeName, out List<string> subIds))
                    {
                        subIds = new List<string>();
                        expr.IdsPerStore.Add(storeName, subIds);
                    }
                    subIds.Add(HdId.GetSubId(hdId));
                }
            }
        }
    }
}
