/*
 * Hosts a band/marker generator control in the first panel of a split layout, with Generate and
 * Undo buttons in the fixed second panel, and relays between that generator and the wizard form.
 * Generator events refresh the button states and tell the wizard form that bands or markers
 * changed. The insert-position event picks which existing band or marker the next generation
 * inserts at. Each button click branches on the wizard form's current mode and runs the band or
 * marker operation on the current profile. Replacing the profile through ProfileChanged clears the
 * generator's undo history.
 */
using System;
using System.Windows.Forms;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using static cytaRio.Shared.Inspectra.InspectraProfileWithMarkersAndBands;

namespace cytaRio.QuadaRo.Inspectra.Controls.BMWizard
{
    internal partial class BMWizardControl : UserControl, ISaveToRegistry
    {
        private readonly IInspectraGenerate generateControl;
        private readonly BMWizardForm wizardForm;
        private InspectraProfileWithMarkersAndBands profile;

        /// <summary>
        /// InitializeComponent must run first because it creates splitContainer1, which the
        /// generator control is then added to.
        /// </summary>
        internal BMWizardControl(BMWizardForm wizardForm,
            IInspectraGenerate generateControl,
            InspectraProfileWithMarkersAndBands profile)
        {
            this.InitializeComponent();
            this.wizardForm = wizardForm;
            this.generateControl = generateControl;
            this.generateControl.ConfigurationChanged += this.generateControl_ConfigurationChanged;
            this.generateControl.BandsInProfileChanged += this.generateControl_BandsInProfileChanged;
            this.generateControl.MarkersInProfileChanged += this.generateControl_MarkersInProfileChanged;

            this.generateControl.ChangeInsertPosition += this.generateBandsControl_ChangeInsertPosition;
            this.profile = profile;
            // A generator that is not a Control is still wired for events and button actions but
            // is never shown.
            Control generateControlForm = generateControl as Control;
            if (generateControlForm != null)
            {
                generateControlForm.Dock = DockStyle.Fill;
                this.splitContainer1.Panel1.Controls.Add(generateControlForm);
            }
            // Together with the designer's FixedPanel setting, this keeps the button panel at its
            // size; the user cannot drag the splitter.
            this.splitContainer1.IsSplitterFixed = true;
        }

        /// <summary>
        /// Called from Dispose(true) in the designer part; after it runs, these three generator
        /// events no longer reach this control.
        /// </summary>
        private void CustomDispose()
        {
            if (this.generateControl != null)
            {
                this.generateControl.ConfigurationChanged -= generateControl_ConfigurationChanged;
                this.generateControl.BandsInProfileChanged -= generateControl_BandsInProfileChanged;
                this.generateControl.MarkersInProfileChanged -= generateControl_MarkersInProfileChanged;
            }
        }

        private void generateControl_ConfigurationChanged(object sender, EventArgs e)
        {
            UpdateGenerateButtonState();
        }

        private void generateControl_BandsInProfileChanged(object sender, EventArgs e)
        {
            // BandControl may be null, so it is only told to refresh its new-row visibility when
            // it exists; the undo state and the wizard notification run either way.
            if (this.wizardForm.BandControl != null)
            {
                this.wizardForm.BandControl.DecideOnNewRowVisibility();
            }
            UpdateUndoButtonState();
            wizardForm.BandsChanged(true);
        }

        /// <summary>
        /// An index outside the list leaves the previous insert target unchanged; with 3 bands,
        /// index 3 or -1 is ignored. In mode None nothing happens.
        /// </summary>
        private void generateBandsControl_ChangeInsertPosition(int index)
        {
            if (this.wizardForm.WizardMode == WizardFormMode.Band)
            {
                if (index >= 0 && index < this.profile.ProfileBands.Count)
                {
                    CInspectraBand band = this.profile.ProfileBands[index];
                    this.wizardForm.InsertBand = band;
                }
            }
            else if (this.wizardForm.WizardMode == WizardFormMode.Marker)
            {
                if (index >= 0 && index < this.profile.ProfileMarkers.Count)
                {
                    CInspectraMarker marker = this.profile.ProfileMarkers[index];
                    this.wizardForm.InsertMarker = marker;
                }
            }
        }

        private void generateControl_MarkersInProfileChanged(object sender, EventArgs e)
        {
            if (this.wizardForm.MarkerControl != null)
            {
                this.wizardForm.MarkerControl.DecideOnNewRowVisibility();
            }
            UpdateUndoButtonState();
            wizardForm.MarkersChanged(true);
        }

        public void UpdateButtonsState()
        {
            UpdateUndoButtonState();
            UpdateGenerateButtonState();
        }

