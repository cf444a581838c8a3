using System;
using System.Runtime.InteropServices;

namespace qualelia.User.Forms.Controls.ObjectPicker
{
    /// <summary>
    /// Builds the DSOP_INIT_INFO of objsel.h and owns the native memory it points to (scope array,
    /// attribute names) until disposed.
    /// </summary>
    internal class ADInitInfo : IDisposable
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_INIT_INFO
        {
            public uint cbSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzTargetComputer;
            public uint cDsScopeInfos;
            public IntPtr aDsScopeInfos;
            public uint flOptions;
            public uint cAttributesToFetch;
            public IntPtr apwzAttributeNames;
        }

        const uint DSOP_FLAG_MULTISELECT = 0x1;
        const uint DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK = 0x2;

        IntPtr scopes, attributes;
        IntPtr[] attributeNames = new IntPtr[0];

        public bool CreateInitInfo(string targetComputer, ADScope.DSOP_SCOPE_INIT_INFO[] scopeInfos, bool multiSelect, bool targetIsDC,
                                   string[] attributesToFetch, out DSOP_INIT_INFO info)
        {
            info = new DSOP_INIT_INFO();
            try
            {
                Free();
                int scopeSize = Marshal.SizeOf(typeof(ADScope.DSOP_SCOPE_INIT_INFO));
                scopes = Marshal.AllocHGlobal(scopeSize * scopeInfos.Length);
                for (int i = 0; i < scopeInfos.Length; i++)
                    Marshal.StructureToPtr(scopeInfos[i], IntPtr.Add(scopes, i * scopeSize), false);

                attributeNames = new IntPtr[attributesToFetch.Length];
                attributes = Marshal.AllocHGlobal(IntPtr.Size * attributesToFetch.Length);
                for (int i = 0; i < attributesToFetch.Length; i++)
                {
                    attributeNames[i] = Marshal.StringToHGlobalUni(attributesToFetch[i]);
                    Marshal.WriteIntPtr(attributes, i * IntPtr.Size, attributeNames[i]);
                }

                info.cbSize = (uint)Marshal.SizeOf(typeof(DSOP_INIT_INFO));
                info.pwzTargetComputer = targetComputer;
                info.cDsScopeInfos = (uint)scopeInfos.Length;
                info.aDsScopeInfos = scopes;
                info.flOptions = (multiSelect ? DSOP_FLAG_MULTISELECT : 0) | (targetIsDC ? 0 : DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK);
                info.cAttributesToFetch = (uint)attributesToFetch.Length;
                info.apwzAttributeNames = attributes;
                return true;
            }
            catch (OutOfMemoryException)
            {
                Free();
                return false;
            }
        }

        void Free()
        {
            if (scopes != IntPtr.Zero)
            {
                // The strings inside the scope structures were marshalled as copies and go with them.
                Marshal.FreeHGlobal(scopes);
                scopes = IntPtr.Zero;
            }
            foreach (IntPtr name in attributeNames)
                Marshal.FreeHGlobal(name);
            attributeNames = new IntPtr[0];
            if (attributes != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(attributes);
                attributes = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Free();
        }
    }

    /// <summary>
    /// The DsObjectPicker COM class (CLSID_DsObjectPicker of objsel.h).
    /// </summary>
    [ComImport]
    [Guid("17d6ccd8-3b7b-11d2-b9e0-00c04fd8dbf7")]
    internal class DSObjectPickerRCW
    {
    }
}
