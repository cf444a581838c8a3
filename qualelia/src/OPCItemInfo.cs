using System;
using System.Runtime.InteropServices;

namespace qualelia
{
    [Serializable]
    public class OPCItemInfo
    {
        public string ItemID;
        // client handle of the item
        // 0 if this object was only used to save item data
        public int ClientHandle;
        // returned from server AddItems call
        public int ServerHandle;
        // error code returned from AddItems call
        public int ErrorCode;

        public AccessFlags AccessRights;
        public VarEnum CanonicalDataType;

        /// <summary>
        /// Leaves the handles and ErrorCode at 0, so ClientHandle 0 marks an object that only
        /// stores item data.
        /// </summary>
        public OPCItemInfo(string itemID)
        {
            ItemID = itemID;
        }

        public OPCItemInfo(string itemID, int clientHandle, int serverHandle, int errorCode,
                    AccessFlags access, VarEnum canonicalDataType)
        {
            ItemID = itemID;
            ClientHandle = clientHandle;
            ServerHandle = serverHandle;
            ErrorCode = errorCode;
            AccessRights = access;
            CanonicalDataType = canonicalDataType;
        }
    }
}
