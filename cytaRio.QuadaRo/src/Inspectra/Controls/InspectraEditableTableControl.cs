/*
 * Builds a WinForms control that hosts one editable table with a button column beside it (up,
 * down, delete, copy, paste, wizard, settings) and an optional settings panel above it. The base
 * constructor calls two virtual hooks: one may add a settings control to pnlAddTop and the other
 * may add the table to tablePanel. Each panel stays visible only if its hook added something. Each
 * subclass routes the up, down and delete clicks to the matching methods of its own table type,
 * while copy, paste and wizard are handled in the base class through interfaces. The band subclass
 * also keeps the table's visibility, placeholders and compiled expressions in step with its
 * settings control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using cytaRio.Shared.Inspectra;
using qualelia.Utility;
using qualelia.Plugins;
using cytaRioInterface;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    public partial class InspectraEditableTableControl : UserControl
    {
        /// <summary>
        /// Set by an override of CreateTableControl and stays null when that hook adds nothing;
        /// every button handler and EnableControls work on this control.
        /// </summary>
        internal Control TableControl;
        /// <summary>
        /// Set by an override of CreateAdditionalControl and null otherwise; when set it is the
        /// single child of pnlAddTop.
        /// </summary>
        internal Control AdditionalControl;

        /// <summary>
        /// Chains to the main constructor with ProfileBaseType.Unknown and no EditableTableInfo, so
        /// the base hooks add neither a table nor a settings control.
        /// </summary>
        public InspectraEditableTableControl()
            : this(ProfileBaseType.Unknown)
        { }

        /// <summary>
        /// Both hooks run inside this base constructor, before any subclass constructor body, so an
        /// override can rely only on t and info, not on arguments of the subclass constructor. For
        /// this reason subclasses set values such as Config or SupportPlaceholderTypes only after
        /// this constructor returns.
        /// </summary>
        public InspectraEditableTableControl(ProfileBaseType t, EditableTableInfo info = null)
        {
            InitializeComponent();
            InitializeControlIcons();
            // The settings-gear button starts hidden; only the band subclass shows it again, and
            // only for XBand.
            btMax.Visible = false;
            CreateAdditionalControl(t, info);
            CreateTableControl(t, info);
            // The top panel is shown only if CreateAdditionalControl put a child into it, so
            // tables without settings get no empty strip.
            pnlAddTop.Visible = pnlAddTop.Controls.Count > 0;
            // pnlMain holds both the table and the button column, so all of it is hidden when no
            // table was created; the band subclass may later toggle this again in
            // SimpleSettingsChanged.
            pnlMain.Visible = tablePanel.Controls.Count > 0;
        }

        private void InitializeControlIcons()
        {
            btUp.Image = qualelia.Icons.Gui.Standard.Images.ArrowUp(16);
            btDown.Image = qualelia.Icons.Gui.Standard.Images.ArrowDown(16);
            btDelete.Image = qualelia.Icons.Gui.Standard.Images.Delete(16);
            btCopy.Image = qualelia.Icons.Gui.Standard.Images.Copy(16);
            btPaste.Image = qualelia.Icons.Gui.Standard.Images.Paste(16);
            btMax.Image = qualelia.Icons.Gui.All.Images.SettingsGearsGray(16);
        }

        protected virtual void CreateAdditionalControl(ProfileBaseType t, EditableTableInfo info)
        {}
        protected virtual void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {}

        /// <summary>
        /// Either control may be null, and a null one is skipped; the buttons are left as they are.
        /// </summary>
        public void EnableControls(bool bEnableTrueDisableFalse)
        {
            if (TableControl != null)
            {
                TableControl.Enabled = bEnableTrueDisableFalse;
            }
            if (AdditionalControl != null)
            {
                AdditionalControl.Enabled = bEnableTrueDisableFalse;
            }
        }

        /// <summary>
        /// Copy and Paste are moved into the places of Up and Down so no gap is left in the button
        /// column once those three buttons are hidden.
        /// </summary>
        public void HideUpDownAndRemoveButtons()
        {
            btUp.Visible = false;
            btDown.Visible = false;
            btDelete.Visible = false;
            btCopy.Location = btUp.Location;
            btPaste.Location = btDown.Location;
        }

        /// <summary>
        /// These handlers do nothing in the base class; each subclass overrides them to call the
        /// move or delete methods of its own table type.
        /// </summary>
        protected virtual void btUp_Click(object sender, EventArgs e)
        { }
        protected virtual void btDown_Click(object sender, EventArgs e)
        { }
        protected virtual void btDelete_Click(object sender, EventArgs e)
        { }
        protected virtual void btMax_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The click does nothing unless the table implements ICopyPasteHandler and reports CanCopy
        /// at that moment.
        /// </summary>
        protected virtual void btCopy_Click(object sender, EventArgs e)
        {
            if (TableControl is ICopyPasteHandler h && h.CanCopy())
            {
                h.Copy();
            }
        }

        protected virtual void btPaste_Click(object sender, EventArgs e)
        {
            if (TableControl is ICopyPasteHandler h && h.CanPaste())
            {
                h.Paste();
            }
        }

        /// <summary>
        /// Not virtual: the wizard is opened only when the hosted table implements
        /// ITableWithWizard, and otherwise the click is ignored.
        /// </summary>
        private void btWizard_Click(object sender, EventArgs e)
        {
            if (TableControl is ITableWithWizard t)
            {
                t.OpenWizard();
            }
        }

        /// <summary>
        /// The caller supplies the move, delete and wizard states, while the copy and paste states
        /// are read fresh from the table. A table without ICopyPasteHandler always gets both
        /// buttons disabled.
        /// </summary>
        public void UpdateButtons(bool canMoveUp, bool canMoveDown, bool canDelete, bool canOpenWizard)
        {
            btUp.Enabled = canMoveUp;
            btDown.Enabled = canMoveDown;
            btDelete.Enabled = canDelete;
            btWizard.Enabled = canOpenWizard;
            if (TableControl is ICopyPasteHandler h)
            {
                btCopy.Enabled = h.CanCopy();
                btPaste.Enabled = h.CanPaste();
            }
            else
            {
                btCopy.Enabled = false;
                btPaste.Enabled = false;
            }
        }

    }

    /// <summary>
    /// Subcontrol for editing band profiles
    /// </summary>
    public partial class InspectraEditableBandTableControl : InspectraEditableTableControl
    {
        /// <summary>
        /// Public delegate field, raised from OnSpecialPlaceholdersChanged with the band table's
        /// sender and arguments.
        /// </summary>
        public EventHandler SpecialPlaceholdersChanged;

        public InspectraEditableBandTableControl(ProfileBaseType t)
            : base(t, null)
        {
            btWizard.Image = qualelia.View.Utility.Properties.Resources.bands_16.ToBitmap();
            // The wizard button is shown only for WeldBand and XBand.
            btWizard.Visible = t == ProfileBaseType.WeldBand || t == ProfileBaseType.XBand;
            btMax.Visible = t == ProfileBaseType.XBand;
            // The Changed subscription is limited to the five types for which
            // CreateAdditionalControl also adds the Slave and StaticSlaveTrigger options; XBand
            // and SafetyBand have no settings control at all.
            if (t == ProfileBaseType.WeldBand || t == ProfileBaseType.WeldSpot
                || t == ProfileBaseType.BendPress || t == ProfileBaseType.IndentationBand || t == ProfileBaseType.BendPressSimple)
            {
                SimpleSettingsControl.Changed += SimpleSettingsChanged;
            }
        }

        protected override void CreateAdditionalControl(ProfileBaseType t, EditableTableInfo info)
        {
            // Returning here leaves AdditionalControl null, so SimpleSettingsControl is null and
            // the constructor hides pnlAddTop.
            if (t == ProfileBaseType.XBand || t == ProfileBaseType.SafetyBand)
                return;   // no anything to the side

            // Builds the incycle configuration choices offered by the settings control. Example:
            // IndentationBand gives SingleMaster, MultipleMaster, Slave and StaticSlaveTrigger;
            // WeldBand gives MultipleMaster, Slave and StaticSlaveTrigger; any other type not
            // excluded above gives only MultipleMaster.
            List<IncycleBandConfigurationType> incycles = new List<IncycleBandConfigurationType>();
            if (t == ProfileBaseType.BendPressSimple || t == ProfileBaseType.IndentationBand)
            {
                incycles.Add(IncycleBandConfigurationType.SingleMaster);
            }
            incycles.Add(IncycleBandConfigurationType.MultipleMaster);
            if (t == ProfileBaseType.WeldBand || t == ProfileBaseType.WeldSpot
                || t == ProfileBaseType.BendPress || t == ProfileBaseType.IndentationBand || t == ProfileBaseType.BendPressSimple)
            {
                incycles.Add(IncycleBandConfigurationType.Slave);
                incycles.Add(IncycleBandConfigurationType.StaticSlaveTrigger);
            }

            // A static master is allowed only for WeldBand and WeldSpot.
            bool bAllowStaticMaster = t == ProfileBaseType.WeldBand || t == ProfileBaseType.WeldSpot;

            this.AdditionalControl = new SimpleBandSettingsControl(bAllowStaticMaster, incycles.ToArray(), t);
            this.AdditionalControl.Dock = DockStyle.Fill;
            this.pnlAddTop.Controls.Add(AdditionalControl);
        }

        protected override void CreateTableControl(ProfileBaseType profType, EditableTableInfo info)
        {
            // A band table is created only for these seven types; for any other type TableControl
            // stays null and pnlMain is hidden.
            if (profType == ProfileBaseType.XBand || profType == ProfileBaseType.SafetyBand
                || profType == ProfileBaseType.WeldBand
                || profType == ProfileBaseType.WeldSpot
                || profType == ProfileBaseType.BendPress || profType== ProfileBaseType.IndentationBand
                || profType == ProfileBaseType.BendPressSimple)
            {
                InspectraBandTableControl ctrl = new InspectraBandTableControl(this, profType);
                // Lets owners of this control hear placeholder updates from the inner band table
                // through SpecialPlaceholdersChanged.
                ctrl.SpecialPlaceholdersUpdated += this.OnSpecialPlaceholdersChanged;
                this.TableControl = ctrl;
                this.TableControl.Dock = DockStyle.Fill;
                this.tablePanel.Controls.Add(this.TableControl);
            }
        }

        /// <summary>
        /// Load new profile
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="compileExpressions"></param>
        public void LoadBands(InspectraProfileBase profile, bool compileExpressions = false)
        {
            //set read only state
            this.btMax.Enabled = profile != null && !profile.IsReadOnly;

            // The band table is reloaded only when the profile is an
            // InspectraProfileWithMarkersAndBands; for any other profile, or null, the table keeps
            // its current bands.
            if (BandControl != null)
            {
                InspectraProfileWithMarkersAndBands profileWithBands = profile as InspectraProfileWithMarkersAndBands;
                if (profileWithBands != null)
                    this.BandControl.LoadBands(profileWithBands, compileExpressions);
            }

            if (SimpleSettingsControl != null)
            {
                this.SimpleSettingsControl.LoadBands(profile);
                // Called directly because loading does not raise Changed here; it resizes the top
                // panel, resets table visibility and recompiles for the newly loaded settings.
                this.SimpleSettingsChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Apply new (e.g. null-) profile
        /// </summary>
        public void LoadNoBands()
        {
            if (BandControl != null)
            {
                this.BandControl.LoadNoBands();
            }

            if (SimpleSettingsControl != null)
            {
                // Passing null to the settings control clears it, and the refresh below then
                // recomputes layout and expressions for the empty state.
                SimpleSettingsControl.LoadBands(null);
                SimpleSettingsChanged(null, EventArgs.Empty);
            }

        }

        /// <summary>
        /// Finish all the editing, save everything
        /// </summary>
        public void CommitChanges()
        {
            // Settings are committed before the band editor is closed.
            if (this.SimpleSettingsControl != null)
                this.SimpleSettingsControl.CommitChanges();

            if (this.BandControl != null)
                this.BandControl.CloseEditor();
        }

        /// <summary>
        /// Runs on every Changed event of the settings control and after each load. The callers
        /// shown reach it only when SimpleSettingsControl exists.
        /// </summary>
        private void SimpleSettingsChanged(object sender, EventArgs e)
        {
            // The top panel follows the settings control's preferred height plus 3 pixels; for
            // example, a preferred height of 120 gives a panel of 123.
            this.pnlAddTop.Height = SimpleSettingsControl.PreferredSize.Height + 3;
            // The band table and its buttons are shown only when the configuration is
            // StaticSlaveTrigger; every other configuration hides pnlMain.
            this.pnlMain.Visible = SimpleSettingsControl.BandConfigurationType == IncycleBandConfigurationType.StaticSlaveTrigger;
            if (BandControl != null)
            {
                //the show row in grid depends on config types, compile expression only if settings are changed
                BandControl.DecideOnNewRowVisibility();

                //update placeholders in all combinations (also to update the signals in weld spot bands)
                BandControl.UpdatePlaceholders(BandControl.Profile);

                //compile expressions
                BandControl.CompileExpressions(BandControl.Bands, BandControl.Profile);
            }
        }

        private void OnSpecialPlaceholdersChanged(object sender, EventArgs e)
        {
            SpecialPlaceholdersChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Null when the hosted table is not an InspectraBandTableControl, which is the case for
        /// types outside the seven listed in CreateTableControl.
        /// </summary>
        public InspectraBandTableControl BandControl
        {
            get { return this.TableControl as InspectraBandTableControl; }
        }

        /// <summary>
        /// Null for XBand and SafetyBand, where no settings control is created.
        /// </summary>
        public SimpleBandSettingsControl SimpleSettingsControl
        {
            get { return this.AdditionalControl as SimpleBandSettingsControl; }
        }

        protected override void btUp_Click(object sender, EventArgs e)
        {
            this.BandControl.MoveCurrentBandsUp();
        }

        protected override void btDown_Click(object sender, EventArgs e)
        {
            this.BandControl.MoveCurrentBandsDown();
        }

        protected override void btDelete_Click(object sender, EventArgs e)
        {
            this.BandControl.DeleteCurrentBands();
        }

        /// <summary>
        /// btMax is visible only for XBand, and LoadBands enables it only for a non-null, writable
        /// profile.
        /// </summary>
        protected override void btMax_Click(object sender, EventArgs e)
        {
            BandControl.ShowMaxNumberOfBandsDialog();
        }
    }

    public class InspectraEditableCombinationTableControl : InspectraEditableTableControl
    {
        /// <summary>
        /// Defaults to XBand; the type is passed to the combination table, and the wizard button is
        /// always hidden.
        /// </summary>
        public InspectraEditableCombinationTableControl(ProfileBaseType t = ProfileBaseType.XBand)
            : base(t, null)
        {
            btWizard.Visible = false;
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            this.TableControl = new InspectraCombinationTableControl(this, t);
            this.TableControl.Dock = DockStyle.Fill;
            this.tablePanel.Controls.Add(this.TableControl);
        }

        public InspectraCombinationTableControl CombinationControl
        {
            get { return this.TableControl as InspectraCombinationTableControl; }
        }

        protected override void btUp_Click(object sender, EventArgs e)
        {
            this.CombinationControl.MoveCurrentCombinationsUp();
        }

        protected override void btDown_Click(object sender, EventArgs e)
        {
            this.CombinationControl.MoveCurrentCombinationsDown();
        }

        protected override void btDelete_Click(object sender, EventArgs e)
        {
            this.CombinationControl.DeleteCurrentCombinations();
        }
    }

    public class InspectraEditableMarkerTableControl : InspectraEditableTableControl
    {
        public InspectraEditableMarkerTableControl(ProfileBaseType t = ProfileBaseType.XBand)
            : base(t, null)
        {
            // This subclass keeps the wizard button and only swaps its icon; the click goes
            // through the base handler, which needs the marker table to implement
            // ITableWithWizard.
            btWizard.Image = qualelia.Icons.Gui.All.Images.Parallel(16);
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            this.TableControl = new InspectraMarkerTableControl(this, t);
            this.TableControl.Dock = DockStyle.Fill;
            this.tablePanel.Controls.Add(this.TableControl);
        }

        public InspectraMarkerTableControl MarkerControl
        {
            get { return this.TableControl as InspectraMarkerTableControl; }
        }

        protected override void btUp_Click(object sender, EventArgs e)
        {
            this.MarkerControl.MoveCurrentMarkersUp();
        }

        protected override void btDown_Click(object sender, EventArgs e)
        {
            this.MarkerControl.MoveCurrentMarkersDown();
        }

        protected override void btDelete_Click(object sender, EventArgs e)
        {
            this.MarkerControl.DeleteCurrentMarkers();
        }
    }

    public class InspectraEditableEventsTableControl : InspectraEditableTableControl
    {
        /// <summary>
        /// profile is dereferenced in the base call, so this overload needs a non-null profile; the
        /// events table has no up, down or delete action, so those buttons are hidden.
        /// </summary>
        public InspectraEditableEventsTableControl(InspectraSpectrumProfile profile, object source, IEventSignal eventSignal, IConfig acqIoConfig, CExpressionCompilerBase compiler)
            : base(profile.ProfileType, null)
        {
            this.HideUpDownAndRemoveButtons();
            // Init can run here because the base constructor has already created the events table
            // through CreateTableControl.
            EventsControl.Init(this, profile, profile.ProfileType, source, eventSignal, acqIoConfig, compiler);
        }

        /// <summary>
        /// Creates the events table with no profile and type Unknown.
        /// </summary>
        public InspectraEditableEventsTableControl(IEventSignal eventSignal, IConfig acqIoConfig, CExpressionCompilerBase compiler)
            : base(ProfileBaseType.Unknown, null)
        {
            HideUpDownAndRemoveButtons();
            EventsControl.Init(this, null, ProfileBaseType.Unknown, null, eventSignal, acqIoConfig, compiler);
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            this.TableControl = new InspectraEventsSubControl();
            this.TableControl.Dock = DockStyle.Fill;
            this.tablePanel.Controls.Add(this.TableControl);
            EventsControl.Dock = DockStyle.Fill;
        }

        internal InspectraEventsSubControl EventsControl
        {
            get { return this.TableControl as InspectraEventsSubControl; }
        }
    }

    public class InspectraEditableProcessConditionTableControl : InspectraEditableTableControl
    {
        /// <summary>
        /// Always uses ProfileBaseType.OpenEnd; the type is not passed on to the process condition
        /// table.
        /// </summary>
        public InspectraEditableProcessConditionTableControl()
            : base(ProfileBaseType.OpenEnd, null)
        {
            btWizard.Visible = false;
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            this.TableControl = new InspectraProcessConditionTableControl(this);
            this.TableControl.Dock = DockStyle.Fill;
            this.tablePanel.Controls.Add(this.TableControl);
        }

        public InspectraProcessConditionTableControl ProcessConditionControl
        {
            get { return this.TableControl as InspectraProcessConditionTableControl; }
        }

        protected override void btUp_Click(object sender, EventArgs e)
        {
            this.ProcessConditionControl.MoveCurrentInputsUp();
        }

        protected override void btDown_Click(object sender, EventArgs e)
        {
            this.ProcessConditionControl.MoveCurrentInputsDown();
        }

        protected override void btDelete_Click(object sender, EventArgs e)
        {
            this.ProcessConditionControl.DeleteCurrentInputs();
        }
    }

    public class InspectraEditableSnapshotTableControl : InspectraEditableTableControl
    {
        public InspectraEditableSnapshotTableControl(IConfig c)
            : base(ProfileBaseType.Snapshot, null)
        {
            btWizard.Visible = false;
            // Config is set only after the base constructor has created the table, since the hook
            // cannot see the constructor argument c.
            SnapshotConditionTableControl.Config = c;
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            this.TableControl = new SnapshotConditionTableControl(this);
            this.TableControl.Dock = DockStyle.Fill;
            this.tablePanel.Controls.Add(this.TableControl);
        }

        public SnapshotConditionTableControl SnapshotConditionTableControl
        {
            get { return this.TableControl as SnapshotConditionTableControl; }
        }

        protected override void btUp_Click(object sender, EventArgs e)
        {
            this.SnapshotConditionTableControl.MoveUp();
        }

        protected override void btDown_Click(object sender, EventArgs e)
        {
            this.SnapshotConditionTableControl.MoveDown();
        }

        protected override void btDelete_Click(object sender, EventArgs e)
        {
            this.SnapshotConditionTableControl.DeleteSelected();
        }
    }

    public class InspectraEditableComputationTableControl : InspectraEditableTableControl
    {
        /// <summary>
        /// bAnalog chooses Analog or Numeric, so a Digital table can be built only through the
        /// second constructor.
        /// </summary>
        public InspectraEditableComputationTableControl(bool bAnalog, bool bOffline, 
            ProfileBaseType profType = ProfileBaseType.Computations)
            : this(bAnalog ? ComputationTableType.Analog : ComputationTableType.Numeric, bOffline, profType)
        {
        }

        /// <summary>
        /// Always passes an EditableTableInfo, so the overrides below can read info without a null
        /// check.
        /// </summary>
        public InspectraEditableComputationTableControl(ComputationTableType tableType, bool bOffline, ProfileBaseType profType)
            : base(profType, new EditableTableInfo(tableType, bOffline))
        {
            btWizard.Visible = false;
        }

        protected override void CreateAdditionalControl(ProfileBaseType t, EditableTableInfo info)
        {
            // A settings control is added only for online, non-Digital tables. For example, Analog
            // online gets one, while Numeric offline and any Digital table do not.
            if (info.TableType != ComputationTableType.Digital && !info.Offline)
            {
                this.AdditionalControl = new SimpleComputationSettingsControl();
                // The panel height is taken from the settings control before docking, so the top
                // strip matches that control's own height.
                this.pnlAddTop.Height = AdditionalControl.Height;
                this.AdditionalControl.Dock = DockStyle.Fill;
                this.pnlAddTop.Controls.Add(AdditionalControl);
            }
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            this.TableControl = new InspectraComputationTableControl(this, t, info.TableType);
            this.TableControl.Dock = DockStyle.Fill;
            this.tablePanel.Controls.Add(TableControl);
        }

        /// <summary>
        /// The table is loaded first; the settings control, when present, then reads the same
        /// profile.
        /// </summary>
        public void LoadProfile(InspectraComputationProfile profile, IList<Computation> computations)
        {
            ComputationControl.LoadProfile(profile, computations);
            if (SimpleSettingsControl != null)
            {
                SimpleSettingsControl.LoadProfile(profile);
            }
        }

        public InspectraComputationTableControl ComputationControl
        {
            get { return this.TableControl as InspectraComputationTableControl; }
        }

        public SimpleComputationSettingsControl SimpleSettingsControl
        {
            get { return this.AdditionalControl as SimpleComputationSettingsControl; }
        }

        protected override void btUp_Click(object sender, EventArgs e)
        {
            this.ComputationControl.MoveUp();
        }

        protected override void btDown_Click(object sender, EventArgs e)
        {
            this.ComputationControl.MoveDown();
        }

        protected override void btDelete_Click(object sender, EventArgs e)
        {
            this.ComputationControl.DeleteSelected();
        }
    }

    public class InspectraEditablePlaceholderTableControl : InspectraEditableTableControl
    {
        public InspectraEditablePlaceholderTableControl(ProfileBaseType t, bool bSupportPlaceholderTypes)
            : base(t, null)
        {
            btWizard.Visible = false;
            this.PlaceholderControl.SupportPlaceholderTypes = bSupportPlaceholderTypes;
        }

        protected override void CreateTableControl(ProfileBaseType t, EditableTableInfo info)
        {
            this.TableControl = new InspectraPlaceholderControl(this);
            this.TableControl.Dock = DockStyle.Fill;
            this.tablePanel.Controls.Add(this.TableControl);
        }

        public InspectraPlaceholderControl PlaceholderControl
        {
            get {return this.TableControl as InspectraPlaceholderControl;}
        }

        protected override void btUp_Click(object sender, EventArgs e)
        {
            this.PlaceholderControl.MoveCurrentPlaceholdersUp();
        }

        protected override void btDown_Click(object sender, EventArgs e)
        {
            this.PlaceholderControl.MoveCurrentPlaceholdersDown();
        }

        protected override void btDelete_Click(object sender, EventArgs e)
        {
            this.PlaceholderControl.DeleteCurrentPlaceholders();
        }
    }

    public partial class InspectraEditableTableControl : UserControl
    {
        /// <summary>
        /// Container for components such as the tooltip; it is disposed together with this control.
        /// </summary>
        private IContainer components;
        #region Designer Code
        private System.Windows.Forms.Button btDelete;
        private System.Windows.Forms.Button btDown;
        private System.Windows.Forms.Button btUp;
        protected System.Windows.Forms.Panel tablePanel;
        private System.Windows.Forms.Button btCopy;
        private System.Windows.Forms.Button btPaste;
        private ToolTip tooltip;

        protected Button btWizard;
        protected Button btMax;
        protected Panel pnlMain;
        protected Panel pnlAddTop;

        /// <summary>
        /// Disposes the component container only on an explicit dispose, then lets the base class
        /// release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the buttons, table panel and tooltip, takes layout, text and tooltip strings
        /// from the resources, and adds the buttons and tablePanel to pnlMain. It wires each click
        /// to its virtual handler, so subclass overrides receive the clicks, except the wizard
        /// click, which goes to the non-virtual btWizard_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectraEditableTableControl));
            this.btDelete = new System.Windows.Forms.Button();
            this.btDown = new System.Windows.Forms.Button();
            this.btUp = new System.Windows.Forms.Button();
            this.tablePanel = new System.Windows.Forms.Panel();
            this.btCopy = new System.Windows.Forms.Button();
            this.btPaste = new System.Windows.Forms.Button();
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.btWizard = new System.Windows.Forms.Button();
            this.btMax = new System.Windows.Forms.Button();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlAddTop = new System.Windows.Forms.Panel();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // btDelete
            // 
            resources.ApplyResources(this.btDelete, "btDelete");
            this.btDelete.BackColor = System.Drawing.Color.Transparent;
            this.btDelete.Name = "btDelete";
            this.tooltip.SetToolTip(this.btDelete, resources.GetString("btDelete.ToolTip"));
            this.btDelete.UseVisualStyleBackColor = false;
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // btDown
            // 
            resources.ApplyResources(this.btDown, "btDown");
            this.btDown.BackColor = System.Drawing.Color.Transparent;
            this.btDown.Name = "btDown";
            this.tooltip.SetToolTip(this.btDown, resources.GetString("btDown.ToolTip"));
            this.btDown.UseVisualStyleBackColor = false;
            this.btDown.Click += new System.EventHandler(this.btDown_Click);
            // 
            // btUp
            // 
            resources.ApplyResources(this.btUp, "btUp");
            this.btUp.BackColor = System.Drawing.Color.Transparent;
            this.btUp.Name = "btUp";
            this.tooltip.SetToolTip(this.btUp, resources.GetString("btUp.ToolTip"));
            this.btUp.UseVisualStyleBackColor = false;
            this.btUp.Click += new System.EventHandler(this.btUp_Click);
            // 
            // tablePanel
            // 
            resources.ApplyResources(this.tablePanel, "tablePanel");
            this.tablePanel.Name = "tablePanel";
            // 
            // btCopy
            // 
            resources.ApplyResources(this.btCopy, "btCopy");
            this.btCopy.BackColor = System.Drawing.Color.Transparent;
            this.btCopy.Name = "btCopy";
            this.tooltip.SetToolTip(this.btCopy, resources.GetString("btCopy.ToolTip"));
            this.btCopy.UseVisualStyleBackColor = false;
            this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
            // 
            // btPaste
            // 
            resources.ApplyResources(this.btPaste, "btPaste");
            this.btPaste.BackColor = System.Drawing.Color.Transparent;
            this.btPaste.Name = "btPaste";
            this.tooltip.SetToolTip(this.btPaste, resources.GetString("btPaste.ToolTip"));
            this.btPaste.UseVisualStyleBackColor = false;
            this.btPaste.Click += new System.EventHandler(this.btPaste_Click);
            // 
            // btWizard
            // 
            resources.ApplyResources(this.btWizard, "btWizard");
            this.btWizard.BackColor = System.Drawing.Color.Transparent;
            this.btWizard.Name = "btWizard";
            this.tooltip.SetToolTip(this.btWizard, resources.GetString("btWizard.ToolTip"));
            this.btWizard.UseVisualStyleBackColor = false;
            this.btWizard.Click += new System.EventHandler(this.btWizard_Click);
            // 
            // btMax
            // 
            resources.ApplyResources(this.btMax, "btMax");
            this.btMax.BackColor = System.Drawing.Color.Transparent;
            this.btMax.Name = "btMax";
            this.tooltip.SetToolTip(this.btMax, resources.GetString("btMax.ToolTip"));
            this.btMax.UseVisualStyleBackColor = false;
            this.btMax.Click += new System.EventHandler(this.btMax_Click);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.btDown);
            this.pnlMain.Controls.Add(this.tablePanel);
            this.pnlMain.Controls.Add(this.btDelete);
            this.pnlMain.Controls.Add(this.btUp);
            this.pnlMain.Controls.Add(this.btCopy);
            this.pnlMain.Controls.Add(this.btPaste);
            this.pnlMain.Controls.Add(this.btMax);
            this.pnlMain.Controls.Add(this.btWizard);
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlAddTop
            // 
            resources.ApplyResources(this.pnlAddTop, "pnlAddTop");
            this.pnlAddTop.Name = "pnlAddTop";
            // 
            // InspectraEditableTableControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlAddTop);
            this.Name = "InspectraEditableTableControl";
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Carries the computation table type and offline flag into the constructor hooks; only the
    /// computation subclass creates one, and every other subclass passes null.
    /// </summary>
    public class EditableTableInfo
    {
        public ComputationTableType TableType;
        public bool Offline;
        public EditableTableInfo(ComputationTableType tableType, bool bOffline)
        {
            TableType = tableType;
            Offline = bOffline;
        }
    }

}
