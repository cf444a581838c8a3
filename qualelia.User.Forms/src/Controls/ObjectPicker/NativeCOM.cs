using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace qualelia.User.Forms.Controls.ObjectPicker
{
    #region FORMATETC

    /// <summary>
    /// Format Etc Structure provides the context information for 
    /// clipboard and drag-and-drop functions.
    /// </summary>
    internal struct FORMATETC
    {
        /// <summary>
        /// A Long Integer that indicates the preferred clipboard format. 
        /// This clipboard format can be one of the predefined formats or 
        /// the return value of a call to the RegisterClipboardFormat function.
        /// </summary>
        public Int32 cfFormat;

        /// <summary>
        /// An unsigned long defining the Target device for which the data will be rendered.
        /// </summary>
        public IntPtr ptd;

        /// <summary>
        /// A long containing one of the values from the DVASPECT enumeration that 
        /// indicates how much detail should be contained in the rendering of the object.
        /// </summary>
        public uint dwAspect;

        /// <summary>
        /// A Long Integer containing part of the data being transferred. 
        /// This value is -1 when all of the data is being transferred.
        /// </summary>
        public Int32 lindex;

        /// <summary>
        /// A long containing one of the values from the TYMED enumeration that
        /// indicates the type of storage medium being used. 
        /// C can contain one or more of the following flags (logically OR'ed together):
        /// TYMED_HGLOBAL, TYMED_FILE, TYMED_ISTREAM, TYMED_ISTORAGE, TYMED_GDI, TYMED_MFPICT, TYMED_NULL, ISTORE
        /// </summary>
        public uint tymed;
    }
    #endregion FORMATETC


#pragma warning disable 169, 649
    /// <summary>
    /// Kept for layout only; no field is read, so the unused-field warnings are suppressed.
    /// </summary>
    struct STATDATA
    {
        FORMATETC formatetc;

        UInt32 advf;

        IntPtr pAdvSink;

        UInt32 dwConnection;
    }


    /// <summary>
    /// The STGMEDIUM structure is a generalized global memory handle 
    /// used for data transfer operations by the IAdviseSink, IDataObject, 
    /// and IPersistStorage interfaces. 
    /// </summary>
    internal struct STGMEDIUM
    {
        /// <summary>
        /// Element denotes which interface to use
        /// </summary>
        public uint tymed;


        /// <summary>
        /// Points to the actual data in global memory
        /// </summary>
        public IntPtr hGlobal;

        /// <summary>
        /// Holds a reference to the object's controlling unknown, 
        /// specifying how to free the medium handle. The rule is: 
        /// if pUnkForRelease is NULL, use the standard API for freeing; 
        /// if not NULL, call pUnkForRelease->Release instead. 
        /// </summary>
        public object pUnkForRelease;

    }
#pragma warning restore 169, 649

    #region ComInterop
#pragma warning disable 108, 1591
    /// <summary>
    /// An application object uses this interface to transfer data to and from another (target) object. 
    /// One object initiates a transfer; the other object accepts it.
    /// </summary>
    [ComImport]
    [Guid("0000010e-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDataObject
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as a return value, so failures do not throw and callers
        /// must check it.
        /// </summary>
        [PreserveSig()]
        int GetData(ref FORMATETC pFormatEtc, ref STGMEDIUM b);
    }

    /// <summary>
    /// An application uses the IDsObjectPicker interface to 
    /// invoke a dialog box for choosing objects.
    /// </summary>
    [ComImport]
    [Guid("0c87e64e-3b7a-11d2-b9e0-00c04fd8dbf7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDsObjectPicker
    {
        [PreserveSig]
        int Initialize([In] ref ADInitInfo.DSOP_INIT_INFO pInitInfo);

        [PreserveSig]
        int InvokeDialog([In] IntPtr hwndParent, [Out] out IDataObject ppdoSelections);
    }

    [ComImport]
    [Guid("e2d3ec9b-d041-445a-8f16-4748de8fb1cf")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDsObjectPickerCredentials
    {
        [PreserveSig()]
        Int32 Initialize(ref ADInitInfo.DSOP_INIT_INFO pInitInfo);

        [PreserveSig()]
        Int32 InvokeDialog(IntPtr HWND, [MarshalAs(UnmanagedType.Interface)] out IDataObject lpDataObject);

        /// <summary>
        /// Passed as BSTRs. The picker must be cast to this interface before Initialize is called
        /// for the credentials to apply.
        /// </summary>
        [PreserveSig()]
        Int32 SetCredentials([MarshalAs(UnmanagedType.BStr)]string userName, [MarshalAs(UnmanagedType.BStr)] string password);
    }
#pragma warning restore 108, 1591
    #endregion ComInterop
}
