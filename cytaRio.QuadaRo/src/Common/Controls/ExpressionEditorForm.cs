/*
 * Modal dialog that hosts an ExpressionEditor in panel1 and passes Expression, Placeholders and
 * Config straight through to it. The "use signal names" checkbox is loaded from the Expressions
 * profile section when the form is built, copied into the editor on each change, and written back
 * when the form closes. OK and Cancel only set DialogResult, and Reset asks the editor to restore
 * its expression.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using cytaRio.Shared.Inspectra;
using qualelia;
using qualelia.Client.View;
using qualelia.Expressions;
using qualelia.Icons.Gui.All;
using qualelia.Utility;

namespace cytaRio.QuadaRo.Common.Controls
{
	public class ExpressionEditorForm : Form
	{
        private readonly ExpressionEditor editor;

        /// <summary>
        /// Static, so it must be assigned before a form is constructed for SetupHelp to register
        /// help on that form; while it is null no help is registered.
        /// </summary>
        public static IHelpService HelpService;

        #region Windows Form Designer generated code
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btReset;
        private CheckBox ckUseNames;
        private Panel panel1;

		#endregion

		public ExpressionEditorForm(ExpressionInputFilter inputFilter, IEditPreprocessors editPreprocessors,
            IFilterFunctions filterFunctions, bool bAllowDisablingFilterFunctions)
		{
			InitializeComponent();
		    InitializeFormIcon();

            editor = new ExpressionEditor(inputFilter, editPreprocessors, filterFunctions, bAllowDisablingFilterFunctions);
            panel1.Controls.Add(editor);

		    // Must come after the editor is created: a stored true raises CheckedChanged, which
		    // copies the value into the editor, while a stored false leaves the checkbox unchanged
		    // and fires no event.
		    ckUseNames.Checked = AppProfiler.Instance.ReadProfileBool("Expressions", "UseSignalNames", false);

            SetupHelp();
		}

		public string Expression
		{
            get { return editor.Expression; }
            set { editor.Expression = value; }
		}

        public List<PlaceholderDefinition> Placeholders
        {
            get { return editor.Placeholders; }
            set { editor.Placeholders = value; }
        }

        public IConfig Config
        {
            // Write-only; the second argument passed to SetConfig is always null here.
            set { editor.SetConfig(value, null); }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpressionEditorForm));
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btReset = new System.Windows.Forms.Button();
            this.ckUseNames = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btReset
            // 
            resources.ApplyResources(this.btReset, "btReset");
            this.btReset.Name = "btReset";
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            // 
            // ckUseNames
            // 
            resources.ApplyResources(this.ckUseNames, "ckUseNames");
            this.ckUseNames.Name = "ckUseNames";
            this.ckUseNames.CheckedChanged += new System.EventHandler(this.ckUseNames_CheckedChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ExpressionEditorForm
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ckUseNames);
            this.Controls.Add(this.btReset);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExpressionEditorForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ExpressionEditor_Closing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion

		private void InitializeFormIcon()
		{
            this.Icon = Ico.Fx();
		}

        private void ExpressionEditor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing runs for OK, Cancel and the window's close box alike, so the checkbox state
            // is saved however the dialog ends.
            AppProfiler.Instance.WriteProfileBool("Expressions", "UseSignalNames", ckUseNames.Checked);
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btReset_Click(object sender, EventArgs e)
        {
            editor.ResetExpression();
        }

        private void ckUseNames_CheckedChanged(object sender, EventArgs e)
        {
            editor.UseSignalNames = ckUseNames.Checked;
        }

        protected void SetupHelp()
        {
            if (HelpService != null)
            {
                HelpService.RegisterHelp(this, "iPDA_ExpressionBuilderVirtualSignals");
            }
        }
	}
}
