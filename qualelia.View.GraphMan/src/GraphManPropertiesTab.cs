/*
 * A WinForms preferences page for trend graph settings that copies a PrefGraphMan configuration
 * into its controls. The constructor builds the designer controls, lays a gradient editor and
 * three font editors over placeholder labels, and fills the orientation and anchor-marker combos.
 * LoadDatasource must run next: it takes its config either directly (preferences path) or from a
 * live GraphManager, registers the tab in the static name-keyed cache, and sets every control from
 * the config. GetInstance reads that cache and Dispose removes the entry. The sixteen signal
 * colour buttons feed the public SignalColors array through one shared ColorChanged handler, which
 * ignoreColorChanged mutes during bulk loads.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;
using Icons = qualelia.Icons;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Summary description for PropertiesTab.
    /// </summary>
    internal partial class GraphManPropertiesTab : UserControl, qualelia.View.GraphMan.Common.IViewPropertiesNode, qualelia.Client.View.IViewPreferencesNodeWithHelp, qualelia.Client.View.IViewPreferencesNode
    {
        /// <summary>
        /// Cache of open tabs keyed by preference graph name. Every tab loaded from a GraphManager
        /// shares the key "NotPreference", so the last one loaded wins. An entry is removed only
        /// when its tab is disposed.
        /// </summary>
        private static readonly Dictionary<string, GraphManPropertiesTab> instances = new Dictionary<string, GraphManPropertiesTab>();
        /// <summary>
        /// Created in the constructor and placed in groupBox2 over lblGradEdit; LoadDatasource and
        /// ChangeBlendColor both assign its Blend.
        /// </summary>
        private readonly qualelia.View.Utility.GradientEditControl gradEdit;
        /// <summary>
        /// These three font editors are built by ReplaceLabelWithFontControl over the bordered
        /// labels in groupBox3, and LoadDatasource fills them from the config's scaled fonts.
        /// </summary>
        private readonly qualelia.View.Utility.GenericValueEditor edFontAxis;
        private readonly qualelia.View.Utility.GenericValueEditor edFontLegend;
        private readonly qualelia.View.Utility.GenericValueEditor edFontText;
        /// <summary>
        /// Maps signal index to button, so index order here, not designer order, decides which
        /// colour slot a button edits.
        /// </summary>
        private readonly qualelia.View.Utility.ButtonColorEdit[] clSignals;       
        /// <summary>
        /// Null in the preferences path; set only when LoadDatasource receives a GraphManager.
        /// </summary>
        private qualelia.View.Utility.ChannelTreeCombobox comboOrientation = null;
        /// <summary>
        /// True only between the two assignments around the signal-colour loop in LoadDatasource.
        /// </summary>
        private bool ignoreColorChanged;
        /// <summary>
        /// Key under which this tab sits in instances; null until LoadDatasource runs, so an
        /// unloaded tab is never cached.
        /// </summary>
        private string graphPrefName = null;
        /// <summary>
        /// Null when built through the parameterless or bool-only constructors, which also decides
        /// whether cbOrientation gets its fixed items.
        /// </summary>
        private readonly qualelia.Client.View.IViewHost host;

        private IContainer components;
        private Label label3;
        private Label lblGradEdit;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private RadioButton rbGraphGrad;
        private RadioButton rbGraphSingle;
        private CheckBox ckSmooth;
        private qualelia.View.Utility.ImageCombo cbOrientation;
        private Label label2;
        private Label label4;
        private Label label5;
        private Label label6;
        /// <summary>
        /// The designer adds these sixteen buttons to groupBox2 in a mixed order; only the
        /// clSignals array in the constructor fixes their indexes.
        /// </summary>
        private qualelia.View.Utility.ButtonColorEdit btSignal0;
        private qualelia.View.Utility.ButtonColorEdit btSignal1;
        private qualelia.View.Utility.ButtonColorEdit btSignal2;
        private qualelia.View.Utility.ButtonColorEdit btSignal3;
        private qualelia.View.Utility.ButtonColorEdit btSignal4;
        private qualelia.View.Utility.ButtonColorEdit btSignal5;
        private qualelia.View.Utility.ButtonColorEdit btSignal6;
        private qualelia.View.Utility.ButtonColorEdit btSignal7;
        private qualelia.View.Utility.ButtonColorEdit btSignal8;
        private qualelia.View.Utility.ButtonColorEdit btSignal9;
        private qualelia.View.Utility.ButtonColorEdit btSignal10;
        private qualelia.View.Utility.ButtonColorEdit btSignal11;
        private qualelia.View.Utility.ButtonColorEdit btSignal12;
        private qualelia.View.Utility.ButtonColorEdit btSignal13;
        private qualelia.View.Utility.ButtonColorEdit btSignal14;
        private qualelia.View.Utility.ButtonColorEdit btSignal15;
        private GroupBox groupBox3;
        private Label label7;
        private Label label8;
        private Label lblFontAxis;
        private Label lblFontLegend;
        private qualelia.View.Utility.ButtonColorEdit clGrid;
        private qualelia.View.Utility.ButtonColorEdit clAxis;
        private qualelia.View.Utility.ButtonColorEdit clBack;
        private qualelia.View.Utility.ButtonColorEdit clGraphSingle;
        private Label label1;
        private CheckBox ckShowToolbar;
        private Label lbMaxIdleTime;
        private Label lbMaxIdleTimeUnit;
        private CheckBox ckShowSignalBars;
        private NumericUpDown spMaxIdleTime;
        private Label lbTimerIntervalUnit;
        private Label lbTimerInterval;
        private NumericUpDown spTimerInterval;
        private CheckBox ckShowClose;
        private CheckBox ckShowGridlines;
        private CheckBox ckShowYAxes;
        private Label lbFontTextDescr;
        private Label lblFontText;
        private CheckBox ckShowVisibilityIcons;
        private CheckBox ckTextOverlap;
        private CheckBox ckDisableYAxes;
        private CheckBox ckSetLastKnownTime;
        private qualelia.View.Utility.ButtonColorEdit clMinorGrid;
        private Label label15;
        private CheckBox ckAlwaysShowX;
        private CheckBox ckShowColorAxis;
        private ComboBox cbAnchorMarkers;
        private Label lblAnchorMarkers;
        private CheckBox ckDigitalOnTop;

        /// <summary>
        /// Equivalent to non-analyzer mode with no host, so cbOrientation receives its four fixed
        /// layout items.
        /// </summary>
        public GraphManPropertiesTab() :
            this(false, null)
        {

        }

        public GraphManPropertiesTab(bool bIsAnalyzerMode) :
            this(bIsAnalyzerMode, null)
        {
            
        }

        public GraphManPropertiesTab(qualelia.Client.View.IViewHost host) :
            this(false, host)
        {

        }

        /// <summary>
        /// A non-null host leaves cbOrientation without items, which suits only the GraphManager
        /// path of LoadDatasource, where that combo is replaced.
        /// </summary>
        public GraphManPropertiesTab(bool bIsAnalyzerMode, qualelia.Client.View.IViewHost host)
        {
            // Must come first, because every step below reads controls it creates, such as
            // lblGradEdit, the font labels and the signal buttons.
            InitializeComponent();
            
            // Starts empty; this page exposes no child preference nodes of its own.
            Nodes = new List<qualelia.Client.View.IViewPreferencesNode>();
            
            // The gradient editor takes the place of the bordered placeholder label, copying its
            // geometry and tab order. The label stays in the group underneath it.
            gradEdit = new qualelia.View.Utility.GradientEditControl();
            gradEdit.Size = lblGradEdit.Size;
            gradEdit.Location = lblGradEdit.Location;
            gradEdit.Anchor = lblGradEdit.Anchor;
            gradEdit.ValueChanged += gradEdit_ValueChanged;
            gradEdit.TabIndex = lblGradEdit.TabIndex;
            // groupBox2 is also lblGradEdit's parent, so the copied Location means the same
            // position inside the group.
            groupBox2.Controls.Add(gradEdit);

            // Each call relies on InitializeComponent having already put the label into groupBox3;
            // an unparented label would throw at Parent.Controls.
            this.edFontAxis = ReplaceLabelWithFontControl(lblFontAxis);
            this.edFontLegend = ReplaceLabelWithFontControl(lblFontLegend);
            this.edFontText = ReplaceLabelWithFontControl(lblFontText);

            if (host == null)
            {
                // The four arrows are added in the same order as the items below, so items 0 to 3
                // pair with arrows at positions 0 to 3.
                cbOrientation.ImageList = new ImageList();
                cbOrientation.ImageList.ColorDepth = ColorDepth.Depth32Bit;
                cbOrientation.ImageList.Images.Add(Icons.Gui.Standard.Images.ArrowRight(16));
                cbOrientation.ImageList.Images.Add(Icons.Gui.Standard.Images.ArrowLeft(16));
                cbOrientation.ImageList.Images.Add(Icons.Gui.Standard.Images.ArrowDown(16));
                cbOrientation.ImageList.Images.Add(Icons.Gui.Standard.Images.ArrowUp(16));

                cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(View.Properties.Resources.Recorder_LR, 0));
                cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(View.Properties.Resources.Recorder_RL, 1));
                cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(View.Properties.Resources.Recorder_TB, 2));
                cbOrientation.Items.Add(new qualelia.View.Utility.ImageComboItem(View.Properties.Resources.Recorder_BT, 3));
            }

            // The item order here is what the indexes 0, 1 and 2 in LoadDatasource refer to, so
            // inserting or reordering items changes which option a config selects.
            cbAnchorMarkers.Items.Add(View.Properties.Resources.AnchorMarkersNone);
            cbAnchorMarkers.Items.Add(View.Properties.Resources.AnchorMarkersOnXAxis);
            cbAnchorMarkers.Items.Add(View.Properties.Resources.AnchorMarkersOnLeftRightPosition);

            // Index i here is signal i. SignalColors has the same 16 slots.
            clSignals = new[]
            {
                btSignal0, btSignal1, btSignal2, btSignal3, btSignal4, btSignal5, btSignal6, btSignal7,
                btSignal8, btSignal9, btSignal10, btSignal11, btSignal12, btSignal13, btSignal14, btSignal15
            };
            ignoreColorChanged = false;
            // Stays at default (empty) colours until LoadDatasource or a button change fills it.
            SignalColors = new Color[16];
            // Used only in the GraphManager path of LoadDatasource, where it is cast to
            // IViewHost2; a host not implementing that interface passes null to the channel tree.
            this.host = host;
            qualelia.View.Utility.AutoSelectionHelper.Register(Controls);

            // In analyzer mode the signal-bar and idle-time settings stay visible but cannot be
            // edited.
            if (bIsAnalyzerMode)
            {
                ckShowSignalBars.Enabled = false;
                lbMaxIdleTime.Enabled = false;
                lbMaxIdleTimeUnit.Enabled = false;
                spMaxIdleTime.Enabled = false;
            }
        }

        /// <summary>
        /// Dictionary.TryGetValue throws ArgumentNullException for a null name.
        /// </summary>
        public static GraphManPropertiesTab GetInstance(string name)
        {
            // Returns null when no tab has been loaded under this name, or when that tab has been
            // disposed.
            instances.TryGetValue(name, out var tab);
            return tab;
        }

        /// <summary>
        /// The same array instance for the tab's whole life; callers holding it see later updates
        /// from the buttons and from LoadDatasource.
        /// </summary>
        public Color[] SignalColors { get; }
        /// <summary>
        /// Reads the single-colour fill button, which LoadDatasource seeds from the first stop of
        /// config.BackColor; clBack holds config.BackgroundColor separately.
        /// </summary>
        public Color BackgroundColor => clGraphSingle.SelectedColor;

        /// <summary>
        /// Any single button change re-copies all 16 colours.
        /// </summary>
        private void GraphManPropertiesTab_ColorChanged(object sender, EventArgs e)
        {
            if (ignoreColorChanged) 
                return;

            // Copies all sixteen slots, so SignalColors mirrors the buttons after any user edit.
            for (var i = 0; i < clSignals.Length; i++)
                SignalColors[i] = clSignals[i].SelectedColor;
        }

        /// <summary>
        /// Overlays a font editor on a designer placeholder label. The label must already have a
        /// parent, and it is left in place.
        /// </summary>
        private static qualelia.View.Utility.GenericValueEditor ReplaceLabelWithFontControl(Label lbl)
        {
            var edFont = new qualelia.View.Utility.GenericValueEditor();
            edFont.EditedType = typeof(Font);
            edFont.Size = lbl.Size;
            edFont.Location = lbl.Location;
            edFont.Anchor = lbl.Anchor;
            edFont.TabIndex = lbl.TabIndex;
            // Added after the label, so in z-order it starts behind it; BringToFront below is what
            // makes the editor visible and clickable.
            lbl.Parent.Controls.Add(edFont);
            edFont.BringToFront();
            return edFont;
        }

        protected static int ToRGB(Color color)
        {
            // Packs the colour in B-G-R order and drops alpha. For example, R=0x12, G=0x34, B=0x56
            // gives 0x563412.
            return color.B << 16 | color.G << 8 | color.R;
        }

        /// <summary>
        /// Aufräumen
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Components and the replacement combo are released only on the disposing path, while
            // the cache entry below is removed on either path.
            if( disposing )
            {
                components?.Dispose();
                // Only non-null after a LoadDatasource call with a GraphManager.
                comboOrientation?.Dispose();
            }

            // remove from 'cache'
            if (graphPrefName != null)
                instances.Remove(graphPrefName);
            base.Dispose( disposing );
        }

        /// <summary>
        /// Editing the gradient implies gradient mode.
        /// </summary>
        private void gradEdit_ValueChanged(object sender, EventArgs e)
        {
            // Both radio buttons sit in groupBox2, so checking this one unchecks rbGraphSingle
            // automatically.
            rbGraphGrad.Checked = true;
        }

        /// <summary>
        /// Clicking the single-colour button switches to single mode and flattens the gradient to
        /// that colour.
        /// </summary>
        private void clGraphSingle_Click(object sender, EventArgs e)
        {
            rbGraphSingle.Checked=true;
            // Runs after the radio switch, so the flattened blend replaces whatever gradient the
            // editor held.
            ChangeBlendColor();
        }

        /// <summary>
        /// Two stops at 0 and 1 with the same colour render as a flat fill. The colour is also
        /// written to the static SignalPropertiesTab.ChannelRefInfo.BackgroundColor, which is
        /// shared by all tabs.
        /// </summary>
        private ColorBlend ChangeBlendColor()
        {
            // The constructor's count sizes both Colors and Positions to two entries, matching the
            // two indexes written below.
            var blend = new ColorBlend(2);
            blend.Positions[0] = 0.0f;
            blend.Positions[1] = 1.0f;
            blend.Colors[0] = blend.Colors[1] = clGraphSingle.SelectedColor;
            gradEdit.Blend = blend;
            
            // Because this field is static, the last tab to change its single colour sets the
            // value for every SignalPropertiesTab.
            GraphMan.SignalPropertiesTab.ChannelRefInfo.BackgroundColor = clGraphSingle.SelectedColor;

            return blend;
        }

        /// <summary>
        /// Stored but not read again within this class as shown.
        /// </summary>
        bool bPreferences;
        /// <summary>
        /// In the GraphManager path this is the manager's own Config object, not a separate copy
        /// made here.
        /// </summary>
        PrefGraphMan config;

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            // Records which path loaded the tab, preferences or a live GraphManager.
            this.bPreferences = bPreferences;

            if (bPreferences)
            {
                // Throws InvalidCastException when bPreferences is true but the datasource is not
                // a PrefGraphMan.
                this.config = (PrefGraphMan)datasource;
                this.graphPrefName = this.config.GetGraphName();
                // The enum value is used directly as the item index. This relies on the four items
                // added in the constructor being in LayoutType order. Those items exist only when
                // the tab was built without a host.
                cbOrientation.SelectedIndex = (int)this.config.LayoutType;
            }
            else
            {
                // A datasource that is not a GraphManager makes gMan null, and the next line then
                // throws NullReferenceException.
                var gMan = datasource as GraphManager;
                this.config = gMan.Config;
                // In the live-graph path the orientation combo is swapped for a channel tree. This
                // lets orientation come from a channel or from a fixed layout. The replacement is
                // disposed in Dispose.
                comboOrientation = qualelia.View.Utility.ReplaceUtil.ReplaceControl(cbOrientation, new qualelia.View.Utility.ChannelTreeCombobox(host as qualelia.Client.View.IViewHost2));
                // An offline trend takes precedence; HdMode limits providers only for a live
                // trend.
                if (gMan.IsOfflineTrend)
                    comboOrientation.MultiSource = true;
                else if (config.HdMode)
                    comboOrientation.Providers = qualelia.Client.View.DataProviderType.HD;

                // Node ids are the LayoutType names, so assigning config.LayoutType.ToString() to
                // ChannelId selects the matching fixed node.
                comboOrientation.AddSpecialNode(LayoutType.LeftToRight.ToString(), "0: " + View.Properties.Resources.Recorder_LR, Icons.Gui.Standard.Images.ArrowRight(16));
                comboOrientation.AddSpecialNode(LayoutType.RightToLeft.ToString(), "1: " + View.Properties.Resources.Recorder_RL, Icons.Gui.Standard.Images.ArrowLeft(16));
                comboOrientation.AddSpecialNode(LayoutType.TopToBottom.ToString(), "2: " + View.Properties.Resources.Recorder_TB, Icons.Gui.Standard.Images.ArrowDown(16));
                comboOrientation.AddSpecialNode(LayoutType.BottomToTop.ToString(), "3: " + View.Properties.Resources.Recorder_BT, Icons.Gui.Standard.Images.ArrowUp(16));

                // A channel-driven layout selects the channel's id; otherwise the fixed node named
                // after the LayoutType is selected, e.g. TopToBottom selects the "2:" node.
                if (config.LayoutMode.UseChannel)
                    comboOrientation.ChannelId = config.LayoutMode.ChannelId;
                else
                    comboOrientation.ChannelId = config.LayoutType.ToString();
                // Set after the combo is built, so the cache entry below always has a non-null
                // key.
                graphPrefName = "NotPreference";
            }
            // Loading a second tab with the same graph name, or any second GraphManager tab, makes
            // GetInstance return the newer tab.
            instances[graphPrefName] = this; // insert or replace in dictionary cache
            // The checkbox is ticked only for HighQuality; every other paint mode shows unticked.
            ckSmooth.Checked = config.DrawMode == Common.PaintMode.HighQuality;
            ckShowToolbar.Checked = config.ShowToolbar;
            ckShowSignalBars.Checked = config.ShowSignalBars;
            ckShowClose.Checked = config.ShowGripper;
            ckShowGridlines.Checked = config.ShowGridLines;
            ckShowYAxes.Checked = config.ShowYAxis;
            ckShowColorAxis.Checked = config.ShowColorAxis;
            ckDigitalOnTop.Checked = config.ShowDigitalOnTop;

            // If both flags are set, the X-axis option takes precedence. The indexes follow the
            // item order added in the constructor: none, X axis, left/right position.
            if (config.AttachMarkersToXAxis)
                cbAnchorMarkers.SelectedIndex = 1;
            else if (config.AnchorMarkersOnLeftRightPosition)
                cbAnchorMarkers.SelectedIndex = 2;
            else
                cbAnchorMarkers.SelectedIndex = 0;

            ckShowVisibilityIcons.Checked = config.ShowVisibleIcons;
            // The spinners throw if Value falls outside Minimum..Maximum. Update time must be
            // 50..10000 ms, and idle time at most 6000 s.
            spTimerInterval.Minimum = 50; // no idea why this need to be here
            ckTextOverlap.Checked = config.AllowTextOverlap;
            ckDisableYAxes.Checked = config.DisableYAxes;
            ckSetLastKnownTime.Checked = config.SetLastKnownTime;
            ckAlwaysShowX.Checked = config.AlwaysShowXAxis;
            // The cast truncates fractional seconds and milliseconds, e.g. 2.9 s shows as 2.
            spMaxIdleTime.Value = (int)config.MaxIdleTime.TotalSeconds;
            // Both values must land inside the spinner ranges set in InitializeComponent, e.g. an
            // UpdateTime of 250 ms shows 250, but 20 ms throws.
            spTimerInterval.Value = (int)config.UpdateTime.TotalMilliseconds;


            // The background counts as a single colour when every blend stop equals its neighbour.
            // A blend with only one colour also counts as single.
            bool same = true;
            // config.BackColor.Colors must hold at least one entry, since Colors[0] is read below.
            // Example: stops Red, Red, Blue compare equal at i=1 and differ at i=2, so same
            // becomes false and gradient mode is chosen.
            for (int i = 1; i < config.BackColor.Colors.Length; ++i)
            {
            	if (config.BackColor.Colors[i-1] != config.BackColor.Colors[i])
                {
	            	same = false;
            	    break;
                }
            }
            // Seeds the single-colour button from the first stop even in gradient mode, so
            // switching modes starts from that colour.
            clGraphSingle.SelectedColor = config.BackColor.Colors[0];
            gradEdit.Blend = config.BackColor;
            // The radio buttons are set after gradEdit.Blend, so they reflect the blend's stops
            // even if that assignment raised ValueChanged and checked rbGraphGrad.
            if (same)
            {
                rbGraphSingle.Checked = true;
                rbGraphGrad.Checked = false;
            }
            else
            {
                rbGraphSingle.Checked = false;
                rbGraphGrad.Checked = true;
            }
            clBack.SelectedColor = config.BackgroundColor;
            clGrid.SelectedColor = config.GridColor;
            clMinorGrid.SelectedColor = config.MinorGridColor;
            clAxis.SelectedColor = config.AxisColor;

            // Suppresses the ColorChanged handler while the buttons are filled one by one.
            // Otherwise the first change would copy all 16 buttons, most still holding old
            // colours, into SignalColors. config.SignalColors must have at most 16 entries, the
            // size of clSignals and SignalColors.
            ignoreColorChanged = true;
            // With fewer than sixteen config colours, the remaining buttons and SignalColors slots
            // keep their earlier values.
            for (var i = 0; i < config.SignalColors.Length; i++)
            {
                clSignals[i].SelectedColor = config.SignalColors[i];
                // Written directly because the ColorChanged handler is muted here and would not
                // copy it.
                SignalColors[i] = config.SignalColors[i];
            }
            ignoreColorChanged = false;

            // ActualFont of each scaled font is shown, so the editors display that font and not
            // the scaled wrapper.
            edFontAxis.Value = config.ScaledAxisFont.ActualFont;
            edFontLegend.Value = config.ScaledLegendFont.ActualFont;
            edFontText.Value = config.ScaledTextFont.ActualFont;
        }

        #region "implementation of IViewSettings"

        /// <summary>
        /// The tree label and icon come from the static resources also exposed as DisplayName and
        /// Image.
        /// </summary>
        public string NodeName => DisplayName;

        public System.Drawing.Image NodeImage => Image;

        public Control PreferencesControl => this;

        public List<qualelia.Client.View.IViewPreferencesNode> Nodes { get; }

        internal static string DisplayName => View.Properties.Resources.Recorder;

        internal static Image Image => Icons.Gui.Standard.Images.TrendGraph(16);

        /// <summary>
        /// Explicit implementation: the getter returns the fixed HelpTopic constant, and the setter
        /// discards any value.
        /// </summary>
        string qualelia.Client.View.IViewPreferencesNodeWithHelp.HelpTopic
        {
            get => HelpTopic;
            // Assignments are ignored; the topic is fixed.
            set { }
        }

        internal static string HelpTopic => @"iPDA_Preferences_TrendView";

        #endregion

        /// <summary>
        /// Builds and lays out the controls, applying localized properties by control name from the
        /// resource file. Only clGraphSingle's Click and the sixteen signal buttons' ColorChanged
        /// are wired here; gradEdit's handler is added in the constructor. spTimerInterval is
        /// limited to 50 to 10000 in steps of 50, and spMaxIdleTime to at most 6000 with the
        /// default minimum of 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GraphManPropertiesTab));
            this.label3 = new Label();
            this.lblGradEdit = new Label();
            this.rbGraphGrad = new RadioButton();
            this.rbGraphSingle = new RadioButton();
            this.groupBox1 = new GroupBox();
            this.cbAnchorMarkers = new ComboBox();
            this.lblAnchorMarkers = new Label();
            this.ckShowColorAxis = new CheckBox();
            this.ckAlwaysShowX = new CheckBox();
            this.ckSetLastKnownTime = new CheckBox();
            this.ckDisableYAxes = new CheckBox();
            this.ckShowVisibilityIcons = new CheckBox();
            this.ckShowYAxes = new CheckBox();
            this.ckShowClose = new CheckBox();
            this.ckShowGridlines = new CheckBox();
            this.ckTextOverlap = new CheckBox();
            this.ckDigitalOnTop = new CheckBox();
            this.spTimerInterval = new NumericUpDown();
            this.lbTimerIntervalUnit = new Label();
            this.lbTimerInterval = new Label();
            this.lbMaxIdleTimeUnit = new Label();
            this.spMaxIdleTime = new NumericUpDown();
            this.ckShowSignalBars = new CheckBox();
            this.lbMaxIdleTime = new Label();
            this.ckShowToolbar = new CheckBox();
            this.cbOrientation = new qualelia.View.Utility.ImageCombo();
            this.label2 = new Label();
            this.ckSmooth = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.clMinorGrid = new qualelia.View.Utility.ButtonColorEdit();
            this.label15 = new Label();
            this.clGraphSingle = new qualelia.View.Utility.ButtonColorEdit();
            this.clBack = new qualelia.View.Utility.ButtonColorEdit();
            this.clAxis = new qualelia.View.Utility.ButtonColorEdit();
            this.clGrid = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal15 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal14 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal13 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal12 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal7 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal6 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal5 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal4 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal11 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal10 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal9 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal8 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal3 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal2 = new qualelia.View.Utility.ButtonColorEdit();
            this.btSignal1 = new qualelia.View.Utility.ButtonColorEdit();
            this.label6 = new Label();
            this.btSignal0 = new qualelia.View.Utility.ButtonColorEdit();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label1 = new Label();
            this.groupBox3 = new GroupBox();
            this.lbFontTextDescr = new Label();
            this.lblFontText = new Label();
            this.lblFontLegend = new Label();
            this.lblFontAxis = new Label();
            this.label8 = new Label();
            this.label7 = new Label();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.spTimerInterval)).BeginInit();
            ((ISupportInitialize)(this.spMaxIdleTime)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lblGradEdit
            // 
            resources.ApplyResources(this.lblGradEdit, "lblGradEdit");
            this.lblGradEdit.BorderStyle = BorderStyle.FixedSingle;
            this.lblGradEdit.Name = "lblGradEdit";
            // 
            // rbGraphGrad
            // 
            resources.ApplyResources(this.rbGraphGrad, "rbGraphGrad");
            this.rbGraphGrad.Name = "rbGraphGrad";
            // 
            // rbGraphSingle
            // 
            resources.ApplyResources(this.rbGraphSingle, "rbGraphSingle");
            this.rbGraphSingle.Name = "rbGraphSingle";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.cbAnchorMarkers);
            this.groupBox1.Controls.Add(this.lblAnchorMarkers);
            this.groupBox1.Controls.Add(this.ckShowColorAxis);
            this.groupBox1.Controls.Add(this.ckAlwaysShowX);
            this.groupBox1.Controls.Add(this.ckSetLastKnownTime);
            this.groupBox1.Controls.Add(this.ckDisableYAxes);
            this.groupBox1.Controls.Add(this.ckShowVisibilityIcons);
            this.groupBox1.Controls.Add(this.ckShowYAxes);
            this.groupBox1.Controls.Add(this.ckShowClose);
            this.groupBox1.Controls.Add(this.ckShowGridlines);
            this.groupBox1.Controls.Add(this.ckTextOverlap);
            this.groupBox1.Controls.Add(this.ckDigitalOnTop);
            this.groupBox1.Controls.Add(this.spTimerInterval);
            this.groupBox1.Controls.Add(this.lbTimerIntervalUnit);
            this.groupBox1.Controls.Add(this.lbTimerInterval);
            this.groupBox1.Controls.Add(this.lbMaxIdleTimeUnit);
            this.groupBox1.Controls.Add(this.spMaxIdleTime);
            this.groupBox1.Controls.Add(this.ckShowSignalBars);
            this.groupBox1.Controls.Add(this.lbMaxIdleTime);
            this.groupBox1.Controls.Add(this.ckShowToolbar);
            this.groupBox1.Controls.Add(this.cbOrientation);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.ckSmooth);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // cbAnchorMarkers
            // 
            resources.ApplyResources(this.cbAnchorMarkers, "cbAnchorMarkers");
            this.cbAnchorMarkers.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAnchorMarkers.FormattingEnabled = true;
            this.cbAnchorMarkers.Name = "cbAnchorMarkers";
            // 
            // lblAnchorMarkers
            // 
            resources.ApplyResources(this.lblAnchorMarkers, "lblAnchorMarkers");
            this.lblAnchorMarkers.Name = "lblAnchorMarkers";
            // 
            // ckShowColorAxis
            // 
            resources.ApplyResources(this.ckShowColorAxis, "ckShowColorAxis");
            this.ckShowColorAxis.Name = "ckShowColorAxis";
            // 
            // ckAlwaysShowX
            // 
            resources.ApplyResources(this.ckAlwaysShowX, "ckAlwaysShowX");
            this.ckAlwaysShowX.Name = "ckAlwaysShowX";
            // 
            // ckSetLastKnownTime
            // 
            resources.ApplyResources(this.ckSetLastKnownTime, "ckSetLastKnownTime");
            this.ckSetLastKnownTime.Name = "ckSetLastKnownTime";
            // 
            // ckDisableYAxes
            // 
            resources.ApplyResources(this.ckDisableYAxes, "ckDisableYAxes");
            this.ckDisableYAxes.Name = "ckDisableYAxes";
            // 
            // ckShowVisibilityIcons
            // 
            resources.ApplyResources(this.ckShowVisibilityIcons, "ckShowVisibilityIcons");
            this.ckShowVisibilityIcons.Name = "ckShowVisibilityIcons";
            // 
            // ckShowYAxes
            // 
            resources.ApplyResources(this.ckShowYAxes, "ckShowYAxes");
            this.ckShowYAxes.Name = "ckShowYAxes";
            // 
            // ckShowClose
            // 
            resources.ApplyResources(this.ckShowClose, "ckShowClose");
            this.ckShowClose.Name = "ckShowClose";
            // 
            // ckShowGridlines
            // 
            resources.ApplyResources(this.ckShowGridlines, "ckShowGridlines");
            this.ckShowGridlines.Name = "ckShowGridlines";
            // 
            // ckTextOverlap
            // 
            resources.ApplyResources(this.ckTextOverlap, "ckTextOverlap");
            this.ckTextOverlap.Name = "ckTextOverlap";
            // 
            // ckDigitalOnTop
            // 
            resources.ApplyResources(this.ckDigitalOnTop, "ckDigitalOnTop");
            this.ckDigitalOnTop.Name = "ckDigitalOnTop";
            // 
            // spTimerInterval
            // 
            this.spTimerInterval.Increment = new decimal(new int[] { 50, 0, 0, 0 });
            resources.ApplyResources(this.spTimerInterval, "spTimerInterval");
            this.spTimerInterval.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.spTimerInterval.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            this.spTimerInterval.Name = "spTimerInterval";
            this.spTimerInterval.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // lbTimerIntervalUnit
            // 
            resources.ApplyResources(this.lbTimerIntervalUnit, "lbTimerIntervalUnit");
            this.lbTimerIntervalUnit.Name = "lbTimerIntervalUnit";
            // 
            // lbTimerInterval
            // 
            resources.ApplyResources(this.lbTimerInterval, "lbTimerInterval");
            this.lbTimerInterval.Name = "lbTimerInterval";
            // 
            // lbMaxIdleTimeUnit
            // 
            resources.ApplyResources(this.lbMaxIdleTimeUnit, "lbMaxIdleTimeUnit");
            this.lbMaxIdleTimeUnit.Name = "lbMaxIdleTimeUnit";
            // 
            // spMaxIdleTime
            // 
            resources.ApplyResources(this.spMaxIdleTime, "spMaxIdleTime");
            this.spMaxIdleTime.Maximum = new decimal(new int[] { 6000, 0, 0, 0 });
            this.spMaxIdleTime.Name = "spMaxIdleTime";
            this.spMaxIdleTime.Value = new decimal(new int[] { 300, 0, 0, 0 });
            // 
            // ckShowSignalBars
            // 
            resources.ApplyResources(this.ckShowSignalBars, "ckShowSignalBars");
            this.ckShowSignalBars.Name = "ckShowSignalBars";
            // 
            // lbMaxIdleTime
            // 
            resources.ApplyResources(this.lbMaxIdleTime, "lbMaxIdleTime");
            this.lbMaxIdleTime.Name = "lbMaxIdleTime";
            // 
            // ckShowToolbar
            // 
            resources.ApplyResources(this.ckShowToolbar, "ckShowToolbar");
            this.ckShowToolbar.Name = "ckShowToolbar";
            // 
            // cbOrientation
            // 
            resources.ApplyResources(this.cbOrientation, "cbOrientation");
            this.cbOrientation.DrawMode = DrawMode.OwnerDrawFixed;
            this.cbOrientation.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOrientation.Name = "cbOrientation";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ckSmooth
            // 
            resources.ApplyResources(this.ckSmooth, "ckSmooth");
            this.ckSmooth.Name = "ckSmooth";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.clMinorGrid);
            this.groupBox2.Controls.Add(this.label15);
            this.groupBox2.Controls.Add(this.clGraphSingle);
            this.groupBox2.Controls.Add(this.clBack);
            this.groupBox2.Controls.Add(this.clAxis);
            this.groupBox2.Controls.Add(this.clGrid);
            this.groupBox2.Controls.Add(this.lblGradEdit);
            this.groupBox2.Controls.Add(this.btSignal15);
            this.groupBox2.Controls.Add(this.btSignal14);
            this.groupBox2.Controls.Add(this.btSignal13);
            this.groupBox2.Controls.Add(this.btSignal12);
            this.groupBox2.Controls.Add(this.btSignal7);
            this.groupBox2.Controls.Add(this.btSignal6);
            this.groupBox2.Controls.Add(this.btSignal5);
            this.groupBox2.Controls.Add(this.btSignal4);
            this.groupBox2.Controls.Add(this.btSignal11);
            this.groupBox2.Controls.Add(this.btSignal10);
            this.groupBox2.Controls.Add(this.btSignal9);
            this.groupBox2.Controls.Add(this.btSignal8);
            this.groupBox2.Controls.Add(this.btSignal3);
            this.groupBox2.Controls.Add(this.btSignal2);
            this.groupBox2.Controls.Add(this.btSignal1);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.btSignal0);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.rbGraphSingle);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.rbGraphGrad);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // clMinorGrid
            // 
            this.clMinorGrid.AllowTransparant = false;
            this.clMinorGrid.DifferentColors = false;
            resources.ApplyResources(this.clMinorGrid, "clMinorGrid");
            this.clMinorGrid.Name = "clMinorGrid";
            this.clMinorGrid.SelectedColor = Color.FromArgb(255, 255, 255);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // clGraphSingle
            // 
            this.clGraphSingle.AllowTransparant = false;
            this.clGraphSingle.DifferentColors = false;
            resources.ApplyResources(this.clGraphSingle, "clGraphSingle");
            this.clGraphSingle.Name = "clGraphSingle";
            this.clGraphSingle.SelectedColor = Color.FromArgb(255, 255, 255);
            this.clGraphSingle.Click += new EventHandler(this.clGraphSingle_Click);
            // 
            // clBack
            // 
            this.clBack.AllowTransparant = false;
            this.clBack.DifferentColors = false;
            resources.ApplyResources(this.clBack, "clBack");
            this.clBack.Name = "clBack";
            this.clBack.SelectedColor = Color.FromArgb(255, 255, 255);
            // 
            // clAxis
            // 
            this.clAxis.AllowTransparant = false;
            this.clAxis.DifferentColors = false;
            resources.ApplyResources(this.clAxis, "clAxis");
            this.clAxis.Name = "clAxis";
            this.clAxis.SelectedColor = Color.FromArgb(255, 255, 255);
            // 
            // clGrid
            // 
            this.clGrid.AllowTransparant = false;
            this.clGrid.DifferentColors = false;
            resources.ApplyResources(this.clGrid, "clGrid");
            this.clGrid.Name = "clGrid";
            this.clGrid.SelectedColor = Color.FromArgb(255, 255, 255);
            // 
            // btSignal15
            // 
            this.btSignal15.AllowTransparant = false;
            this.btSignal15.DifferentColors = false;
            resources.ApplyResources(this.btSignal15, "btSignal15");
            this.btSignal15.Name = "btSignal15";
            this.btSignal15.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal15.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal14
            // 
            this.btSignal14.AllowTransparant = false;
            this.btSignal14.DifferentColors = false;
            resources.ApplyResources(this.btSignal14, "btSignal14");
            this.btSignal14.Name = "btSignal14";
            this.btSignal14.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal14.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal13
            // 
            this.btSignal13.AllowTransparant = false;
            this.btSignal13.DifferentColors = false;
            resources.ApplyResources(this.btSignal13, "btSignal13");
            this.btSignal13.Name = "btSignal13";
            this.btSignal13.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal13.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal12
            // 
            this.btSignal12.AllowTransparant = false;
            this.btSignal12.DifferentColors = false;
            resources.ApplyResources(this.btSignal12, "btSignal12");
            this.btSignal12.Name = "btSignal12";
            this.btSignal12.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal12.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal7
            // 
            this.btSignal7.AllowTransparant = false;
            this.btSignal7.DifferentColors = false;
            resources.ApplyResources(this.btSignal7, "btSignal7");
            this.btSignal7.Name = "btSignal7";
            this.btSignal7.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal7.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal6
            // 
            this.btSignal6.AllowTransparant = false;
            this.btSignal6.DifferentColors = false;
            resources.ApplyResources(this.btSignal6, "btSignal6");
            this.btSignal6.Name = "btSignal6";
            this.btSignal6.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal6.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal5
            // 
            this.btSignal5.AllowTransparant = false;
            this.btSignal5.DifferentColors = false;
            resources.ApplyResources(this.btSignal5, "btSignal5");
            this.btSignal5.Name = "btSignal5";
            this.btSignal5.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal5.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal4
            // 
            this.btSignal4.AllowTransparant = false;
            this.btSignal4.DifferentColors = false;
            resources.ApplyResources(this.btSignal4, "btSignal4");
            this.btSignal4.Name = "btSignal4";
            this.btSignal4.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal4.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal11
            // 
            this.btSignal11.AllowTransparant = false;
            this.btSignal11.DifferentColors = false;
            resources.ApplyResources(this.btSignal11, "btSignal11");
            this.btSignal11.Name = "btSignal11";
            this.btSignal11.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal11.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal10
            // 
            this.btSignal10.AllowTransparant = false;
            this.btSignal10.DifferentColors = false;
            resources.ApplyResources(this.btSignal10, "btSignal10");
            this.btSignal10.Name = "btSignal10";
            this.btSignal10.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal10.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal9
            // 
            this.btSignal9.AllowTransparant = false;
            this.btSignal9.DifferentColors = false;
            resources.ApplyResources(this.btSignal9, "btSignal9");
            this.btSignal9.Name = "btSignal9";
            this.btSignal9.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal9.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal8
            // 
            this.btSignal8.AllowTransparant = false;
            this.btSignal8.DifferentColors = false;
            resources.ApplyResources(this.btSignal8, "btSignal8");
            this.btSignal8.Name = "btSignal8";
            this.btSignal8.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal8.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal3
            // 
            this.btSignal3.AllowTransparant = false;
            this.btSignal3.DifferentColors = false;
            resources.ApplyResources(this.btSignal3, "btSignal3");
            this.btSignal3.Name = "btSignal3";
            this.btSignal3.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal3.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal2
            // 
            this.btSignal2.AllowTransparant = false;
            this.btSignal2.DifferentColors = false;
            resources.ApplyResources(this.btSignal2, "btSignal2");
            this.btSignal2.Name = "btSignal2";
            this.btSignal2.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal2.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // btSignal1
            // 
            this.btSignal1.AllowTransparant = false;
            this.btSignal1.DifferentColors = false;
            resources.ApplyResources(this.btSignal1, "btSignal1");
            this.btSignal1.Name = "btSignal1";
            this.btSignal1.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal1.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // btSignal0
            // 
            this.btSignal0.AllowTransparant = false;
            this.btSignal0.DifferentColors = false;
            resources.ApplyResources(this.btSignal0, "btSignal0");
            this.btSignal0.Name = "btSignal0";
            this.btSignal0.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btSignal0.ColorChanged += new EventHandler(this.GraphManPropertiesTab_ColorChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.lbFontTextDescr);
            this.groupBox3.Controls.Add(this.lblFontText);
            this.groupBox3.Controls.Add(this.lblFontLegend);
            this.groupBox3.Controls.Add(this.lblFontAxis);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // lbFontTextDescr
            // 
            resources.ApplyResources(this.lbFontTextDescr, "lbFontTextDescr");
            this.lbFontTextDescr.Name = "lbFontTextDescr";
            // 
            // lblFontText
            // 
            resources.ApplyResources(this.lblFontText, "lblFontText");
            this.lblFontText.BorderStyle = BorderStyle.FixedSingle;
            this.lblFontText.Name = "lblFontText";
            // 
            // lblFontLegend
            // 
            resources.ApplyResources(this.lblFontLegend, "lblFontLegend");
            this.lblFontLegend.BorderStyle = BorderStyle.FixedSingle;
            this.lblFontLegend.Name = "lblFontLegend";
            // 
            // lblFontAxis
            // 
            resources.ApplyResources(this.lblFontAxis, "lblFontAxis");
            this.lblFontAxis.BorderStyle = BorderStyle.FixedSingle;
            this.lblFontAxis.Name = "lblFontAxis";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // GraphManPropertiesTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "GraphManPropertiesTab";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.spTimerInterval)).EndInit();
            ((ISupportInitialize)(this.spMaxIdleTime)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
