/*
 * Edits the settings of a slice slave graph as a WinForms property page: which marker it follows,
 * which harmonic of that marker, the slice mode, marker linking, and the expand/collapse icon.
 * Selected raises a flag and copies settings into the controls, and UnSelected copies them back
 * before clearing it. The marker list is built from the main manager's marker settings. The
 * harmonic list is rebuilt from whichever marker is selected. The two small classes at the end
 * wrap markers and harmonic numbers so the combos can show their display text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    internal class ControlSliceSlave : UserControl, IViewPropertyControl2
	{
		public ControlSliceSlave(ControlDialogInfo info, SlaveGraphManagerSettings settings, ManagerSettings mainManagerSettings)
		{
			InitializeComponent();

			this.mainManagerSettings = mainManagerSettings;

			this.info = info;
			this.settings = settings;

			// Hooked before any DataSource is assigned, so binding the marker list later also
			// fires this handler, which does nothing until a harmonic is selected.
			comboMarker.SelectedIndexChanged += markerCombo_SelectedItemChanged;
			comboMarker.DropDownStyle = ComboBoxStyle.DropDownList;

			// Bound once here, then refilled in place and rebound by FillHarmonicComboBox.
			comboHarmonic.DataSource = comboHarmonicDatasource;
			comboHarmonic.DropDownStyle = ComboBoxStyle.DropDownList;
			AutoSelectionHelper.Register(Controls);
		}

		private readonly ControlDialogInfo info;
		private readonly SlaveGraphManagerSettings settings;
        private readonly ManagerSettings mainManagerSettings;
		/// <summary>
		/// Gates LoadProperties and SaveProperties, so both do nothing while the page is not shown.
		/// </summary>
		private bool selected;

		private readonly List<MarkerDefForCombo> markerComboDatasource = new List<MarkerDefForCombo>();
		private readonly List<MarkerHarmonicCombo> comboHarmonicDatasource = new List<MarkerHarmonicCombo>();

		private System.ComponentModel.IContainer components;
		private GroupBox gbSliceMarker;
		private Label lbHarmonic;
		private Label lbMarker;
		private ComboBox comboHarmonic;
		private ComboBox comboMarker;
		private GroupBox gbMarker;
		private CheckBox cbLinkMarker;
		private GroupBox gbMode;
		private RadioButton rbMarker;
		private RadioButton rbSpectrum;
		private GroupBox gbVisibility;
		private CheckBox cbShowExpandCollapseIcon;

		public void FillHarmonicComboBox()
		{
			// The list is cleared up front, so an early return leaves the harmonic combo rebound
			// to an empty list.
			comboHarmonicDatasource.Clear();
			try
			{
				var markerCombo = comboMarker.SelectedItem as MarkerDefForCombo;
				if (markerCombo == null)
					return;

				var md = markerCombo.MarkerDefinition;
				if (md == null)
					return;

				var harmonics = md.GetHarmonics();
				foreach (var h in harmonics)
				{
					var markerHarmonicCombo = new MarkerHarmonicCombo(h);

					comboHarmonicDatasource.Add(markerHarmonicCombo);
				}
			}
            finally
            {
                // Binding to null and then back to the same list makes the combo re-read it, since
                // a plain List raises no change notifications.
                comboHarmonic.DataSource = null;
                comboHarmonic.DataSource = comboHarmonicDatasource;
            }
		}

        public void FillMarkerComboBox()
        {
            markerComboDatasource.Clear();
            try
            {
                var markerSettings = mainManagerSettings.markerSettings;

                // The interactive marker comes first and the tracking marker second, ahead of all
                // static definitions kept in their stored order.
                var imdComboDef = new MarkerDefForCombo(markerSettings.InteractiveMarkerDefinition, Resources.InteractiveMarker, MarkerType.InteractiveMainMarker);
                markerComboDatasource.Add(imdComboDef);

                var tmdComboDef = new MarkerDefForCombo(markerSettings.TrackingMarkerDefinition, Resources.TrackingMarker, MarkerType.TrackingMainMarker);
                markerComboDatasource.Add(tmdComboDef);

                foreach (var md in markerSettings.StaticMarkerDefinitions)
                {
                    var markerType = MarkerType.ConfiguredMarker;
                    string group;
                    // The linked check runs before the non-linked one, so a definition meeting
                    // both tests is grouped as linked.
                    if (md.IsLinkedInspectraMarker())
                    {
                        group = Resources.LinkedInspectraMarkers;
                    }
                    else if (md.IsNonLinkedInspectraMarker())
                    {
                        group = Resources.InspectraMarkers;
                    }
                    else
                    {
                        group = Resources.ConfiguredMarkers;
                    }

                    var smdComboDef = new MarkerDefForCombo(md, group, markerType);
                    markerComboDatasource.Add(smdComboDef);
                }

            }
            finally
            {
                comboMarker.DataSource = null;
                comboMarker.DataSource = markerComboDatasource;
            }
        }

		private void markerCombo_SelectedItemChanged(object sender, EventArgs e)
		{
			// Keeps the user's harmonic when the marker changes: the same number if the new marker
			// offers it, otherwise the first entry from -1 to 1. For example, with old harmonic 3
			// and new harmonics {-2, 0, 2}, 0 is chosen. If neither matches, the combo keeps
			// whatever selection rebinding left.
			var oldMarkerHarmonicCombo = comboHarmonic.SelectedItem as MarkerHarmonicCombo;
			if (oldMarkerHarmonicCombo == null)
				return;

			FillHarmonicComboBox();

			var found = false;
			foreach (var markerHarmonicCombo in comboHarmonicDatasource)
			{
				// if OK
				if (markerHarmonicCombo.Harmonic == oldMarkerHarmonicCombo.Harmonic)
				{
					comboHarmonic.SelectedItem = markerHarmonicCombo;
					found = true;
					break;
				}
			}

			if (found)
				return;

			foreach (var markerHarmonicCombo in comboHarmonicDatasource)
			{
				// if not OK, but within +-1
				if (markerHarmonicCombo.Harmonic <= 1 && markerHarmonicCombo.Harmonic >= -1)
				{
					comboHarmonic.SelectedItem = markerHarmonicCombo;
					found = true;
					break;
				}
			}
		}

		private void rbSpectrum_CheckedChanged(object sender, EventArgs e)
		{
			// Keeps the two radio buttons opposite each other. Each assignment fires the other
			// handler, and this stops once the values agree, because CheckedChanged fires only on
			// a real change.
			rbMarker.Checked = !rbSpectrum.Checked;
		}

		private void rbMarker_CheckedChanged(object sender, EventArgs e)
		{
			rbSpectrum.Checked = !rbMarker.Checked;
		}

		#region IViewPropertyControl Members

		public void Selected()
		{
			selected = true;
			LoadProperties();
		}

		public void UnSelected()
		{
			// Saving must come before the flag is cleared, or SaveProperties would return without
			// writing anything.
			SaveProperties();
			selected = false;
		}

		public void LoadProperties()
		{
			if (!selected)
				return;

            // The marker list is rebuilt on every load, so markers added or removed in the main
            // window show up.
            FillMarkerComboBox();

		    var markerSettings = mainManagerSettings.markerSettings;

            var generalSettings = settings.generalSettings as SliceSlaveGeneralSettings;

            var generalSettingsMarkerId = generalSettings.MarkerId;
            // A stored MarkerId that matches no current definition falls back to the interactive
            // marker. If the id is not in the combo list either, the combo keeps its post-binding
            // selection.
            var empty = markerSettings.AllCurrentMarkerDefinitions.Find(x => x.Id == generalSettingsMarkerId) == null;
            var markerId = empty ? markerSettings.InteractiveMarkerDefinition.Id : generalSettings.MarkerId;

            for (var i = 0; i < markerComboDatasource.Count; i++)
            {
                var mdC = markerComboDatasource[i];
                if (mdC.MarkerDefinition.Id == markerId)
                {
                    comboMarker.SelectedItem = mdC;
                    break;
                }
            }

            // Called directly because the selection-changed handler only rebuilds harmonics when
            // one was already selected.
            FillHarmonicComboBox();
			// Clears the selection so that a failed match falls through to the fundamental. For
			// example, a stored harmonic 5 on a marker offering only -1, 0 and 1 selects 0.
			comboHarmonic.SelectedIndex = -1;
			foreach (var markerHarmonicCombo in comboHarmonicDatasource)
				if (markerHarmonicCombo.Harmonic == generalSettings.MarkerHarmonic)
				{
					comboHarmonic.SelectedItem = markerHarmonicCombo;
					break;
				}

			if (comboHarmonic.SelectedItem == null)
				foreach (var markerHarmonicCombo in comboHarmonicDatasource)
					if (markerHarmonicCombo.Harmonic == 0)
					{
						comboHarmonic.SelectedItem = markerHarmonicCombo;
						break;
					}

			var markerSettingsSlaveMarker = settings.markerSettings as SliceSlaveMarkerSettings;

			cbLinkMarker.Checked = markerSettingsSlaveMarker.LinkMarkerWithMainWindow;

			rbSpectrum.Checked = generalSettings.SliceMode == SliceMode.Spectrum;
			rbMarker.Checked = generalSettings.SliceMode == SliceMode.Marker;

            cbShowExpandCollapseIcon.Checked = settings.generalSettings.ShowCollapseExpandIcon;
		}

		public void SaveProperties()
		{
			if (!selected)
				return;

			var general = settings.generalSettings as SliceSlaveGeneralSettings;

            // A missing marker stops the save with nothing written. A missing harmonic stops it
            // after MarkerId is written, leaving mode, link and icon settings unchanged.
            var markerDefForCombo = comboMarker.SelectedItem as MarkerDefForCombo;
            if (markerDefForCombo == null)
                return;
            var markerDefinition = markerDefForCombo.MarkerDefinition;
            if (markerDefinition == null)
                return;

            general.MarkerId = markerDefinition.Id;

            var harmonicCombo = comboHarmonic.SelectedItem as MarkerHarmonicCombo;
			if (harmonicCombo == null)
				return;
			general.MarkerHarmonic = harmonicCombo.Harmonic;

			// Any state other than the marker button being checked is saved as Spectrum.
			if (rbMarker.Checked)
				general.SliceMode = SliceMode.Marker;
			else
				general.SliceMode = SliceMode.Spectrum;

			var markerSettingsSlaveMarker = settings.markerSettings as SliceSlaveMarkerSettings;
			markerSettingsSlaveMarker.LinkMarkerWithMainWindow = cbLinkMarker.Checked;

			general.ShowCollapseExpandIcon = cbShowExpandCollapseIcon.Checked;
		}

		public void CancelProperties() { }

		public void CloseProperties() { }

		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container along with the control.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlSliceSlave));
			this.gbSliceMarker = new GroupBox();
			this.lbHarmonic = new Label();
			this.lbMarker = new Label();
			this.comboHarmonic = new ComboBox();
			this.comboMarker = new ComboBox();
			this.gbMarker = new GroupBox();
			this.cbLinkMarker = new CheckBox();
			this.gbMode = new GroupBox();
			this.rbMarker = new RadioButton();
			this.rbSpectrum = new RadioButton();
			this.gbVisibility = new GroupBox();
			this.cbShowExpandCollapseIcon = new CheckBox();
			this.gbSliceMarker.SuspendLayout();
			this.gbMarker.SuspendLayout();
			this.gbMode.SuspendLayout();
			this.gbVisibility.SuspendLayout();
			this.SuspendLayout();
			//
			// gbSliceMarker
			//
			resources.ApplyResources(this.gbSliceMarker, "gbSliceMarker");
			this.gbSliceMarker.Controls.Add(this.lbHarmonic);
			this.gbSliceMarker.Controls.Add(this.lbMarker);
			this.gbSliceMarker.Controls.Add(this.comboHarmonic);
			this.gbSliceMarker.Controls.Add(this.comboMarker);
			this.gbSliceMarker.Name = "gbSliceMarker";
			this.gbSliceMarker.TabStop = false;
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
			// gbMarker
			//
			resources.ApplyResources(this.gbMarker, "gbMarker");
			this.gbMarker.Controls.Add(this.cbLinkMarker);
			this.gbMarker.Name = "gbMarker";
			this.gbMarker.TabStop = false;
			//
			// cbLinkMarker
			//
			resources.ApplyResources(this.cbLinkMarker, "cbLinkMarker");
			this.cbLinkMarker.Name = "cbLinkMarker";
			this.cbLinkMarker.UseVisualStyleBackColor = true;
			//
			// gbMode
			//
			resources.ApplyResources(this.gbMode, "gbMode");
			this.gbMode.Controls.Add(this.rbMarker);
			this.gbMode.Controls.Add(this.rbSpectrum);
			this.gbMode.Name = "gbMode";
			this.gbMode.TabStop = false;
			//
			// rbMarker
			//
			resources.ApplyResources(this.rbMarker, "rbMarker");
			this.rbMarker.Name = "rbMarker";
			this.rbMarker.TabStop = true;
			this.rbMarker.UseVisualStyleBackColor = true;
			this.rbMarker.CheckedChanged += new EventHandler(this.rbMarker_CheckedChanged);
			//
			// rbSpectrum
			//
			resources.ApplyResources(this.rbSpectrum, "rbSpectrum");
			this.rbSpectrum.Name = "rbSpectrum";
			this.rbSpectrum.TabStop = true;
			this.rbSpectrum.UseVisualStyleBackColor = true;
			this.rbSpectrum.CheckedChanged += new EventHandler(this.rbSpectrum_CheckedChanged);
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
			// ControlSliceSlave
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.gbVisibility);
			this.Controls.Add(this.gbMode);
			this.Controls.Add(this.gbMarker);
			this.Controls.Add(this.gbSliceMarker);
			this.Name = "ControlSliceSlave";
			this.gbSliceMarker.ResumeLayout(false);
			this.gbSliceMarker.PerformLayout();
			this.gbMarker.ResumeLayout(false);
			this.gbMarker.PerformLayout();
			this.gbMode.ResumeLayout(false);
			this.gbMode.PerformLayout();
			this.gbVisibility.ResumeLayout(false);
			this.gbVisibility.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}

    /// <summary>
    /// A combo item for one harmonic number. Its text is the fundamental label for 0 and
    /// SliceManager's description for every other value.
    /// </summary>
    class MarkerHarmonicCombo
    {
        public int Harmonic;

        public MarkerHarmonicCombo(int harmonic)
        {
            Harmonic = harmonic;
        }

        public string HarmonicNumberName
        {
            get
            {
                return Harmonic==0 ? Resources.Fundamental : SliceManager.GetHarmonicDescription(Harmonic);
            }
        }

        public override string ToString()
        {
            return HarmonicNumberName;
        }
    }


    /// <summary>
    /// A combo item pairing a marker definition with its group label and marker type.
    /// </summary>
    class MarkerDefForCombo
    {
        public MarkerDefinition MarkerDefinition;
        public MarkerType MarkerType;
        public string group;

        public MarkerDefForCombo(MarkerDefinition md, string group, MarkerType mt)
        {
            this.MarkerDefinition = md;
            this.group = group;
            this.MarkerType = mt;
        }

        public string Group { get { return group; } }

        public string MarkerName
        {
            get
            {
                // The two main markers always show fixed resource names, whatever their
                // definitions are called. Other markers use the definition's name, or a nameless
                // placeholder when it is null or empty.
                if (MarkerType == MarkerType.InteractiveMainMarker)
                    return Resources.InteractiveMarker;
                if (MarkerType == MarkerType.TrackingMainMarker)
                    return Resources.TrackingMarker;
                if (!string.IsNullOrEmpty(MarkerDefinition.Name))
                    return MarkerDefinition.Name;
                return Resources.NamelessMarker;
            }
        }

        public override string ToString()
        {
            return MarkerName;
        }
    }
}
