/*
 * Shows the model held by an IAIProfile: its short filename and hash, one input row per input
 * sample named through the profile, and the model's output metadata, with buttons to import,
 * export or reset the model file. LoadModelWithMetadata stores the profile and calls Reload, which
 * refills both grid lists in place, enables the group box only when a profile is set, and
 * refreshes the export button and both warnings. The button handlers all work on
 * CurrentModelWithMetadata, and import and reset call Reload afterwards so the view matches the
 * changed model. Init must run before Reload or the warning updates, since they use the lists and
 * information boxes it creates.
 */
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Inspectra.Gui;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    public partial class ONNXControl : UserControl
    {

        /// <summary>
        /// Row type for the inputs grid; the designer's input columns bind to its Name and Index
        /// properties.
        /// </summary>
        private class AIInputMetadata
        {
            public int Index { get; set; }
            public string Name { get; set; }

            public AIInputMetadata(int index, string name)
            {
                Index = index;
                Name = name;
            }
        }

        /// <summary>
        /// Null until LoadModelWithMetadata is called; while null the control shows an empty model
        /// and Reload disables the group box.
        /// </summary>
        protected IAIProfile profile;
        private InformationBox warningBoxInputs;
        private InformationBox warningBoxOutputs;



        public ONNXControl()
        {
            InitializeComponent();
            Init();
            UpdateWarningText();
        }

        private void Init()
        {
            lbOriginalFilename.Text = "";
            lbHash.Text = "";
            // BindingList lets the grids pick up the Clear and Add calls in Reload without being
            // rebound.
            gridControlOutputs.DataSource = new BindingList<AIOutputMetadata>();
            gridControlInputs.DataSource = new BindingList<AIInputMetadata>();

            // The input box shows an error icon anchored to the top and the output box a warning
            // icon anchored to the bottom, so each stays beside its own grid when the control
            // resizes.
            warningBoxInputs = InformationBox.ReplaceWithInformationBox(lbIcon1);
            warningBoxInputs.Icon = SystemIconType.Error;
            warningBoxInputs.ImageSize = 16;
            warningBoxInputs.Alignment = ContentAlignment.MiddleCenter;
            warningBoxInputs.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            warningBoxOutputs = InformationBox.ReplaceWithInformationBox(lbIcon2);
            warningBoxOutputs.Icon = SystemIconType.Warning;
            warningBoxOutputs.ImageSize = 16;
            warningBoxOutputs.Alignment = ContentAlignment.MiddleCenter;
            warningBoxOutputs.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        }

        IList<AIInputMetadata> InputDatasource => gridControlInputs.DataSource as IList<AIInputMetadata>;

        IList<AIOutputMetadata> OutputDatasource => gridControlOutputs.DataSource as IList<AIOutputMetadata>;

        /// <summary>
        /// Without a profile each access builds a new model, so callers never get null; the buttons
        /// that would change it sit in gbFile, which Reload disables in that case.
        /// </summary>
        protected AIModelWithMetadata CurrentModelWithMetadata => profile?.ModelWithMetadata ?? new AIModelWithMetadata();

        public void LoadModelWithMetadata(IAIProfile p)
        {
            profile = p;
            Reload();
        }

        public void Reload()
        {
            // A null or empty filename or hash is shown as "-".
            lbOriginalFilename.Text = CurrentModelWithMetadata.Model.OriginalShortFilename;
            if (string.IsNullOrEmpty(lbOriginalFilename.Text))
            {
                lbOriginalFilename.Text = "-";
            }

            lbHash.Text = CurrentModelWithMetadata.Model.Hash;
            if (string.IsNullOrEmpty(lbHash.Text))
            {
                lbHash.Text = "-";
            }

            // Inputs
            InputDatasource.Clear();
            // A model with 3 input samples gives rows 0, 1 and 2; with no profile, or a null name
            // from it, the row shows Resources.NotConfigured.
            for (int i = 0; i < CurrentModelWithMetadata.NumberOfInputSamples; i++)
            {
                InputDatasource.Add(new AIInputMetadata(i, profile?.GetInputName(i) ?? Resources.NotConfigured));
            }


            // Outputs
            OutputDatasource.Clear();

            foreach (AIOutputMetadata metadata in CurrentModelWithMetadata.OutputMetadata)
            {
                OutputDatasource.Add(metadata);
            }

            gbFile.Enabled = profile != null;

            UpdateButtons();
            UpdateWarningText();
        }



        internal void UpdateButtons()
        {
            // Export is offered only when the model reports itself Valid.
            btnExport.Enabled = CurrentModelWithMetadata?.Valid ?? false;
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            string path = null;
            using (SaveFileDialog o = new SaveFileDialog())
            {
                o.DefaultExt = "*.onnx";
                o.Filter = Resources.IoImportONNXFilter;
                o.AddExtension = true;
                o.Title = btnExport.Text;
                if (o.ShowDialog(this) == DialogResult.OK)
                {
                    path = o.FileName;
                }
            }

            // A cancelled dialog leaves path null, so nothing is written.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            CurrentModelWithMetadata.Write(path);
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            string path = null;
            using (OpenFileDialog o = new OpenFileDialog())
            {
                o.DefaultExt = "*.onnx";
                o.Filter = Resources.IoImportONNXFilter;
                o.AddExtension = true;
                o.Title = btnImport.Text;
                if (o.ShowDialog(this) == DialogResult.OK)
                {
                    path = o.FileName;
                }
            }

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // The file is read into the profile's model object; Reload then shows the new
            // filename, hash, inputs and outputs.
            CurrentModelWithMetadata.Read(path);

            Reload();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            CurrentModelWithMetadata.Reset();
            Reload();
        }

        private void UpdateWarningText()
        {
            UpdateInputWarningtext();
            UpdateOutputWarningText();


        }

        private void UpdateInputWarningtext()
        {
            int nbIoVariables = CurrentModelWithMetadata.NumberOfInputSamples;
            int nbVariables = profile?.NumberOfAvailableInputs ?? 0;
            lbWarning1.Text = string.Format(Resources.WarningONNXMaximumAllowedInputSignals, nbIoVariables, nbVariables);
            // Shown only with a profile and when the model needs more inputs than it offers, e.g.
            // 8 samples against 6 available; with no profile it stays hidden.
            bool show = profile != null && nbVariables < nbIoVariables;
            lbWarning1.Visible = show;
            warningBoxInputs.Visible = show;
        }

        private void UpdateOutputWarningText()
        {
            int nbVariables = CurrentModelWithMetadata.NumberOfOutputSignals;
            int maxNbVariables = AIModelWithMetadata.MaxNumberOfOutputSignals;
            lbWarning2.Text = string.Format(Resources.WarningONNXMaximumAllowedOutputSignals, nbVariables, maxNbVariables);
            // Shown when the model has more output signals than
            // AIModelWithMetadata.MaxNumberOfOutputSignals allows.
            bool show = nbVariables > maxNbVariables;
            lbWarning2.Visible = show;
            warningBoxOutputs.Visible = show;

            // Move the output grid below the warning when shown and keep its bottom edge
            int topInput = gridControlInputs.Bottom + 5;
            // The old bottom is captured before moving so the height can be recomputed; with
            // inputs ending at 100 and outputs at 300, a shown warning gives top 133 and height
            // 167, a hidden one top 105 and height 195, and Math.Max keeps the height from going
            // negative.
            int bottomOutput = gridControlOutputs.Bottom;
            if (show)
            {
                gridControlOutputs.Location = new Point(gridControlOutputs.Left, topInput + 28);
            }
            else
            {
                gridControlOutputs.Location = new Point(gridControlOutputs.Left, topInput);
            }

            gridControlOutputs.Height = Math.Max(0, bottomOutput - gridControlOutputs.Top);
        }
    }
}
