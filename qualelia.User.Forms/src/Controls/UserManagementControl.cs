/*
 * Shows a tree of users for each provider, with a property pane for the selected node, and sends
 * add, delete, load, save, login, logout and password actions to the selected provider. Initialize
 * wraps each provider in a UserProviderRef, which holds that provider's editing permission and its
 * current root node. StartEditing, StopEditing and FillTree enumerate that list, so Initialize
 * must run first. FillTree rebuilds all nodes from the providers and then restores the selection.
 * Each selection change swaps the right-hand pane, saving the old pane's data before loading the
 * new node's data source. UpdateForCurrentUser then sets every button's enabled state, text and
 * tooltip from the selected node, the provider's logged-in user and that user's rights.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using qualelia.Icons.Gui.All;
using qualelia.User.Forms.Controls.ObjectPicker;
using qualelia.User.Forms.Properties;

namespace qualelia.User.Forms.Controls
{
	public class UserManagementControl : UserControl
	{
		/// <summary>
		/// Control-type keys stored in TreeItemData by the node builders below, which pass the same
		/// values as literal strings. A provider root uses the provider's name followed by this
		/// suffix.
		/// </summary>
		public const string ControlProviderRootSuffix = "Root";
		public const string ControlLocalUserRoot = "LocalUserRoot";
		public const string ControlADConnection = "ADConnection";
		public const string ControlADNotSupported = "ADNotSupported";
		public const string ControlUserRights = "UserRights";
		public const string ControlDomain = "Domain";

		/// <summary>
		/// Points the tree and the four action buttons at the image list of a new UserImageList,
		/// replacing the designer list that InitializeComponent assigned. It also tags each AD name
		/// menu item with the ADUserNameMode it selects, so NameMode and miADName_Click can map
		/// between an item and its mode.
		/// </summary>
		public UserManagementControl()
		{
			this.InitializeComponent();
			this.userImgList = new UserImageList();
			ImageList imageList = this.userImgList.ImageList;
			this.tree.ImageList = imageList;
			// FullPath joins node texts with this separator, and SelectNodeWithFullPath splits a
			// saved path on its first character.
			this.tree.PathSeparator = "~";
			this.btAddUser.ImageList = imageList;
			this.btAddUser.ImageIndex = 1;
			this.btDeleteUser.ImageList = imageList;
			this.btDeleteUser.ImageIndex = 2;
			this.btLoad.ImageList = imageList;
			this.btLoad.ImageIndex = 13;
			this.btSave.ImageList = imageList;
			this.btSave.ImageIndex = 14;
			this.miUpdateDisplayNames.Image = Images.Refresh(16);
			// Assigns the field directly, so no tree refill happens here; the matching check mark
			// is set by hand on the next line.
			this.nameMode = ADUserNameMode.LoginName;
			this.miADLoginName.Checked = true;
			this.miADLoginName.Tag = ADUserNameMode.LoginName;
			this.miADDisplayName.Tag = ADUserNameMode.DisplayName;
			this.miADBoth.Tag = ADUserNameMode.Both;
			// NameMode scans these three items and checks the one whose Tag equals the mode.
			this.miADNames = new ToolStripMenuItem[]
			{
				this.miADLoginName,
				this.miADDisplayName,
				this.miADBoth
			};
		}

		/// <summary>
		/// Replaces the provider list. Each wrapper starts with AllowEditing false and no root node
		/// until StartEditing and FillTree run, and the tree is not refilled here. A null sequence
		/// makes the LINQ Select throw.
		/// </summary>
		public void Initialize(IEnumerable<IUserProvider> providers)
		{
			this.userProviders = providers.Select((IUserProvider p) => new UserManagementControl.UserProviderRef(p)).ToList<UserManagementControl.UserProviderRef>();
		}

		/// <summary>
		/// Setting a new mode re-checks the menu items by their Tag. Only when the tree already has
		/// nodes is it rebuilt, so AD user nodes show the new text. Setting the current mode again
		/// does nothing.
		/// </summary>
		public ADUserNameMode NameMode
		{
			get
			{
				return this.nameMode;
			}
			set
			{
				if (this.nameMode == value)
				{
					return;
				}
				this.nameMode = value;
				for (int i = 0; i < this.miADNames.Length; i++)
				{
					this.miADNames[i].Checked = (this.nameMode == (ADUserNameMode)this.miADNames[i].Tag);
				}
				if (this.tree.Nodes.Count > 0)
				{
					this.FillTree();
				}
			}
		}

		/// <summary>
		/// The same list the tree and the action buttons draw their images from.
		/// </summary>
		public ImageList ImageList
		{
			get
			{
				return this.userImgList.ImageList;
			}
		}

		/// <summary>
		/// Disposes the UserImageList created in the constructor as well as the designer
		/// components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IContainer container = this.components;
				if (container != null)
				{
					container.Dispose();
				}
				this.userImgList.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Asks each provider to begin editing, passing this control, and stores the answer as that
		/// provider's AllowEditing. The tree is then rebuilt so root texts and button states
		/// reflect the answers. A call while already editing is ignored.
		/// </summary>
		public void StartEditing()
		{
			if (this.bIsEditing)
			{
				return;
			}
			this.bIsEditing = true;
			foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
			{
				userProviderRef.AllowEditing = userProviderRef.Provider.StartEditing(this);
			}
			this.FillTree();
		}

		/// <summary>
		/// Saves the open pane before anything else, because FillTree replaces the selection and
		/// with it the pane. Only providers that accepted editing get StopEditing, but every flag
		/// is cleared. A call while not editing is ignored.
		/// </summary>
		public void StopEditing()
		{
			if (!this.bIsEditing)
			{
				return;
			}
			this.bIsEditing = false;
			IUserPropertyPane currentPane = this.CurrentPane;
			if (currentPane != null)
			{
				currentPane.SaveDataSource();
			}
			foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
			{
				if (userProviderRef.AllowEditing)
				{
					userProviderRef.Provider.StopEditing();
				}
				userProviderRef.AllowEditing = false;
			}
			this.FillTree();
		}

		/// <summary>
		/// The right panel holds at most the control added by tree_AfterSelect. It yields null when
		/// the panel is empty or that control does not implement IUserPropertyPane.
		/// </summary>
		private IUserPropertyPane CurrentPane
		{
			get
			{
				if (this.splitContainer.Panel2.Controls.Count <= 0)
				{
					return null;
				}
				return (this.splitContainer.Panel2.Controls[0] as IUserPropertyPane);
			}
		}

		/// <summary>
		/// Null when nothing is selected or the selected node has no TreeItemData, such as the
		/// not-connected error node.
		/// </summary>
		public IUserProvider CurrentProvider
		{
			get
			{
				TreeItemData treeItemData = this.tree.SelectedNode == null ? null : (this.tree.SelectedNode.Tag as TreeItemData);
				if (treeItemData == null)
				{
					return null;
				}
				return treeItemData.Provider;
			}
		}

		/// <summary>
		/// Finds the wrapper holding the same provider instance as the selection, for reading its
		/// AllowEditing and RootNode.
		/// </summary>
		private UserManagementControl.UserProviderRef CurrentProviderRef
		{
			get
			{
				IUserProvider prov = this.CurrentProvider;
				return this.userProviders.FirstOrDefault((UserManagementControl.UserProviderRef p) => p.Provider == prov);
			}
		}

		/// <summary>
		/// Unspecified when nothing is selected or the node has no TreeItemData.
		/// </summary>
		public UserContext CurrentContext
		{
			get
			{
				TreeItemData treeItemData = this.tree.SelectedNode == null ? null : (this.tree.SelectedNode.Tag as TreeItemData);
				if (treeItemData == null)
				{
					return UserContext.Unspecified;
				}
				return treeItemData.Context;
			}
		}

		/// <summary>
		/// Non-null only when the selected node's DataSource is an IUser, as on local and AD user
		/// nodes. Domain nodes carry a string and the AD users node carries its config, so they
		/// give null.
		/// </summary>
		public IUser CurrentUser
		{
			get
			{
				TreeItemData treeItemData = this.tree.SelectedNode == null ? null : (this.tree.SelectedNode.Tag as TreeItemData);
				return ((treeItemData != null) ? treeItemData.DataSource : null) as IUser;
			}
		}

		/// <summary>
		/// Raised by FillTree after the tree is cleared and before provider roots are added. Nodes
		/// a handler adds through AddNode therefore come before the providers.
		/// </summary>
		public event EventHandler BeforeFillingTree;

		/// <summary>
		/// Raised after all provider roots are added, so nodes added here follow them.
		/// </summary>
		public event EventHandler AfterFillingTree;

		/// <summary>
		/// Appends a top-level node carrying the given TreeItemData values. Such nodes are not
		/// tracked in userProviders, and the next FillTree clears them unless an event handler adds
		/// them again.
		/// </summary>
		public Node AddNode(string text, int imageIndex, IUserProvider provider, object dataSource, UserContext context, string ctrlType)
		{
			Node node = new Node(text, imageIndex);
			node.Tag = new TreeItemData(provider, dataSource, context, ctrlType);
			this.tree.Nodes.Add(node);
			return node;
		}

		/// <summary>
		/// Rebuilds the whole tree, then tries to keep the selection in order: first by the same
		/// path of node texts, then by the same user name under the previously selected provider,
		/// then by the first top-level user node, and finally by the first top-level node. Example:
		/// after StartEditing the root text loses or gains its read-only marker, so the saved path
		/// no longer resolves, but GetUserNode still finds "bob" under the rebuilt root.
		/// </summary>
		private void FillTree()
		{
			// Captured before Clear, because clearing drops the selection and these values with
			// it.
			string fullPath = (this.tree.SelectedNode == null) ? null : this.tree.SelectedNode.FullPath;
			IUser currentUser = this.CurrentUser;
			UserManagementControl.UserProviderRef currentProviderRef = this.CurrentProviderRef;
			this.tree.Nodes.Clear();
			foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
			{
				// Clears every root reference so no wrapper points at a removed node while the
				// event handlers run.
				userProviderRef.RootNode = null;
			}
			EventHandler beforeFillingTree = this.BeforeFillingTree;
			if (beforeFillingTree != null)
			{
				beforeFillingTree(this, EventArgs.Empty);
			}
			foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
			{
				userProviderRef.RootNode = this.CreateNodesForProvider(userProviderRef);
				this.tree.Nodes.Add(userProviderRef.RootNode);
			}
			EventHandler afterFillingTree = this.AfterFillingTree;
			if (afterFillingTree != null)
			{
				afterFillingTree(this, EventArgs.Empty);
			}
			// SelectNodeWithFullPath accepts only a node whose Visible is true.
			this.tree.ExpandAll();
			this.SelectNodeWithFullPath(fullPath);
			if (this.tree.SelectedNode == null)
			{
				if (currentUser != null)
				{
					// The wrapper object survives the rebuild, so its RootNode now refers to the
					// root just created for that provider.
					Node rootNode = (currentProviderRef == null) ? null : currentProviderRef.RootNode;
					if (rootNode != null)
					{
						Node userNode = this.GetUserNode(currentUser, rootNode.Nodes);
						if (userNode != null)
						{
							this.tree.SelectedNode = userNode;
							return;
						}
					}
				}
				// Only top-level nodes are checked here, not the users nested inside provider
				// roots.
				this.tree.SelectedNode = this.GetFirstUserNode(this.tree.Nodes);
				if (this.tree.SelectedNode == null && this.tree.Nodes.Count > 0)
				{
					this.tree.SelectedNode = this.tree.Nodes[0];
				}
			}
		}

		/// <summary>
		/// Returns the first node in this collection whose data source is an IUser, without
		/// descending into children.
		/// </summary>
		private Node GetFirstUserNode(NodeCollection nodes)
		{
			foreach (Node node in nodes)
			{
				TreeItemData treeItemData = node.Tag as TreeItemData;
				if (treeItemData != null && treeItemData.DataSource is IUser)
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first search that matches by Name with case-sensitive equality, not by reference,
		/// so a user object read before the rebuild still finds its new node. When two users share
		/// a name, the first in tree order wins.
		/// </summary>
		private Node GetUserNode(IUser user, NodeCollection nodes)
		{
			foreach (Node node in nodes)
			{
				TreeItemData treeItemData = node.Tag as TreeItemData;
				IUser nodeUser = ((treeItemData == null) ? null : treeItemData.DataSource) as IUser;
				if (nodeUser != null && nodeUser.Name == user.Name)
				{
					return node;
				}
				if (node.Nodes.Count > 0)
				{
					Node userNode = this.GetUserNode(user, node.Nodes);
					if (userNode != null)
					{
						return userNode;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Builds one provider subtree: the root, with Local Users as child 0 and AD Users as child
		/// 1, and AD users grouped under domain nodes. AddLocalUser and InsertADUserNode rely on
		/// these child positions. A disconnected provider gets only an error child, so those
		/// positions do not exist for it.
		/// </summary>
		private Node CreateNodesForProvider(UserManagementControl.UserProviderRef prov)
		{
			IUserProvider provider = prov.Provider;
			Node node = new Node(provider.Name, provider.ImageIndex);
			// The root's data source is the provider itself, and its control type is the provider
			// name plus ControlProviderRootSuffix.
			node.Tag = new TreeItemData(provider, provider, UserContext.Root, provider.Name + "Root");
			if (!provider.IsConnected())
			{
				node.Nodes.Add(new Node(Resources.UM_Error_NotConnected, 10));
				return node;
			}
			if (!prov.AllowEditing)
			{
				// The read-only marker becomes part of the root text, so any saved FullPath
				// through this root changes with the editing state.
				node.Text = node.Text + " (" + Resources.UM_ReadOnly + ")";
			}
			Node localUsersNode = new Node(Resources.Node_LocalUsers, 12);
			localUsersNode.Tag = new TreeItemData(provider, null, UserContext.LocalUser, "LocalUserRoot");
			node.Nodes.Add(localUsersNode);
			List<IUser> users = provider.GetUsers();
			if (users != null)
			{
				foreach (IUser user in users)
				{
					localUsersNode.Nodes.Add(this.CreateLocalUserNode(user, provider));
				}
			}
			IADConnectionConfig adconnectionConfig = provider.GetADConnectionConfig();
			Node adUsersNode = new Node(Resources.Node_ADUsers, 11);
			// Without an AD config the node is still shown, but it carries the not-supported
			// control type and a null data source.
			adUsersNode.Tag = new TreeItemData(provider, adconnectionConfig, UserContext.ADUser, (adconnectionConfig != null) ? "ADConnection" : "ADNotSupported");
			node.Nodes.Add(adUsersNode);
			List<IADUser> adusers = provider.GetADUsers();
			if (adusers != null)
			{
				Node domainNode = null;
				string lastDomain = null;
				foreach (IADUser iaduser in adusers)
				{
					// A domain lookup happens only when the domain differs, ignoring case, from
					// the previous user's. Example: for users in domains A, a, B, A, the first
					// user creates node A and the second reuses it with no lookup. The third
					// creates B, and the fourth finds the existing A by text instead of making a
					// duplicate.
					if (string.Compare(iaduser.Domain, lastDomain, true) != 0)
					{
						lastDomain = iaduser.Domain;
						domainNode = adUsersNode.Nodes.Cast<Node>().FirstOrDefault((Node n) => string.Compare(n.Text, iaduser.Domain, true) == 0);
						if (domainNode == null)
						{
							domainNode = this.CreateDomainNode(iaduser.Domain, provider);
							adUsersNode.Nodes.Add(domainNode);
						}
					}
					domainNode.Nodes.Add(this.CreateADUserNode(iaduser, provider));
				}
			}
			return node;
		}

		/// <summary>
		/// Admins get a different image index. Both kinds of user node carry the UserRights control
		/// type with the user as data source.
		/// </summary>
		private Node CreateLocalUserNode(IUser user, IUserProvider provider)
		{
			int imageIndex = user.IsAdmin ? 3 : 0;
			return new Node(user.Name, imageIndex)
			{
				Tag = new TreeItemData(provider, user, UserContext.LocalUser, "UserRights")
			};
		}

		private Node CreateDomainNode(string domain, IUserProvider provider)
		{
			return new Node(domain, 15)
			{
				Tag = new TreeItemData(provider, domain, UserContext.ADUser, "Domain")
			};
		}

		/// <summary>
		/// The node text depends on NameMode. A display name is used only for a non-group user that
		/// implements IADUser2 and has a non-empty DisplayName. Example with Name "jdoe" and
		/// DisplayName "John Doe": LoginName shows "jdoe" with tooltip "John Doe", DisplayName
		/// shows "John Doe" with tooltip "jdoe", and Both shows "jdoe (John Doe)" with tooltip
		/// "jdoe". Without a display name every mode shows "jdoe" and no tooltip is set.
		/// </summary>
		private Node CreateADUserNode(IADUser user, IUserProvider provider)
		{
			int imageIndex = user.IsGroup ? 7 : 4;
			IADUser2 iaduser = user.IsGroup ? null : user as IADUser2;
			string displayName = (iaduser != null && !string.IsNullOrEmpty(iaduser.DisplayName)) ? iaduser.DisplayName : null;
			string nodeText;
			switch (this.NameMode)
			{
			case ADUserNameMode.LoginName:
				nodeText = user.Name;
				break;
			case ADUserNameMode.DisplayName:
				nodeText = (displayName ?? user.Name);
				break;
			case ADUserNameMode.Both:
				nodeText = ((displayName == null) ? user.Name : (user.Name + " (" + displayName + ")"));
				break;
			default:
				nodeText = user.Name;
				break;
			}
			Node node = new Node(nodeText, imageIndex);
			node.Tag = new TreeItemData(provider, user, UserContext.ADUser, "UserRights");
			if (displayName != null)
			{
				if (this.NameMode != ADUserNameMode.LoginName)
				{
					node.Tooltip = user.Name;
				}
				else
				{
					node.Tooltip = displayName;
				}
			}
			return node;
		}

		/// <summary>
		/// Returns the provider's current root, or null when the provider is not in the list or has
		/// no root yet.
		/// </summary>
		private Node GetRootNodeForProvider(IUserProvider provider)
		{
			UserManagementControl.UserProviderRef userProviderRef = this.userProviders.FirstOrDefault((UserManagementControl.UserProviderRef p) => p.Provider == provider);
			if (userProviderRef == null)
			{
				return null;
			}
			return userProviderRef.RootNode;
		}

		/// <summary>
		/// Returns true only when the whole path resolves to a visible node, which is then
		/// selected; selecting raises tree_AfterSelect.
		/// </summary>
		private bool SelectNodeWithFullPath(string fullPath)
		{
			if (fullPath == null)
			{
				return false;
			}
			string[] parts = fullPath.Split(new char[]
			{
				this.tree.PathSeparator[0]
			});
			Node node = this.FindNodeWithText(parts, 0, this.tree.Nodes);
			if (node == null || !node.Visible)
			{
				return false;
			}
			this.tree.SelectedNode = node;
			return true;
		}

		/// <summary>
		/// Matches one path segment per level by exact, case-sensitive text. When several siblings
		/// share a text, it tries each in turn and falls back to the next if the deeper segments
		/// fail. Example: parts [P, Local Users, bob] match root P, then its child Local Users,
		/// then bob as the last segment, which is returned.
		/// </summary>
		private Node FindNodeWithText(string[] parts, int partIndex, NodeCollection nodes)
		{
			string text = parts[partIndex];
			foreach (Node node in nodes)
			{
				if (node.Text == text)
				{
					if (partIndex == parts.Length - 1)
					{
						return node;
					}
					Node match = this.FindNodeWithText(parts, partIndex + 1, node.Nodes);
					if (match != null)
					{
						return match;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Swaps the property pane. The old pane saves its data before the new control is created
		/// and loaded, and the new control is added before the old one is removed. A node without
		/// TreeItemData leaves the panel empty. Button states are recomputed afterwards for the new
		/// selection.
		/// </summary>
		private void tree_AfterSelect(TreeControl tc, NodeEventArgs e)
		{
			Control oldControl = null;
			if (this.splitContainer.Panel2.Controls.Count > 0)
			{
				oldControl = this.splitContainer.Panel2.Controls[0];
			}
			IUserPropertyPane oldPane = oldControl as IUserPropertyPane;
			if (oldPane != null)
			{
				oldPane.SaveDataSource();
			}
			TreeItemData treeItemData = (e.Node == null) ? null : (e.Node.Tag as TreeItemData);
			Control newControl = (treeItemData == null) ? null : treeItemData.CreateControl();
			IUserPropertyPane newPane = newControl as IUserPropertyPane;
			if (newPane != null)
			{
				newPane.LoadDataSource(treeItemData.DataSource);
			}
			// If CreateControl returns the instance already shown, it stays in place after being
			// reloaded with the new data source.
			if (newControl != oldControl)
			{
				if (newControl != null)
				{
					newControl.Dock = DockStyle.Fill;
					this.splitContainer.Panel2.Controls.Add(newControl);
				}
				if (oldControl != null)
				{
					this.splitContainer.Panel2.Controls.Remove(oldControl);
				}
			}
			this.UpdateForCurrentUser();
		}

		/// <summary>
		/// Recomputes every button's state from the selected node and the logged-in user. Editing
		/// needs both AllowEditing from StartEditing and a logged-in user.
		/// </summary>
		private void UpdateForCurrentUser()
		{
			// Every flag starts at its most restrictive value and is widened only when a provider
			// is selected.
			bool changePasswordEnabled = false;
			bool addEnabled = false;
			bool loadSaveEnabled = false;
			bool deleteEnabled = false;
			bool loginEnabled = false;
			bool isADContext = false;
			bool readOnly = true;
			bool logoutEnabled = false;
			UserManagementControl.UserProviderRef currentProviderRef = this.CurrentProviderRef;
			UserContext currentContext = this.CurrentContext;
			isADContext = (currentContext == UserContext.ADUser);
			string providerName = (currentProviderRef == null) ? null : currentProviderRef.Provider.Name;
			ServerType serverType = ServerType.Unspecified;
			if (currentProviderRef != null)
			{
				IUserProvider provider = currentProviderRef.Provider;
				IUser loggedInUser = provider.GetLoggedInUser();
				IUser currentUser = this.CurrentUser;
				bool adSupported = provider.IsADSupported();
				logoutEnabled = (loggedInUser != null && provider.IsConnected());
				if (isADContext)
				{
					this.btLogin.Text = Resources.UM_LoginAsDomainUser;
					// In AD context, login is offered when nobody is logged in or the provider
					// supports AD.
					loginEnabled = (loggedInUser == null || adSupported);
				}
				else
				{
					// With no user selected, the caption uses the literal "admin" in the
					// UM_LoginAs format.
					string arg = (currentUser != null) ? currentUser.Name : "admin";
					this.btLogin.Text = string.Format(Resources.UM_LoginAs, arg);
					loginEnabled = (loggedInUser == null || (currentUser != null && !currentUser.IsAnonymous));
				}
				if (currentProviderRef.AllowEditing && loggedInUser != null)
				{
					// A user with the administration right gets the full set of actions. Otherwise
					// the logged-in user can at most change their own password, matched by name,
					// and only on a non-AD node.
					if (loggedInUser.HasUserAdministrationRight)
					{
						changePasswordEnabled = (!isADContext && currentUser != null && !currentUser.IsAnonymous);
						deleteEnabled = (currentUser != null && !currentUser.IsAdmin && !currentUser.IsAnonymous);
						if (currentContext == UserContext.LocalUser)
						{
							addEnabled = true;
						}
						else if (currentContext == UserContext.ADUser)
						{
							addEnabled = adSupported;
						}
						// Relies on the enum's numeric order: any context above Unspecified
						// enables load and save.
						loadSaveEnabled = (currentContext > UserContext.Unspecified);
						readOnly = false;
					}
					else
					{
						changePasswordEnabled = (!isADContext && loggedInUser.Name == ((currentUser != null) ? currentUser.Name : null) && loggedInUser.HasChangePasswordRight);
					}
				}
				serverType = provider.ServerType;
			}
			// In AD context the add and delete buttons switch to other image indices.
			this.btAddUser.ImageIndex = (isADContext ? 5 : 1);
			this.btDeleteUser.ImageIndex = (isADContext ? 6 : 2);
			this.btAddUser.Enabled = addEnabled;
			this.btSave.Enabled = loadSaveEnabled;
			this.btLoad.Enabled = loadSaveEnabled;
			this.btLogin.Enabled = loginEnabled;
			this.btChangePwd.Enabled = changePasswordEnabled;
			this.btDeleteUser.Enabled = deleteEnabled;
			IUserPropertyPane currentPane = this.CurrentPane;
			if (currentPane != null)
			{
				currentPane.SetReadOnly(readOnly);
			}
			if (string.IsNullOrEmpty(providerName))
			{
				this.toolTip1.SetToolTip(this.btAddUser, "");
				this.toolTip1.SetToolTip(this.btDeleteUser, "");
				this.toolTip1.SetToolTip(this.btLoad, "");
				this.toolTip1.SetToolTip(this.btSave, "");
			}
			else
			{
				this.toolTip1.SetToolTip(this.btAddUser, string.Format(Resources.UM_Tooltip_AddUser, providerName));
				this.toolTip1.SetToolTip(this.btDeleteUser, string.Format(Resources.UM_Tooltip_RemoveUser, providerName));
				this.toolTip1.SetToolTip(this.btLoad, string.Format(Resources.UM_Tooltip_LoadUsers, providerName));
				this.toolTip1.SetToolTip(this.btSave, string.Format(Resources.UM_Tooltip_SaveUsers, providerName));
			}
			// A node with a provider but Unspecified context turns the logout button into the
			// multi-server command. It is enabled if any connected provider has a logged-in user,
			// and the single-server caption below is skipped.
			if (this.CurrentContext == UserContext.Unspecified && this.CurrentProvider != null)
			{
				this.btLogout.Text = Resources.LogOutCurrentServers;
				this.btLogout.Enabled = false;
				foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
				{
					IUserProvider provider = userProviderRef.Provider;
					if (provider != null && provider.IsConnected() && provider.GetLoggedInUser() != null)
					{
						this.btLogout.Enabled = true;
					}
				}
				return;
			}
			this.btLogout.Enabled = logoutEnabled;
			// When no server type is known yet and the selection has no provider, the parent
			// node's provider supplies the type shown in the logout caption.
			if (serverType == ServerType.Unspecified)
			{
				if (this.CurrentProvider == null)
				{
					TreeItemData treeItemData = (this.tree.SelectedNode == null || this.tree.SelectedNode.Parent == null) ? null : (this.tree.SelectedNode.Parent.Tag as TreeItemData);
					if (treeItemData != null)
					{
						serverType = treeItemData.Provider.ServerType;
					}
				}
				else
				{
					serverType = this.CurrentProvider.ServerType;
				}
			}
			this.btLogout.Text = string.Format(Resources.LogOutFromServer, serverType);
		}

		/// <summary>
		/// Saves the pane first so pending edits are kept before the new node takes the selection.
		/// The context flags choose the path: LocalUser is tested first, so a context carrying both
		/// flags takes the local path. Provider errors are shown with the add button's tooltip as
		/// the title.
		/// </summary>
		private void btAddUser_Click(object sender, EventArgs e)
		{
			IUserPropertyPane currentPane = this.CurrentPane;
			if (currentPane != null)
			{
				currentPane.SaveDataSource();
			}
			UserManagementControl.UserProviderRef currentProviderRef = this.CurrentProviderRef;
			if (currentProviderRef == null)
			{
				return;
			}
			try
			{
				UserContext currentContext = this.CurrentContext;
				if (currentContext.HasFlag(UserContext.LocalUser))
				{
					this.AddLocalUser(currentProviderRef.Provider, currentProviderRef.RootNode);
				}
				else if (currentContext.HasFlag(UserContext.ADUser))
				{
					this.AddADUser(currentProviderRef.Provider, currentProviderRef.RootNode);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.toolTip1.GetToolTip(this.btAddUser), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// After the provider creates the user, inserts its node at the sorted position under Local
		/// Users and selects it. BinarySearch uses the default comparer for IUser and returns the
		/// bitwise complement of the insertion point, which the leading ~ turns back. Example: for
		/// existing users [ann, carl] and new user bob, BinarySearch returns ~1, so the index is 1.
		/// Cancelling the dialog adds nothing.
		/// </summary>
		private void AddLocalUser(IUserProvider provider, Node providerNode)
		{
			string userName;
			string password;
			using (AddUserForm addUserForm = new AddUserForm())
			{
				if (addUserForm.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				userName = addUserForm.UserName;
				password = addUserForm.Password;
			}
			IUser user = provider.AddUser(userName, password);
			Node node = this.CreateLocalUserNode(user, provider);
			// The local users node is the root's first child, as CreateNodesForProvider builds it.
			Node localUsersNode = providerNode.Nodes[0];
			int index = ~localUsersNode.Nodes.Cast<Node>().Select((Node n) => ((n.Tag as TreeItemData) == null) ? null : (n.Tag as TreeItemData).DataSource as IUser).ToList<IUser>().BinarySearch(user);
			localUsersNode.Nodes.Insert(index, node);
			this.tree.SelectedNode = node;
		}

		/// <summary>
		/// Sets up the directory object picker from the provider's AD config. The global catalog
		/// scope is offered only when the config allows it. Unless the connected domain is used,
		/// the picker targets the config's domain controller with the config's credentials. Each
		/// picked object is added to the provider and inserted into the tree, and the last one
		/// added is selected.
		/// </summary>
		private void AddADUser(IUserProvider provider, Node providerNode)
		{
			IADConnectionConfig iadconnectionConfig = provider.GetADConnectionConfig();
			if (iadconnectionConfig == null)
			{
				return;
			}
			using (DirectoryObjectPickerWindow directoryObjectPickerWindow = new DirectoryObjectPickerWindow())
			{
				if (iadconnectionConfig.UseGlobalCatalog)
				{
					directoryObjectPickerWindow.AllowedScope = (ADScope.Scope.TargetComputerJoinedDomain | ADScope.Scope.TargetComputerEnterpriseDomain | ADScope.Scope.GlobalCatalog);
					directoryObjectPickerWindow.DefaultScope = ADScope.Scope.GlobalCatalog;
				}
				else
				{
					directoryObjectPickerWindow.AllowedScope = (ADScope.Scope.TargetComputerJoinedDomain | ADScope.Scope.TargetComputerEnterpriseDomain);
					directoryObjectPickerWindow.DefaultScope = ADScope.Scope.TargetComputerJoinedDomain;
				}
				directoryObjectPickerWindow.AllowedObjects = (ADScope.ObjectType.Users | ADScope.ObjectType.Groups);
				directoryObjectPickerWindow.AllowMultiObjectSelection = true;
				if (!iadconnectionConfig.UseConnectedDomain)
				{
					directoryObjectPickerWindow.TargetComputerName = ADHelper.GetDomainController(iadconnectionConfig);
					directoryObjectPickerWindow.TargetComputerIsDC = false;
					directoryObjectPickerWindow.UserName = iadconnectionConfig.User;
					directoryObjectPickerWindow.Password = iadconnectionConfig.Password;
				}
				if (directoryObjectPickerWindow.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				Node node = null;
				foreach (ADObject adobject in directoryObjectPickerWindow.SelectedObjects)
				{
					// Parses the picker's binary SID from offset 0 so it can be passed on in its
					// standard string form.
					SecurityIdentifier securityIdentifier = new SecurityIdentifier(adobject.SID, 0);
					// An object counts as a group when its class name contains "group", ignoring
					// case.
					bool isGroup = adobject.Class.ToLower().Contains("group");
					IADUser iaduser;
					// Groups always use the basic AddADUser. Users go through IUserProvider2 when
					// the provider implements it, so the picked object's name is passed as well.
					IUserProvider2 userProvider2 = isGroup ? null : provider as IUserProvider2;
					if (userProvider2 != null)
					{
						iaduser = userProvider2.AddADUser(adobject.Domain, adobject.LogonName, securityIdentifier.ToString(), isGroup, adobject.Name);
					}
					else
					{
						iaduser = provider.AddADUser(adobject.Domain, adobject.LogonName, securityIdentifier.ToString(), isGroup);
					}
					node = this.CreateADUserNode(iaduser, provider);
					this.InsertADUserNode(iaduser, node, provider, providerNode);
				}
				this.tree.SelectedNode = node;
			}
		}

		/// <summary>
		/// Places the node under its domain within AD Users, the root's second child. If the domain
		/// already exists (matched ignoring case), the user goes at its sorted position by the
		/// IUser default comparer. Otherwise a new domain node is inserted at its sorted position
		/// by text, using the default string comparer, and the user becomes its only child.
		/// Example: for domains [alpha, gamma], a new domain beta gets index 1.
		/// </summary>
		private void InsertADUserNode(IADUser newUser, Node userNode, IUserProvider provider, Node providerNode)
		{
			Node adUsersNode = providerNode.Nodes[1];
			Node domainNode = adUsersNode.Nodes.Cast<Node>().FirstOrDefault((Node n) => string.Compare(n.Text, newUser.Domain, true) == 0);
			if (domainNode != null)
			{
				int index = ~domainNode.Nodes.Cast<Node>().Select((Node n) => ((n.Tag as TreeItemData) == null) ? null : (n.Tag as TreeItemData).DataSource as IUser).ToList<IUser>().BinarySearch(newUser);
				domainNode.Nodes.Insert(index, userNode);
				return;
			}
			domainNode = this.CreateDomainNode(newUser.Domain, provider);
			int domainIndex = ~adUsersNode.Nodes.Cast<Node>().Select((Node n) => n.Text).ToList<string>().BinarySearch(newUser.Domain);
			adUsersNode.Nodes.Insert(domainIndex, domainNode);
			domainNode.Nodes.Add(userNode);
		}

		/// <summary>
		/// Refuses to delete an admin, or the user currently logged in to the provider as compared
		/// by CompareTo. Otherwise it asks for confirmation, defaulting to No. The node is removed
		/// only after the provider call succeeds, and an AD domain node left with no children is
		/// removed too.
		/// </summary>
		private void btDeleteUser_Click(object sender, EventArgs e)
		{
			IUserPropertyPane currentPane = this.CurrentPane;
			if (currentPane != null)
			{
				currentPane.SaveDataSource();
			}
			IUser currentUser = this.CurrentUser;
			if (currentUser == null)
			{
				return;
			}
			if (currentUser.IsAdmin)
			{
				MessageBox.Show(this, string.Format(Resources.UM_CannotDeleteAdmin, currentUser.Name), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			IUser loggedInUser = this.CurrentProvider.GetLoggedInUser();
			if (loggedInUser != null && loggedInUser.CompareTo(currentUser) == 0)
			{
				MessageBox.Show(this, string.Format(Resources.UM_CannotDeleteLoggedInUser, currentUser.Name), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			if (MessageBox.Show(this, string.Format(Resources.UM_WarningDeleteUser, currentUser.Name), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				this.CurrentProvider.RemoveUser(currentUser);
				Node parent = this.tree.SelectedNode.Parent;
				this.tree.SelectedNode.Remove();
				if (currentUser is IADUser && parent.Nodes.Count == 0)
				{
					parent.Remove();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.toolTip1.GetToolTip(this.btDeleteUser), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// A provider whose FileExtension is null does not take part, and the click does nothing.
		/// After a confirmation that defaults to No, the provider loads the file and the tree is
		/// rebuilt so it shows the loaded users.
		/// </summary>
		private void btLoad_Click(object sender, EventArgs e)
		{
			IUserProvider currentProvider = this.CurrentProvider;
			if (currentProvider == null)
			{
				return;
			}
			if (currentProvider.FileExtension == null)
			{
				return;
			}
			string fileName;
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Title = this.toolTip1.GetToolTip(this.btLoad);
				openFileDialog.DefaultExt = currentProvider.FileExtension;
				openFileDialog.Filter = string.Format(Resources.UM_UserFile_Filter, currentProvider.Name, currentProvider.FileExtension);
				openFileDialog.Multiselect = false;
				openFileDialog.CheckFileExists = true;
				if (openFileDialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				fileName = openFileDialog.FileName;
			}
			if (MessageBox.Show(this, string.Format(Resources.UM_WarningLoadUsers, fileName), this.toolTip1.GetToolTip(this.btLoad), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				using (new WaitCursor())
				{
					currentProvider.LoadUsersFromFile(this, fileName);
				}
				this.FillTree();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.toolTip1.GetToolTip(this.btLoad), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Saves the pane first so pending edits reach the provider before it writes. The suggested
		/// file name is the connected server plus the extension; for example, server "srv01" with
		/// extension "usr" gives "srv01.usr".
		/// </summary>
		private void btSave_Click(object sender, EventArgs e)
		{
			IUserPropertyPane currentPane = this.CurrentPane;
			if (currentPane != null)
			{
				currentPane.SaveDataSource();
			}
			IUserProvider currentProvider = this.CurrentProvider;
			if (currentProvider == null)
			{
				return;
			}
			if (currentProvider.FileExtension == null)
			{
				return;
			}
			string fileName;
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Title = this.toolTip1.GetToolTip(this.btSave);
				saveFileDialog.DefaultExt = currentProvider.FileExtension;
				saveFileDialog.Filter = string.Format(Resources.UM_UserFile_Filter, currentProvider.Name, currentProvider.FileExtension);
				saveFileDialog.OverwritePrompt = true;
				saveFileDialog.FileName = currentProvider.ConnectedServer + "." + currentProvider.FileExtension;
				if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				fileName = saveFileDialog.FileName;
			}
			try
			{
				using (new WaitCursor())
				{
					currentProvider.SaveUsersToFile(this, fileName);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.toolTip1.GetToolTip(this.btSave), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Builds the suggested login name from the selection: an AD user gives "DOMAIN\name", an
		/// AD group or a domain node gives "DOMAIN\", a local user gives its name, and anything
		/// else gives an empty string. The provider may refuse login for the selected user first.
		/// Buttons are refreshed only when LoginUser reports success.
		/// </summary>
		private void btLogin_Click(object sender, EventArgs e)
		{
			IUserPropertyPane currentPane = this.CurrentPane;
			if (currentPane != null)
			{
				currentPane.SaveDataSource();
			}
			IUserProvider currentProvider = this.CurrentProvider;
			if (currentProvider == null)
			{
				return;
			}
			string userName = "";
			IUser currentUser = this.CurrentUser;
			if (currentUser != null)
			{
				if (!currentProvider.IsLoginAllowed(this, currentUser))
				{
					return;
				}
				IADUser iaduser = currentUser as IADUser;
				if (iaduser != null)
				{
					userName = iaduser.Domain + "\\" + (iaduser.IsGroup ? "" : iaduser.Name);
				}
				else
				{
					userName = currentUser.Name;
				}
			}
			else
			{
				TreeItemData selectedData = (this.tree.SelectedNode == null) ? null : (this.tree.SelectedNode.Tag as TreeItemData);
				string domain = (selectedData == null) ? null : selectedData.DataSource as string;
				if (domain != null)
				{
					userName = domain + "\\";
				}
			}
			using (new WaitCursor())
			{
				if (currentProvider.LoginUser(this, userName))
				{
					this.UpdateForCurrentUser();
				}
			}
		}

		/// <summary>
		/// For a node with Unspecified context, logs out several providers. With more than one
		/// provider the user picks in LogOutServerSelection; otherwise its Selection is read
		/// without showing the dialog. Selection 0 logs out server-type providers, 1 client-type
		/// ones and 2 all of them, while -1 does nothing. Any other context asks for confirmation
		/// and logs out only the selected provider.
		/// </summary>
		private void btLogout_Click(object sender, EventArgs e)
		{
			if (this.CurrentContext == UserContext.Unspecified)
			{
				if (this.userProviders == null)
				{
					return;
				}
				List<IUserProvider> providers = this.userProviders.Select((UserManagementControl.UserProviderRef p) => p.Provider).ToList<IUserProvider>();
				using (LogOutServerSelection logOutServerSelection = new LogOutServerSelection(providers))
				{
					if (providers.Count > 1 && logOutServerSelection.ShowDialog(this) != DialogResult.OK)
					{
						return;
					}
					int selection = logOutServerSelection.Selection;
					if (selection == -1)
					{
						return;
					}
					if (selection == 0)
					{
						foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
						{
							if (userProviderRef != null && userProviderRef.Provider.ServerType == ServerType.Server)
							{
								userProviderRef?.Provider?.LogoutUser();
							}
						}
						return;
					}
					if (selection == 1)
					{
						foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
						{
							if (userProviderRef != null && userProviderRef.Provider.ServerType == ServerType.Client)
							{
								userProviderRef?.Provider?.LogoutUser();
							}
						}
						return;
					}
					if (selection == 2)
					{
						foreach (UserManagementControl.UserProviderRef userProviderRef in this.userProviders)
						{
							userProviderRef?.Provider?.LogoutUser();
						}
					}
					return;
				}
			}
			// The confirmation names the provider's logged-in user, or shows an empty string if
			// there is none, and defaults to Yes.
			if (MessageBox.Show(this, string.Format(Resources.LogOutConfirmation, ((this.CurrentProvider != null) ? (this.CurrentProvider.GetLoggedInUser()?.Name) : null) ?? string.Empty), this.btLogout.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
			{
				return;
			}
			IUserProvider currentProvider = this.CurrentProvider;
			if (currentProvider == null)
			{
				return;
			}
			currentProvider.LogoutUser();
		}

		/// <summary>
		/// Opens the change-password dialog for the selected user and its provider. The dialog's
		/// result is not checked and the tree is not refreshed.
		/// </summary>
		private void btChangePwd_Click(object sender, EventArgs e)
		{
			IUserPropertyPane currentPane = this.CurrentPane;
			if (currentPane != null)
			{
				currentPane.SaveDataSource();
			}
			IUser currentUser = this.CurrentUser;
			IUserProvider currentProvider = this.CurrentProvider;
			if (currentUser == null || currentProvider == null)
			{
				return;
			}
			using (ChangePasswordForm changePasswordForm = new ChangePasswordForm(currentUser, currentProvider))
			{
				changePasswordForm.ShowDialog(this);
			}
		}

		/// <summary>
		/// The designer sets this button's DialogResult to Cancel.
		/// </summary>
		public Button CloseButton
		{
			get
			{
				return this.btClose;
			}
		}

		/// <summary>
		/// Passes straight through to the split container between the tree and the pane.
		/// </summary>
		public int SplitterDistance
		{
			get
			{
				return this.splitContainer.SplitterDistance;
			}
			set
			{
				this.splitContainer.SplitterDistance = value;
			}
		}

		/// <summary>
		/// The context menu opens only when the current selection is in AD context. Updating
		/// display names is enabled only when the provider accepted editing and implements
		/// IUserProvider2.
		/// </summary>
		private void tree_ShowContextMenuNode(TreeControl tc, CancelNodeEventArgs e)
		{
			if (this.CurrentContext == UserContext.ADUser)
			{
				this.miUpdateDisplayNames.Enabled = (this.CurrentProviderRef.AllowEditing && this.CurrentProvider is IUserProvider2);
				e.Cancel = false;
				return;
			}
			e.Cancel = true;
		}

		/// <summary>
		/// Asks the provider to refresh AD display names, then rebuilds the tree so node texts and
		/// tooltips use them.
		/// </summary>
		private void miUpdateDisplayNames_Click(object sender, EventArgs e)
		{
			IUserProvider2 userProvider = this.CurrentProvider as IUserProvider2;
			if (userProvider == null)
			{
				return;
			}
			try
			{
				userProvider.UpdateADUserDisplayNames();
				this.FillTree();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, this.miUpdateDisplayNames.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Clicking the item that is already checked does nothing. Otherwise the item is checked
		/// here, and the NameMode setter unchecks the others and rebuilds the tree.
		/// </summary>
		private void miADName_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
			if (toolStripMenuItem == null)
			{
				return;
			}
			if (!toolStripMenuItem.Checked)
			{
				toolStripMenuItem.Checked = true;
				this.NameMode = (ADUserNameMode)toolStripMenuItem.Tag;
			}
		}

		/// <summary>
		/// Designer layout: creates the controls, applies localized resources and wires the tree,
		/// buttons and menu items to the handlers above. The constructor replaces the image list
		/// assigned here, and UpdateForCurrentUser replaces the tooltips of four buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(UserManagementControl));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.btDeleteUser = new System.Windows.Forms.Button();
			this.btLogin = new System.Windows.Forms.Button();
			this.btChangePwd = new System.Windows.Forms.Button();
			this.btAddUser = new System.Windows.Forms.Button();
			this.tree = new Crownwood.DotNetMagic.Controls.TreeControl();
			this.cmTree = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miADName = new System.Windows.Forms.ToolStripMenuItem();
			this.miADLoginName = new System.Windows.Forms.ToolStripMenuItem();
			this.miADDisplayName = new System.Windows.Forms.ToolStripMenuItem();
			this.miADBoth = new System.Windows.Forms.ToolStripMenuItem();
			this.miUpdateDisplayNames = new System.Windows.Forms.ToolStripMenuItem();
			this.btSave = new System.Windows.Forms.Button();
			this.btLoad = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.btClose = new System.Windows.Forms.Button();
			this.btLogout = new System.Windows.Forms.Button();
			this.cmTree.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.SuspendLayout();
			base.SuspendLayout();
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			componentResourceManager.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			componentResourceManager.ApplyResources(this.btDeleteUser, "btDeleteUser");
			this.btDeleteUser.ImageList = this.imageList;
			this.btDeleteUser.Name = "btDeleteUser";
			this.toolTip1.SetToolTip(this.btDeleteUser, componentResourceManager.GetString("btDeleteUser.ToolTip"));
			this.btDeleteUser.Click += new System.EventHandler(this.btDeleteUser_Click);
			componentResourceManager.ApplyResources(this.btLogin, "btLogin");
			this.btLogin.Name = "btLogin";
			this.btLogin.Click += new System.EventHandler(this.btLogin_Click);
			componentResourceManager.ApplyResources(this.btChangePwd, "btChangePwd");
			this.btChangePwd.Name = "btChangePwd";
			this.btChangePwd.Click += new System.EventHandler(this.btChangePwd_Click);
			componentResourceManager.ApplyResources(this.btAddUser, "btAddUser");
			this.btAddUser.ImageList = this.imageList;
			this.btAddUser.Name = "btAddUser";
			this.toolTip1.SetToolTip(this.btAddUser, componentResourceManager.GetString("btAddUser.ToolTip"));
			this.btAddUser.Click += new System.EventHandler(this.btAddUser_Click);
			this.tree.AllowHotTrackWhenNotFocused = false;
			this.tree.AutoEdit = false;
			this.tree.ContextMenuNode = this.cmTree;
			componentResourceManager.ApplyResources(this.tree, "tree");
			this.tree.DoubleClickExpand = Crownwood.DotNetMagic.Controls.ClickExpandAction.None;
			this.tree.FocusNode = null;
			this.tree.HideLineNodes = null;
			this.tree.HotBackColor = System.Drawing.Color.Empty;
			this.tree.HotForeColor = System.Drawing.Color.Empty;
			this.tree.HotTrack = false;
			this.tree.ImageList = this.imageList;
			this.tree.LabelEdit = false;
			this.tree.Name = "tree";
			this.tree.SelectedNode = null;
			this.tree.SelectedNoFocusBackColor = System.Drawing.SystemColors.Highlight;
			this.tree.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.SingleNode;
			this.tree.SelectOnGotFocus = true;
			this.tree.AfterSelect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.tree_AfterSelect);
			this.tree.ShowContextMenuNode += new Crownwood.DotNetMagic.Controls.CancelNodeEventHandler(this.tree_ShowContextMenuNode);
			this.cmTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.miADName,
				this.miUpdateDisplayNames
			});
			this.cmTree.Name = "cmTree";
			componentResourceManager.ApplyResources(this.cmTree, "cmTree");
			this.miADName.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				this.miADLoginName,
				this.miADDisplayName,
				this.miADBoth
			});
			this.miADName.Name = "miADName";
			componentResourceManager.ApplyResources(this.miADName, "miADName");
			this.miADLoginName.Checked = true;
			this.miADLoginName.CheckState = System.Windows.Forms.CheckState.Checked;
			this.miADLoginName.Name = "miADLoginName";
			componentResourceManager.ApplyResources(this.miADLoginName, "miADLoginName");
			this.miADLoginName.Click += new System.EventHandler(this.miADName_Click);
			this.miADDisplayName.Name = "miADDisplayName";
			componentResourceManager.ApplyResources(this.miADDisplayName, "miADDisplayName");
			this.miADDisplayName.Click += new System.EventHandler(this.miADName_Click);
			this.miADBoth.Name = "miADBoth";
			componentResourceManager.ApplyResources(this.miADBoth, "miADBoth");
			this.miADBoth.Click += new System.EventHandler(this.miADName_Click);
			this.miUpdateDisplayNames.Name = "miUpdateDisplayNames";
			componentResourceManager.ApplyResources(this.miUpdateDisplayNames, "miUpdateDisplayNames");
			this.miUpdateDisplayNames.Click += new System.EventHandler(this.miUpdateDisplayNames_Click);
			componentResourceManager.ApplyResources(this.btSave, "btSave");
			this.btSave.ImageList = this.imageList;
			this.btSave.Name = "btSave";
			this.toolTip1.SetToolTip(this.btSave, componentResourceManager.GetString("btSave.ToolTip"));
			this.btSave.Click += new System.EventHandler(this.btSave_Click);
			componentResourceManager.ApplyResources(this.btLoad, "btLoad");
			this.btLoad.ImageList = this.imageList;
			this.btLoad.Name = "btLoad";
			this.toolTip1.SetToolTip(this.btLoad, componentResourceManager.GetString("btLoad.ToolTip"));
			this.btLoad.Click += new System.EventHandler(this.btLoad_Click);
			componentResourceManager.ApplyResources(this.splitContainer, "splitContainer");
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.Controls.Add(this.tree);
			componentResourceManager.ApplyResources(this.btClose, "btClose");
			this.btClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btClose.Name = "btClose";
			componentResourceManager.ApplyResources(this.btLogout, "btLogout");
			this.btLogout.Name = "btLogout";
			this.btLogout.Click += new System.EventHandler(this.btLogout_Click);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.btLogout);
			base.Controls.Add(this.btClose);
			base.Controls.Add(this.btDeleteUser);
			base.Controls.Add(this.btLogin);
			base.Controls.Add(this.btChangePwd);
			base.Controls.Add(this.btAddUser);
			base.Controls.Add(this.btSave);
			base.Controls.Add(this.btLoad);
			base.Controls.Add(this.splitContainer);
			base.Name = "UserManagementControl";
			this.cmTree.ResumeLayout(false);
			this.splitContainer.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Backing field for NameMode, read by CreateADUserNode through the property.
		/// </summary>
		private ADUserNameMode nameMode;

		/// <summary>
		/// The three AD name menu items, kept in step with the mode by NameMode.
		/// </summary>
		private ToolStripMenuItem[] miADNames;

		/// <summary>
		/// Set by Initialize and null until then.
		/// </summary>
		private List<UserManagementControl.UserProviderRef> userProviders;

		/// <summary>
		/// Owns the image list shared by the tree and the buttons; disposed in Dispose.
		/// </summary>
		private UserImageList userImgList;

		/// <summary>
		/// Guards StartEditing and StopEditing against repeated calls.
		/// </summary>
		private bool bIsEditing;

		private IContainer components;

		/// <summary>
		/// Designer image list; the constructor points the tree and buttons at userImgList instead.
		/// </summary>
		private ImageList imageList;

		private Button btDeleteUser;

		private Button btLogin;

		private Button btChangePwd;

		private Button btAddUser;

		private TreeControl tree;

		private Button btSave;

		private Button btLoad;

		private ToolTip toolTip1;

		private SplitContainer splitContainer;

		private Button btClose;

		private Button btLogout;

		private ContextMenuStrip cmTree;

		private ToolStripMenuItem miUpdateDisplayNames;

		private ToolStripMenuItem miADName;

		private ToolStripMenuItem miADLoginName;

		private ToolStripMenuItem miADDisplayName;

		private ToolStripMenuItem miADBoth;

		/// <summary>
		/// Per-provider state kept across tree rebuilds: the provider, whether it accepted editing,
		/// and the root node from the latest FillTree.
		/// </summary>
		private class UserProviderRef
		{
			public UserProviderRef(IUserProvider provider)
			{
				this.Provider = provider;
			}

			public IUserProvider Provider { get; }

			/// <summary>
			/// Result of the provider's StartEditing; false before editing starts and after
			/// StopEditing.
			/// </summary>
			public bool AllowEditing;

			/// <summary>
			/// Null from the start of FillTree until that provider's root is rebuilt. AddLocalUser
			/// and InsertADUserNode read its first and second children.
			/// </summary>
			public Node RootNode;
		}
	}
}
