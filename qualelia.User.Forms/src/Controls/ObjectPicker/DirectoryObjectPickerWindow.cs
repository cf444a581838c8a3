using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.User.Forms.Controls.ObjectPicker
{
    #region DirectoryObjectPickerWindow

    /// <summary>
    /// <para>
    /// This class is a wrapper around the DsObjectPicker COM object.
    /// It provides typical properties to select users, groups, or computers
    /// from a target domain.
    /// </para>
    /// </summary>
    ///
    internal class DirectoryObjectPickerWindow : CommonDialog
    {
        #region private flags

        // Fields        
        private ADInitInfo initInfoWrapper;

        /// <summary>
        /// True if we have initialized data
        /// </summary>
        bool bInitialized;

        // Dialog defined in IDsObjectPicker.h
        IDsObjectPicker dsObjectPicker;

        // All selected user objects
        ADObject[] selectedObjects;

        #endregion private flags

        #region Public properties

        /// <summary>
        /// The dialog publishes its selection under this registered clipboard format name;
        /// GetDataObjects registers or looks it up by this exact string.
        /// </summary>
        const string CFSTR_DSOP_DS_SELECTION_LIST =
            "CFSTR_DSOP_DS_SELECTION_LIST";


        [DllImport("Kernel32.dll", SetLastError = false)]
        internal static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("Kernel32.dll", SetLastError = false)]
        internal static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("Kernel32.dll", SetLastError = false)]
        internal static extern bool GlobalFree(IntPtr hMem);

        /// <summary>
        /// Frees the medium according to its tymed and pUnkForRelease, so it must run once per
        /// GetData call whether or not parsing succeeded.
        /// </summary>
        [DllImport("ole32.dll")]
        internal static extern void ReleaseStgMedium(ref STGMEDIUM medium);


        /// <summary>
        /// Determines which locations may be retrieved from the DefaultLocationsInScope collection. 
        /// Specify one or more of the following DSOP_SCOPE_INIT_INFO.flType values: Machine, 
        /// TargetComputer, DownLevelDomain, EnterpriseDomain, ExternalUplevelDomain. 
        /// The default is to allow all but MachineScope. 
        /// </summary>
        public ADScope.Scope DefaultScope { get; set; }

        /// <summary>
        /// Specifies the scope types that may be selected by users. 
        /// Set the appropriate DSOP_SCOPE_INIT_INFO.flType value for each scope type that can be selected.         
        /// </summary>
        public ADScope.Scope AllowedScope { get; set; }

        /// <summary>
        /// Specifies the types of objects users may select. (e.g., ADScope.ObjectType.Users|ADScope.ObjectType.BuildInGroups).
        /// </summary>
        public ADScope.ObjectType AllowedObjects { get; set; }

        /// <summary>
        /// The name of the target computer. This can be a null reference (default) 
        /// to use the default computer or the target computer may be specified in the 
        /// DefaultLocationsInScope collection.This member of the DSOP_INIT_INFO structure 
        /// cooresponds to the TargetComputer member of the DSOP_INIT_INFO structure.
        /// The DSOP_INIT_INFO structure is defined in IDsObjectPicker.h.
        /// </summary>
        public string TargetComputerName { get; set; }

        /// <summary>
        /// Indicates whether multiple objects can be selected. 
        /// If this member is true (default), users may select multiple objects; 
        /// if false, users may select only one object.
        /// </summary>
        public bool AllowMultiObjectSelection { get; set; }

        /// <summary>
        /// Indicates whether TargetComputerName points to a domain controller.
        /// The default is false.
        /// </summary>
        public bool TargetComputerIsDC { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
        #endregion Public properties

        /// <summary>
        /// Result of the DirectoryObjectPicker call.
        /// </summary>
        /// <returns>A list of all selected DirectoryObjectPickerSelectedObject objects.</returns>
        public List<ADObject> SelectedObjects
        {
            get
            {
                // Null means no dialog has completed with a selection since the last RunDialog or
                // Reset; an empty list is never returned here.
                if (selectedObjects == null)
                {
                    return null;
                }

                // Create generic list of DirectoryObjectPickerSelectedObject
                // and return it
                List<ADObject> objects = new List<ADObject>();
                foreach (ADObject currentObj in selectedObjects)
                {
                    // Entries stay null if reading stopped partway, so they are dropped rather
                    // than handed to callers.
                    if (currentObj != null)
                    {
                        objects.Add(currentObj);
                    }
                }
                return objects;
            }
        }

        #region Create methods

        public static DirectoryObjectPickerWindow CreateForUsersInDomain()
        {
            DirectoryObjectPickerWindow instance = new DirectoryObjectPickerWindow();

            // The global catalog scope lets users be searched across the whole forest rather than
            // a single domain.
            instance.AllowedScope = ADScope.Scope.GlobalCatalog;
            instance.AllowedObjects = ADScope.ObjectType.Users;
            instance.AllowMultiObjectSelection = true;

            return instance;
        }

        public static DirectoryObjectPickerWindow CreateForUserGroupsInDomain()
        {
            DirectoryObjectPickerWindow instance = new DirectoryObjectPickerWindow();

            instance.AllowedScope = ADScope.Scope.GlobalCatalog;
            instance.AllowedObjects = ADScope.ObjectType.Groups;
            instance.AllowMultiObjectSelection = true;

            return instance;
        }
        #endregion Create methods

        #region Create, Initialize and Reset

        public DirectoryObjectPickerWindow()
        {
            // Reset sets every default, so a new instance and a reset one start from the same
            // state.
            Reset();
        }

        #endregion Create, Initialize and Reset

        /// <summary>
        /// Releases managed and non-managed resources
        /// </summary>
        /// <param name="disposing">True to include disposing of managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (initInfoWrapper != null)
                {
                    initInfoWrapper.Dispose();
                    initInfoWrapper = null;
                }
                if (dsObjectPicker != null)
                {
                    // FinalReleaseComObject drops every runtime-callable-wrapper reference at
                    // once, so the native picker is released now rather than at finalization.
                    Marshal.FinalReleaseComObject(dsObjectPicker);
                    dsObjectPicker = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is invoked by the ShowDialog() method
        /// </summary>
        /// <param name="hwndOwner">Handle to the dialog window's owner.</param>
        /// <returns>True if user selected at least one object.</returns>
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            // Cleared first so a cancelled or failed dialog never leaves the previous selection
            // visible.
            selectedObjects = null;

            // Initialization happens only once per Reset; later calls reuse the same picker and
            // settings, so property changes after the first show need a Reset to take effect.
            if (!bInitialized)
            {
                try
                {
                    InitObjectPickerDialog();
                }
                catch (Exception)
                {
                    // Any setup failure is reported to ShowDialog as a cancelled dialog rather
                    // than an exception.
                    return false;
                }
            }

            // InitDialog() might not have been successful
            if (dsObjectPicker == null)
            {
                return false;
            }
            try
            {
                IDataObject dataObject = null;
                // S_FALSE means the user cancelled; the data object is still passed on, and
                // GetDataObjects returns early when it is null.
                int hr = dsObjectPicker.InvokeDialog(hwndOwner, out dataObject);
                // Get the selected Data Objects from the IDataObject or ISelObject
                GetDataObjects(dataObject);

                // Only S_OK counts as a selection; S_FALSE and error codes make ShowDialog report
                // Cancel.
                return hr == (int)HRESULT.S_OK;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Resets this UserPicker so it can be used, e.g., to display a different
        /// set of users.
        /// </summary>
        public override void Reset()
        {
            // Clearing the flag before releasing the picker forces InitObjectPickerDialog to
            // rebuild it with the new property values on the next show.
            bInitialized = false;

            if (initInfoWrapper != null)
            {
                initInfoWrapper.Dispose();
                initInfoWrapper = null;
            }
            if (dsObjectPicker != null)
            {
                Marshal.FinalReleaseComObject(dsObjectPicker);
                dsObjectPicker = null;
            }
            selectedObjects = null;

            DefaultScope = ADScope.Scope.NoScope;
            AllowedScope = ADScope.AllScopes;
            AllowedObjects = ADScope.AllObjectTypes;
            TargetComputerName = null;
            AllowMultiObjectSelection = true;
            TargetComputerIsDC = false;
        }
        #region InitObjectPickerDialog


        /// <summary>
        /// Calls the DsObjectPicker API to create an instance of an 
        /// object dialog box. 
        /// </summary>
        void InitObjectPickerDialog()
        {
            // Guard against rebuilding while a picker still exists, which would leak the previous
            // COM object.
            if (bInitialized || (dsObjectPicker != null))
            {
                return;
            }

            ADScope.DSOP_SCOPE_INIT_INFO[] ScopeInitInfoArray =
                ADScope.CreateScopeInfos(DefaultScope, AllowedScope, AllowedObjects);

            // IDsObjectPicker::Initialize needs at least one scope, so this is checked before any
            // native memory is allocated.
            if ((ScopeInitInfoArray == null) || (ScopeInitInfoArray.Length == 0))
            {
                throw new Exception("The object picker dialog expects " +
                                    "at least one element in the DSOP_SCOPE_INIT_INFO array");
            }

            if (initInfoWrapper != null)
            {
                initInfoWrapper.Dispose();
            }
            // The wrapper owns the native memory behind InitInfo and must stay alive until the
            // picker is released; Reset and Dispose free it.
            initInfoWrapper = new ADInitInfo();
            // 1. Create the Init Info structure
            ADInitInfo.DSOP_INIT_INFO InitInfo;
            // An empty computer name is passed as null so the picker falls back to the local
            // computer. The attribute order here fixes the read order in GetDataObjects: index 0
            // is the logon name, index 1 the SID.
            if (!initInfoWrapper.CreateInitInfo(
                (string.IsNullOrEmpty(TargetComputerName)) ? null : TargetComputerName,
                ScopeInitInfoArray,
                AllowMultiObjectSelection,
                TargetComputerIsDC,
                new String[] { "sAMAccountName", "objectSid" },
                out InitInfo))
            {
                throw new Exception("Exception occured during memory allocation " +
                                    "for the DSOP_INIT_INFO structure");
            }

            // 2. Instantiate the DsObjectPicker 
            dsObjectPicker = (IDsObjectPicker)new DSObjectPickerRCW();
            // Credentials must be set before Initialize; without a user name the picker runs as
            // the current logon.
            if (!string.IsNullOrEmpty(UserName))
            {
                IDsObjectPickerCredentials mCred = (IDsObjectPickerCredentials)dsObjectPicker;
                mCred.SetCredentials(UserName, Password);
            }
            // 3. Calls the IDsObjectPicker::Initialize method of the DsObjectPicker 
            int hr = dsObjectPicker.Initialize(ref InitInfo);

            // Only invalid arguments and out-of-memory stop initialization; any other failure
            // HRESULT still marks the picker as initialized.
            if (hr < 0)
            {
                if (hr == unchecked((int)HRESULT.E_INVALIDARG))
                {
                    throw new Exception("DirectoryObjectPickerWindow InitObjectPickerDialog. " +
                                        "The contents of one or more of the members of " +
                                        "pInitInfo are invalid.");
                }
                else if (hr == unchecked((int)HRESULT.E_OUTOFMEMORY))
                {
                    throw new Exception("DirectoryObjectPickerWindow InitObjectPickerDialog. " +
                                        "A memory allocation error occurred.");
                }
                // Else ignore other errors
            }

            bInitialized = true;
        }


    #endregion InitObjectPickerDialog
        #region Selections

        /// <summary>
        /// This method returns the selected objects in the IDataObject.
        /// </summary>
        /// <param name="dataObject">COM IDataObject returned by IDsObjectPicker::InvokeDialog.</param>
        private void GetDataObjects(
                        IDataObject dataObject)
        {
            if (dataObject == null)
            {
                return;
            }


            FORMATETC formatEtc = new FORMATETC();
            // The clipboard format ID is registered at run time, so it is looked up by name
            // instead of being a constant.
            formatEtc.cfFormat = (int)DataFormats.GetFormat(CFSTR_DSOP_DS_SELECTION_LIST).Id;
            formatEtc.ptd = IntPtr.Zero;
            formatEtc.dwAspect = (uint)DVASPECT.DVASPECT_CONTENT;
            // -1 asks for all of the data instead of one part.
            formatEtc.lindex = -1;
            formatEtc.tymed = (uint)TYMED.TYMED_HGLOBAL;

            STGMEDIUM medium = new STGMEDIUM();
            medium.tymed = (uint)TYMED.TYMED_HGLOBAL;
            medium.hGlobal = IntPtr.Zero;
            medium.pUnkForRelease = null;

            try
            {
                int hr = dataObject.GetData(ref formatEtc, ref medium);

                // GetData fills medium.hGlobal, and it must be locked before its contents can be
                // read as a DS_SELECTION_LIST.
                IntPtr selectionListPointer = GlobalLock(medium.hGlobal);

                try
                {
                    DS_SELECTION_LIST selectionList =
                        (DS_SELECTION_LIST)Marshal.PtrToStructure(selectionListPointer, typeof(DS_SELECTION_LIST));

                    // Get count of items selected
                    int itemCount = (int)selectionList.cItems;
                    // Zero items leaves selectedObjects null, so SelectedObjects returns null the
                    // same way it does after a cancel.
                    if (itemCount <= 0)
                    {
                        return;
                    }


                    // Initialize item array to specified size
                    selectedObjects = new ADObject[itemCount];

                    IntPtr tempPtr = selectionListPointer;
                    // Move ptr to first item in DS_SELECTION array
                    tempPtr = IntPtr.Add(tempPtr, Marshal.SizeOf(typeof(UInt32)) * 2);

                    // Retrieve the attributes for each selection
                    for (int itemIndex = 0; itemIndex < itemCount; ++itemIndex)
                    {
                        // Get selection and create a DirectoryObjectPickerSelectedObject class
                        DS_SELECTION selection = (DS_SELECTION)
                            Marshal.PtrToStructure(tempPtr, typeof(DS_SELECTION));

                        selectedObjects[itemIndex] = new ADObject(selection);

                        // Attributes are read only when exactly the two requested in
                        // InitObjectPickerDialog came back, so indexes 0 and 1 map to
                        // sAMAccountName and objectSid.
                        if (selectionList.cFetchedAttributes == 2)
                        {
                            try
                            {
                                object[] fetchedAttrs = Marshal.GetObjectsForNativeVariants(
                                                                selection.pvarFetchedAttributes,
                                                                (int)selectionList.cFetchedAttributes);

                                selectedObjects[itemIndex].LogonName = fetchedAttrs[0].ToString();
                                // objectSid comes back as a byte array variant; the cast throws if
                                // it does not, and the catch leaves the object without a LogonName
                                // or SID.
                                selectedObjects[itemIndex].SID = (byte[])fetchedAttrs[1];
                            }
                            catch (Exception)
                            {
                                // Ignore any exceptions that occur during enumeration 
                                // of attributes returned. This information is optional
                            }
                        }

                        // Increment the temp pointer to the next item in the array
                        tempPtr = IntPtr.Add(tempPtr, Marshal.SizeOf(typeof(DS_SELECTION)));
                    }
                }
                finally
                {
                    GlobalUnlock(selectionListPointer);
                    // Under OLE rules a null pUnkForRelease means the caller owns the HGLOBAL.
                    // The handle is cleared, so ReleaseStgMedium in the outer finally frees it no second time.
                    if (medium.pUnkForRelease == null)
                    {
                        GlobalFree(medium.hGlobal);
                        medium.hGlobal = IntPtr.Zero;
                    }
                }
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }
        #endregion Selections

        #region TYMED

        /// <summary>
        /// Specifies which data structure was used in handling a data transfer operation.
        /// </summary>
        [Flags]
        private enum TYMED
        {
            TYMED_HGLOBAL = 1,
            TYMED_FILE = 2,
            TYMED_ISTREAM = 4,
            TYMED_ISTORAGE = 8,
            TYMED_GDI = 16,
            TYMED_MFPICT = 32,
            TYMED_ENHMF = 64,
            TYMED_NULL = 0
        }
        #endregion TYMED

        private enum DVASPECT
        {
            DVASPECT_CONTENT = 1,
            DVASPECT_THUMBNAIL = 2,
            DVASPECT_ICON = 4,
            DVASPECT_DOCPRINT = 8
        }

        /// <summary>
        /// IDsObjectPicker::InvokeDialog and IAddContact::InvokeWizard return codes
        /// </summary>
        private enum HRESULT : uint
        {
            /// <summary>
            /// S_FALSE is positive, so hr &lt; 0 checks treat it as success; RunDialog compares
            /// against S_OK.
            /// </summary>
            S_FALSE = 1,
            S_OK = 0,
            E_INVALIDARG = 0x80070057,
            E_OUTOFMEMORY = 0x8007000E,
            ERROR_CANCELLED = 0x800704C7,
            E_NOTIMPL = 0x80004001,
        }
    }
    #endregion DirectoryObjectPickerWindow
}
