using System;
using System.Drawing;
using System.Windows.Forms;

namespace cytaRio.Pdp
{
    /// <summary>Item, index and typed text of a rename in an EditableListBox.</summary>
    public class ChangedItemTextEventArgs : EventArgs
    {
        public ChangedItemTextEventArgs(object item, int index, string newText)
        {
            Item = item;
            Index = index;
            NewText = newText;
        }

        public object Item { get; }
        public int Index { get; }
        public string NewText { get; }
    }

    /// <summary>
    /// A list box whose items are renamed in place: a text box over the item; Enter raises
    /// ChangedItemText (the handler renames and hides the box), Escape cancels.
    /// </summary>
    public class EditableListBox : ListBox
    {
        private readonly TextBox editBox = new TextBox { Visible = false, BorderStyle = BorderStyle.FixedSingle };
        private int editIndex = -1;

        public EditableListBox()
        {
            Controls.Add(editBox);
            editBox.KeyDown += EditBox_KeyDown;
            editBox.VisibleChanged += (s, e) => EditBoxVisibleChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<ChangedItemTextEventArgs> ChangedItemText;
        public event EventHandler EditBoxVisibleChanged;

        public bool AllowLabelEdit { get; set; }

        /// <summary>A bound list keeps its own order (ListBox refuses sorting with a DataSource).</summary>
        public new bool Sorted { get; set; }

        public bool EditBoxHidden => !editBox.Visible;

        public void ShowLabelEdit(int index)
        {
            if (!AllowLabelEdit || index < 0 || index >= Items.Count)
                return;
            editIndex = index;
            Rectangle r = GetItemRectangle(index);
            editBox.SetBounds(r.X, r.Y, r.Width, r.Height);
            editBox.Text = GetItemText(Items[index]);
            editBox.Visible = true;
            editBox.Focus();
            editBox.SelectAll();
        }

        public void SelectAndShowLabelEdit(object item)
        {
            SelectedItem = item;
            ShowLabelEdit(SelectedIndex);
        }

        public void ChangeEditBoxText(string text)
        {
            editBox.Text = text;
            editBox.SelectAll();
        }

        public void HideEditBox()
        {
            editBox.Visible = false;
            editIndex = -1;
        }

        private void EditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && editIndex >= 0)
            {
                e.SuppressKeyPress = true;
                int index = editIndex;
                ChangedItemText?.Invoke(this, new ChangedItemTextEventArgs(Items[index], index, editBox.Text));
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.SuppressKeyPress = true;
                HideEditBox();
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            ShowLabelEdit(SelectedIndex);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
