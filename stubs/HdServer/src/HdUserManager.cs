// Stand-in for the HD reader library's user manager (IHdUserManager) over the users and passwords of
// the HD server stand-in's data file.
using System;
using System.Linq;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HdServer.Stub
{
    public class HdUserManager : IHdUserManager
    {
        private readonly HdReader reader;
        private bool editing;

        public HdUserManager(HdReader reader)
        {
            this.reader = reader;
        }

        private HdServer Server => reader.Server;

        public bool IsActive() => reader.IsConnected() && Server.CurrentUser != null;

        public HdUserType UserType => Server.CurrentUser?.Type ?? HdUserType.PdaClient;

        public int UserVersion => 1;

        public bool AllowADUsers => false;

        public void LoginUser(HdUserLoginInfo loginInfo, bool saveLoginInfo = true)
        {
            if (!VerifyUser(loginInfo.UserName, loginInfo.Password))
                throw new UnauthorizedAccessException("Unknown user or wrong password: " + loginInfo.UserName);
            lock (Server.SyncRoot)
                Server.CurrentUser = Server.Users.First(u => u.UserName == loginInfo.UserName);
        }

        public bool VerifyUser(string userName, string password)
        {
            lock (Server.SyncRoot)
                return userName != null && Server.Passwords.TryGetValue(userName, out string stored) && stored == (password ?? "");
        }

        public HdUser GetCurrentUser() => Server.CurrentUser;

        public HdUser[] GetUsers() => GetAllUsers();

        public HdUser[] GetAllUsers()
        {
            lock (Server.SyncRoot)
                return Server.Users.ToArray();
        }

        public bool StartEditUser() => editing = IsActive();

        private void CheckEditing()
        {
            if (!editing)
                throw new OperationOrderException(0, "user edit without StartEditUser");
        }

        public void AddUser(HdUser user, string password)
        {
            CheckEditing();
            lock (Server.SyncRoot)
            {
                Server.Users.RemoveAll(u => u.UserName == user.UserName);
                Server.Users.Add(user);
                Server.Passwords[user.UserName] = password ?? "";
            }
        }

        public void EditUser(HdUser user)
        {
            CheckEditing();
            lock (Server.SyncRoot)
            {
                int i = Server.Users.FindIndex(u => u.UserName == user.UserName);
                if (i < 0)
                    throw new ArgumentException("Unknown user " + user.UserName);
                Server.Users[i] = user;
            }
        }

        public void EditUserPassword(HdUser user, string password)
        {
            CheckEditing();
            lock (Server.SyncRoot)
            {
                if (!Server.Passwords.ContainsKey(user.UserName))
                    throw new ArgumentException("Unknown user " + user.UserName);
                Server.Passwords[user.UserName] = password ?? "";
            }
        }

        public void RemoveUser(HdUser user)
        {
            CheckEditing();
            lock (Server.SyncRoot)
            {
                Server.Users.RemoveAll(u => u.UserName == user.UserName);
                Server.Passwords.Remove(user.UserName);
            }
        }

        public void StopEditUser() => editing = false;
    }
}
