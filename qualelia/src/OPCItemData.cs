/*
 * Serializable value for one OPC item update: the client handle it belongs to, an untyped value
 * and an error code.
 */
using System;

namespace qualelia
{
    [Serializable]
    public struct OPCItemData
    {
        public int ClientHandle;
        public object DataValue;
        public int ErrorCode;

        public OPCItemData(int clientHandle, object dataValue, int errorCode)
        {
            ClientHandle = clientHandle;
            DataValue = dataValue;
            ErrorCode = errorCode;
        }
    }
}
