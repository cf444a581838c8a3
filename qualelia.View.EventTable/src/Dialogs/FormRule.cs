using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.View.EventTable.Properties;
using qualelia.View.Utility;

namespace qualelia.View.EventTable.Dialogs
{
    /// <summary>
    /// Edits a colour or command rule: either event signals picked in the tree (any of them) or
    /// conditions on the event fields joined by and/or. Adapted from the time period table's rule dialog.
    /// </summary>
    internal partial class FormRule : DisablableForm
    {
        private readonly IHdReaderWF hdReader;
        private readonly IHdSignalTreeWF signalTree;

        public FormRule(string name, List<RuleExpression> expressions, bool orOperator, IHdReaderWF hdReader)
        {
            InitializeComponent();
            InitializeControlIcons();
            AutoSelectionHelper.Register(Controls);

            this.hdReader = hdReader;
            tbName.Text = name ?? string.Empty;

            signalTree = hdReader.CreateSignalTree(false, HdTreeTypeFilter.Event | HdTreeTypeFilter.DynEvent, null, false);
            signalTree.BeginStateChange();
            signalTree.SetComparer(new PdaSignalComparer());
            signalTree.ContextOptions = HdTreeContextOptions.CopySignal;
            signalTree.LogicalFilter = HdTreeLogicalFilter.EventTable;
            signalTree.ShowCheckboxes = true;
            signalTree.MultiSelect = true;
            signalTree.EndStateChange();
            signalTree.ExpandAll(-1);
            var treeControl = signalTree.Control;
            // The tree takes over the placeholder panel's layout and tab order, then replaces it
            // in the same parent.
            treeControl.Bounds = pnlSignalTree.Bounds;
            treeControl.TabIndex = pnlSignalTree.TabIndex;
            treeControl.Anchor = pnlSignalTree.Anchor;
            treeControl.Dock = pnlSignalTree.Dock;
            pnlSignalTree.Parent.Controls.Add(treeControl);
            pnlSignalTree.Parent.Controls.Remove(pnlSignalTree);

            cbOr.Checked = orOperator;
            cbAnd.Checked = !orOperator;

            if (expressions?.Count > 0)
            {
                // The event tree can only express an OR of Event fields, so any other mix, or an
                // AND rule, is loaded into the condition list instead.
                if (orOperator && expressions.TrueForAll(expr => expr.Field == RuleField.Event && !string.IsNullOrEmpty(expr.SignalId)))
                {
                    var ids = new List<string>();
                    expressions.ForEach(expr => ids.Add(expr.SignalId));
                    signalTree.CheckSignalIds(ids.ToArray(), true);

                    rbEvents.Checked = true;
                }
                else
                {
                    expressions.ForEach(expr => lbConditions.Items.Add(expr));
                    // Items are added before the radio button is checked, so the CheckedChanged
                    // handler sees them, shows the operators for more than one item and selects
                    // the first.
                    rbConditions.Checked = true;
                }
            }
            else
            {
                // A null or empty list opens in tree mode.
                rbEvents.Checked = true;
            }

            AutoSelectionHelper.Register(Controls);
        }
 
        public string GetName()
        {
            return tbName.Text;
        }

        public bool OrOperator()
        {            
            // Tree mode always reports OR. With zero or one condition this returns false (AND)
            // whatever cbOr shows, because the operator is then hidden.
            return rbEvents.Checked || (lbConditions.Items.Count > 1 && cbOr.Checked);
        }

        public List<RuleExpression> GetExpressions()
        {
            var expressions = new List<RuleExpression>();
            if (rbEvents.Checked)
            {
                foreach (var id in signalTree.GetCheckedSignalIds())
                {
                    // Event rules compare the event name; the id is kept to check the signal again.
                    string name = hdReader.EventManager.GetSignalText(id)?.Name;
                    var expr = new RuleExpression(RuleField.Event, name ?? id);
                    expr.SignalId = id;
                    expressions.Add(expr);
                }
                return expressions;
            }

            foreach (RuleExpression expr in lbConditions.Items)
            {
                expressions.Add(expr);
            }
            return expressions;
        }

