/*
 * Serializable description of one OPC item: its id, a description, access rights, canonical
 * variant type and array length.
 */
using System;
using System.Runtime.InteropServices;

namespace qualelia
{
    [Serializable]
    public class OPCItemProperties
    {
        public string ItemID;

        public AccessFlags AccessRights;
        public VarEnum CanonicalDataType;
        public int ArrayLength; // -1, if not an array        

        public string Description;
        /// <summary>
        /// Chains to the full constructor with arrayLength -1, which marks the item as a scalar.
        /// </summary>
        public OPCItemProperties(string itemID, string description, AccessFlags access, VarEnum dataType)
            : this(itemID, description, access, dataType, -1)
        { }

        public OPCItemProperties(string itemID, string description, AccessFlags access, VarEnum dataType, int arrayLength)
        {
            ItemID = itemID;
            AccessRights = access;
            CanonicalDataType = dataType;
            ArrayLength = arrayLength;
            Description = description;
        }
    }
}
