/*
 * Connects a GridView to five buttons for moving, deleting, copying and pasting rows, and
 * registers the grid with GridCopyPasteHelper with this object as its handler. Clicks route to
 * MoveItems, row deletion or the virtual Copy and Paste methods, and selection changes and row
 * operations end in EnableButtons, which recomputes which buttons apply. Reordering goes through
 * the grid's DataSource cast to EditableBindingList<T>. Disposing the component unregisters the
 * grid from the helper.
 */
using System;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid;
using cytaRio.QuadaRo.Common.Controls.Grid;

namespace cytaRio.QuadaRo.Controls.Grid
{
    public class GridButtonsHandler<T> : System.ComponentModel.Component, ICopyPasteHandler
    {
        private readonly GridView gridView;
        private readonly Button btUp;
        private readonly Button btDown;
        private readonly Button btDelete;
        private readonly Button btCopy;
        private readonly Button btPaste;

        /// <summary>
        /// Set while MoveItems rebuilds the selection, so the SelectionChanged events raised by
        /// each ClearSelection and SelectRow call don't each recompute the buttons; MoveItems calls
        /// EnableButtons once at the end instead.
        /// </summary>
        private bool bIgnoreSelectionChange;

        public GridButtonsHandler(GridView gridView, Button btUp, Button btDown, Button btDelete, Button btCopy,
            Button btPaste)
        {
            this.gridView = gridView;
            GridCopyPasteHelper.RegisterGridForCopyPaste(gridView, this);
            gridView.SelectionChanged += gridView_SelectionChanged;
            this.btUp = btUp;
            this.btDown = btDown;
            this.btDelete = btDelete;
            this.btCopy = btCopy;
            this.btPaste = btPaste;
            btUp.Click += btUp_Click;
            btDown.Click += btDown_Click;
            btDelete.Click += btDelete_Click;
            btCopy.Click += btCopy_Click;
            btPaste.Click += btPaste_Click;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GridCopyPasteHelper.UnregisterGridForCopyPaste(gridView);
            }
            base.Dispose(disposing);
        }

        public bool CanCopy()
        {
            // in this class copy is always possible (even if grid is empty)
            return true;
        }

        public bool CanPaste()
        {
            // True whenever the clipboard holds any text; the text is not checked for a
            // grid-compatible format here.
            return Clipboard.ContainsText();
        }

        public virtual void Copy()
        {
            GridCopyPasteHelper.Copy(gridView, false, null, null);
        }

        public virtual void Paste()
        {
            GridCopyPasteHelper.Paste(gridView, null, null, null);
        }

        private void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!bIgnoreSelectionChange)
                EnableButtons();
        }

        private void btUp_Click(object sender, EventArgs e)
        {
            MoveItems(true);
        }

        private void btDown_Click(object sender, EventArgs e)
        {
            MoveItems(false);
        }

        void MoveItems(bool bUp)
        {
            var selected = gridView.GetSelectedRows();
            Array.Sort(selected);

            if (selected.Length == 0)
                return;

            // Closes the active cell editor before its row is moved.
            gridView.CloseEditor();

            var list = gridView.DataSource as EditableBindingList<T>;
            if (bUp)
                list.MoveUp(selected);
            else
                list.MoveDown(selected);

            gridView.LayoutChanged();
            bIgnoreSelectionChange = true;
            gridView.ClearSelection();

            // Reselects every previously selected row one place up (-1) or down (+1), e.g. rows
            // {2,5} moved up become {1,4}; the focused row handle shifts by the same offset.
            var mul = bUp ? -1 : 1;
            foreach (int idx in selected)
                gridView.SelectRow(idx + mul);

            gridView.FocusedRowHandle = gridView.FocusedRowHandle + mul;
            bIgnoreSelectionChange = false;

            EnableButtons();
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            // After deletion the selection is reduced to the row that now has focus, then the
            // button states are recomputed.
            gridView.DeleteSelectedRows();
            gridView.ClearSelection();
            gridView.SelectRow(gridView.FocusedRowHandle);
            EnableButtons();
        }

        private void btCopy_Click(object sender, EventArgs e)
        {
            Copy();
        }

        private void btPaste_Click(object sender, EventArgs e)
        {
            Paste();
        }

        private void EnableButtons()
        {
            var selected = gridView.GetSelectedRows();

            Array.Sort(selected);
            // Up needs the topmost selected row above row 0, and Down needs the bottommost one
            // before the last data row. With 3 rows, selection {0,2} disables both, while {1}
            // enables both.
            btUp.Enabled = (selected.Length != 0 && selected[0] > 0);
            btDown.Enabled = (selected.Length != 0 && selected[selected.Length - 1] < gridView.DataRowCount - 1);
            btDelete.Enabled = (selected.Length != 0);
            btCopy.Enabled = true;
            btPaste.Enabled = (Clipboard.ContainsText());

        }
    }
}
