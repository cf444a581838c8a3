// Stand-in for the client's user information service (IUserInfoProvider) over the HD server
// stand-in: the HD user is the reader's logged-in user; there is no acquisition server login.
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Client.View;
using qualelia.HD.Common;

namespace qualelia.HdServer.Stub
{
    public class HdUserInfoProvider : IUserInfoProvider
    {
        private readonly HdReader reader;

        public HdUserInfoProvider(HdReader reader)
        {
            this.reader = reader;
            reader.ConnectionChanged += () => OnUserChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler OnUserChanged;

        public List<UserInfo> GetUsers() =>
            reader.UserManager.GetAllUsers().Select(u => new UserInfo(UserType.Hd, u.UserName)).ToList();

        // No acquisition server login: an unnamed client user.
        public UserInfo CurrentUserPda { get; } = new UserInfo(UserType.Pda, "");

        public UserInfo CurrentUserHd
        {
            get
            {
                var user = reader.IsConnected() ? reader.UserManager.GetCurrentUser() : null;
                return user == null ? null : new UserInfo(UserType.Hd, user.UserName);
            }
        }

        public bool IsPdaConnected => false;

        public bool IsHdConnected => reader.IsConnected();

        public string CurrentServerPda => "";

        public string CurrentServerHd => reader.ServerHost;

        /// <summary>
        /// The rights are the HD user's client rights (UserRights uses the same bits).
        /// </summary>
        public bool HasRight(UserRights flag) =>
            reader.IsConnected() && reader.UserManager.GetCurrentUser() is PdaClientUser user && user.HasRight((PdaClientUser.ClientFlags)(int)flag);
    }
}
