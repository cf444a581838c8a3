using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.User;
using qualelia.User.Forms;
using qualelia.User.Forms.Controls;

namespace qualelia.ClientHost
{
    /// <summary>
    /// The users of the connected HD server for UserManagementControl, over its IHdUserManager.
    /// The AD connection settings are the client's own; AD queries go through qualelia.User's
    /// ADConnection. A user file holds the server's users (DataContract XML, without passwords).
    /// </summary>
    public class HdUserProvider : IUserProvider2
    {
        private readonly IHdUserManager manager;
        private ADConnectionConfig adConfig = new ADConnectionConfig();

        public HdUserProvider(IHdUserManager manager, string serverName)
        {
            this.manager = manager;
            ConnectedServer = serverName;
        }

        /// <summary>Asks the password of a user who logs in; null cancels.</summary>
        public Func<IWin32Window, string, string> AskPassword { get; set; } = PasswordPrompt;

        public string Name => "HD " + ConnectedServer;
        public int ImageIndex => 8;
        public string ConnectedServer { get; }
        public string FileExtension => "hdusers";
        public ServerType ServerType => ServerType.Server;
        public event EventHandler ADConnectionChanged;

        public bool StartEditing(IWin32Window parent) => manager.StartEditUser();
        public void StopEditing() => manager.StopEditUser();
        public bool IsConnected() => manager != null;
        public IUser GetLoggedInUser() => manager.IsActive() ? Wrap(manager.GetCurrentUser()) : null;
        public bool IsLoginAllowed(IWin32Window parent, IUser user) => true;

