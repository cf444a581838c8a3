/*
 * Provides a server-selection panel: a host, port, credential and store editor sits above two
 * tabs, one holding remembered and favourite servers and one holding a discovery list, with
 * optional Connect, Disconnect, Cancel and Test buttons. Picking in either list copies the entry
 * into the editor and mirrors it into the other list, while edits to host, port or store push the
 * current pair back into both lists. A shared bIgnoreChanges flag stops these mirrored updates
 * from re-entering the handlers. Host text is checked as a DNS name or IP literal, with an error
 * icon shown while it fails. InitSettings sets the subject that gates store and credential values
 * and initialises both lists, and InitConnectionSettings supplies the ConnectHandler through which
 * connect, disconnect and test requests leave with the current selection.
 */
using qualelia.Icons.Gui.All;
using qualelia.Utilities;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Forms.DX.Properties;
using qualelia.Utilities.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms.DX.ServerSelection
{
    public class ControlServerPicker : UserControl
    {
        // children of ControlServerPicker are also made non-public to avoid exposing the DotNetMagic interfaces
        protected ControlServerList ctrlServerList;
        /// <summary>
        /// Holds remembered and favourite servers; it is shown on the first tab, and its selection
        /// is mirrored to and from ctrlServerList.
        /// </summary>
        protected ControlServerRegistryList ctrlServerRegistryList;
        /// <summary>
        /// Receives every Connect, Disconnect and TestConnection request; while it is null, those
        /// clicks do nothing beyond the buttons' own dialog results.
        /// </summary>
        protected ConnectHandler connectHandler;
        /// <summary>
        /// Read by UpdateButtons to decide whether panelButtons stays in this control's Controls
        /// collection.
        /// </summary>
        protected bool bShowPanelWithButtons;

        /// <summary>
        /// value of tbServer that is valid hostname or empty
        /// </summary>
        private string validatedServer;
        /// <summary>
        /// Invoked by the Configure button with the current server, port and store.
        /// </summary>
        private ConfigureStoresHandler configureStores;
        /// <summary>
        /// Set around every programmatic change to the text boxes, port or lists, so that the
        /// TextChanged, ValueChanged and SelectionChanged handlers return early instead of bouncing
        /// updates back and forth between the two lists.
        /// </summary>
        private bool bIgnoreChanges;
        /// <summary>
        /// Gates the store, username and password properties: only ServerWithStore lets them carry
        /// text.
        /// </summary>
        private PickerSubject subject;
        /// <summary>
        /// Captured from the designer size right after construction; InitForm adds the host form's
        /// border and caption size to it.
        /// </summary>
        private Size minimumSize;       //set by loading form

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.GroupBox gbHostAndPort;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.Label lbHost;
        private System.Windows.Forms.Label lbPort;
        private ImmediateNumericUpDown nudPort;
        private System.Windows.Forms.Button btnConfigure;
        private System.Windows.Forms.Label lbStore;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.Label lbUsername;
        protected System.Windows.Forms.TextBox tbPassword;
        protected System.Windows.Forms.TextBox tbUsername;
        protected System.Windows.Forms.TextBox tbStore;
        private System.Windows.Forms.Button btnAddToFavorites;
        protected System.Windows.Forms.GroupBox gbRecentAndFavorites;
        private System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Panel panelButtons;
        private Crownwood.DotNetMagic.Controls.TabControl tabControl;
        private Crownwood.DotNetMagic.Controls.TabPage tabFavorites;
        private Crownwood.DotNetMagic.Controls.TabPage tabSearch;
        private System.Windows.Forms.GroupBox gbSearch;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button btnTestConnection;

        //events
        public event ServerOrPortChangedHandler ServerOrPortChanged;   //default and controlled changes of server or port

        /// <summary>
        /// Creates both list controls in code, docks them into their tab group boxes and subscribes
        /// to their selection, double-click, discovery and favourites events before any Init call.
        /// </summary>
        public ControlServerPicker()
        {
            InitializeComponent();
            validatedServer = string.Empty;

            ctrlServerRegistryList = new ControlServerRegistryList();
            ctrlServerRegistryList.Dock = DockStyle.Fill;
            gbRecentAndFavorites.Controls.Add(ctrlServerRegistryList);

            ctrlServerList = new ControlServerList();
            ctrlServerList.Dock = DockStyle.Fill;
            gbSearch.Controls.Add(ctrlServerList);

            ctrlServerList.SelectionChanged += new EventHandler(CtrlServerList_SelectionChanged);
            ctrlServerList.SelectDoubleClick += new EventHandler(CtrlServerList_SelectDoubleClick);
            ctrlServerList.ServerItemsDiscovered += new ServerItemsDiscoveredHandler(CtrlServerList_ServerItemsDiscovered);

            ctrlServerRegistryList.SelectionChanged += new EventHandler(CtrlServerRegistryList_SelectionChanged);
            ctrlServerRegistryList.SelectDoubleClick += new EventHandler(CtrlServerRegistryList_SelectDoubleClick);
            ctrlServerRegistryList.FavoritesChanged += new EventHandler(OnFavoritesChanged);

            tabFavorites.Image = Images.StarOrange(16);
            tabSearch.Image = Images.Search(16);

            // Overrides the designer's index of 1; InitSettings chooses the final tab.
            tabControl.SelectedIndex = 0;

            // Hides the Configure button until a caller assigns a handler.
            ConfigureStores = null;
            UpdateConfigureButton();

            // Must follow InitializeComponent so that the resource-applied size is recorded.
            minimumSize = this.Size;

            errorProvider1.Icon = Ico.CircleCrossFilledRed();
            errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
        }


        /// <summary>
        /// Init called by dialog boxes
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="profiler"></param>
        /// <param name="software"></param>
        /// <param name="discoveryMode"></param>        
        /// <param name="clientVersion"></param>
        /// <param name="defaultPort"></param>
        /// <param name="subject"></param>
        /// <param name="bShowCredentials"></param>
        /// <param name="minServerVersion"></param>
        public virtual void InitSettings(ILogger logger, IProfiler profiler, qualeliaSoftware software, 
            DiscoveryMode discoveryMode, int clientVersion, int defaultPort, PickerSubject subject, bool bShowCredentials = true, int minServerVersion =0)
        {
            // Saves the chosen tab when the control is disposed, under the same profile key that
            // is read back below.
            Disposed += (s, e) => { profiler.WriteProfileInt("ServerList", "TabControlSelectedIndex", tabControl.SelectedIndex); };

            ctrlServerList.Init(logger, profiler, software, discoveryMode, clientVersion, minServerVersion);
            ctrlServerRegistryList.Init(profiler, software, defaultPort);
            // The saved tab is restored only when the registry list has something to show;
            // otherwise the search tab opens so the user starts on discovery.
            if(ctrlServerRegistryList.ContainsEverConnectedOrFavorite)
            {
                //read tab favorite / search from profiler
                tabControl.SelectedIndex = profiler.ReadProfileInt("ServerList", "TabControlSelectedIndex", 0);
            }
            else
            {   
                //switch to tab search if there are no favorites/everconnecteds
                tabControl.SelectedIndex = 1;
            }

            this.subject = subject;

            if (subject == PickerSubject.Server)
            {
                // Gives the discovery list the registry's favourite check and add routines, so it
                // can offer adding an entry without knowing about the registry list.
                ctrlServerList.InitFavorites(CanAddToFavorites, AddToFavorites);
            }

            if (subject == PickerSubject.Server)
            {
                //remove store from interface
                lbStore.Visible = false;
                tbStore.Visible = false;
                btnConfigure.Visible = false;
                // Shrinks the host group by the height the store row adds below the password row,
                // then moves the tabs up and grows them by the same amount. For example, if
                // tbStore.Bottom is 100 and tbPassword.Bottom is 74, 26 pixels are reclaimed; a
                // negative difference is clamped to 0.
                int deltaSize = Math.Max(0, tbStore.Bottom - tbPassword.Bottom);
                gbHostAndPort.Height = Math.Max(gbHostAndPort.Height - deltaSize, 0);
                tabControl.Top = Math.Max(0, tabControl.Top - deltaSize);
                tabControl.Height += deltaSize;
            }

            if (!bShowCredentials)
            {
                //remove credentials from interface
                lbUsername.Visible = false;
                lbPassword.Visible = false;
                tbUsername.Visible = false;
                tbPassword.Visible = false;
                // Two rows, username and password, are removed, so twice the row pitch is
                // reclaimed. For example, with 26 pixels between the rows, the group loses 52
                // pixels and the tab control moves up 52 and gains 52.
                int deltaSize = (tbPassword.Location.Y - tbUsername.Location.Y) * 2;
                gbHostAndPort.Height = Math.Max(0, gbHostAndPort.Height - deltaSize);
                tabControl.Top = Math.Max(0, tabControl.Top - deltaSize);
                tabControl.Height += deltaSize;
            }


            UpdateButtons();
        }


        /// <summary>
        /// Called by dialog boxes
        /// </summary>
        /// <param name="connectHandler"></param>
        /// <param name="connectCaption"></param>
        /// <param name="bTestConnectionIsSupported"></param>
        /// <param name="bConnectDisconnectCancelButtonsSupported">Controls visibility of the lower panel with "Connect/Disconnect/Cancel" buttons. If false you have to bring connect button (e.g. MakeConnectDialog) and Chancel button (invoked NewServerPickerForm)</param>
        public virtual void InitConnectionSettings(ConnectHandler connectHandler, ConnectCaption connectCaption, bool bTestConnectionIsSupported, bool bConnectDisconnectCancelButtonsSupported)
        {
            // A null handler is accepted; FireConnect, FireDisconnect and the Test button then
            // invoke nothing.
            this.connectHandler = connectHandler;

            if (connectCaption == ConnectCaption.OK)
            {
                btnConnect.Text = Properties.Resources.OK;
            }

            btnTestConnection.Visible = bTestConnectionIsSupported;
            // Takes effect immediately through UpdateButtons, which adds or removes the lower
            // button panel.
            bShowPanelWithButtons = bConnectDisconnectCancelButtonsSupported;
            UpdateButtons();
        }

        [Obsolete("Method with old signature (without bool bConnectDisconnectCancelButtonsSupported). This method was also renamed to InitConnectionSettings")]
        public virtual void InitResultHandler(ConnectHandler connectHandler, ConnectCaption connectCaption, bool bTestConnectionIsSupported)
        {
            // Older callers get the button panel only when they pass a handler.
            InitConnectionSettings(connectHandler, connectCaption, bTestConnectionIsSupported, (connectHandler != null));
        }

        [Obsolete("Method with old signature (without bool bTestConnectionIsSupported)")]
        public void InitResultHandler(ConnectHandler connectHandler, ConnectCaption connectCaption)
        {
            InitResultHandler(connectHandler, connectCaption, false);
        }

        [Obsolete("Method with old signature (without ConnectCaption connectCaption)")]
        public void InitResultHandler(ConnectHandler connectHandler)
        {
            InitResultHandler(connectHandler, ConnectCaption.Connect, false);
        }

        /// <summary>
        /// Forwarded to the registry list only; the editor fields are not filled here.
        /// </summary>
        public void InitDefaultServer(string server, int port)
        {
            ctrlServerRegistryList.InitDefaultServer(server, port);
        }

        /// <summary>
        /// Binds Enter to Connect and Escape to Cancel on the hosting form and stops it from being
        /// sized below the control's designer size.
        /// </summary>
        public void InitForm(Form f)
        {
            if (f == null)
                return;
            //CancelButton en minimumsize
            f.AcceptButton = btnConnect;
            f.CancelButton = btnCancel;

            // The form's non-client size is added to the recorded size. For example, a form 400
            // high with a client area 361 high has 39 pixels of frame, so a minimumSize height of
            // 300 gives a form minimum of 339.
            int height = f.Height - f.ClientRectangle.Height + minimumSize.Height;
            int width = f.Width - f.ClientRectangle.Width + minimumSize.Width;

            f.MinimumSize = new Size(width, height);
        }

        /// <summary>
        /// panelButtons starts inside Controls from InitializeComponent, so the Contains check
        /// keeps a second call from adding it twice.
        /// </summary>
        private void UpdateButtons()
        {
            if(bShowPanelWithButtons)
            {
                if (!Controls.Contains(panelButtons))
                    Controls.Add(panelButtons);
            }
            else
                Controls.Remove(panelButtons);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Restarts discovery each time the control loads, then puts focus on Connect so that
            // Enter connects.
            ctrlServerList.Restart();
            btnConnect.Focus();
        }

        //properties serverlist
        public FeatureHandler RetrieveFeatures { set => ctrlServerList.RetrieveFeatures = value; }  //used in async retrieveal in ControlServerList
        public StoreHandler RetrieveStores { set => ctrlServerList.RetrieveStores = value; }        //used in async retrieveal in ControlServerList
        public UpdateHandler RetrieveAutomaticUpdatePossible { set => ctrlServerList.RetrieveAutomaticUpdatePossible = value; }
        //properties storelist
        public ConfigureStoresHandler ConfigureStores
        {
            // Only visibility depends on a handler being set; whether the button is enabled is
            // governed separately by UpdateConfigureButton.
            set
            {
                configureStores = value;
                bool bVisible = (value != null);
                btnConfigure.Visible = bVisible;
            }
        }


        public PickerSubject Subject { get => subject; }

        /// <summary>
        /// While the box holds invalid text, the last valid host is returned instead. For example,
        /// typing "my server" (the space makes Uri.CheckHostName return Unknown) leaves the
        /// previously validated name as the result.
        /// </summary>
        public string SelectedServer
        {
            get
            {
                if (IsHostNameValidOrEmpty(tbServer.Text))
                    return tbServer.Text;
                return validatedServer;
            }
            // Assigning the text raises tbServer_TextChanged, so callers that do not want the
            // change broadcast set bIgnoreChanges first.
            protected set
            {
                errorProvider1.SetError(tbServer, null);
                tbServer.Text = value;
                validatedServer = value;
                UpdateAddToFavoritesButton();
            }
        }

        public int SelectedPort
        {
            get
            {
                // NumericUpDown keeps a decimal; the cast is exact because the range stays within
                // 0 to 65535 unless the resources change it.
                return (int)nudPort.Value;
            }
            protected set
            {
                // Out-of-range values are clamped rather than rejected, since NumericUpDown.Value
                // throws outside its limits. For example, 70000 becomes 65535.
                nudPort.Value = Math.Max(Math.Min((decimal)value, nudPort.Maximum), nudPort.Minimum);
                UpdateAddToFavoritesButton();
            }
        }

        public string SelectedIPAddress
        {
            get
            {
                // An IP literal is normalised through IPAddress.ToString; a host name is resolved
                // by the discovery list instead.
                if (IPAddress.TryParse(SelectedServer, out IPAddress address))
                {
                    return address.ToString();
                }
                return ctrlServerList.GetIPAddress(SelectedServer);
            }
        }

        public string SelectedUserName
        {
            get
            {
                // For any subject other than ServerWithStore the value is empty, whatever the text
                // box holds.
                if (subject != PickerSubject.ServerWithStore)
                    return String.Empty;
                return tbUsername.Text;
            }
            // For any other subject the box is cleared, so this only keeps text after InitSettings
            // has set the subject.
            protected set { tbUsername.Text = (subject == PickerSubject.ServerWithStore ? value : String.Empty); }
        }

        public virtual string SelectedPassword
        {
            get
            {
                if (subject != PickerSubject.ServerWithStore)
                    return String.Empty;
                return tbPassword.Text;
            }
            protected set { tbPassword.Text = (subject == PickerSubject.ServerWithStore ? value : String.Empty); }
        }

        public virtual string SelectedStore
        {
            get
            {
                if (subject != PickerSubject.ServerWithStore)
                    return String.Empty;
                return tbStore.Text;
            }
            set { tbStore.Text = (subject == PickerSubject.ServerWithStore ? value : String.Empty); }
        }

        private bool CanAddToFavorites(string server, int port)
        {
            return ctrlServerRegistryList.CanAddToFavorites(server, port);
        }

        /// <summary>
        /// Besides storing the favourite, the new entry is selected in the registry list and that
        /// list's tab is brought forward.
        /// </summary>
        private void AddToFavorites(string server, int port)
        {
            ctrlServerRegistryList.AddToFavorites(server, port);
            ctrlServerRegistryList.UpdateSelectedServer(server, port);
            UpdateAddToFavoritesButton();
            tabControl.SelectedIndex = 0; // Show list with favorites
        }

        private void btnAddToFavorites_Click(object sender, EventArgs e)
        {
            AddToFavorites(SelectedServer, SelectedPort);
        }

        private void OnFavoritesChanged(object sender, EventArgs e)
        {
            UpdateAddToFavoritesButton();
        }

        private void UpdateAddToFavoritesButton()
        {
            // Evaluated against the effective server, so invalid host text is judged as the last
            // validated host.
            btnAddToFavorites.Enabled = ctrlServerRegistryList.CanAddToFavorites(SelectedServer, SelectedPort);
        }

        /// <summary>
        /// Updates the fields without raising ServerOrPortChanged: the flag suppresses the change
        /// handlers, and validation plus button state are refreshed once at the end.
        /// </summary>
        public void UpdateSelectedServer(string server, int port, string store)
        {
            bIgnoreChanges = true;                

            // Null inputs become empty strings; an empty host counts as valid.
            SelectedServer = server ?? String.Empty;
            SelectedPort = port;
            SelectedStore = store ?? String.Empty;
            //ervice/store mogelijk ook nog onbekend

            // Update lists
            ctrlServerList.UpdateSelectedServer(SelectedServer, SelectedPort);
            ctrlServerRegistryList.UpdateSelectedServer(SelectedServer, SelectedPort);

            bIgnoreChanges = false;

            UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateAddToFavoritesButton();
        }

        public void UpdateSelectedServer(string server, int port, string store, string userName, string password)
        {
            // Credentials are set first and depend on the subject, as their setters clear the
            // boxes unless it is ServerWithStore.
            SelectedUserName = userName ?? String.Empty;
            SelectedPassword = password ?? String.Empty;
            UpdateSelectedServer(server, port, store);
        }


        private void CtrlServerRegistryList_SelectionChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            bIgnoreChanges = true;
            // The old values are captured before each assignment so that the event fires only when
            // the pair actually changed.
            string oldServer = SelectedServer;
            SelectedServer = ctrlServerRegistryList.SelectedServer;
            int oldPort = SelectedPort;
            SelectedPort = ctrlServerRegistryList.SelectedPort;
            // Mirrors the choice into the discovery list while the flag still blocks its echo back
            // here.
            ctrlServerList.UpdateSelectedServer(SelectedServer, SelectedPort);
            bIgnoreChanges = false;

            bool bValidServer = UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateAddToFavoritesButton();
            // No notification is sent for an invalid host, which can only come from a list entry
            // that fails the host check.
            if (bValidServer && (oldServer != SelectedServer || oldPort != SelectedPort))
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
        }

        /// <summary>
        /// Same flow as the registry handler, with the roles of the two lists swapped.
        /// </summary>
        private void CtrlServerList_SelectionChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            bIgnoreChanges = true;
            string oldServer = SelectedServer;
            SelectedServer = ctrlServerList.SelectedServer;
            int oldPort = SelectedPort;
            SelectedPort = ctrlServerList.SelectedPort;
            ctrlServerRegistryList.UpdateSelectedServer(SelectedServer, SelectedPort);
            bIgnoreChanges = false;

            bool bValidServer = UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateAddToFavoritesButton();
            if (bValidServer && (oldServer != SelectedServer || oldPort != SelectedPort))
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
        }

        /// <summary>
        /// Runs on every keystroke; each text that passes the check, including empty text, raises
        /// ServerOrPortChanged even when the effective server is unchanged.
        /// </summary>
        private void tbServer_TextChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            bool bValidServer = UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateBothServerlists();
            UpdateAddToFavoritesButton();

            if (bValidServer)
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
        }

        /// <summary>
        /// Cancelling keeps focus in the host box until its text is valid or empty.
        /// </summary>
        private void tbServer_Validating(object sender, CancelEventArgs e)
        {
            if (!ValidateServer(true))
            {
                e.Cancel = true;
            }
        }

        private bool UpdateServerErrorProvider()
        {
            return ValidateServer(false);
        }
        
        /// <summary>
        /// Only the Validating path, with the argument true, records the text as the last valid
        /// host; the other callers just refresh the error icon. Clear removes every error this
        /// provider shows, not just the host one.
        /// </summary>
        private bool ValidateServer(bool bUpdateValidatedServer)
        {
            if (IsHostNameValidOrEmpty(tbServer.Text))
            {
                if (bUpdateValidatedServer)
                {
                    validatedServer = tbServer.Text;
                }
                errorProvider1.Clear();
                return true;
            }
            else
            {
                errorProvider1.SetError(tbServer, Properties.Resources.ErrorNotValidHostName);
                return false;
            }
        }

        private static bool IsHostNameValidOrEmpty(string s)
        {
            if (string.IsNullOrEmpty(s))
                return true;

            UriHostNameType type = Uri.CheckHostName(s);
            return type == UriHostNameType.Dns || type == UriHostNameType.IPv4 || type == UriHostNameType.IPv6;
        }

        private void nudPort_ValueChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            UpdateBothServerlists();
            UpdateAddToFavoritesButton();
            // The event carries the effective server, so a half-typed invalid host in the box does
            // not stop it.
            if (IsHostNameValidOrEmpty(SelectedServer))
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
        }

        /// <summary>
        /// A store edit still pushes the host and port into both lists, as the lists track only
        /// those two values.
        /// </summary>
        protected void tbStore_TextChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            UpdateBothServerlists();
            UpdateAddToFavoritesButton();
        }

        /// <summary>
        /// The flag stops each list's SelectionChanged from writing its selection back into the
        /// editor.
        /// </summary>
        protected void UpdateBothServerlists()
        {
            bIgnoreChanges = true;
            ctrlServerRegistryList.UpdateSelectedServer(SelectedServer, SelectedPort);
            ctrlServerList.UpdateSelectedServer(SelectedServer, SelectedPort);
            bIgnoreChanges = false;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            FireConnect();
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            FireDisconnect();
        }

        /// <summary>
        /// Connect takes over Disconnect's position, so nothing is left standing in the vacated
        /// slot.
        /// </summary>
        public void HideDisconnectButton()
        {            
            btnDisconnect.Visible = false;
            //move up
            btnConnect.Location = btnDisconnect.Location;
        }

        /// <summary>
        /// The selection handler runs first so that the editor holds the clicked entry when
        /// FireConnect reads the Selected values.
        /// </summary>
        private void CtrlServerRegistryList_SelectDoubleClick(object sender, EventArgs e)
        {
            //update textboxes
            CtrlServerRegistryList_SelectionChanged(sender, e);
            FireConnect();
        }

        private void CtrlServerList_SelectDoubleClick(object sender, EventArgs e)
        {
            //update textboxes
            CtrlServerList_SelectionChanged(sender, e);
            FireConnect();
        }

        private void CtrlServerList_ServerItemsDiscovered(List<ServerItemDiscovery> serverItems)
        {
            ctrlServerRegistryList.UpdateItemsAfterDiscovery(serverItems);
        }

        /// <summary>
        /// SelectedIPAddress may have to consult the discovery list to resolve a host name each
        /// time a request is fired.
        /// </summary>
        private void FireConnect()
        {
            connectHandler?.Invoke(ConnectTask.Connect, SelectedServer, SelectedIPAddress, SelectedPort, SelectedUserName, SelectedPassword, SelectedStore);
        }

        private void FireDisconnect()
        {
            // A disconnect carries no target: empty strings and port -1 fill every slot.
            connectHandler?.Invoke(ConnectTask.Disconnect, string.Empty, string.Empty, -1, string.Empty, string.Empty, string.Empty);
        }

        //fill serverlist
        public void SetCheckedFeatures(List<Feature> features)
        {
            ctrlServerList.SetCheckedFeatures(features);
        }

        private void btnConfigure_Click(object sender, EventArgs e)
        {
            configureStores?.Invoke(SelectedServer, SelectedPort, SelectedStore);
        }

        private void UpdateConfigureButton()
        {
            // Uses the raw box text, so any non-empty text enables the button even while it fails
            // host validation.
            btnConfigure.Enabled = (tbServer.Text.Length > 0);
        }



        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            connectHandler?.Invoke(ConnectTask.TestConnection, SelectedServer, SelectedIPAddress, SelectedPort, SelectedUserName, SelectedPassword, SelectedStore);
        }

        /// <summary>
        /// Builds the child controls, applies layout and text from the resource file and wires the
        /// control events. panelButtons is added here and later removed by UpdateButtons when the
        /// panel is not wanted. The port is capped at 65535, the largest TCP port. Connect and
        /// Disconnect carry DialogResult.OK and Cancel carries DialogResult.Cancel, so a hosting
        /// form shown modally closes after the click handler runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlServerPicker));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelMain = new System.Windows.Forms.Panel();
            this.gbHostAndPort = new System.Windows.Forms.GroupBox();
            this.btnConfigure = new System.Windows.Forms.Button();
            this.lbStore = new System.Windows.Forms.Label();
            this.tbStore = new System.Windows.Forms.TextBox();
            this.btnAddToFavorites = new System.Windows.Forms.Button();
            this.lbPassword = new System.Windows.Forms.Label();
            this.lbUsername = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.lbHost = new System.Windows.Forms.Label();
            this.lbPort = new System.Windows.Forms.Label();
            this.nudPort = new ImmediateNumericUpDown();
            this.tabControl = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tabFavorites = new Crownwood.DotNetMagic.Controls.TabPage();
            this.gbRecentAndFavorites = new System.Windows.Forms.GroupBox();
            this.tabSearch = new Crownwood.DotNetMagic.Controls.TabPage();
            this.gbSearch = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.panelMain.SuspendLayout();
            this.gbHostAndPort.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPort)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabFavorites.SuspendLayout();
            this.tabSearch.SuspendLayout();
            this.panelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.gbHostAndPort);
            this.panelMain.Controls.Add(this.tabControl);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // gbHostAndPort
            // 
            resources.ApplyResources(this.gbHostAndPort, "gbHostAndPort");
            this.gbHostAndPort.Controls.Add(this.btnTestConnection);
            this.gbHostAndPort.Controls.Add(this.btnConfigure);
            this.gbHostAndPort.Controls.Add(this.lbStore);
            this.gbHostAndPort.Controls.Add(this.tbStore);
            this.gbHostAndPort.Controls.Add(this.btnAddToFavorites);
            this.gbHostAndPort.Controls.Add(this.lbPassword);
            this.gbHostAndPort.Controls.Add(this.lbUsername);
            this.gbHostAndPort.Controls.Add(this.tbPassword);
            this.gbHostAndPort.Controls.Add(this.tbUsername);
            this.gbHostAndPort.Controls.Add(this.tbServer);
            this.gbHostAndPort.Controls.Add(this.lbHost);
            this.gbHostAndPort.Controls.Add(this.lbPort);
            this.gbHostAndPort.Controls.Add(this.nudPort);
            this.gbHostAndPort.Name = "gbHostAndPort";
            this.gbHostAndPort.TabStop = false;
            // 
            // btnConfigure
            // 
            resources.ApplyResources(this.btnConfigure, "btnConfigure");
            this.btnConfigure.Name = "btnConfigure";
            this.btnConfigure.UseVisualStyleBackColor = true;
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            // 
            // lbStore
            // 
            resources.ApplyResources(this.lbStore, "lbStore");
            this.lbStore.Name = "lbStore";
            // 
            // tbStore
            // 
            resources.ApplyResources(this.tbStore, "tbStore");
            this.tbStore.Name = "tbStore";
            this.tbStore.TextChanged += new System.EventHandler(this.tbStore_TextChanged);
            // 
            // btnAddToFavorites
            // 
            resources.ApplyResources(this.btnAddToFavorites, "btnAddToFavorites");
            this.btnAddToFavorites.Name = "btnAddToFavorites";
            this.btnAddToFavorites.UseVisualStyleBackColor = true;
            this.btnAddToFavorites.Click += new System.EventHandler(this.btnAddToFavorites_Click);
            // 
            // lbPassword
            // 
            resources.ApplyResources(this.lbPassword, "lbPassword");
            this.lbPassword.Name = "lbPassword";
            // 
            // lbUsername
            // 
            resources.ApplyResources(this.lbUsername, "lbUsername");
            this.lbUsername.Name = "lbUsername";
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            // 
            // tbUsername
            // 
            resources.ApplyResources(this.tbUsername, "tbUsername");
            this.tbUsername.Name = "tbUsername";
            // 
            // tbServer
            // 
            resources.ApplyResources(this.tbServer, "tbServer");
            this.tbServer.Name = "tbServer";
            this.tbServer.TextChanged += new System.EventHandler(this.tbServer_TextChanged);
            this.tbServer.Validating += new System.ComponentModel.CancelEventHandler(this.tbServer_Validating);
            // 
            // lbHost
            // 
            resources.ApplyResources(this.lbHost, "lbHost");
            this.lbHost.Name = "lbHost";
            // 
            // lbPort
            // 
            resources.ApplyResources(this.lbPort, "lbPort");
            this.lbPort.Name = "lbPort";
            // 
            // nudPort
            // 
            resources.ApplyResources(this.nudPort, "nudPort");
            this.nudPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nudPort.Name = "nudPort";
            this.nudPort.ValueChanged += new System.EventHandler(this.nudPort_ValueChanged);
            // 
            // tabControl
            // 
            this.tabControl.AllowCtrlTab = false;
            this.tabControl.AllowDragReorder = false;
            this.tabControl.AllowDrop = false;
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.BoldSelectedPage = true;
            this.tabControl.IDE2005HeaderBorder = true;
            this.tabControl.IDE2005PixelBorder = false;
            this.tabControl.MediaPlayerDockSides = false;
            this.tabControl.Name = "tabControl";
            this.tabControl.OfficeDockSides = false;
            this.tabControl.PositionTop = true;
            this.tabControl.SelectedIndex = 1;
            this.tabControl.ShowDropSelect = false;
            this.tabControl.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.tabControl.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
            this.tabFavorites,
            this.tabSearch});
            this.tabControl.TextTips = true;
            // 
            // tabFavorites
            // 
            this.tabFavorites.Controls.Add(this.gbRecentAndFavorites);
            this.tabFavorites.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabFavorites, "tabFavorites");
            this.tabFavorites.Name = "tabFavorites";
            this.tabFavorites.SelectBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.Selected = false;
            this.tabFavorites.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // gbRecentAndFavorites
            // 
            resources.ApplyResources(this.gbRecentAndFavorites, "gbRecentAndFavorites");
            this.gbRecentAndFavorites.Name = "gbRecentAndFavorites";
            this.gbRecentAndFavorites.TabStop = false;
            // 
            // tabSearch
            // 
            this.tabSearch.Controls.Add(this.gbSearch);
            this.tabSearch.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabSearch.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabSearch.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabSearch, "tabSearch");
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.SelectBackColor = System.Drawing.Color.Empty;
            this.tabSearch.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabSearch.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // gbSearch
            // 
            resources.ApplyResources(this.gbSearch, "gbSearch");
            this.gbSearch.Name = "gbSearch";
            this.gbSearch.TabStop = false;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnConnect
            // 
            resources.ApplyResources(this.btnConnect, "btnConnect");
            this.btnConnect.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            resources.ApplyResources(this.btnDisconnect, "btnDisconnect");
            this.btnDisconnect.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnDisconnect);
            this.panelButtons.Controls.Add(this.btnConnect);
            this.panelButtons.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // btnTestConnection
            // 
            resources.ApplyResources(this.btnTestConnection, "btnTestConnection");
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // ControlServerPicker
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelButtons);
            this.Name = "ControlServerPicker";
            this.panelMain.ResumeLayout(false);
            this.gbHostAndPort.ResumeLayout(false);
            this.gbHostAndPort.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPort)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabFavorites.ResumeLayout(false);
            this.tabSearch.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
