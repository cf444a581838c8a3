/*
 * Wraps a marker definition for display, decorates a channel id parser for one special node, and
 * provides two property pages that edit slave graph settings. MarkerDefinitionForView forwards
 * each property to the wrapped MarkerDefinition and adds enum value/name pairs for display.
 * ChannelIdParserWithInspectraSpeed passes every query to an inner parser but gives one node id
 * its own name and icon. ControlScatterSlave and ControlSlaveCurve follow the same cycle: Selected
 * sets a flag and loads settings into the combo boxes, and UnSelected writes them back before
 * clearing the flag. LoadProperties and SaveProperties do nothing while the flag is false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.Data;
using qualelia.View.FFT.Properties;
using cytaRio.Shared.Inspectra;
using Icons.Gui.All;

namespace qualelia.View.FFT.Dialogs
{
    /// <summary>
    /// Every property reads and writes straight through to the wrapped MarkerDefinition, so edits
    /// made here change that instance; MarkerDefinition must therefore be set before any property
    /// is used.
    /// </summary>
    [Obfuscation]
    public class MarkerDefinitionForView
    {
        /// <summary>
        /// Stays null after the parameterless constructor until a caller assigns it.
        /// </summary>
        public MarkerDefinition MarkerDefinition;

        public EnumNameRetriever<MarkerHarmonicsMode> ModeValueRetriever;
        public EnumNameRetriever<OrderUnit> OrderUnitValueRetriever;

        /// <summary>
        /// Leaves all three fields null; a caller must assign MarkerDefinition, and
        /// ModeValueRetriever too before EnumWithNameMode is read.
        /// </summary>
        public MarkerDefinitionForView() { }

        public MarkerDefinitionForView(MarkerDefinition md, EnumNameRetriever<MarkerHarmonicsMode> modeValueRetriever, EnumNameRetriever<OrderUnit> orderUnitValueRetriever)
        {
            MarkerDefinition = md;
            ModeValueRetriever = modeValueRetriever;
            OrderUnitValueRetriever = orderUnitValueRetriever;
        }

        public Color Color
        {
            get { return MarkerDefinition.Color; }
            set { MarkerDefinition.Color = value; }
        }
        public bool Active
        {
            get { return MarkerDefinition.Active; }
            set { MarkerDefinition.Active = value; }
        }
        public bool Collapsed
        {
            get { return MarkerDefinition.Collapsed; }
            set { MarkerDefinition.Collapsed = value; }
        }
        public DynValueSettings Freq
        {
            get { return MarkerDefinition.Freq; }
            set { MarkerDefinition.Freq = value; }
        }
        public double Factor
        {
            get { return MarkerDefinition.Factor; }
            set { MarkerDefinition.Factor = value; }
        }
        public OrderUnit OrderUnit
        {
            get { return MarkerDefinition.OrderUnit; }
            set { MarkerDefinition.OrderUnit = value; }
        }
        public int HarmonicBelow
        {
            get { return MarkerDefinition.HarmonicBelow; }
            set { MarkerDefinition.HarmonicBelow = value; }
        }
        public int HarmonicAbove
        {
            get { return MarkerDefinition.HarmonicAbove; }
            set { MarkerDefinition.HarmonicAbove = value; }
        }
        public int SidebandCount
        {
            get { return MarkerDefinition.SidebandCount; }
            set { MarkerDefinition.SidebandCount = value; }
        }
        public DynValueSettings SidebandOffset
        {
            get { return MarkerDefinition.SidebandOffset; }
            set { MarkerDefinition.SidebandOffset = value; }
        }
        public double SidebandOffsetFactor
        {
            get { return MarkerDefinition.SidebandOffsetFactor; }
            set { MarkerDefinition.SidebandOffsetFactor = value; }
        }
        public OrderUnit SidebandUnit
        {
            get { return MarkerDefinition.SidebandUnit; }
            set { MarkerDefinition.SidebandUnit = value; }
        }
        public string Name
        {
            get { return MarkerDefinition.Name; }
            set { MarkerDefinition.Name = value; }
        }
        public MarkerHarmonicsMode Mode
        {
            get { return MarkerDefinition.Mode; }
            set { MarkerDefinition.Mode = value; }
        }

        /// <summary>
        /// Requires ModeValueRetriever to be set, unlike the two OrderUnit pairs below, which fall
        /// back to an empty name; the setter stores only the enum value and ignores the name in the
        /// incoming pair.
        /// </summary>
        public EnumWithName<MarkerHarmonicsMode> EnumWithNameMode
        {
            get { return new EnumWithName<MarkerHarmonicsMode>(Mode, ModeValueRetriever.GetName(Mode)); }
            set { MarkerDefinition.Mode = value.Value; }
        }
        
        public EnumWithName<OrderUnit> EnumWithNameOrderUnit
        {
            // The name is empty when OrderUnitValueRetriever is null or returns null for the unit.
            get { return new EnumWithName<OrderUnit>(OrderUnit, OrderUnitValueRetriever?.GetName(OrderUnit) ?? ""); }
            set { MarkerDefinition.OrderUnit = value.Value; }
        }

        /// <summary>
        /// Uses the same OrderUnit retriever and fallback as EnumWithNameOrderUnit, but for
        /// SidebandUnit.
        /// </summary>
        public EnumWithName<OrderUnit> EnumWithNameSidebandUnit
        {
            get { return new EnumWithName<OrderUnit>(SidebandUnit, OrderUnitValueRetriever?.GetName(SidebandUnit) ?? ""); }
            set { MarkerDefinition.SidebandUnit = value.Value; }
        }
    }

    /// <summary>
    /// Decorator over another parser: dimension and type always delegate, while display name and
    /// image are replaced only for the id equal to inspectraSpeedSpecialNodeId.
    /// </summary>
    class ChannelIdParserWithInspectraSpeed : IChannelIdParser
    {
        readonly IChannelIdParser parser;
        readonly string inspectraSpeedSpecialNodeId;

        public ChannelIdParserWithInspectraSpeed(IChannelIdParser p, string inspectraSpeedSpecialNodeId)
        {
            parser = p;
            this.inspectraSpeedSpecialNodeId = inspectraSpeedSpecialNodeId;
        }

        public int GetChannelDimension(string id)
        {
            return parser.GetChannelDimension(id);
        }

        public ChannelType GetChannelType(string id)
        {
            return parser.GetChannelType(id);
        }

        public string GetDisplayName(string id)
        {
            // Plain string equality, so the special text and icon apply only to an exact,
            // case-sensitive match.
            if (id == inspectraSpeedSpecialNodeId)
                return Resources.InspectraSpeed;

            return parser.GetDisplayName(id);
        }

        public Image GetImage(string id)
        {
            if (id == inspectraSpeedSpecialNodeId)
                return Icons.Gui.All.Images.InspectraExpert(16);

            return parser.GetImage(id);
        }
    }

    /// <summary>
    /// Property page choosing which marker and harmonic a scatter slave follows and whether to show
    /// the collapse/expand icon; marker choices come from mainManagerSettings, and the result is
    /// stored in settings.generalSettings.
    /// </summary>
    class ControlScatterSlave : UserControl, IViewPropertyControl2
    {
        /// <summary>
        /// Both backing lists are cleared and refilled in place, and their combos are rebound after
        /// each refill.
        /// </summary>
        readonly List<MarkerDefForCombo> markerComboDatasource = new List<MarkerDefForCombo>();
        readonly List<MarkerHarmonicCombo> harmonicComboDatasource = new List<MarkerHarmonicCombo>();
        private readonly ControlDialogInfo info;
        private readonly SlaveGraphManagerSettings settings;
        private readonly ManagerSettings mainManagerSettings;
        /// <summary>
        /// True only between Selected and UnSelected, so settings are neither read nor written
        /// while the page is not shown.
        /// </summary>
        private bool selected = false;

        private IContainer components = null;
        private GroupBox gbScatterMarker;
        private Label lbHarmonic;
        private Label lbMarker;
        private ComboBox comboHarmonic;
        private ComboBox comboMarker;
        private GroupBox gbVisibility;
        private CheckBox cbShowExpandCollapseIcon;

        public ControlScatterSlave(ControlDialogInfo info, SlaveGraphManagerSettings settings, ManagerSettings mainManagerSettings)
        {
            InitializeComponent();

            this.mainManagerSettings = mainManagerSettings;
            this.info = info;
            this.settings = settings;

            // comboMarker gets no data source here; FillGroupedMarkerComboBox binds it later, and
            // that binding can already fire this handler.
            comboMarker.SelectedIndexChanged += comboMarker_SelectedIndexChanged;
            comboMarker.DropDownStyle = ComboBoxStyle.DropDownList;

            // Bound at construction to the still-empty list, so the harmonic combo starts with no
            // selection.
            comboHarmonic.DataSource = harmonicComboDatasource;
            comboHarmonic.DropDownStyle = ComboBoxStyle.DropDownList;

            AutoSelectionHelper.Register(Controls);
        }

        /// <summary>
        /// Builds one entry per value from GetHarmonics of the marker selected in comboMarker; with
        /// no selection or no definition the list stays empty, and the finally block still rebinds
        /// so the combo shows it empty.
        /// </summary>
        public void FillHarmonicComboBox()
        {
            harmonicComboDatasource.Clear();

            try
            {
                var markerDef = comboMarker.SelectedItem as MarkerDefForCombo;
                if (markerDef == null)
                    return;
                var md = markerDef.MarkerDefinition;
                if (md == null)
                    return;

                foreach (var h in md.GetHarmonics())
                {
                    var harmonicForCombo = new MarkerHarmonicCombo(h);
                    harmonicComboDatasource.Add(harmonicForCombo);
                }
            }
            finally
            {
                //force to update the combo
                comboHarmonic.DataSource = null;
                // A plain List raises no change events, so the null step makes the combo re-read
                // the rebuilt contents.
                comboHarmonic.DataSource = harmonicComboDatasource;
            }
        }

        /// <summary>
        /// List order is fixed: the interactive marker first, the tracking marker second, then each
        /// static definition in stored order, with the second argument giving the caption under
        /// which the entry is grouped.
        /// </summary>
        public void FillGroupedMarkerComboBox()
        {
            markerComboDatasource.Clear();

            try
            {
                var markerSettings = mainManagerSettings.markerSettings;

                var interactiveMarker = new MarkerDefForCombo(
                    markerSettings.InteractiveMarkerDefinition,
                    Resources.InteractiveMarker, MarkerType.InteractiveMainMarker);
                markerComboDatasource.Add(interactiveMarker);

                var trackingMarker = new MarkerDefForCombo(
                    markerSettings.TrackingMarkerDefinition,
                    Resources.TrackingMarker, MarkerType.TrackingMainMarker);
                markerComboDatasource.Add(trackingMarker);

                foreach (var markerDef in markerSettings.StaticMarkerDefinitions)
                {
                    string group;
                    // The linked test runs first, so only definitions that fail both Inspectra
                    // tests fall into the configured-markers group.
                    if (markerDef.IsLinkedInspectraMarker())
                        group = Resources.LinkedInspectraMarkers;
                    else if (markerDef.IsNonLinkedInspectraMarker())
                        group = Resources.InspectraMarkers;
                    else
                        group = Resources.ConfiguredMarkers;

                    var mdForCombo = new MarkerDefForCombo(markerDef, group, MarkerType.ConfiguredMarker);
                    markerComboDatasource.Add(mdForCombo);
                }
            }
            finally
            {
                //force to update the combo
                comboMarker.DataSource = null;
                comboMarker.DataSource = markerComboDatasource;
            }
        }

        //try to update the selected index to match the previously selected harmonic
        private void comboMarker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Returns when no harmonic is selected, as on the first binding of the marker list;
            // LoadProperties then fills the harmonic list itself.
            var selectedHarmonicOld = comboHarmonic.SelectedItem as MarkerHarmonicCombo;

            if (selectedHarmonicOld == null)
                return;

            // The refill creates new entry objects, so the old selection is matched by harmonic
            // number, not by reference.
            FillHarmonicComboBox();

            //try to find the exact harmonic
            bool done = false;
            foreach (var itemForCombo in harmonicComboDatasource)
            {
                if (itemForCombo.Harmonic == selectedHarmonicOld.Harmonic)
                {
                    comboHarmonic.SelectedItem = itemForCombo;
                    done = true;
                    break;
                }
            }

            //try to find +/- 1 harmonic
            if (!done)
            {
                // Fallback: the first entry numbered -1, 0 or 1 in GetHarmonics order; e.g. old
                // harmonic 3 with a new marker offering -2..2 has no exact match and picks the
                // first of -1, 0, 1 listed. If none exists, the selection stays wherever rebinding
                // left it.
                foreach (var itemForCombo in harmonicComboDatasource)
                {
                    if (itemForCombo.Harmonic <= 1 &&
                        itemForCombo.Harmonic >= -1)
                    {
                        comboHarmonic.SelectedItem = itemForCombo;
                        done = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The flag is set before loading because LoadProperties returns at once while it is false.
        /// </summary>
        public void Selected()
        {
            selected = true;
            LoadProperties();
        }

        /// <summary>
        /// Saves before clearing the flag for the same reason.
        /// </summary>
        public void UnSelected()
        {
            SaveProperties();
            selected = false;
        }

        /// <summary>
        /// Steps: refill the markers, select the saved MarkerId if it still exists and otherwise
        /// the interactive marker, refill the harmonics for that marker, then select the saved
        /// harmonic, or harmonic 0 if it is missing.
        /// </summary>
        public void LoadProperties()
        {
            if (!selected) return;

            FillGroupedMarkerComboBox();

            var markerSettings = mainManagerSettings.markerSettings;
            // generalSettings must be a ScatterSlaveGeneralSettings; any other type gives null
            // here.
            var ssSettings = settings.generalSettings as ScatterSlaveGeneralSettings;

            // Example: a saved id whose marker was deleted makes Find return null, so the
            // interactive marker's id is used. The id is checked against
            // AllCurrentMarkerDefinitions but then looked up in the combo list, so an id found
            // only in the former selects nothing.
            var currentID =
                markerSettings.AllCurrentMarkerDefinitions.Find(x => x.Id == ssSettings.MarkerId) == null
                    ? markerSettings.InteractiveMarkerDefinition.Id
                    : ssSettings.MarkerId;

            // Setting SelectedItem can fire comboMarker_SelectedIndexChanged, which may refill the
            // harmonics; the explicit refill below sets the list correctly either way.
            foreach (var mdForCombo in markerComboDatasource.Where(mdForCombo => mdForCombo.MarkerDefinition.Id == currentID))
            {
                comboMarker.SelectedItem = mdForCombo;
                break;
            }

            FillHarmonicComboBox();

            // Cleared first so the null test below shows whether the saved harmonic was found.
            comboHarmonic.SelectedItem = null;
            foreach (var harmonicForCombo in harmonicComboDatasource.Where(harmonicForCombo => harmonicForCombo.Harmonic == ssSettings.MarkerHarmonic))
            {
                comboHarmonic.SelectedItem = harmonicForCombo;
                break;
            }

            //marker not found? select the f1 harmonic
            if (comboHarmonic.SelectedItem == null)
                foreach (var harmonicForCombo in harmonicComboDatasource.Where(harmonicForCombo => harmonicForCombo.Harmonic == 0))
                {
                    comboHarmonic.SelectedItem = harmonicForCombo;
                    break;
                }

            // Loaded whatever the outcome of the marker and harmonic search.
            cbShowExpandCollapseIcon.Checked = ssSettings.ShowCollapseExpandIcon;
        }

        /// <summary>
        /// Writes the marker id, then the harmonic, then the checkbox. Each early return skips what
        /// follows, so with no harmonic selected MarkerId is updated while MarkerHarmonic and
        /// ShowCollapseExpandIcon keep their old values.
        /// </summary>
        public void SaveProperties()
        {
            if (!selected) return;

            var ssSettings = settings.generalSettings as ScatterSlaveGeneralSettings;

            //save marker id
            var markerDef = comboMarker.SelectedItem as MarkerDefForCombo;
            if (markerDef == null)
                return;
            var md = markerDef.MarkerDefinition;
            if (md == null)
                return;
            ssSettings.MarkerId = md.Id;

            //save harmonic nr
            var harmonicForCombo = comboHarmonic.SelectedItem as MarkerHarmonicCombo;
            if (harmonicForCombo == null)
                return;

            ssSettings.MarkerHarmonic = harmonicForCombo.Harmonic;

            ssSettings.ShowCollapseExpandIcon = cbShowExpandCollapseIcon.Checked;
        }

        /// <summary>
        /// Nothing to undo: this page changes the settings only inside SaveProperties.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        /// <summary>
        /// components is never created in InitializeComponent, so only the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and sizes come from the resource file through ApplyResources; the
        /// scatter combos get their data source and drop-down style in the constructor instead.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlScatterSlave));
            this.gbScatterMarker = new GroupBox();
            this.lbHarmonic = new Label();
            this.lbMarker = new Label();
            this.comboHarmonic = new ComboBox();
            this.comboMarker = new ComboBox();
            this.gbVisibility = new GroupBox();
            this.cbShowExpandCollapseIcon = new CheckBox();
            this.gbScatterMarker.SuspendLayout();
            this.gbVisibility.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbScatterMarker
            // 
            resources.ApplyResources(this.gbScatterMarker, "gbScatterMarker");
            this.gbScatterMarker.Controls.Add(this.lbHarmonic);
            this.gbScatterMarker.Controls.Add(this.lbMarker);
            this.gbScatterMarker.Controls.Add(this.comboHarmonic);
            this.gbScatterMarker.Controls.Add(this.comboMarker);
            this.gbScatterMarker.Name = "gbScatterMarker";
            this.gbScatterMarker.TabStop = false;
            // 
            // lbHarmonic
            // 
            resources.ApplyResources(this.lbHarmonic, "lbHarmonic");
            this.lbHarmonic.Name = "lbHarmonic";
            // 
            // lbMarker
            // 
            resources.ApplyResources(this.lbMarker, "lbMarker");
            this.lbMarker.Name = "lbMarker";
            // 
            // comboHarmonic
            // 
            this.comboHarmonic.FormattingEnabled = true;
            resources.ApplyResources(this.comboHarmonic, "comboHarmonic");
            this.comboHarmonic.Name = "comboHarmonic";
            // 
            // comboMarker
            // 
            this.comboMarker.FormattingEnabled = true;
            resources.ApplyResources(this.comboMarker, "comboMarker");
            this.comboMarker.Name = "comboMarker";
            // 
            // gbVisibility
            // 
            resources.ApplyResources(this.gbVisibility, "gbVisibility");
            this.gbVisibility.Controls.Add(this.cbShowExpandCollapseIcon);
            this.gbVisibility.Name = "gbVisibility";
            this.gbVisibility.TabStop = false;
            // 
            // cbShowExpandCollapseIcon
            // 
            resources.ApplyResources(this.cbShowExpandCollapseIcon, "cbShowExpandCollapseIcon");
            this.cbShowExpandCollapseIcon.Name = "cbShowExpandCollapseIcon";
            this.cbShowExpandCollapseIcon.UseVisualStyleBackColor = true;
            // 
            // ControlScatterSlave
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbVisibility);
            this.Controls.Add(this.gbScatterMarker);
            this.Name = "ControlScatterSlave";
            this.gbScatterMarker.ResumeLayout(false);
            this.gbScatterMarker.PerformLayout();
            this.gbVisibility.ResumeLayout(false);
            this.gbVisibility.PerformLayout();
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Property page for one curve of a slave graph, chosen by curveIndex; it edits curve style and
    /// fill style and, for value curves only, the band function.
    /// </summary>
    class ControlSlaveCurve : UserControl, IViewPropertyControl2
    {
        private readonly SlaveGraphManagerSettings settings;
        private readonly SlaveCurveSettings slaveCurveSettings;
        private readonly bool allowMainWindowStyles;
        private bool selected = false;
        private readonly int curveIndex = -1;

        private IContainer components = null;
        private GroupBox gbVisuals;
        private Label lbFill;
        private Label lbStyle;
        private ComboBox comboFillStyle;
        private ComboBox comboCurveStyle;
        private GroupBox gbInput;
        private ComboBox comboDisplayedFunction;
        private Label lbFunction;

        public ControlSlaveCurve(ControlDialogInfo info, int curveIndex, bool allowMainWindowStyles, SlaveGraphManagerSettings settings)
        {
            InitializeComponent();

            this.settings = settings;
            this.curveIndex = curveIndex;
            // curveIndex must be a valid index into slaveCurveSettingsList.
            slaveCurveSettings = settings.acSettings.slaveCurveSettingsList[curveIndex];
            this.allowMainWindowStyles = allowMainWindowStyles;

            // Must follow the assignment above, because the function list depends on the settings
            // subtype.
            FillComboWithFunctions();

            // Drops the last entry of each style combo, so the last enum value cannot be chosen;
            // stored styles must then lie below it, because LoadProperties uses the enum value as
            // the index.
            if (!allowMainWindowStyles)
            {
                comboCurveStyle.Items.RemoveAt(comboCurveStyle.Items.Count - 1);
                comboFillStyle.Items.RemoveAt(comboFillStyle.Items.Count - 1);
            }
        }

        /// <summary>
        /// Null when the curve settings are not ValueSlaveCurveSettings; that decides whether the
        /// function group is shown.
        /// </summary>
        public ValueSlaveCurveSettings ValueSlaveCurveSettings
        {
            get { return slaveCurveSettings as ValueSlaveCurveSettings; }
        }

        public void Selected()
        {
            selected = true;
            LoadProperties();
        }

        public void UnSelected()
        {
            SaveProperties();
            selected = false;
        }

        public void LoadProperties()
        {
            if (!selected) return;

            // The index is the enum value, so the designer entries must stay in CurveStyle and
            // FillStyle order.
            comboCurveStyle.SelectedIndex = (int)slaveCurveSettings.CurveStyle;
            comboFillStyle.SelectedIndex = (int)slaveCurveSettings.FillStyle;

            // Hides the input group and moves the visuals up into its place: Y becomes Y - (Top -
            // inputTop), which equals inputTop. A later call subtracts 0 and leaves it there.
            if (ValueSlaveCurveSettings == null)
            {
                gbInput.Visible = false;
                gbVisuals.Location = new Point(gbVisuals.Location.X, gbVisuals.Location.Y - (gbVisuals.Top - gbInput.Top));
            }
            else
            {
                // If no entry matches the stored function, the combo keeps its current selection.
                InitComboWithFunction(ValueSlaveCurveSettings.BandFunction);
            }
        }

        public void SaveProperties()
        {
            if (!selected) return;

            // Reverse of the index-to-enum mapping in LoadProperties.
            slaveCurveSettings.CurveStyle = (CurveStyle)comboCurveStyle.SelectedIndex;
            slaveCurveSettings.FillStyle = (FillStyle)comboFillStyle.SelectedIndex;

            if (ValueSlaveCurveSettings != null)
                ValueSlaveCurveSettings.BandFunction = GetSelectedDisplayedFunction();

        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        /// <summary>
        /// Linear search by Function equality; stops at the first match.
        /// </summary>
        private void InitComboWithFunction(InspectraAnalogSignalFunction f)
        {
            foreach (BandSpectrumFunctionForCombo item in comboDisplayedFunction.Items)
            {
                if (item.Function == f)
                {
                    comboDisplayedFunction.SelectedItem = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Entries depend on the settings subtype. Every value curve starts with LineIndex; cycle
        /// curves add the general band and shaft speed/position functions, and other value curves
        /// add the band actor marks functions. Non-value curves leave the combo empty.
        /// </summary>
        private void FillComboWithFunctions()
        {
            comboDisplayedFunction.Items.Clear();

            if (ValueSlaveCurveSettings == null)
                return;

            List<InspectraAnalogSignalFunction> allFunctions = new List<InspectraAnalogSignalFunction>();

            allFunctions.Add(InspectraAnalogSignalFunction.LineIndex);
            if (ValueSlaveCurveSettings is CycleSlaveCurveSettings)
            {
                allFunctions.Add(InspectraAnalogSignalFunction.GeneralBandActorMarksMagnitudeFrequency);

                allFunctions.Add(InspectraAnalogSignalFunction.ShaftSpeedActorMarksMagnitudeFrequency);
                allFunctions.Add(InspectraAnalogSignalFunction.ShaftSpeedActorMarksMagnitude);
                allFunctions.Add(InspectraAnalogSignalFunction.ShaftSpeedActorMarksFrequency);

                allFunctions.Add(InspectraAnalogSignalFunction.ShaftPositionActorMarksMagnitudeFrequency);
                allFunctions.Add(InspectraAnalogSignalFunction.ShaftPositionActorMarksMagnitude);
                allFunctions.Add(InspectraAnalogSignalFunction.ShaftPositionActorMarksFrequency);
            }
            else
            {
                allFunctions.Add(InspectraAnalogSignalFunction.BandActorMarksMagnitudeFrequency);
                allFunctions.Add(InspectraAnalogSignalFunction.BandActorMarksMagnitude);
                allFunctions.Add(InspectraAnalogSignalFunction.BandActorMarksFrequency);
            }

            foreach (InspectraAnalogSignalFunction f in allFunctions)
            {
                comboDisplayedFunction.Items.Add(new BandSpectrumFunctionForCombo(f));
            }
        }

        /// <summary>
        /// Returns LineIndex when nothing is selected, which is also the first entry in every list
        /// built above.
        /// </summary>
        private InspectraAnalogSignalFunction GetSelectedDisplayedFunction()
        {
            if (comboDisplayedFunction.SelectedItem is BandSpectrumFunctionForCombo)
                return (comboDisplayedFunction.SelectedItem as BandSpectrumFunctionForCombo).Function;

            return InspectraAnalogSignalFunction.LineIndex;    //line index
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
        /// Style combo entries come from the resource file in enum order; the constructor may then
        /// remove the last entry of each.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlSlaveCurve));
            this.gbVisuals = new GroupBox();
            this.lbFill = new Label();
            this.lbStyle = new Label();
            this.comboFillStyle = new ComboBox();
            this.comboCurveStyle = new ComboBox();
            this.gbInput = new GroupBox();
            this.comboDisplayedFunction = new ComboBox();
            this.lbFunction = new Label();
            this.gbVisuals.SuspendLayout();
            this.gbInput.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbVisuals
            // 
            resources.ApplyResources(this.gbVisuals, "gbVisuals");
            this.gbVisuals.Controls.Add(this.lbFill);
            this.gbVisuals.Controls.Add(this.lbStyle);
            this.gbVisuals.Controls.Add(this.comboFillStyle);
            this.gbVisuals.Controls.Add(this.comboCurveStyle);
            this.gbVisuals.Name = "gbVisuals";
            this.gbVisuals.TabStop = false;
            // 
            // lbFill
            // 
            resources.ApplyResources(this.lbFill, "lbFill");
            this.lbFill.Name = "lbFill";
            // 
            // lbStyle
            // 
            resources.ApplyResources(this.lbStyle, "lbStyle");
            this.lbStyle.Name = "lbStyle";
            // 
            // comboFillStyle
            // 
            this.comboFillStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboFillStyle.FormattingEnabled = true;
            this.comboFillStyle.Items.AddRange(new object[] {
            resources.GetString("comboFillStyle.Items"),
            resources.GetString("comboFillStyle.Items1"),
            resources.GetString("comboFillStyle.Items2"),
            resources.GetString("comboFillStyle.Items3")});
            resources.ApplyResources(this.comboFillStyle, "comboFillStyle");
            this.comboFillStyle.Name = "comboFillStyle";
            // 
            // comboCurveStyle
            // 
            this.comboCurveStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboCurveStyle.FormattingEnabled = true;
            this.comboCurveStyle.Items.AddRange(new object[] {
            resources.GetString("comboCurveStyle.Items"),
            resources.GetString("comboCurveStyle.Items1"),
            resources.GetString("comboCurveStyle.Items2"),
            resources.GetString("comboCurveStyle.Items3"),
            resources.GetString("comboCurveStyle.Items4")});
            resources.ApplyResources(this.comboCurveStyle, "comboCurveStyle");
            this.comboCurveStyle.Name = "comboCurveStyle";
            // 
            // gbInput
            // 
            resources.ApplyResources(this.gbInput, "gbInput");
            this.gbInput.Controls.Add(this.comboDisplayedFunction);
            this.gbInput.Controls.Add(this.lbFunction);
            this.gbInput.Name = "gbInput";
            this.gbInput.TabStop = false;
            // 
            // comboDisplayedFunction
            // 
            this.comboDisplayedFunction.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboDisplayedFunction.FormattingEnabled = true;
            resources.ApplyResources(this.comboDisplayedFunction, "comboDisplayedFunction");
            this.comboDisplayedFunction.Name = "comboDisplayedFunction";
            // 
            // lbFunction
            // 
            resources.ApplyResources(this.lbFunction, "lbFunction");
            this.lbFunction.Name = "lbFunction";
            // 
            // ControlSlaveCurve
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbInput);
            this.Controls.Add(this.gbVisuals);
            this.Name = "ControlSlaveCurve";
            this.gbVisuals.ResumeLayout(false);
            this.gbVisuals.PerformLayout();
            this.gbInput.ResumeLayout(false);
            this.gbInput.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