        public bool LoginUser(IWin32Window parent, string userName)
        {
            string password = AskPassword(parent, userName);
            if (password == null)
                return false;
            if (!manager.VerifyUser(userName, password))
            {
                MessageBox.Show(parent, "Wrong user name or password.", Name, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            manager.LoginUser(new HdUserLoginInfo { UserName = userName, Password = password, Parent = parent }, false);
            return true;
        }

        public void LogoutUser() => manager.LoginUser(new HdUserLoginInfo { UserName = PdaClientUser.AnonymousName }, false);

        public List<IUser> GetUsers() => manager.GetUsers().Where(u => u is PdaClientUser && !(u is PdaClientADUser))
            .OrderBy(u => u).Select(Wrap).ToList();

        public IUser AddUser(string userName, string password)
        {
            if (manager.GetAllUsers().Any(u => !(u is PdaClientADUser) && string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase)))
                throw new Exception("The user " + userName + " exists already.");
            var user = new PdaClientUser(userName);
            manager.AddUser(user, password);
            return Wrap(user);
        }

        public void RemoveUser(IUser user) => manager.RemoveUser(((HdUserRef)user).User);
        public void ChangeUserPassword(IUser user, string newPassword) => manager.EditUserPassword(((HdUserRef)user).User, newPassword);

        public bool IsADSupported() => manager.AllowADUsers;

        public List<IADUser> GetADUsers() => manager.GetUsers().OfType<PdaClientADUser>().Where(u => !(u is PdaClientADFinalUser))
            .OrderBy(u => u.Domain, StringComparer.OrdinalIgnoreCase).ThenBy(u => (HdUser)u).Select(u => (IADUser)Wrap(u)).ToList();

        public IADUser AddADUser(string domain, string name, string sid, bool isGroup) => AddADUser(domain, name, sid, isGroup, null);

        public IADUser2 AddADUser(string domain, string name, string sid, bool isGroup, string displayName)
        {
            var user = new PdaClientADUser(domain, name, sid, isGroup) { DisplayName = displayName };
            manager.AddUser(user, null);
            return (IADUser2)Wrap(user);
        }

        public void UpdateADUserDisplayNames()
        {
            var connection = new ADConnection(adConfig);
            foreach (PdaClientADUser user in manager.GetAllUsers().OfType<PdaClientADUser>().Where(u => !u.IsGroup))
            {
                user.DisplayName = connection.GetDisplayNameForUser(user.Sid);
                manager.EditUser(user);
            }
        }

        public List<string> GetADGroupsForUser(IADUser user) => new ADConnection(adConfig).GetGroupsForUser(user.Sid);

        public IADConnectionConfig GetADConnectionConfig() => manager.AllowADUsers ? adConfig : null;

        public void SetADConnectionConfig(IADConnectionConfig config)
        {
            adConfig = new ADConnectionConfig
            {
                UseConnectedDomain = config.UseConnectedDomain, UseGlobalCatalog = config.UseGlobalCatalog,
                Domain = config.Domain, User = config.User, Password = config.Password
            };
            ADConnectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool TestADConnection(IADConnectionConfig config, out string msg) => new ADConnection(config).TestConnection(out msg);

        /// <summary>No property panes in the client: the rights panes belong to the server's tools.</summary>
        public Control GetControl(string ctrlType) => null;

        public void SaveUsersToFile(IWin32Window parent, string fileName)
        {
            using (var stream = File.Create(fileName))
                new DataContractSerializer(typeof(HdUser[])).WriteObject(stream, manager.GetAllUsers());
        }

        /// <summary>
        /// The file's users replace the server's: missing ones are removed (never the admin), known
        /// ones updated, new ones added with an empty password.
        /// </summary>
        public void LoadUsersFromFile(IWin32Window parent, string fileName)
        {
            HdUser[] loaded;
            using (var stream = File.OpenRead(fileName))
                loaded = (HdUser[])new DataContractSerializer(typeof(HdUser[])).ReadObject(stream);
            HdUser[] current = manager.GetAllUsers();
            foreach (HdUser user in current.Where(u => !(u is PdaClientUser p && p.IsAdmin) && !loaded.Any(l => Same(l, u))))
                manager.RemoveUser(user);
            foreach (HdUser user in loaded)
            {
                if (current.Any(u => Same(u, user)))
                    manager.EditUser(user);
                else
                    manager.AddUser(user, "");
            }
        }

        private static bool Same(HdUser a, HdUser b) => a.GetType() == b.GetType() && string.Equals(a.GetEncodedName(), b.GetEncodedName(), StringComparison.OrdinalIgnoreCase);

        private static IUser Wrap(HdUser user) => user == null ? null : user is PdaClientADUser ad ? new HdADUserRef(ad) : new HdUserRef(user);

        private static string PasswordPrompt(IWin32Window parent, string userName)
        {
            using (var form = new Form { Text = "Log in as " + userName, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
                                         MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, ClientSize = new Size(300, 72) })
            {
                var box = new TextBox { UseSystemPasswordChar = true, Location = new Point(12, 12), Size = new Size(276, 20) };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 40) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 40) };
                form.Controls.AddRange(new Control[] { box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(parent) == DialogResult.OK ? box.Text : null;
            }
        }

        /// <summary>
        /// Shows the user management of the given providers in a dialog.
        /// </summary>
        public static void ShowUserManagement(IWin32Window owner, IEnumerable<IUserProvider> providers)
        {
            using (var form = new Form { Text = "Users", Size = new Size(720, 520), StartPosition = FormStartPosition.CenterParent })
            using (var control = new UserManagementControl { Dock = DockStyle.Fill })
            {
                control.Initialize(providers);
                form.Controls.Add(control);
                form.CancelButton = control.CloseButton;
                control.StartEditing();
                form.ShowDialog(owner);
                control.StopEditing();
            }
        }

        /// <summary>A local user of the HD server as IUser.</summary>
        private class HdUserRef : IUser
        {
            public HdUserRef(HdUser user) { User = user; }
            public HdUser User { get; }
            private PdaClientUser Pda => User as PdaClientUser;
            public virtual string Name => User.UserName;
            public bool IsAdmin => Pda != null && Pda.IsAdmin;
            public bool IsAnonymous => Pda != null && Pda.IsAnonymous;
            public bool HasUserAdministrationRight => IsAdmin || Pda != null && Pda.HasRight(PdaClientUser.ServerFlags.UserAdministration);
            public bool HasChangePasswordRight => IsAdmin || Pda != null && Pda.HasRight(PdaClientUser.ClientFlags.ChangePassword);
            public virtual UserType GetUserType() => IsAdmin ? UserType.Admin : IsAnonymous ? UserType.Anonymous : UserType.Local;
            public int CompareTo(IUser other) => other is HdUserRef o ? User.CompareTo(o.User) : string.Compare(Name, other?.Name);
        }

        /// <summary>A directory user or group of the HD server as IADUser2.</summary>
        private class HdADUserRef : HdUserRef, IADUser2
        {
            public HdADUserRef(PdaClientADUser user) : base(user) { }
            private PdaClientADUser AD => (PdaClientADUser)User;
            public override string Name => AD.Name;
            public string Domain => AD.Domain;
            public string Sid => AD.Sid;
            public bool IsGroup => AD.IsGroup;
            public string DisplayName => AD.DisplayName;
            public override UserType GetUserType() => IsGroup ? UserType.ADGroup : UserType.ADUser;
        }
    }
}