        private void InitializeControlIcons()
        {
            btnAdd.Image = Icons.Gui.Standard.Images.Plus(16);
            btnRemove.Image = Icons.Gui.Standard.Images.Delete(16);
            btnEdit.Image = Icons.Gui.All.Images.Edit(16);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (FormExpression form = new FormExpression(hdReader))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                lbConditions.Items.Add(form.GetExpression());
                // The AND/OR choice appears only once there are two or more conditions.
                cbOr.Visible = cbAnd.Visible = lbConditions.Items.Count > 1;
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Expects a selected item; listBox_SelectedIndexChanged disables this button when
            // there is none.
            lbConditions.Items.RemoveAt(lbConditions.SelectedIndex);
            cbOr.Visible = cbAnd.Visible = lbConditions.Items.Count > 1;
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            using (FormExpression form = new FormExpression(hdReader))
            {
                form.SetExpression((RuleExpression)lbConditions.Items[lbConditions.SelectedIndex]);

                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    lbConditions.Items[lbConditions.SelectedIndex] = form.GetExpression();
                }
            }
        }

        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            if (lbConditions.SelectedIndex >= 0)
            {
                Rectangle rc = lbConditions.GetItemRectangle(lbConditions.SelectedIndex);
                // A double-click below the last item still leaves an item selected; edit only when
                // the cursor is over that item.
                if (rc.Contains(lbConditions.PointToClient(Cursor.Position)))
                    btnEdit_Click(btnEdit, EventArgs.Empty);
            }
        }

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnEdit.Enabled = btnRemove.Enabled = lbConditions.SelectedIndex >= 0;
        }

        private void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when the list is empty.
            if (e.Index < 0)
                return;

            e.DrawBackground();
            using (Brush b = new SolidBrush(e.ForeColor))
            {
                // The leading spaces indent the text from the item edge.
                e.Graphics.DrawString("  " + lbConditions.Items[e.Index]?.ToString(), e.Font, b, e.Bounds);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (rbEvents.Checked)
            {
                // An empty rule is refused; DialogResult stays unset, so the dialog remains open.
                if (signalTree.GetCheckedSignalIds().Length == 0)
                {
                    MessageBox.Show(this,
                        Resources.RuleErrorEmpty,
                        Resources.RuleError,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else if (lbConditions.Items.Count == 0)
            {
                MessageBox.Show(this,
                    Resources.RuleErrorEmpty,
                    Resources.RuleError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DialogResult = DialogResult.OK;
        }
        
        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            // The two radio buttons sit in different splitter panels, so WinForms does not group
            // them; this handler keeps them exclusive.
            if (sender == rbEvents && rbEvents.Checked)
            {
                rbConditions.Checked = false;
            }
            else if (sender == rbConditions && rbConditions.Checked)
            {
                rbEvents.Checked = false;
            }
            else
            {
                // Clearing the other button re-enters this handler with Checked false; returning
                // here applies the state updates only once.
                return;
            }

            rbEvents.Checked = !rbConditions.Checked;
            rbConditions.Checked = !rbEvents.Checked;
            cbOr.Visible = cbAnd.Visible = rbConditions.Checked && lbConditions.Items.Count > 1;

            signalTree.Control.Enabled = rbEvents.Checked;
            lbConditions.Enabled = rbConditions.Checked;
            lbConditions.BackColor = rbConditions.Checked ? SystemColors.Window : SystemColors.Control;
            btnAdd.Enabled = rbConditions.Checked;
            btnEdit.Enabled = rbConditions.Checked && lbConditions.Items.Count > 0;
            btnRemove.Enabled = rbConditions.Checked && lbConditions.Items.Count > 0;
            if (rbConditions.Checked && lbConditions.Items.Count > 0)
            {
                lbConditions.SelectedIndex = 0;
            }
        }

        private void cbOperator_CheckedChanged(object sender, EventArgs e)
        {
            // Checking one box clears the other, but unchecking does not re-check it. Both can end
            // up clear, and OrOperator then reports AND.
            if (sender == cbOr && cbOr.Checked)
            {
                cbAnd.Checked = false;
            }
            else if (sender == cbAnd && cbAnd.Checked)
            {
                cbOr.Checked = false;
            }
        }

        /// <summary>
        /// Only OK is toggled, so Cancel stays available.
        /// </summary>
        public override void EnableOrDisable(bool bEnable)
        {
            btnOk.Enabled = bEnable;
        }
    }
}
