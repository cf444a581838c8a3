using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT.Forms
{
    /// <summary>
    /// A small dialog that asks for one name: a text box with OK and Cancel; OK is enabled only for
    /// a name that is not empty.
    /// </summary>
    public class NameForm : Form
    {
        protected readonly TextBox tbName = new TextBox();
        protected readonly Label lblName = new Label();
        protected readonly Button btnOk = new Button();
        protected readonly Button btnCancel = new Button();
        protected readonly FlowLayoutPanel panel = new FlowLayoutPanel();

        public NameForm(string caption, string prompt)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            panel.FlowDirection = FlowDirection.TopDown;
            panel.AutoSize = true;
            panel.Padding = new Padding(8);
            lblName.Text = prompt;
            lblName.AutoSize = true;
            tbName.Width = 260;
            tbName.TextChanged += (s, e) => btnOk.Enabled = tbName.Text.Trim().Length > 0;
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Enabled = false;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(btnOk);
            buttons.Controls.Add(btnCancel);
            panel.Controls.Add(lblName);
            panel.Controls.Add(tbName);
            panel.Controls.Add(buttons);
            Controls.Add(panel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>The trimmed name, or null when the dialog was not confirmed with OK.</summary>
        public string EnteredName
        {
            get { return DialogResult == DialogResult.OK ? tbName.Text.Trim() : null; }
        }
    }

    /// <summary>
    /// Names a new perspective; a name that is already in the list can be overwritten after the
    /// user confirms it.
    /// </summary>
    public class PerspectiveNameForm : NameForm
    {
        readonly LayoutManager layoutManager;

        public PerspectiveNameForm(LayoutManager layoutManager)
            : base(Resources.SavePerspective, Resources.Perspectives)
        {
            this.layoutManager = layoutManager;
            btnOk.Click += BtnOk_Click;
        }

        public bool Overwrite { get; private set; }

        public string PerspectiveName
        {
            get { return EnteredName; }
        }

        void BtnOk_Click(object sender, EventArgs e)
        {
            string name = tbName.Text.Trim();
            Overwrite = layoutManager.PerspectiveList.Exists(x => x.name == name);
            if (Overwrite && MessageBox.Show(this, name, Resources.SavePerspective, MessageBoxButtons.OKCancel) != DialogResult.OK)
                DialogResult = DialogResult.None;
        }
    }

    /// <summary>
    /// Names the signal under which the fundamental of the tracking marker is saved.
    /// </summary>
    public class TrackingFundamentalNameForm : NameForm
    {
        public TrackingFundamentalNameForm(FFTView view)
            : base(Resources.SaveTracking, Resources.SaveTracking)
        {
        }

        public string SignalName
        {
            get { return EnteredName; }
        }
    }

    /// <summary>
    /// Shows an inSpectra calculation profile in a property grid; OK hands back the edited copy.
    /// </summary>
    public class ProfileForm : Form
    {
        readonly PropertyGrid grid = new PropertyGrid();

        public ProfileForm(cytaRio.Shared.Inspectra.InspectraSpectrumCalculationPropertiesBase calcProps, bool isSpectrum)
        {
            Text = Resources.Properties;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(480, 560);
            NewSpectrumCalculationProperties = (cytaRio.Shared.Inspectra.InspectraSpectrumCalculationPropertiesBase)calcProps.Clone();
            grid.Dock = DockStyle.Fill;
            grid.SelectedObject = NewSpectrumCalculationProperties;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public cytaRio.Shared.Inspectra.InspectraSpectrumCalculationPropertiesBase NewSpectrumCalculationProperties { get; private set; }
    }
}

namespace cytaRio.Shared.Gui.Inspectra.Controls.Forms
{
    /// <summary>
    /// Asks for the name of an inSpectra profile before it is exported.
    /// </summary>
    public class ProfileNameForm : qualelia.View.FFT.Forms.NameForm
    {
        public ProfileNameForm()
            : base(qualelia.View.FFT.Properties.Resources.ExportToInspectraProfile, qualelia.View.FFT.Properties.Resources.ExportToInspectraProfile)
        {
        }

        public string ProfileName
        {
            get { return EnteredName; }
        }
    }
}
