/*
 * Dialog that lets the user edit, add, clone, delete and exchange color schemes through the
 * clipboard, working directly on the caller's ColorScheme instances shown in listBox1. Before any
 * edit the constructor snapshots each configured scheme into clones. OnClosing copies those
 * snapshots back unless the dialog closed with OK, so cancelling restores the originals. Selecting
 * a list item runs OnSelectedItemChanged, which loads the scheme into the name box, the color list
 * control and the two interpolation check boxes; UpdateControls then sets which of them are
 * editable. The caller reads Result for the final list and NewColorScheme for the scheme most
 * recently created by New or Clone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using qualelia.Icons;
using qualelia.Client.View;

namespace qualelia.View.FFT.Forms
{
    /// <summary>
    /// Form that can manage colorschemes.
    /// </summary>
    public class ManagerColorSchemesForm : View.Utility.DisablableViewForm
    {
        /// <summary>
        /// Clones of the configured colorschemes, used to undo the changes made by the user.
        /// </summary>
        private readonly Dictionary<ColorScheme, ColorScheme> clones;

        /// <summary>
        /// Editor for the selected scheme's colors; created in the constructor, placed in panel1,
        /// and given the selected scheme's ColorList on each selection change.
        /// </summary>
        private readonly Utility.ColorListCtrl colorControl;
        /// <summary>
        /// Form-wide read-only mode from the constructor; when true, every editing button, the
        /// color panel and OK stay disabled whatever scheme is selected.
        /// </summary>
        private readonly bool bReadonly;
        /// <summary>
        /// Set only at the end of the constructor; until then textBox1_TextChanged ignores the text
        /// changes caused by loading the first selection, so they are not written back as a scheme
        /// name.
        /// </summary>
        private readonly bool bInitialized;
        /// <summary>
        /// True while textBox1_TextChanged re-stores the selected list item, so any
        /// SelectedIndexChanged raised meanwhile does not reload the editor and reset the text
        /// being typed.
        /// </summary>
        private bool bBlockSelectedIndexChanged;

        /// <summary>
        /// Container for designer components such as toolTip1; disposed in Dispose.
        /// </summary>
        private IContainer components;
        private ListBox listBox1;
        private Label label1;
        private TextBox textBox1;
        private Label label2;
        private Button btCancel;
        private Button btOK;
        private Button btNew;
        private Button btCopy;
        private Button btPaste;
        private ToolTip toolTip1;
        private Panel panel1;
        private Button btDelete;
        private CheckBox cbInterpolatePlanes;
        private CheckBox cbInterpolateFrequencies;
        private Button btClone;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ManagerColorSchemesForm(IView v, bool bReadonly, List<ColorScheme> configuredColorSchemes, ColorScheme currentColorScheme)
            : base(v)
        {
            InitializeComponent();

            InitializeControlIcons();

            // Stored before any item is selected, because selecting raises SelectedIndexChanged,
            // whose handler ends in UpdateControls, which reads this flag.
            this.bReadonly = bReadonly;

            //Add the color list control to the panel
            colorControl = new Utility.ColorListCtrl(new Utility.ColorList());
            // The color control must exist before an item is selected below, since the selection
            // handler assigns its List and UsePositions.
            colorControl.Dock = DockStyle.Fill;
            this.panel1.Controls.Add(colorControl);

            toolTip1.SetToolTip(btNew, Properties.Resources.NewColorScheme);
            toolTip1.SetToolTip(btClone, Properties.Resources.CloneColorScheme);
            toolTip1.SetToolTip(btDelete, Properties.Resources.DeleteColorScheme);
            toolTip1.SetToolTip(btCopy, Properties.Resources.CopyAllColorSchemes);
            toolTip1.SetToolTip(btPaste, Properties.Resources.Paste);

            //Make a clone for every configured colorscheme and add the clone to the dictonary and list
            clones = new Dictionary<ColorScheme, ColorScheme>();
            // Each snapshot is keyed by the live scheme it was taken from, and OnClosing copies it
            // back to undo edits; a configured list holding the same scheme twice would make Add
            // throw.
            foreach (ColorScheme cs in configuredColorSchemes)
            {
                clones.Add(cs, cs.Clone());
            }
            foreach (ColorScheme pcs in configuredColorSchemes)
            {
                // The listed items are the caller's own instances, not the clones, so every edit
                // in the dialog changes them directly.
                listBox1.Items.Add(pcs);
            }

            //Select the current colorscheme (or the first if not available)
            if (configuredColorSchemes.Contains(currentColorScheme))
            {
                // Assigning the selection raises SelectedIndexChanged, and OnSelectedItemChanged
                // fills the editor while bInitialized is still false, so the name box change is
                // not written back.
                listBox1.SelectedItem = currentColorScheme;
            }
            else if (listBox1.Items.Count > 0)
            {
                listBox1.SelectedItem = listBox1.Items[0];
            }
            else
            {
                // With an empty list nothing is selected and the name box cannot be edited.
                textBox1.ReadOnly = true;
            }

            //Show the colors of the colorscheme in the control
            ColorScheme selectedScheme = listBox1.SelectedItem as ColorScheme;
            if (selectedScheme != null)
            {
                colorControl.List = selectedScheme.ColorList;
            }

            // Run explicitly so the enabled states are right even when no selection event fired,
            // as with an empty list.
            UpdateControls();

            bInitialized = true;
        }
        /// <summary>
        /// Resulting list of colorschemes.
        /// </summary>
        public List<ColorScheme> Result
        {
            get
            {
                // Builds a new list on each call from the list box items in display order, so it
                // holds added, cloned and pasted schemes and omits deleted ones.
                var colorSchemes = new List<ColorScheme>();

                foreach (Object o in listBox1.Items)
                {
                    if (o is ColorScheme cs)
                    {
                        colorSchemes.Add(cs);
                    }
                }

                return colorSchemes;
            }
        }
        /// <summary>
        /// New colorscheme
        /// </summary>
        public ColorScheme NewColorScheme { get; private set; }

        /// <summary>
        /// Loads 16-pixel icons for the toolbar buttons.
        /// </summary>
        private void InitializeControlIcons()
        {
            btNew.Image = qualelia.Icons.Gui.All.Images.DocumentNew(16);
            btCopy.Image = qualelia.Icons.Gui.Standard.Images.Copy(16);
            btPaste.Image = qualelia.Icons.Gui.Standard.Images.Paste(16);
            btDelete.Image = qualelia.Icons.Gui.Standard.Images.Delete(16);
            btClone.Image = qualelia.Icons.Gui.Standard.Images.Duplicate(16);
        }
        #region Events

        private void btClone_Click(object sender, EventArgs e)
        {
            //Make a clone of the selected item
            ColorScheme selectedScheme = listBox1.SelectedItem as ColorScheme;
            // Cloning needs a source; with nothing selected the button does nothing.
            if (selectedScheme == null)
            {
                return;
            }

            // CreateNew adds and selects an empty scheme with a generated name, which reloads the
            // editor with that empty scheme.
            NewColorScheme = CreateNew();

            // The generated name is kept aside because CopyTo may overwrite it with the source's
            // name; it is restored after the copy.
            string name = NewColorScheme.Name;
            selectedScheme.CopyTo(NewColorScheme);
            // Clearing Default and ReadOnly makes the copy editable and deletable even when the
            // source is a read-only scheme.
            NewColorScheme.Default = false;
            NewColorScheme.ReadOnly = false;
            NewColorScheme.Name = name;
            // The list text and the editor were filled before the copy, so the list is repainted
            // and the editor reloaded to show the copied values.
            listBox1.Invalidate();
            OnSelectedItemChanged();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Setting OK here is what lets OnClosing keep the edits instead of restoring the
            // snapshots.
            DialogResult = DialogResult.OK;
            Close();
        }
        private void btCancel_Click(object sender, EventArgs e)
        {
            // btCancel carries DialogResult.Cancel, so closing here leads OnClosing to restore all
            // snapshots.
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Any close other than OK, including the window's close box, copies each snapshot back
            // into its original scheme; schemes only added in this session have no snapshot and
            // are not touched.
            if (DialogResult != DialogResult.OK)
            {
                //Undo all changes if no OK is clicked
                foreach (var varkv in clones)
                {
                    varkv.Value.CopyTo(varkv.Key);
                }
            }
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bBlockSelectedIndexChanged)
            {
                return;
            }

            OnSelectedItemChanged();
        }

        /// <summary>
        /// Set the values for the selected colorScheme and colorControl
        /// </summary>
        private void OnSelectedItemChanged()
        {
            //Set the color and text region for the selected item
            ColorScheme selectedScheme = listBox1.SelectedItem as ColorScheme;
            if (selectedScheme != null)
            {
                // Loads every editor control from the selected scheme; after initialization,
                // setting textBox1.Text raises TextChanged, which writes the shown text back as
                // the scheme's Name.
                textBox1.Text = selectedScheme.ToString();
                colorControl.List = selectedScheme.ColorList;
                colorControl.UsePositions = selectedScheme.ColorList.UsePositions;
                cbInterpolateFrequencies.Checked = selectedScheme.InterpolateFrequencies;
                cbInterpolatePlanes.Checked = selectedScheme.InterpolatePlanes;
            }
            else
            {
                // With no selection the editor shows an empty color list and cleared options.
                textBox1.Text = string.Empty;
                colorControl.List = new Utility.ColorList();
                colorControl.UsePositions = false;
                cbInterpolateFrequencies.Checked = false;
                cbInterpolatePlanes.Checked = false;
            }

            UpdateControls();
        }

        /// <summary>
        /// Update the controls after a colorscheme selects.
        /// </summary>
        private void UpdateControls()
        {
            ColorScheme selectedScheme = listBox1.SelectedItem as ColorScheme;

            if (selectedScheme != null)
            {
                // The name box and interpolation options are editable only when neither the scheme
                // nor the form is read-only.
                textBox1.ReadOnly = selectedScheme.ReadOnly || bReadonly;
                cbInterpolateFrequencies.Enabled = !selectedScheme.ReadOnly && !bReadonly;
                cbInterpolatePlanes.Enabled = !selectedScheme.ReadOnly && !bReadonly;
                colorControl.ReadOnly = selectedScheme.ReadOnly && !bReadonly;
            }
            else
            {
                //No selected item
                textBox1.ReadOnly = true;
                cbInterpolateFrequencies.Enabled = false;
                cbInterpolatePlanes.Enabled = false;
                colorControl.ReadOnly = true;
            }

            //Control that are always disbled when bReadonly
            btNew.Enabled = !bReadonly;
            btClone.Enabled = !bReadonly;
            btDelete.Enabled = !bReadonly;
            btPaste.Enabled = !bReadonly;
            btCopy.Enabled = !bReadonly;
            panel1.Enabled = !bReadonly;
            btOK.Enabled = !bReadonly;

            UpdateDeleteButton();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (!bInitialized)
            {
                return;
            }

            // The flag stays set while the list item is re-stored below.
            bBlockSelectedIndexChanged = true;
            ColorScheme selectedScheme = listBox1.SelectedItem as ColorScheme;
            if (selectedScheme != null)
            {
                selectedScheme.Name = textBox1.Text;
                // Re-assigning the item to its own slot makes the list box redraw its text, so the
                // new name shows while typing.
                listBox1.Items[listBox1.SelectedIndex] = listBox1.Items[listBox1.SelectedIndex];    //Force refresh of the selected item in the listBox
            }

            UpdateDeleteButton();

            bBlockSelectedIndexChanged = false;
        }

        private void textBox1_Validating(object sender, CancelEventArgs e)
        {
            // Cancelling validation keeps focus in the name box while it is empty, so moving focus
            // away cannot leave a scheme with an empty name.
            if (string.IsNullOrEmpty(textBox1.Text))
            {
                e.Cancel = true;
            }
        }

        private void UpdateDeleteButton()
        {
            // Only an editable scheme can be deleted; with no selection the button is disabled.
            btDelete.Enabled = listBox1.SelectedItem is ColorScheme selectedScheme && !selectedScheme.ReadOnly;
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            int selectedIndex = listBox1.SelectedIndex;
            if (selectedIndex < 0)
            {
                return;
            }

            // Removing the item drops it from Result; its snapshot stays in clones, so a cancel
            // still restores its original values.
            listBox1.Items.RemoveAt(selectedIndex);

            // Keeps the same index, which now holds the following item, or falls back to the new
            // last item; for example, with three schemes, deleting index 2 leaves two, and index 1
            // is selected.
            if (selectedIndex < listBox1.Items.Count)
            {
                listBox1.SelectedIndex = selectedIndex;
            }
            else if (listBox1.Items.Count > 0)
            {
                listBox1.SelectedIndex = listBox1.Items.Count - 1;
            }
        }

        private void btNew_Click(object sender, EventArgs e)
        {
            NewColorScheme = CreateNew();
        }

        /// <summary>
        /// Adds an empty scheme whose name comes from ColorScheme.CreateUniqueName over the
        /// currently listed schemes, selects it, which reloads the editor through
        /// SelectedIndexChanged, and returns it.
        /// </summary>
        private ColorScheme CreateNew()
        {
            ColorScheme cs = new ColorScheme(string.Empty);
            cs.Name = ColorScheme.CreateUniqueName(Result);
            listBox1.Items.Add(cs);
            listBox1.SelectedItem = cs;
            return cs;
        }

        private void btCopy_Click(object sender, EventArgs e)
        {
            //Prepare for exporting to excell. The first line is a header line.
            var stringBuilder = new StringBuilder();
            // Header row; btPaste_Click accepts only text whose first five cells are exactly these
            // names.
            stringBuilder.Append("Name");
            stringBuilder.Append('\t');
            stringBuilder.Append("UseIntermediateColors");
            stringBuilder.Append('\t');
            stringBuilder.Append("UsePositions");
            stringBuilder.Append('\t');
            stringBuilder.Append("Colors");
            stringBuilder.Append('\t');
            stringBuilder.Append("Positions");
            stringBuilder.AppendLine();

            var cultureInfo = CultureInfo.InvariantCulture;

            //Don't include empy colorscheme names (wrong configured and readonly) in the export.
            foreach (ColorScheme cs in listBox1.Items)
            {
                // Read-only and unnamed schemes are left out, so only user-editable schemes are
                // exported.
                if (!string.IsNullOrEmpty(cs.Name) && !cs.ReadOnly)
                {
                    stringBuilder.Append(cs.Name);
                    stringBuilder.Append('\t');
                    // Flags are written as 1 or 0, the only values the paste accepts.
                    stringBuilder.Append(cs.ColorList.UseIntermediateColors ? 1 : 0);
                    stringBuilder.Append('\t');
                    stringBuilder.Append(cs.ColorList.UsePositions ? 1 : 0);
                    stringBuilder.Append('\t');
                    for (int i = 0; i < cs.ColorList.Colors.Count; i++)
                    {
                        if (i != 0)
                        {
                            stringBuilder.Append(';');
                        }

                        // Each color is its ARGB value as eight hex digits, joined by ';'; opaque
                        // blue, for example, gives FF0000FF, which int.TryParse with HexNumber
                        // reads back to the same int.
                        stringBuilder.Append(cs.ColorList.Colors[i].ToArgb().ToString("X8"));
                    }
                    stringBuilder.Append('\t');

                    for (int i = 0; i < cs.ColorList.Positions.Count; i++)
                    {
                        if (i != 0)
                        {
                            stringBuilder.Append(';');
                        }

                        // Positions use the invariant culture so a decimal point is written
                        // whatever the user's locale, matching the parse in btPaste_Click.
                        stringBuilder.Append(cs.ColorList.Positions[i].ToString(cultureInfo));
                    }
                    // The trailing tab adds a sixth, empty cell to each row; the paste reads only
                    // the first five cells.
                    stringBuilder.Append('\t');
                    stringBuilder.AppendLine();
                }
            }

            Clipboard.SetText(stringBuilder.ToString());
        }

        private void btPaste_Click(object sender, EventArgs e)
        {
            //Make a table from the clipboardtext that was excelled.
            List<List<string>> rows = new List<List<string>>();
            // Rows are split on CRLF and cells on tabs; text ending with a line break yields a
            // last row with a single empty cell, which the parsing loop below skips.
            foreach (string row in Clipboard.GetText().Split(new string[] { "\r\n" }, StringSplitOptions.None))
            {
                List<string> cellist = row.Split('\t').ToList();
                rows.Add(cellist);
            }

            if (rows.Count == 0)
            {
                return;
            }

            //Check if the table meets the desired format (the header line in fact)
            List<string> headerRow = rows[0];
            // The header row must carry the five expected column names in this order; extra cells
            // after them are allowed.
            if (headerRow.Count < 5 || headerRow[0] != "Name" || headerRow[1] != "UseIntermediateColors"
                || headerRow[2] != "UsePositions" || headerRow[3] != "Colors" || headerRow[4] != "Positions")
            {
                MessageBox.Show(this, Properties.Resources.PasteColorSchemeHeaderProblemText,
    Properties.Resources.PasteColorSchemeHeaderProblemCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }
            //Determine how many colorschemes will be overwritten
            HashSet<string> usedColorSchemeNameSet = new HashSet<string>();
            // Names of all listed schemes, read-only ones included, used to count the clipboard
            // rows that would replace one.
            foreach (ColorScheme cs in listBox1.Items)
            {
                usedColorSchemeNameSet.Add(cs.Name);
            }

            int toBeOverwrittenCounter = 0;
            // Counts per row, so two rows with the same existing name count twice.
            for (int i = 1; i < rows.Count; i++)
            {
                List<string> row = rows[i];
                if (row.Count == 0)
                {
                    continue;       //Skip empty lines
                }
                string name = row[0];
                if (usedColorSchemeNameSet.Contains(name))
                {
                    toBeOverwrittenCounter += 1;
                }
            }
            //Ask for user conformation if a paste action leads to an overwrite of color schemes.
            if (toBeOverwrittenCounter > 0)
            {
                string msg = string.Format(Properties.Resources.PasteColorSchemeHeaderOverwriteProblemText, toBeOverwrittenCounter);
                // Only an explicit Yes continues; nothing has been changed yet when the user
                // declines.
                if (MessageBox.Show(this, msg, Properties.Resources.PasteColorSchemeHeaderOverwriteProblemCaption,MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }
            }

            //CreateColorScheme objects with the data from the table. Don't apply the paste action yet (maybe there is still some parsing error or user cancels this action)
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            List<ColorScheme> newColorSchemeList = new List<ColorScheme>();
            // All rows are parsed into new objects first; any bad value shows an error and returns
            // with the list box untouched, so the paste applies either every row or none.
            for (int i = 1; i < rows.Count; i++)
            {
                List<string> row = rows[i];
                if (row.Count < 5)
                {
                    continue;       //Skip empty lines and other rows with non enough items.
                }
                string name = row[0];
                string useIntermediateColors = row[1];
                string usePositions = row[2];
                string colors = row[3];
                string positions = row[4];

                ColorScheme cs = new ColorScheme(string.Empty);
                newColorSchemeList.Add(cs);
                cs.Name = name;
                // Flags must be exactly "0" or "1".
                if ((useIntermediateColors != "0" && useIntermediateColors != "1") ||
                    (usePositions != "0" && usePositions != "1"))
                {
                    ReportDataProblemWhenImporting();
                    return;
                }
                cs.ColorList.UseIntermediateColors = useIntermediateColors == "1" ? true : false;
                cs.ColorList.UsePositions = usePositions == "1" ? true : false;

                #region Colors
                cs.ColorList.Colors.Clear();
                // The Colors cell must hold at least one ';'-separated hex value; an empty cell
                // splits into one empty string, which fails to parse.
                string[] colorArray = colors.Split(';');
                foreach (string hexStr in colorArray)
                {
                    int color;
                    if (!int.TryParse(hexStr, NumberStyles.HexNumber, cultureInfo, out color))
                    {
                        ReportDataProblemWhenImporting();
                        return;
                    }
                    cs.ColorList.Colors.Add(System.Drawing.Color.FromArgb(color));
                }
                #endregion Colors
                #region Positions
                cs.ColorList.Positions.Clear();
                // Positions follow the same rule, parsed as invariant-culture floats; for example,
                // "0;0.5;1" gives 0, 0.5 and 1.
                string[] posArray = positions.Split(';');
                foreach (string posStr in posArray)
                {
                    float position;
                    if (!float.TryParse(posStr, NumberStyles.Float, cultureInfo, out position))
                    {
                        ReportDataProblemWhenImporting();
                        return;
                    }
                    cs.ColorList.Positions.Add(position);
                }
                #endregion Positions
            }


            //Apply the colorscheme import.
            foreach (ColorScheme cs in newColorSchemeList)
            {
                //Remove the item with the same name. The last one wins.
                for(int i = 0; i<listBox1.Items.Count; i++)
                {
                    // Only the first listed scheme with the same name is removed; earlier imported
                    // schemes are already in the list, so a later row with the same name replaces
                    // them and the last one wins.
                    if ((listBox1.Items[i] as ColorScheme).Name == cs.Name)
                    {
                        listBox1.Items.RemoveAt(i);
                        break;
                    }
                }
                // Replacements are appended at the end rather than placed at the old position.
                listBox1.Items.Add(cs);
            }

            if (listBox1.Items.Count > 0)
            {
                // Selects the last item, which is the last imported scheme when any row was
                // applied.
                listBox1.SelectedItem = listBox1.Items[listBox1.Items.Count - 1];
            }
        }

        /// <summary>
        /// Shared error message for any invalid flag, color or position in pasted data.
        /// </summary>
        private void ReportDataProblemWhenImporting()
        {
            MessageBox.Show(this,
                Properties.Resources.PasteColorSchemesDataProblemText, Properties.Resources.PasteColorSchemesDataProblemCaption,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void cbInterpolatePlanes_CheckedChanged(object sender, EventArgs e)
        {
            ColorScheme selectedScheme = listBox1.SelectedItem as ColorScheme;
            if (selectedScheme != null)
            {
                // Writes straight into the selected scheme; its snapshot restores the value on
                // cancel.
                selectedScheme.InterpolatePlanes = cbInterpolatePlanes.Checked;
            }
        }

        private void cbInterpolateFrequencies_CheckedChanged(object sender, EventArgs e)
        {
            ColorScheme selectedScheme = listBox1.SelectedItem as ColorScheme;
            if (selectedScheme != null)
            {
                // Writes straight into the selected scheme, like the planes option.
                selectedScheme.InterpolateFrequencies = cbInterpolateFrequencies.Checked;
            }
        }
        #endregion

        public override void EnableOrDisable(bool bEnable)
        {
            // This override toggles only OK; the editing controls keep the state set by
            // UpdateControls.
            btOK.Enabled = bEnable;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes designer components such as the tooltip before the base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout; AcceptButton maps Enter to btOK and CancelButton maps Escape
        /// to btCancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagerColorSchemesForm));
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.btNew = new System.Windows.Forms.Button();
            this.btCopy = new System.Windows.Forms.Button();
            this.btPaste = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.btDelete = new System.Windows.Forms.Button();
            this.cbInterpolatePlanes = new System.Windows.Forms.CheckBox();
            this.cbInterpolateFrequencies = new System.Windows.Forms.CheckBox();
            this.btClone = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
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
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.Validating += new System.ComponentModel.CancelEventHandler(this.textBox1_Validating);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btNew
            // 
            resources.ApplyResources(this.btNew, "btNew");
            this.btNew.Name = "btNew";
            this.btNew.UseVisualStyleBackColor = true;
            this.btNew.Click += new System.EventHandler(this.btNew_Click);
            // 
            // btCopy
            // 
            resources.ApplyResources(this.btCopy, "btCopy");
            this.btCopy.Name = "btCopy";
            this.btCopy.UseVisualStyleBackColor = true;
            this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
            // 
            // btPaste
            // 
            resources.ApplyResources(this.btPaste, "btPaste");
            this.btPaste.Name = "btPaste";
            this.btPaste.UseVisualStyleBackColor = true;
            this.btPaste.Click += new System.EventHandler(this.btPaste_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btDelete
            // 
            resources.ApplyResources(this.btDelete, "btDelete");
            this.btDelete.Name = "btDelete";
            this.btDelete.UseVisualStyleBackColor = true;
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // cbInterpolatePlanes
            // 
            resources.ApplyResources(this.cbInterpolatePlanes, "cbInterpolatePlanes");
            this.cbInterpolatePlanes.Name = "cbInterpolatePlanes";
            this.cbInterpolatePlanes.UseVisualStyleBackColor = true;
            this.cbInterpolatePlanes.CheckedChanged += new System.EventHandler(this.cbInterpolatePlanes_CheckedChanged);
            // 
            // cbInterpolateFrequencies
            // 
            resources.ApplyResources(this.cbInterpolateFrequencies, "cbInterpolateFrequencies");
            this.cbInterpolateFrequencies.Name = "cbInterpolateFrequencies";
            this.cbInterpolateFrequencies.UseVisualStyleBackColor = true;
            this.cbInterpolateFrequencies.CheckedChanged += new System.EventHandler(this.cbInterpolateFrequencies_CheckedChanged);
            // 
            // btClone
            // 
            resources.ApplyResources(this.btClone, "btClone");
            this.btClone.Name = "btClone";
            this.btClone.UseVisualStyleBackColor = true;
            this.btClone.Click += new System.EventHandler(this.btClone_Click);
            // 
            // ManagerColorSchemesForm
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.cbInterpolateFrequencies);
            this.Controls.Add(this.cbInterpolatePlanes);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btPaste);
            this.Controls.Add(this.btCopy);
            this.Controls.Add(this.btClone);
            this.Controls.Add(this.btDelete);
            this.Controls.Add(this.btNew);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManagerColorSchemesForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
