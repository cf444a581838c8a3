/*
 * A dialog for choosing a base band or marker and an insertion position, with a single harmonics
 * tab page and a close button below it. The mode decides whether both comboboxes list the band
 * table's bands or the marker table's markers. The insert combobox also gets a final "at the
 * bottom" text entry. The constructor needs a fixed order: mode, then controls, then stored table
 * controls, then combobox filling. Any selection change repaints the matching table's grid.
 * BMWizardWrapper tracks the one open form, forgets it when it starts closing, and closes it when
 * the parent control is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia;
using qualelia.Processing;
using qualelia.Utility;
using qualelia.Logging;

using DevExpress.XtraEditors;

using Crownwood.DotNetMagic.Controls;

using TabControl = Crownwood.DotNetMagic.Controls.TabControl;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

namespace cytaRio.QuadaRo.Inspectra.Controls.BMWizard
{
  /// <summary>
  /// Settings are stored in private fields and the two table controls, and each rebuild of the
  /// comboboxes reads them back.
  /// </summary>
  public class BMWizardForm : Form
  {
    public static Form ParentFormForWizards = null;

    #region fields

    private Panel generalPanel;

    private SplitContainer splitContainer;

    private TabControl tabControl;
    private TabPage tabPageHarmonics;

    /// <summary>
    /// The harmonics page's content. It receives this form, the harmonic control and the band
    /// profile when it is built in InitControls.
    /// </summary>
    private BMWizardControl tabPageHarmonicsBandWizardControl;
    private BMWizardHarmonicControl elementWizardHarmonicControl;

    private Panel elementPanel;

    private ComboBoxEdit baseCombobox;
    private Label lbBaseCombobox;

    private ComboBoxEdit insertCombobox;
    private Label lbInsertCombobox;

    private Button closeButton;

    /// <summary>
    /// Set once in InitFields. BandControl is used without null checks, so it must be non-null.
    /// MarkerControl may be null, and every marker path guards against that.
    /// </summary>
    internal InspectraBandTableControl BandControl { get; private set; }
    internal InspectraMarkerTableControl MarkerControl { get; private set; }

    /// <summary>
    /// The elements the form was opened for, kept so the WizardMode setter can rebuild the base
    /// selection around them after a mode switch.
    /// </summary>
    cytaRio.Shared.Inspectra.CInspectraBand callingBand;
    cytaRio.Shared.Inspectra.CInspectraMarker callingMarker;

    /// <summary>
    /// Read directly by InitComboboxes and the event handler, and read through the WizardMode
    /// property by SetLabels and DisableForm.
    /// </summary>
    private WizardFormMode wizardMode;


    /// <summary>
    /// Public static and shared by every instance. The base combobox and its label use the
    /// lightened dark blue, and the insert pair uses green.
    /// </summary>
    public static Color CurrentBandColor = ControlPaint.Light(Color.DarkBlue, 100);
    public static Color InsertBandColor = Color.Green;

    private System.ComponentModel.IContainer components;

    #endregion

    /// <summary>
    /// InitControls gets bandControl as a parameter because BandControl is still unset at that
    /// point. InitFields must run before InitComboboxes, which reads BandControl and MarkerControl.
    /// The first fill passes no insertion element and initMode true, so the insert selection
    /// defaults to the element after the base.
    /// </summary>
    internal BMWizardForm(cytaRio.Shared.Inspectra.CInspectraBand callingBand, InspectraBandTableControl bandControl,
      cytaRio.Shared.Inspectra.CInspectraMarker callingMarker, InspectraMarkerTableControl markerControl, WizardFormMode wizardMode,
      IConfig config)
    {
      InitializeComponent();

      // Assigned to the field, not the property, so the setter's combobox rebuild does not run
      // before the controls exist.
      this.wizardMode = wizardMode;
      this.InitIconAndFormText();

      this.Config = config;
      this.InitControls(bandControl);
      this.InitFields(bandControl, callingBand, markerControl, callingMarker);
      this.InitEvents();

      this.InitComboboxes(callingBand, null, callingMarker, null, true);

      this.tabPageHarmonicsBandWizardControl.UpdateButtonsState();
    }

    /// <summary>
    /// Mode None returns early, so the caption and icon from before stay in place. On first use
    /// that is the designer's caption.
    /// </summary>
    private void InitIconAndFormText()
    {
      if (this.wizardMode == WizardFormMode.None)
        return;

      if (this.wizardMode == WizardFormMode.Band)
      {
        this.Text = cytaRio.QuadaRo.Properties.Resources.BandGenerationWizard;
        this.Icon = qualelia.View.Utility.Properties.Resources.bands_16;
      }
      else if (this.wizardMode == WizardFormMode.Marker)
      {
        this.Text = cytaRio.QuadaRo.Properties.Resources.MarkerGenerationWizard;
        this.Icon = qualelia.Icons.Gui.All.Ico.Parallel();
      }
    }

    private void InitFields(InspectraBandTableControl bandControl, cytaRio.Shared.Inspectra.CInspectraBand callingBand,
      InspectraMarkerTableControl markerControl, cytaRio.Shared.Inspectra.CInspectraMarker callingMarker)
    {
      BandControl = bandControl;
      this.callingBand = callingBand;

      MarkerControl = markerControl;
      this.callingMarker = callingMarker;
    }

    /// <summary>
    /// Panel1 of the split container holds the element panel docked on top and the tab control
    /// filling the rest. Panel2 is a strip that holds only the close button.
    /// </summary>
    private void InitControls(InspectraBandTableControl bandControl)
    {
      this.generalPanel = new Panel();
      this.generalPanel.Dock = DockStyle.Fill;
      this.Controls.Add(this.generalPanel);

      int buttonPanelHeight = 50;
      
      this.splitContainer = new SplitContainer();
      this.splitContainer.Dock = DockStyle.Fill;
      this.splitContainer.Orientation = Orientation.Horizontal;
      // The top panel gets the container height minus 50 pixels. With FixedPanel set to Panel2,
      // resizing the form keeps the bottom strip's height, and IsSplitterFixed stops the user
      // dragging the splitter.
      this.splitContainer.SplitterDistance = this.splitContainer.Height - buttonPanelHeight; 
      this.splitContainer.FixedPanel = FixedPanel.Panel2;
      this.splitContainer.IsSplitterFixed = true;
      this.generalPanel.Controls.Add(this.splitContainer);

      int panelsUpperHeight = 90;
      this.elementPanel = new Panel();
      this.elementPanel.Height = panelsUpperHeight;

        #region main combobox-part

      this.baseCombobox = new ComboBoxEdit();
      // With text editing disabled, the user can only pick from the list, so SelectedItem is
      // either a list entry or null.
      this.baseCombobox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.baseCombobox.Width = 250;
      this.baseCombobox.ForeColor = CurrentBandColor;
      this.baseCombobox.Properties.HotTrackItems = true;

      this.lbBaseCombobox = new Label();
      this.lbBaseCombobox.Width = 125;
      this.lbBaseCombobox.ForeColor = CurrentBandColor;


      this.insertCombobox = new ComboBoxEdit();
      this.insertCombobox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.insertCombobox.Width = 250;
      this.insertCombobox.ForeColor = InsertBandColor;
      this.insertCombobox.Properties.HotTrackItems = true;

      this.lbInsertCombobox = new Label();
      this.lbInsertCombobox.Width = 125;
      this.lbInsertCombobox.ForeColor = InsertBandColor;

      this.elementPanel.Controls.Add(this.lbBaseCombobox);
      this.elementPanel.Controls.Add(this.baseCombobox);

      this.elementPanel.Controls.Add(this.lbInsertCombobox);
      this.elementPanel.Controls.Add(this.insertCombobox);

      this.baseCombobox.TabIndex = 0;
      this.baseCombobox.TabIndex = 1;
      
      this.lbBaseCombobox.Location = new Point(20, 18);
      this.baseCombobox.Location = new Point(150, 16);

      this.lbInsertCombobox.Location = new Point(20, 51);
      this.insertCombobox.Location = new Point(150, 49);

      // A maximum width of 0 means no width limit. The height stays capped at 90, so the
      // top-docked panel cannot grow taller.
      this.elementPanel.MaximumSize = new Size(0, panelsUpperHeight);
      this.elementPanel.Dock = DockStyle.Top;

      #endregion

        #region tabControl-part
      
      this.tabPageHarmonics = new TabPage();
      this.tabPageHarmonics.Title = cytaRio.QuadaRo.Properties.Resources.Harmonics;

      this.tabControl = new TabControl();
      this.tabControl.PositionTop = true;
      this.tabControl.MediaPlayerDockSides = false;
      this.tabControl.OfficeDockSides = false;
      this.tabControl.ShowArrows = false;
      this.tabControl.ShowClose = false;
      this.tabControl.ShowDropSelect = false;
      this.tabControl.TextInactiveColor = System.Drawing.SystemColors.ControlText;
      this.tabControl.TextTips = true;

      this.elementWizardHarmonicControl = new BMWizardHarmonicControl();
      // Reads bandControl.Profile here, so a null bandControl fails during construction.
      this.tabPageHarmonicsBandWizardControl = new BMWizardControl(this, this.elementWizardHarmonicControl, bandControl.Profile);

      this.tabControl.TabPages.Add(this.tabPageHarmonics);
      this.tabControl.SelectedIndex = 0;

      this.tabPageHarmonicsBandWizardControl.Dock = DockStyle.Fill;
      this.tabPageHarmonics.Controls.Add(this.tabPageHarmonicsBandWizardControl);

      cytaRio.QuadaRo.Controls.TabControlStyle.Style(this.tabControl);
      this.tabControl.Dock = DockStyle.Fill;
      this.tabControl.BackColor = SystemColors.ButtonFace;

      #endregion

        #region button

      this.closeButton = new Button();
      this.closeButton.Text = cytaRio.QuadaRo.Properties.Resources.Close;
      this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      // Places the button 18 pixels plus its own width from the right edge of Panel2, 15 pixels
      // down. The bottom-right anchor keeps it in that corner when the form resizes.
      this.closeButton.Location = new Point(this.splitContainer.Panel2.Width - 18 - this.closeButton.Width, 15);
      this.splitContainer.Panel2.Controls.Add(this.closeButton);
        #endregion

      // WinForms lays out docking starting from the last control added. The top-docked
      // elementPanel, added second, therefore claims its strip before tabControl fills the
      // remaining space.
      this.splitContainer.Panel1.Controls.Add(this.tabControl);
      this.splitContainer.Panel1.Controls.Add(this.elementPanel);

      this.elementPanel.TabIndex = 0;
      this.tabControl.TabIndex = 1;

      this.SetLabels();
    }

    /// <summary>
    /// Each label text gets a trailing colon. Mode None leaves both labels untouched.
    /// </summary>
    private void SetLabels()
    {
      if (this.WizardMode == WizardFormMode.None)
        return;

      if (this.WizardMode == WizardFormMode.Band)
      {
        this.lbInsertCombobox.Text = cytaRio.QuadaRo.Properties.Resources.InsertBand + ":";
        this.lbBaseCombobox.Text = cytaRio.QuadaRo.Properties.Resources.FundamentalBand + ":";
      }
      else if (this.WizardMode == WizardFormMode.Marker)
      {
        this.lbInsertCombobox.Text = cytaRio.QuadaRo.Properties.Resources.InsertMarker + ":";
        this.lbBaseCombobox.Text = cytaRio.QuadaRo.Properties.Resources.FundamentalMarker + ":";
      }
    }

    #region events

    private void InitEvents()
    {
      this.closeButton.Click += this.closeButton_Click;
      this.insertCombobox.EditValueChanged += this.Combobox_EditValueChanged;
      this.baseCombobox.EditValueChanged += this.Combobox_EditValueChanged;
    }

    /// <summary>
    /// Both comboboxes share this handler. Only the grid for the current mode is repainted, and in
    /// marker mode only when a marker table exists.
    /// </summary>
    private void Combobox_EditValueChanged(object sender, EventArgs e)
    {
      if (this.wizardMode == WizardFormMode.Band)
      {
        this.BandControl.InvalidateGridview();
      }
      else if (WizardFormMode.Marker == this.wizardMode && this.MarkerControl != null)
      {
        this.MarkerControl.InvalidateGridview();
      }
    }

    private void closeButton_Click(object sender, EventArgs e)
    {
      this.Close();
    }
    #endregion

    #region properties

    /// <summary>
    /// Only a real mode change triggers work. The current insert selection is read as an argument
    /// before InitComboboxes clears the lists, so it is kept if it is in the new list. DisableForm
    /// runs last so it sees the rebuilt selection.
    /// </summary>
    public WizardFormMode WizardMode
    {
      get
      {
        return this.wizardMode;
      }
      set
      {
        if (this.wizardMode != value)
        {
          this.wizardMode = value;
          this.InitComboboxes(this.callingBand, this.InsertBand, this.callingMarker, this.InsertMarker, true);
          this.tabPageHarmonicsBandWizardControl.UpdateButtonsState();
          SetLabels();
          this.InitIconAndFormText();
          this.DisableForm(this.wizardMode == WizardFormMode.None);
        }
      }
    }

    /// <summary>
    /// Returns null when nothing is selected or when the selection is a marker. The setter treats a
    /// value not in the list as clearing the selection, and it repaints the band grid only when the
    /// value differs from the current one.
    /// </summary>
    public cytaRio.Shared.Inspectra.CInspectraBand CurrentBand
    {
      get
      {
        return this.baseCombobox.SelectedItem as cytaRio.Shared.Inspectra.CInspectraBand;
      }
      set
      {
        if (this.baseCombobox.SelectedItem == value)
          return;

        if (this.baseCombobox.Properties.Items.Contains(value))
          this.baseCombobox.SelectedItem = value;
        else
          this.baseCombobox.SelectedItem = null;

        this.BandControl.InvalidateGridview();
      }
    }

    /// <summary>
    /// Returns null when the bottom text entry is selected, because the "as" cast on a string gives
    /// null.
    /// </summary>
    public cytaRio.Shared.Inspectra.CInspectraBand InsertBand
    {
      get
      {
        return this.insertCombobox.SelectedItem as cytaRio.Shared.Inspectra.CInspectraBand;
      }
      set
      {
        if (this.insertCombobox.SelectedItem == value)
          return;

        if (this.insertCombobox.Properties.Items.Contains(value))
          this.insertCombobox.SelectedItem = value;
        else
          this.insertCombobox.SelectedItem = null;

        this.BandControl.InvalidateGridview();
      }
    }

    /// <summary>
    /// Same rules as CurrentBand, but the repaint is skipped when there is no marker table.
    /// </summary>
    public cytaRio.Shared.Inspectra.CInspectraMarker CurrentMarker
    {
      get
      {
        return this.baseCombobox.SelectedItem as cytaRio.Shared.Inspectra.CInspectraMarker;
      }
      set
      {
        if (this.baseCombobox.SelectedItem == value)
          return;

        if (this.baseCombobox.Properties.Items.Contains(value))
          this.baseCombobox.SelectedItem = value;
        else
          this.baseCombobox.SelectedItem = null;

        this.MarkerControl?.InvalidateGridview();
      }
    }

    public cytaRio.Shared.Inspectra.CInspectraMarker InsertMarker
    {
      get
      {
        return this.insertCombobox.SelectedItem as cytaRio.Shared.Inspectra.CInspectraMarker;
      }
      set
      {
        if (this.insertCombobox.SelectedItem == value)
          return;

        if (this.insertCombobox.Properties.Items.Contains(value))
          this.insertCombobox.SelectedItem = value;
        else
          this.insertCombobox.SelectedItem = null;

        this.MarkerControl?.InvalidateGridview();
      }
    }

    /// <summary>
    /// Get-only, so it can only be assigned in the constructor.
    /// </summary>
    public IConfig Config { get; }

    public BindingList<cytaRio.Shared.Inspectra.CInspectraBand> Bands
    {
      get { return this.BandControl.Bands; }
    }

    /// <summary>
    /// Without a marker table, each call returns a new empty list, so items added to it are not
    /// kept anywhere.
    /// </summary>
    public BindingList<cytaRio.Shared.Inspectra.CInspectraMarker> Markers
    {
      get { return this.MarkerControl?.Markers ?? new BindingList<cytaRio.Shared.Inspectra.CInspectraMarker>(); }
    }

    #endregion

    #region methods
    /// <summary>
    /// Only the upper panel is affected, so the close button stays usable. Passing false does not
    /// by itself enable the panel. For example, in Band mode with no base band selected,
    /// DisableForm(false) still sets Enabled to false.
    /// </summary>
    public void DisableForm(bool disable)
    {
      this.splitContainer.Panel1.Enabled =
        !disable &&
          (this.WizardMode != WizardFormMode.Band || this.CurrentBand != null) &&
          (this.WizardMode != WizardFormMode.Marker || this.CurrentMarker != null);
    }

    /// <summary>
    /// Passes the new profile to the harmonics page, then rebuilds with initMode true so the insert
    /// default is worked out again. Both grids are repainted afterwards.
    /// </summary>
    public void ProfileChanged()
    {
      this.tabPageHarmonicsBandWizardControl.ProfileChanged(this.BandControl.Profile);

      this.ReInitComboboxes(true);

      this.BandControl.InvalidateGridview();
      this.MarkerControl?.InvalidateGridview();
    }

    public void BandsChanged()
    {
      this.BandsChanged(false);
    }

    /// <summary>
    /// The parameterless overload passes false, so an insert choice that is no longer valid falls
    /// back to the bottom entry unless the band limit is reached. After the rebuild, both
    /// selections are cleared and set again, so they are reassigned even when unchanged.
    /// </summary>
    public void BandsChanged(bool initMode)
    {
      this.ReInitComboboxes(initMode);

      var c = this.baseCombobox.SelectedItem;
      var i = this.insertCombobox.SelectedItem;

      this.baseCombobox.SelectedItem = null;
      this.insertCombobox.SelectedItem = null;

      this.baseCombobox.SelectedItem = c;
      this.insertCombobox.SelectedItem = i;

      this.BandControl.InvalidateGridview();
    }

    public void MarkersChanged()
    {
      this.MarkersChanged(false);
    }

    public void MarkersChanged(bool initMode)
    {
      this.ReInitComboboxes(initMode);

      var c = this.baseCombobox.SelectedItem;
      var i = this.insertCombobox.SelectedItem;

      this.baseCombobox.SelectedItem = null;
      this.insertCombobox.SelectedItem = null;

      this.baseCombobox.SelectedItem = c;
      this.insertCombobox.SelectedItem = i;

      this.MarkerControl?.InvalidateGridview();
    }

    /// <summary>
    /// Uses the present selections as the preferred ones, so a rebuild keeps them when they are
    /// still in the lists.
    /// </summary>
    public void ReInitComboboxes(bool initMode)
    {
      this.InitComboboxes(this.CurrentBand, this.InsertBand, this.CurrentMarker, this.InsertMarker, initMode);
    }

    /// <summary>
    /// Built from the resource text on every call, so each call gives an equal but separate string
    /// instance.
    /// </summary>
    public string GetBottomInsertItemString()
    {
      return "<" + cytaRio.QuadaRo.Properties.Resources.AtTheBottom + ">";
    }

    /// <summary>
    /// Both lists get the same elements in table order, and the insert list gets one extra final
    /// entry, the bottom text. The base keeps currentBand if it is listed, else takes the first
    /// band, else stays null. An insertion element that is not usable is dropped. The insert
    /// default is the element after the base only when initMode is set or the band count has
    /// reached the profile's current maximum. Otherwise the bottom entry is selected.
    /// </summary>
    private void InitComboboxes(cytaRio.Shared.Inspectra.CInspectraBand currentBand, 
      cytaRio.Shared.Inspectra.CInspectraBand insertionBand, 
      cytaRio.Shared.Inspectra.CInspectraMarker currentMarker,
      cytaRio.Shared.Inspectra.CInspectraMarker insertionMarker,
      bool initMode)
    {
      this.baseCombobox.Properties.Items.Clear();
      this.insertCombobox.Properties.Items.Clear();

      this.baseCombobox.SelectedItem = null;
      this.insertCombobox.SelectedItem = null;

      if (this.wizardMode == WizardFormMode.Band)
      {
        foreach (var band in this.BandControl.Bands)
        {
          this.baseCombobox.Properties.Items.Add(band);
          this.insertCombobox.Properties.Items.Add(band);
        }
      }
      else if (this.wizardMode == WizardFormMode.Marker && this.MarkerControl != null)
      {
        foreach (var m in this.MarkerControl.Markers)
        {
          this.baseCombobox.Properties.Items.Add(m);
          this.insertCombobox.Properties.Items.Add(m);
        }
      }

      this.insertCombobox.Properties.Items.Add(GetBottomInsertItemString());


      if (this.wizardMode == WizardFormMode.Band)
      {
        int idx = this.baseCombobox.Properties.Items.IndexOf(currentBand);
        this.baseCombobox.SelectedItem = null;
        this.baseCombobox.SelectedItem = idx >= 0 && this.baseCombobox.Properties.Items[idx] == currentBand ? currentBand :
          this.BandControl.Bands.Count > 0 ? this.BandControl.Bands[0] : null;

        idx = this.baseCombobox.Properties.Items.IndexOf(insertionBand);
        // The index is looked up in the base list and then used on the insert list. This works
        // because the insert list repeats the base items in the same order.
        if (insertionBand == null || idx < 0 || this.insertCombobox.Properties.Items[idx] != insertionBand)
        {
          insertionBand = null;
          if (initMode ||
              ((this.BandControl.Profile != null) && (this.BandControl.Bands.Count >= this.BandControl.Profile.CurrentMaximumNumberOfBands)))
          {
            // Worked example with bands A, B, C. If the base is A at index 0, i is 1 and the
            // insert default is B. If the base is C at index 2, i is 3, which is not below the
            // base count of 3, so the bottom entry is selected instead.
            int i = this.baseCombobox.SelectedIndex + 1;
            if (i < this.baseCombobox.Properties.Items.Count)
              insertionBand = this.baseCombobox.Properties.Items[i] as cytaRio.Shared.Inspectra.CInspectraBand;
          }
        }
        if (insertionBand != null)
        {
          this.insertCombobox.SelectedItem = insertionBand;
        }
        else
        {
          this.insertCombobox.SelectedItem = GetBottomInsertItemString();
        }
      }
      else if (this.wizardMode == WizardFormMode.Marker && this.MarkerControl != null)
      {
        int idx = this.baseCombobox.Properties.Items.IndexOf(currentMarker);
        this.baseCombobox.SelectedItem = null;
        this.baseCombobox.SelectedItem = idx >= 0 && this.baseCombobox.Properties.Items[idx] == currentMarker ? currentMarker :
          this.MarkerControl.Markers.Count > 0 ? this.MarkerControl.Markers[0] : null;

        idx = this.baseCombobox.Properties.Items.IndexOf(insertionMarker);
        if (insertionMarker == null || idx < 0 || this.insertCombobox.Properties.Items[idx] != insertionMarker)
        {
          insertionMarker = null;
          // The marker branch works like the band branch, but the condition is a fixed count of
          // 512 markers instead of a profile limit.
          if (initMode ||
              this.MarkerControl.Markers.Count >= 512)
          {
            int i = this.baseCombobox.SelectedIndex + 1;
            if (i < this.baseCombobox.Properties.Items.Count)
              insertionMarker = this.baseCombobox.Properties.Items[i] as cytaRio.Shared.Inspectra.CInspectraMarker;
          }
        }
        if (insertionMarker != null)
        {
          this.insertCombobox.SelectedItem = insertionMarker;
        }
        else
        {
          this.insertCombobox.SelectedItem = GetBottomInsertItemString();
        }
      }

      // This step can only disable the form, when there is no base selection for the mode or no
      // band profile. Enabling happens through other DisableForm calls, such as the one in the
      // WizardMode setter.
      if ((this.WizardMode == WizardFormMode.Band && this.CurrentBand == null) ||
          (this.WizardMode == WizardFormMode.Marker && this.CurrentMarker == null) ||
          (this.BandControl.Profile == null))
      {
        this.DisableForm(true);
      }
    }

    /// <summary>
    /// With the defaults of -1 and 0, the table is only reloaded. A selection is applied only when
    /// selectionCount is positive.
    /// </summary>
    public void UpdateBandControl(int selectionStart = -1, int selectionCount = 0)
    {
      this.BandControl.ReloadBands();
      if (selectionCount > 0)
      {
        this.BandControl.SelectBands(selectionStart, selectionCount);
      }
    }

    /// <summary>
    /// Does nothing at all when there is no marker table.
    /// </summary>
    public void UpdateMarkerControl(int selectionStart = -1, int selectionCount = 0)
    {
      this.MarkerControl?.ReloadMarkers();
      if (selectionCount > 0)
      {
        this.MarkerControl?.SelectMarkers(selectionStart, selectionCount);
      }
    }

    #endregion

    /// <summary>
    /// Runs after the base Closing handling, whether or not a handler set e.Cancel. Only controls
    /// placed directly on each tab page are checked for ISaveToRegistry; nested controls are not
    /// searched.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);

      foreach (TabPage skinTabPage in this.tabControl.TabPages)
      {
        foreach (Control skinTabPageControl in skinTabPage.Controls)
        {
          var wizardControl = skinTabPageControl as ISaveToRegistry;
          if (wizardControl != null)
          {
            wizardControl.SaveToRegistry();
          }
        }
      }
    }

    /// <summary>
    /// Escape closes the form and returns true, so the key is treated as handled. Every other key
    /// goes to the base handling.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if (msg.WParam.ToInt32() == (int)Keys.Escape)
      {
        this.Close();
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sets a 550 by 325 client area, hides the maximize and minimize boxes, and hides the size
    /// grip. The caption set here is replaced by InitIconAndFormText in Band and Marker modes.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(550, 325);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "BMWizardForm";
      this.Text = "BandWizardForm";
      this.SizeGripStyle = SizeGripStyle.Hide;
      this.ResumeLayout(false);

    }
  }

  /// <summary>
  /// Registers itself on the band and marker table controls it receives. It holds at most one
  /// current wizard form at a time.
  /// </summary>
  public class BMWizardWrapper
  {
    public Control ParentControl;

    internal InspectraBandTableControl BandControl;

    internal InspectraMarkerTableControl MarkerControl;

    private BMWizardForm currentBMWizardForm;

    /// <summary>
    /// The parent must be non-null, because its Disposed event is subscribed without a check. Null
    /// table controls are stored as they are and not linked back.
    /// </summary>
    public BMWizardWrapper(Control parent, InspectraBandTableControl bandControl, InspectraMarkerTableControl markerControl)
    {
      ParentControl = parent;
      this.CurrentBMWizardForm = null;

      BandControl = bandControl;
      if (bandControl != null)
      {
        bandControl.BMWizardWrapper = this;
      }

      MarkerControl = markerControl;
      if (markerControl != null)
      {
        markerControl.BMWizardWrapper = this;
      }

      ParentControl.Disposed += ParentControl_Disposed;
    }

    /// <summary>
    /// Closes any tracked form when the parent goes away, then unsubscribes so the handler cannot
    /// run a second time.
    /// </summary>
    private void ParentControl_Disposed(object sender, EventArgs e)
    {
      if (CurrentBMWizardForm != null)
      {
        CurrentBMWizardForm.Close();
      }
      ParentControl.Disposed -= ParentControl_Disposed;
    }


    /// <summary>
    /// Moves the FormClosing subscription from the old form to the new one, so only the tracked
    /// form can clear this reference. Assigning the same form again returns early, which avoids
    /// subscribing twice.
    /// </summary>
    public BMWizardForm CurrentBMWizardForm
    {
      set
      {
        if (this.currentBMWizardForm == value)
          return;

        if (this.currentBMWizardForm != null)
          this.currentBMWizardForm.FormClosing -= this.value_FormClosing;
        if (value != null)
          value.FormClosing += this.value_FormClosing;

        this.currentBMWizardForm = value;
      }
      get
      {
        return this.currentBMWizardForm;
      }
    }

    /// <summary>
    /// Clearing the reference here also makes the setter detach this handler from the closing form.
    /// </summary>
    private void value_FormClosing(object sender, FormClosingEventArgs e)
    {
      this.CurrentBMWizardForm = null;
    }

  }
}
