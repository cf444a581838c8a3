using System;
using System.Runtime.InteropServices;

namespace qualelia.User.Forms.Controls.ObjectPicker
{
    /// <summary>
    /// One DS_SELECTION is returned by the object picker for each selected object. 
    /// This data structure is a member of a DS_SELECTION_LIST structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DS_SELECTION
    {
        [MarshalAs(UnmanagedType.LPWStr)]            
        public string pwzName;
        [MarshalAs(UnmanagedType.LPWStr)]            
        public string pwzADsPath;
        [MarshalAs(UnmanagedType.LPWStr)]            
        public string pwzClass;
        [MarshalAs(UnmanagedType.LPWStr)]            
        public string pwzUPN;
        /// <summary>
        /// Points to a native VARIANT array of cFetchedAttributes entries in the order the
        /// attributes were requested.
        /// </summary>
        public IntPtr pvarFetchedAttributes;
        public uint flScopeType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DS_SELECTION_LIST
    {

        public UInt32 cItems;
        public UInt32 cFetchedAttributes;
        /// <summary>
        /// The first DS_SELECTION starts at this field's offset; the reader walks the array inline
        /// from here rather than reading it as a pointer.
        /// </summary>
        public IntPtr aDsSelection;
    }
}