        /// <summary>
        /// Undo availability is queried from the generator for the current profile; in mode None
        /// the button is always disabled.
        /// </summary>
        public void UpdateUndoButtonState()
        {
            if (this.wizardForm.WizardMode == WizardFormMode.Band)
            {
                this.btUndo.Enabled = this.generateControl.CanUndoBands(this.profile);
            }
            else if (this.wizardForm.WizardMode == WizardFormMode.Marker)
            {
                this.btUndo.Enabled = this.generateControl.CanUndoMarkers(this.profile);
            }
            else if (this.wizardForm.WizardMode == WizardFormMode.None)
            {
                this.btUndo.Enabled = false;
            }
        }

        public void UpdateGenerateButtonState()
        {
            // Generating is allowed only when the generator reports at least one band; in marker
            // mode it needs at least one marker.
            this.btGenerate.Enabled = this.wizardForm.WizardMode == WizardFormMode.Marker
                ? this.generateControl.GetNumberOfMarkers() > 0
                : this.generateControl.GetNumberOfBands() > 0;
        }

        /// <summary>
        /// Only a different profile instance resets undo history; passing the same object again
        /// keeps it, even if its contents changed.
        /// </summary>
        public void ProfileChanged(InspectraProfileWithMarkersAndBands profile)
        {
            if (object.ReferenceEquals(this.profile, profile))
                return;

            this.profile = profile;
            this.generateControl.ResetUndoHistory();
            this.UpdateUndoButtonState();
        }

        private void btGenerate_Click(object sender, EventArgs e)
        {
            if (this.wizardForm.WizardMode == WizardFormMode.Band)
            {
                // The starting count is the insert band's Number when inserting, else the total
                // band count; with 5 bands and an insert band numbered 2, oldBandCount is 2. The
                // generator returns newBandCount, and both go to UpdateBandControl.
                int oldBandCount = this.wizardForm.InsertBand == null ? this.wizardForm.Bands.Count : this.wizardForm.InsertBand.Number;
                int newBandCount;
                this.generateControl.GenerateBands(this.profile, wizardForm.Config, wizardForm.CurrentBand, this.wizardForm.InsertBand, out newBandCount);
                this.wizardForm.UpdateBandControl(oldBandCount, newBandCount);

                // A result below the generator's configured band count means the profile's limit
                // cut the generation short; if 10 were requested but newBandCount is 6, the
                // warning shows CurrentMaximumNumberOfBands.
                if (newBandCount < this.generateControl.GetNumberOfBands())
                {
                    MessageBox.Show(this.wizardForm.BandControl.FindForm(), String.Format(Resources.MaxNbBandsReachedMessage, this.profile.CurrentMaximumNumberOfBands), Resources.MaxNbBandsReachedCaption);
                }
            }
            else if (this.wizardForm.WizardMode == WizardFormMode.Marker)
            {
                int oldMarkerCount = this.wizardForm.InsertMarker == null ? this.wizardForm.Markers.Count : this.wizardForm.InsertMarker.MarkerNumber;
                int newMarkerCount;
                this.generateControl.GenerateMarkers(this.profile, wizardForm.Config, wizardForm.CurrentMarker, this.wizardForm.InsertMarker, out newMarkerCount);
                this.wizardForm.UpdateMarkerControl(oldMarkerCount, newMarkerCount);

                if (newMarkerCount < this.generateControl.GetNumberOfMarkers())
                {
                    // The marker warning takes its owner from this control's form and reports the global
                    // band maximum for stationary length profiles.
                    MessageBox.Show(this.FindForm(), String.Format(Resources.MaxNbMarkersReachedMessage, InspectraProfileWithMarkersAndBands.GetGlobalMaximumNumberOfBands(ProfileBaseType.StationaryLength)), Resources.MaxNbMarkersReachedCaption);
                }
            }

            // Runs after either mode's generation, so the wizard's combo boxes reflect the new
            // bands or markers.
            this.wizardForm.ReInitComboboxes(false);
        }

        /// <summary>
        /// Forwards to the generator only when it also implements ISaveToRegistry; otherwise
        /// nothing is saved.
        /// </summary>
        public void SaveToRegistry()
        {
            if (this.generateControl is ISaveToRegistry generate)
                generate.SaveToRegistry();
        }

        /// <summary>
        /// In mode None the click does nothing.
        /// </summary>
        private void btUndo_Click(object sender, EventArgs e)
        {
            if (this.wizardForm.WizardMode == WizardFormMode.Band)
            {
                this.generateControl.UndoBands(this.profile, wizardForm.Config);
            }
            else if (this.wizardForm.WizardMode == WizardFormMode.Marker)
            {
                this.generateControl.UndoMarkers(this.profile, wizardForm.Config);
            }
        }
    }
}
