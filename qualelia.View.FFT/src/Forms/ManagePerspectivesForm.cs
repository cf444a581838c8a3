/*
 * Runs a dialog for renaming, deleting, copying and pasting perspective settings, all held as
 * items of one list box. Renames are written straight into the live PerspectiveSettings objects.
 * The constructor therefore clones each incoming object first, and OnClosing copies those clones
 * back unless the dialog ends with OK. The caller reads the final list from Result. Copy writes a
 * tab-separated table with a fixed header to the clipboard, and Paste reads the same format back.
 * Pasted rows replace any items with the same name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using qualelia.View.FFT.Properties;
using qualelia.View.Utility;

namespace qualelia.View.FFT.Forms
{
  public class ManagePerspectivesForm : DisablableForm
  {
    /// <summary>
    /// Maps each original perspective object to a snapshot taken when the dialog opens. On Cancel,
    /// each snapshot is copied back into its key, so edits made in place are undone. Pasted
    /// perspectives are new objects, so they never appear here.
    /// </summary>
    private readonly Dictionary<PerspectiveSettings, PerspectiveSettings> clones;
    /// <summary>
    /// Passed to each PerspectiveSettings built by Paste.
    /// </summary>
    private readonly FFTView.ViewMode mode;
    private readonly bool bInitialized = false;
    /// <summary>
    /// Set while TextChanged writes a name back. This stops a selection event raised by that write
    /// from putting text into the box in the middle of an edit.
    /// </summary>
    private bool bBlockSelectedIndexChanged = false;

    private IContainer components;
    private ListBox listBox1;
    private Label label1;
    private TextBox textBox1;
    private Label label2;
    private Button btCancel;
    private Button btOK;
    private Button btDelete;
    private Button btCopy;
    private Button btPaste;
    private ToolTip toolTip1;

    /// <summary>
    /// Clones are taken before anything is added to the list box. The existing selection is kept
    /// when it is in the list, otherwise the first item is selected. With no items, the text box is
    /// made read-only.
    /// </summary>
    public ManagePerspectivesForm(FFTView.ViewMode mode, List<PerspectiveSettings> configuredPerspectives, PerspectiveSettings currentPerspectiveSettings)
    {
      this.InitializeComponent();

      InitializeControlIcons();

      this.toolTip1.SetToolTip(this.btCopy, Properties.Resources.CopyAllPerspectives);
      this.toolTip1.SetToolTip(this.btPaste, Properties.Resources.Paste);
            
      this.mode = mode;
      this.clones = new Dictionary<PerspectiveSettings, PerspectiveSettings>();
      foreach (PerspectiveSettings ps in configuredPerspectives)
      {
        this.clones.Add(ps, ps.Clone());
      }
      foreach (PerspectiveSettings ps in configuredPerspectives)
      {
        this.listBox1.Items.Add(ps);
      }

      if (configuredPerspectives.Contains(currentPerspectiveSettings))
      {
        // Setting the selection raises SelectedIndexChanged, which fills the text box. TextChanged
        // ignores that change because bInitialized is still false.
        this.listBox1.SelectedItem = currentPerspectiveSettings;
      }
      else if (this.listBox1.Items.Count > 0)
      {
        this.listBox1.SelectedItem = this.listBox1.Items[0];
      }
      else
      {
        this.textBox1.ReadOnly = true;
      }

      UpdateDeleteButton();
      // Only from this point on does typing in the text box rename the selected perspective.
      this.bInitialized = true;
    }
    /// <summary>
    /// Builds a new list from the list box items in their current order. Deleted items are left out
    /// and pasted ones are included.
    /// </summary>
    public List<PerspectiveSettings> Result
    {
      get
      {
        List<PerspectiveSettings> result = new List<PerspectiveSettings>();
        foreach (object o in this.listBox1.Items)
        {
          PerspectiveSettings ps = o as PerspectiveSettings;
          if (ps != null)
          {
            result.Add(ps);
          }
        }

        return result;
      }

    }

    private void InitializeControlIcons()
    {
      this.btDelete.Image = Icons.Gui.Standard.Images.Delete(16);
      this.btCopy.Image = Icons.Gui.Standard.Images.Copy(16);
      this.btPaste.Image = Icons.Gui.Standard.Images.Paste(16); ;
    }

    private void btOK_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      // Cancel, the close box and Escape all leave DialogResult other than OK, so each of them
      // restores every original perspective, including deleted ones.
      if (this.DialogResult != DialogResult.OK)
      {
        //restore all perspectives
        foreach (KeyValuePair<PerspectiveSettings, PerspectiveSettings> kv in this.clones)
        {
          kv.Value.CopyTo(kv.Key);
        }
      }
    }

    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.bBlockSelectedIndexChanged)
      {
        return;
      }

      // An item that is not a PerspectiveSettings, or no selection at all, clears the box and
      // locks it against editing.
      PerspectiveSettings ps = this.listBox1.SelectedItem as PerspectiveSettings;
      if (ps != null)
      {
        this.textBox1.Text = ps.ToString();
        this.textBox1.ReadOnly = false;
      }
      else
      {
        this.textBox1.ReadOnly = true;
        this.textBox1.Text = string.Empty;
      }
    }

    private void textBox1_TextChanged(object sender, EventArgs e)
    {
      if (!this.bInitialized)
      {
        return;
      }

      // Raised before the item is replaced so that the selection handler does not overwrite the
      // text being typed.
      this.bBlockSelectedIndexChanged = true;

      PerspectiveSettings ps = this.listBox1.SelectedItem as PerspectiveSettings;
      if (ps != null)
      {
        ps.Name = this.textBox1.Text;

        //to update the listbox
        this.listBox1.Items[this.listBox1.SelectedIndex] = this.listBox1.Items[this.listBox1.SelectedIndex];
      }

      UpdateDeleteButton();

      this.bBlockSelectedIndexChanged = false;
    }

    private void textBox1_Validating(object sender, CancelEventArgs e)
    {
      // Cancelling keeps focus in the box, so the user cannot leave a selected perspective with an
      // empty name.
      if (string.IsNullOrEmpty(this.textBox1.Text) && this.listBox1.SelectedItem != null)
      {
        e.Cancel = true;
      }
    }

    private void UpdateDeleteButton()
    {
      this.btDelete.Enabled = (this.listBox1.SelectedItem is PerspectiveSettings);
    }

    private void btDelete_Click(object sender, EventArgs e)
    {
      // After a removal, the same index stays selected if it still exists. Otherwise the new last
      // item is selected. For example, deleting index 2 of 3 items selects index 1. The item is
      // only removed from the list here; its object is not changed.
      int oldIndex = this.listBox1.SelectedIndex;

      if (oldIndex < 0)
      {
        return;
      }

      this.listBox1.Items.RemoveAt(oldIndex);

      if (oldIndex < this.listBox1.Items.Count)
      {
        this.listBox1.SelectedIndex = oldIndex;
      }
      else
      {
        if (this.listBox1.Items.Count > 0)
        {
          this.listBox1.SelectedIndex = this.listBox1.Items.Count - 1;
        }
      }
    }

    private void btCopy_Click(object sender, EventArgs e)
    {
      // The header text must match exactly what Paste checks for. Numbers use the invariant
      // culture so that Paste can parse them on any locale. Perspectives with an empty name are
      // not written.
      StringBuilder sb = new StringBuilder();
      sb.Append("Name");
      sb.Append('\t');
      sb.Append("FactorBackPlaneCenterHorizontal");
      sb.Append('\t');
      sb.Append("FactorBackPlaneCenterVertical");
      sb.AppendLine();

      CultureInfo culture = CultureInfo.InvariantCulture;

      foreach (PerspectiveSettings ps in this.listBox1.Items)
      {
        if (string.IsNullOrEmpty(ps.Name))
        {
          continue;
        }

        sb.Append(ps.Name);
        sb.Append('\t');
        sb.Append(ps.FctBackPlaneCenterH.ToString(culture));
        sb.Append('\t');
        sb.Append(ps.FctBackPlaneCenterV.ToString(culture));
        sb.AppendLine();
      }

      Clipboard.SetText(sb.ToString());
    }

    private void btPaste_Click(object sender, EventArgs e)
    {
      string text = Clipboard.GetText();

      List<List<string>> tokens = new List<List<string>>();
      // Lines are split on CRLF only. A trailing line break gives a last empty line, which has
      // fewer than three tokens and is skipped by the second loop.
      string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
      foreach (string line in lines)
      {
        List<string> lineTokens = line.Split('\t').ToList();
        tokens.Add(lineTokens);
      }

      if (tokens.Count == 0)
      {
        return;
      }

      List<string> headerTokens = tokens[0];
      if (headerTokens.Count < 3
        || headerTokens[0] != "Name"
        || headerTokens[1] != "FactorBackPlaneCenterHorizontal"
        || headerTokens[2] != "FactorBackPlaneCenterVertical")
      {
        MessageBox.Show(this, Resources.PastePerspectivesHeaderProblemText,
          Resources.PastePerspectivesHeaderProblemCaption,
          MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      // Counts pasted rows whose name already exists, so the user can confirm the overwrite before
      // anything changes.
      HashSet<string> existingNames = new HashSet<string>();
      foreach (PerspectiveSettings existingPs in this.listBox1.Items)
      {
        existingNames.Add(existingPs.Name);
      }

      int overwritingCount = 0;
      for (int i = 1; i < tokens.Count; i++)
      {
        List<string> lineTokens = tokens[i];
        if (lineTokens.Count == 0)
        {
          continue;
        }
        string name = lineTokens[0];
        if (existingNames.Contains(name))
        {
          overwritingCount++;
        }
      }

      if (overwritingCount > 0)
      {
        string message = string.Format(Resources.PastePerspectivesHeaderOverwriteProblemText, overwritingCount);
        if (MessageBox.Show(this, message,
          Resources.PastePerspectivesHeaderOverwriteProblemCaption,
          MessageBoxButtons.YesNo) != DialogResult.Yes)
        {
          return;
        }
      }

      CultureInfo culture = CultureInfo.InvariantCulture;


      // All rows are parsed into this list first. A single bad number aborts the whole paste
      // before any list item is touched.
      var newPerspectives = new List<PerspectiveSettings>();

      for (int i = 1; i < tokens.Count; i++)
      {
        List<string> lineTokens = tokens[i];
        // Rows with fewer than three fields are skipped silently. Extra fields beyond the third
        // are ignored.
        if (lineTokens.Count < 3)
        {
          continue;
        }

        string name = lineTokens[0];
        string facth = lineTokens[1];
        string factv = lineTokens[2];

        PerspectiveSettings ps = new PerspectiveSettings(this.mode);
        newPerspectives.Add(ps);
        ps.name = name;

        double doubleFacth, doubleFactv;
        if (!double.TryParse(facth, NumberStyles.Float, culture, out doubleFacth)
          || !double.TryParse(factv, NumberStyles.Float, culture, out doubleFactv))
        {
          MessageBox.Show(this, Resources.PastePerspectivesDataProblemText,
          Resources.PastePerspectivesDataProblemCaption,
          MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }

        ps.FctBackPlaneCenterH = doubleFacth;
        ps.FctBackPlaneCenterV = doubleFactv;
      }

      // Each pasted perspective removes the first existing item with the same name and is then
      // appended. A replaced perspective therefore moves to the end of the list.
      foreach (var newPs in newPerspectives)
      {
        for (int i = 0; i < this.listBox1.Items.Count; i++)
        {
          PerspectiveSettings oldPs = this.listBox1.Items[i] as PerspectiveSettings;
          if (oldPs.Name == newPs.Name)
          {
            this.listBox1.Items.RemoveAt(i);
            break;
          }
        }

        this.listBox1.Items.Add(newPs);
      }

      // Selects the last item, which is the most recently pasted perspective if any rows were
      // added.
      if (this.listBox1.Items.Count > 0)
      {
        this.listBox1.SelectedItem = this.listBox1.Items[this.listBox1.Items.Count - 1];
      }
    }

    /// <summary>
    /// Only the OK button is toggled, so Cancel stays usable while the form is disabled.
    /// </summary>
    public override void EnableOrDisable(bool bEnable)
    {
      this.btOK.Enabled = bEnable;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ManagePerspectivesForm));
      this.listBox1 = new ListBox();
      this.label1 = new Label();
      this.textBox1 = new TextBox();
      this.label2 = new Label();
      this.btCancel = new Button();
      this.btOK = new Button();
      this.btDelete = new Button();
      this.btCopy = new Button();
      this.btPaste = new Button();
      this.toolTip1 = new ToolTip(this.components);
      this.SuspendLayout();
      // 
      // listBox1
      // 
      this.listBox1.FormattingEnabled = true;
      resources.ApplyResources(this.listBox1, "listBox1");
      this.listBox1.Name = "listBox1";
      this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // textBox1
      // 
      resources.ApplyResources(this.textBox1, "textBox1");
      this.textBox1.Name = "textBox1";
      this.textBox1.TextChanged += new EventHandler(this.textBox1_TextChanged);
      this.textBox1.Validating += new CancelEventHandler(this.textBox1_Validating);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // btCancel
      // 
      resources.ApplyResources(this.btCancel, "btCancel");
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Name = "btCancel";
      this.btCancel.UseVisualStyleBackColor = true;
      this.btCancel.Click += new EventHandler(this.btCancel_Click);
      // 
      // btOK
      // 
      resources.ApplyResources(this.btOK, "btOK");
      this.btOK.DialogResult = DialogResult.OK;
      this.btOK.Name = "btOK";
      this.btOK.UseVisualStyleBackColor = true;
      this.btOK.Click += new EventHandler(this.btOK_Click);
      // 
      // btDelete
      // 
      resources.ApplyResources(this.btDelete, "btDelete");
      this.btDelete.Name = "btDelete";
      this.btDelete.UseVisualStyleBackColor = true;
      this.btDelete.Click += new EventHandler(this.btDelete_Click);
      // 
      // btCopy
      // 
      resources.ApplyResources(this.btCopy, "btCopy");
      this.btCopy.Name = "btCopy";
      this.btCopy.UseVisualStyleBackColor = true;
      this.btCopy.Click += new EventHandler(this.btCopy_Click);
      // 
      // btPaste
      // 
      resources.ApplyResources(this.btPaste, "btPaste");
      this.btPaste.Name = "btPaste";
      this.btPaste.UseVisualStyleBackColor = true;
      this.btPaste.Click += new EventHandler(this.btPaste_Click);
      // 
      // ManagePerspectivesForm
      // 
      this.AcceptButton = this.btOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.Controls.Add(this.listBox1);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btPaste);
      this.Controls.Add(this.btCopy);
      this.Controls.Add(this.btDelete);
      this.Controls.Add(this.textBox1);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ManagePerspectivesForm";
      this.ShowIcon = false;
      this.SizeGripStyle = SizeGripStyle.Hide;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
