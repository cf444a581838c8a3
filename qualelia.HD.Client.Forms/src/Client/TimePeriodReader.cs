using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;

namespace qualelia.HD.Client
{
    /// <summary>
    /// Reads time periods of an HD server: opens the server's time period service through the
    /// reader (an IServiceProvider handing out a Func&lt;IHdTimePeriodCallback, IHdTimePeriodContract&gt;),
    /// sends requests and hands each response to the callback of its request.
    /// </summary>
    public class TimePeriodReader : IHdTimePeriodCallback, IDisposable
    {
        private readonly object sync = new object();
        private readonly Dictionary<int, Action<TimePeriodRequestResponse>> callbacks = new Dictionary<int, Action<TimePeriodRequestResponse>>();
        private IHdReader reader;
        private IHdTimePeriodContract contract;
        private int lastRequestId;

        public void Connect(IHdReader hdReader)
        {
            Disconnect();
            reader = hdReader;
            var open = (hdReader as IServiceProvider)?.GetService(typeof(Func<IHdTimePeriodCallback, IHdTimePeriodContract>)) as Func<IHdTimePeriodCallback, IHdTimePeriodContract>;
            contract = open?.Invoke(this);
        }

        public void Disconnect()
        {
            lock (sync)
            {
                contract = null;
                callbacks.Clear();
            }
        }

        public bool IsConnected()
        {
            return contract != null && reader != null && reader.IsConnected();
        }

        public int NewRequestId()
        {
            return Interlocked.Increment(ref lastRequestId);
        }

        /// <summary>
        /// Sends the request; its responses go to the callback until Disconnect.
        /// </summary>
        public void Request(HdReaderRequest request, Action<TimePeriodRequestResponse> callback)
        {
            IHdTimePeriodContract c;
            lock (sync)
            {
                c = contract;
                if (c == null)
                    return;
                callbacks[request.RequestId] = callback;
            }
            c.Request(request);
        }

        public List<TimePeriodMetaData> GetMetaData(string storeName, string timePeriodConfigName, int metaDataId)
        {
            return contract?.GetMetaData(storeName, timePeriodConfigName, metaDataId);
        }

        /// <summary>
        /// The query fields of time period info fields: text columns compare as text, the others as numbers.
        /// </summary>
        public static List<FieldExpression> GetQueryFields(IEnumerable<TimePeriodMetaData> metaDataList)
        {
            return (metaDataList ?? Enumerable.Empty<TimePeriodMetaData>())
                .Select(m => new FieldExpression(IsText(m.Type) ? FieldType.Text : FieldType.Float, m.InfoColumnName, m.DisplayName, false))
                .ToList();
        }

        private static bool IsText(int type)
        {
            return type == (int)qualelia.SqlDialect.DbDataType.dtString || type == (int)qualelia.SqlDialect.DbDataType.dtWString;
        }

        #region IHdTimePeriodCallback
        public void Response(TimePeriodRequestResponse response)
        {
            Action<TimePeriodRequestResponse> callback;
            lock (sync)
                callbacks.TryGetValue(response.RequestId, out callback);
            callback?.Invoke(response);
        }

        public void Validate(HdValidationMessage[] messages)
        {
        }

        public void SetAsyncReport(HdWriterReport report)
        {
        }

        public void RemoveOperationFinished()
        {
        }

        public void Disconnect(string message, bool disableAutoReconnect = false)
        {
            Disconnect();
        }
        #endregion

        public void Dispose()
        {
            Disconnect();
        }
    }
}

namespace qualelia.HD.Client
{
    public static class HdViewUtilities
    {
        /// <summary>
        /// Provider id of a view no live data provider serves (the live providers are 0 and 1): the
        /// HD trend graph's, which reads HD ids itself.
        /// </summary>
        public const int InvalidProviderId = -2;
    }
}
