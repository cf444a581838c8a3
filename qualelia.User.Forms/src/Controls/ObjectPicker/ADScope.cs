using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace qualelia.User.Forms.Controls.ObjectPicker
{
    /// <summary>
    /// The scopes and object types the object picker offers, turned into the DSOP_SCOPE_INIT_INFO
    /// array of objsel.h.
    /// </summary>
    internal static class ADScope
    {
        /// <summary>
        /// Scopes, as the DSOP_SCOPE_TYPE_* bits of objsel.h.
        /// </summary>
        [Flags]
        public enum Scope : uint
        {
            NoScope = 0,
            TargetComputer = 0x1,
            TargetComputerJoinedDomain = 0x2 | 0x4,
            TargetComputerEnterpriseDomain = 0x8,
            GlobalCatalog = 0x10,
            ExternalDomain = 0x20 | 0x40,
        }

        [Flags]
        public enum ObjectType
        {
            Users = 1,
            Groups = 2,
            BuildInGroups = 4,
        }

        public const Scope AllScopes = Scope.TargetComputer | Scope.TargetComputerJoinedDomain | Scope.TargetComputerEnterpriseDomain
                                       | Scope.GlobalCatalog | Scope.ExternalDomain;

        public const ObjectType AllObjectTypes = ObjectType.Users | ObjectType.Groups | ObjectType.BuildInGroups;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_SCOPE_INIT_INFO
        {
            public uint cbSize;
            public uint flType;
            public uint flScope;
            public uint flBothModes;
            public uint flMixedModeOnly;
            public uint flNativeModeOnly;
            public uint flDownlevel;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzDcName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwzADsPath;
            public int hr;
        }

        const uint DSOP_SCOPE_FLAG_STARTING_SCOPE = 0x1;
        const uint DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP = 0x4;
        const uint DSOP_SCOPE_FLAG_WANT_SID_PATH = 0x10;
        const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS = 0x40;
        const uint DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS = 0x80;
        const uint DSOP_FILTER_USERS = 0x2, DSOP_FILTER_BUILTIN_GROUPS = 0x4, DSOP_FILTER_ALL_GROUPS = 0x3F0;
        const uint DSOP_DOWNLEVEL_FILTER_USERS = 0x80000001, DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS = 0x80000002,
                   DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS = 0x80000004;

        /// <summary>
        /// One entry per allowed scope bit group; the default scope's entry is the starting scope.
        /// </summary>
        public static DSOP_SCOPE_INIT_INFO[] CreateScopeInfos(Scope defaultScope, Scope allowedScope, ObjectType allowedObjects)
        {
            uint uplevel = 0, downlevel = 0, defaultFilter = 0;
            if ((allowedObjects & ObjectType.Users) != 0)
            {
                uplevel |= DSOP_FILTER_USERS;
                downlevel |= DSOP_DOWNLEVEL_FILTER_USERS;
                defaultFilter |= DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS;
            }
            if ((allowedObjects & ObjectType.Groups) != 0)
            {
                uplevel |= DSOP_FILTER_ALL_GROUPS;
                downlevel |= DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS;
                defaultFilter |= DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS;
            }
            if ((allowedObjects & ObjectType.BuildInGroups) != 0)
            {
                uplevel |= DSOP_FILTER_BUILTIN_GROUPS;
                downlevel |= DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS;
            }

            List<DSOP_SCOPE_INIT_INFO> infos = new List<DSOP_SCOPE_INIT_INFO>();
            foreach (Scope scope in new[] { Scope.TargetComputer, Scope.TargetComputerJoinedDomain, Scope.TargetComputerEnterpriseDomain, Scope.GlobalCatalog, Scope.ExternalDomain })
            {
                if ((allowedScope & scope) == 0)
                    continue;
                DSOP_SCOPE_INIT_INFO info = new DSOP_SCOPE_INIT_INFO();
                info.cbSize = (uint)Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO));
                info.flType = (uint)(allowedScope & scope);
                info.flScope = DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP | DSOP_SCOPE_FLAG_WANT_SID_PATH | defaultFilter
                               | ((defaultScope & scope) != 0 ? DSOP_SCOPE_FLAG_STARTING_SCOPE : 0);
                info.flBothModes = uplevel;
                info.flDownlevel = downlevel;
                infos.Add(info);
            }
            return infos.ToArray();
        }
    }
}
