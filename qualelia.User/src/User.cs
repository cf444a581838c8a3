using System;
using System.Collections.Generic;

namespace qualelia.User
{
    /// <summary>
    /// Flags; Standard covers Local, ADUser and ADGroup, and All is every defined flag.
    /// </summary>
    [Flags]
    public enum UserType
    {
        None = 0,
        Admin = 1,
        Anonymous = 2,
        Local = 4,
        ADUser = 8,
        ADGroup = 16,
        Standard = 4 | 8 | 16,
        All = 1 | 2 | 4 | 8 | 16
    }

    public interface IUser : IComparable<IUser>
    {
        string Name { get;}

        UserType GetUserType();

        /// <summary>
        /// Returns whether this user is an admin, directly or via a member group. Note that this property is computed each time.
        /// </summary>
        bool IsAdmin { get;}
        bool IsAnonymous { get;}
        bool HasUserAdministrationRight { get;}

        bool HasChangePasswordRight { get; }
    }

    public interface IADUser : IUser, IComparable<IUser>
    {
        string Domain { get;}
        string Sid { get;}
        bool IsGroup { get;}
    }

    public interface IADUser2 : IADUser, IUser, IComparable<IUser>
    {
        string DisplayName { get; }
    }

    public interface ILocalUser : IUser, IComparable<IUser>
    {
        List<string> MemberOf { get;}
    }

    public interface IADFinalUser : IADUser, IUser, IComparable<IUser>
    {
        List<string> MemberOf { get;}
    }
}
