/*
 * A find-and-replace dialog over a DevExpress GridView, matching against each cell's display text.
 * The constructor picks the searchable columns. FindNext walks cells from the focused cell, row by
 * row and column by column, wrapping around the grid, and on a match focuses the cell and selects
 * the match in its editor. The shared cursor fields currentRow, currentCol and currentIndex carry
 * the position from one call to the next. Editing either text box resets that cursor, and a user
 * focus change in the view restarts the search from the focused cell. Replace changes the selected
 * match and searches again; Replace All rewrites every editable cell and stops at the first value
 * the validator rejects.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;

namespace cytaRio.QuadaRo.Common.Controls.Grid
{
	public class ReplaceForm : Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbFind;
		private System.Windows.Forms.TextBox tbReplace;
		private System.Windows.Forms.Button btNext;
		private System.Windows.Forms.Button btReplace;
		private System.Windows.Forms.Button btReplaceAll;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.CheckBox ckCase;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by the view's focus events so that the next FindNext starts again from the focused
		/// cell; FindNext restores it after moving focus itself.
		/// </summary>
		private bool focusedCellChanged;
		readonly GridView view;
		readonly GridColumn[] validCols;
		int currentRow;
		/// <summary>
		/// Indexes the column array used by the last search (lastCols), not view.Columns.
		/// </summary>
		int currentCol;
		/// <summary>
		/// Character offset in the current cell's text where the next match attempt starts.
		/// </summary>
		int currentIndex;
		int startFindCol;
		int startFindRow;
		/// <summary>
		/// Counts arrivals at the start cell with offset 0; a second arrival means the whole grid
		/// was scanned without a match.
		/// </summary>
		int nbStartPassed;
		string searchString;
		/// <summary>
		/// Kept so that indices can be remapped when a search switches between all columns and
		/// editable columns only.
		/// </summary>
		GridColumn[] lastCols;
		readonly CellValueValidator cellValueValidator;

		/// <summary>
		/// Returns error text for a proposed cell value; a null or empty result means the value is
		/// accepted, and no validator accepts everything.
		/// </summary>
		public delegate string CellValueValidator(GridColumn col, int rowhandle, string newValueProposal);

		public ReplaceForm(GridView view, CellValueValidator cellValueValidator = null)
		{
			InitializeComponent();
			this.view = view;
			this.cellValueValidator = cellValueValidator;
			List<GridColumn> cols = new List<GridColumn>();
			for (int i = 0; i < view.Columns.Count; i++)
			{
				GridColumn col = view.Columns[i];
				// Only visible columns are searched, and check-box columns are skipped.
				if (col.VisibleIndex >= 0 && !(col.ColumnEdit is RepositoryItemCheckEdit))
					cols.Add(col);
			}
			validCols = cols.ToArray();
			currentRow = -1;
			currentCol = -1;
			currentIndex = -1;
			// Runs after InitializeComponent, so it replaces the sizable border style set there.
			FormBorderStyle = FormBorderStyle.FixedToolWindow;

			view.FocusedColumnChanged += view_FocusedColumnChanged;
			view.FocusedRowChanged += view_FocusedRowChanged;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private static bool IsColumnEditable(GridColumn col)
		{
			// assume that columns that are not allowed to show editor are not allowed to be edited
			return !col.ReadOnly && col.OptionsColumn.AllowEdit;
		}

		/// <summary>
		/// Wired to both text boxes, so editing the replacement text also restarts the search from
		/// the focused cell.
		/// </summary>
		private void OnTextChanged(object sender, System.EventArgs e)
		{
			currentRow = -1;
			currentCol = -1;
			currentIndex = -1;
			bool enabled = !String.IsNullOrEmpty(tbFind.Text);
			btNext.Enabled = enabled;
			btReplace.Enabled = enabled;
			btReplaceAll.Enabled = enabled;
		}

		private string GetSearchText()
		{
			string searchText = tbFind.Text;
			// When case is ignored, FindNext lowercases the cell text too, so "Abc" and "aBC" both
			// become "abc" and match.
			if (!ckCase.Checked)
				searchText = searchText.ToLower();
			return searchText;
		}

		private bool FindNext(string text, bool bIgnoreCase, bool editable)
		{
			if (focusedCellChanged || searchString != text)
			{
				currentRow = -1;
				focusedCellChanged = false;
			}
			searchString = text;

			var cols = validCols;

			if (editable)
				cols = validCols.Where(c => IsColumnEditable(c)).ToArray();

			// currentCol and startFindCol index the list used by the previous search; map them
			// onto this one.
			if (lastCols != null && lastCols != cols && currentRow >= 0 && currentCol >= 0)
			{
				// Example: with all columns [A,B,C] and editable [A,C], a current column of 2 (C)
				// maps to 1. If the current column is missing, the -1 result makes the check below
				// restart from the focused cell. If only the start column is missing, the current
				// cell becomes the new start.
				int start = Array.IndexOf(cols, lastCols[startFindCol]);
				currentCol = Array.IndexOf(cols, lastCols[currentCol]);
				if (start < 0)
				{
					startFindCol = currentCol;
					startFindRow = currentRow;
					nbStartPassed = 0;
				}
				else
					startFindCol = start;
			}
			lastCols = cols;

			if (currentRow < 0 || currentCol < 0)
			{
				// A focused column outside cols falls back to column 0, and a negative focused row
				// handle starts at row 0, column 0.
				currentRow = view.FocusedRowHandle;
				currentCol = 0;
				while (currentCol < cols.Length && view.FocusedColumn != cols[currentCol])
					currentCol++;
				if (currentCol >= cols.Length)
					currentCol = 0;
				if (currentRow < 0)
				{
					currentRow = 0;
					currentCol = 0;
				}
				currentIndex = 0;
				startFindCol = currentCol;
				startFindRow = currentRow;
				nbStartPassed = 0;
			}
			int col = currentCol;

			int nRows = view.DataRowCount;
			if (nRows == 0)
			{
				CannotFind(editable);
				return false;
			}

			// Takes nRows + 1 passes so the start row is visited again for the columns before the
			// start column. Example: with 3 rows and currentRow 1, the rows are 1, 2, 0, 1.
			for (int i = 0; i < nRows + 1; i++)
			{
				int row = (currentRow + i) % nRows;
				int c = col;
				while (c < cols.Length)
				{
					if (c == startFindCol && row == startFindRow && currentIndex == 0)
					{
						nbStartPassed++;
						if (nbStartPassed > 1)
						{
							CannotFind(editable);
							return false;
						}
					}
					string value = view.GetRowCellDisplayText(row, cols[c]);
					if (bIgnoreCase)
						value = value.ToLower();
					// An offset beyond a shorter value's length would make IndexOf throw, so that
					// case counts as no match.
					int index = currentIndex < value.Length ? value.IndexOf(text, currentIndex) : -1;
					if (index >= 0)
					{
						// The owner form, grid and editor are activated in turn; Owner must be set
						// for this call.
						Owner.Activate();
						view.GridControl.Focus();
						view.CloseEditor();
						// Setting the focused row and column fires the focus handlers, so the flag
						// is restored to stop this search's own move from resetting the cursor.
						var focusChanged = focusedCellChanged;
						view.FocusedRowHandle = row;
						view.FocusedColumn = cols[c];
						view.ShowEditor();
						focusedCellChanged = focusChanged;
						if (view.ActiveEditor is TextEdit textEdit)
						{
							textEdit.SelectionStart = index;
							textEdit.SelectionLength = text.Length;
						}
						// The next call resumes after this match: in "abcabc", "bc" is found at 1,
						// then at 4.
						currentIndex = index + text.Length;
						currentCol = c;
						currentRow = row;
						return true;
					}
					++c;
					currentIndex = 0;
				}
				// Every later row starts at the first column.
				col = 0;
			}
			CannotFind(editable);
			return false;
		}

		// notifies the user that the find string was not found or there is nothing to replace
		private void CannotFind(bool editable)
		{
			// Resets the cursor so that the next search starts from the focused cell.
			currentRow = -1;
			MessageBox.Show(this, string.Format(editable ? Properties.Resources.CannotFindEditable : Properties.Resources.CannotFind, tbFind.Text),
				Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		// notifies the user that the replacement would produce an invalid value
		private void ReplaceCausesInvalidValue(string errorText)
		{
			currentRow = -1;
			MessageBox.Show(this, string.Format(Properties.Resources.CannotReplace, errorText),
				Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			focusedCellChanged = true;
		}

		private void view_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
		{
			focusedCellChanged = true;
		}

		private void btNext_Click(object sender, System.EventArgs e)
		{
			string searchText = GetSearchText();
			if (String.IsNullOrEmpty(searchText) || validCols.Length == 0) 
				return;
			FindNext(searchText, !ckCase.Checked, false);
		}

		private void btReplace_Click(object sender, System.EventArgs e)
		{
			string searchText = GetSearchText();
			if (String.IsNullOrEmpty(searchText) || validCols.Length == 0) 
				return;
			// Replaces only when the editor's current selection equals the search text, which is
			// normally the match left by the previous FindNext. Otherwise the button just moves to
			// the next editable match.
			if (view.ActiveEditor is TextEdit editor && !editor.ReadOnly && IsColumnEditable(view.FocusedColumn) && (string.Compare(editor.SelectedText, searchText, !ckCase.Checked) == 0))
			{
				// Builds the proposed value first, so the validator can reject it before the
				// editor is changed.
				string newValue = editor.Text.Remove(editor.SelectionStart, editor.SelectionLength).Insert(editor.SelectionStart, tbReplace.Text);
				string error = cellValueValidator?.Invoke(view.FocusedColumn, view.FocusedRowHandle, newValue);
				if (string.IsNullOrEmpty(error))
				{ 
					// Resumes the search after the inserted text, so that replacing "a" with "aa"
					// does not match inside the replacement.
					currentIndex = editor.SelectionStart + tbReplace.Text.Length;
					editor.SelectedText = tbReplace.Text;
					view.CloseEditor();
				}
				else
				{
					// On rejection the cell is reselected and its editor reopened, and no further
					// search is done.
					ReplaceCausesInvalidValue(error);
					view.ClearSelection();
					view.SelectCell(view.FocusedRowHandle, view.FocusedColumn);
					view.ShowEditor();
					return;
				}
			}
			FindNext(searchText, !ckCase.Checked, true);
		}

		private void btReplaceAll_Click(object sender, System.EventArgs e)
		{
			string searchText = GetSearchText();
			if (String.IsNullOrEmpty(searchText) || validCols.Length == 0) 
				return;
			string replaceText = tbReplace.Text;
			bool bIgnoreCase = !ckCase.Checked;
			// Suppresses redraw during the bulk change; every exit below calls EndUpdate.
			view.BeginUpdate();
			int rowCount = view.DataRowCount;
			List<GridColumn> editableCols = validCols.Where(c => IsColumnEditable(c)).ToList();
			for (int i = 0; i < rowCount; i++)
			{
				foreach (GridColumn col in editableCols)
				{
					IContainsText txtCell = view.GetRowCellValue(i, col) as IContainsText;
					// An IContainsText value is replaced only when IsText is true, and is written
					// through its Text property; any other value goes through SetRowCellValue.
					if (txtCell == null || txtCell.IsText)
					{
						string value = view.GetRowCellDisplayText(i, col);
						// Matching uses the lowercased copy while the pieces come from the
						// original, so unmatched text keeps its case. Example: "Foo foo" with
						// "foo" replaced by "bar" gives "bar bar".
						string valueStr = bIgnoreCase ? value.ToLower() : value;
						StringBuilder sb = null;
						int start = 0;
						while (true)
						{
							int index = valueStr.IndexOf(searchText, start);

							if (index < 0)
							{
								if (sb == null)
									break;
								sb.Append(value.Substring(start));
								break;
							}

							if (sb == null)
								sb = new StringBuilder();

							sb.Append(value.Substring(start, index - start));
							sb.Append(replaceText);
							// Jumps past the match, so matches don't overlap: "aaa" with "aa"
							// replaced by "X" gives "Xa".
							start = index + searchText.Length;
						}
						if (sb != null)
						{
							// Each cell is validated separately; cells already changed stay
							// changed when a later one is rejected.
							string error = cellValueValidator?.Invoke(col, i, sb.ToString());
							if (string.IsNullOrEmpty(error))
							{
								if (txtCell != null)
									txtCell.Text = sb.ToString();
								else
									view.SetRowCellValue(i, col, sb.ToString());
							}
							else
							{
								// Updates are resumed before focusing the rejected cell, showing
								// the error and opening its editor.
								view.EndUpdate();
								view.ClearSelection();
								view.FocusedColumn = col;
								view.FocusedRowHandle = i;
								view.SelectCell(i, col);
								ReplaceCausesInvalidValue(error);
								view.ShowEditor();
								return;
							}
						}
					}
				}
			}
			view.EndUpdate();
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplaceForm));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbFind = new System.Windows.Forms.TextBox();
			this.tbReplace = new System.Windows.Forms.TextBox();
			this.btNext = new System.Windows.Forms.Button();
			this.btReplace = new System.Windows.Forms.Button();
			this.btReplaceAll = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.ckCase = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// tbFind
			// 
			resources.ApplyResources(this.tbFind, "tbFind");
			this.tbFind.Name = "tbFind";
			this.tbFind.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// tbReplace
			// 
			resources.ApplyResources(this.tbReplace, "tbReplace");
			this.tbReplace.Name = "tbReplace";
			this.tbReplace.TextChanged += new System.EventHandler(this.OnTextChanged);
			// 
			// btNext
			// 
			resources.ApplyResources(this.btNext, "btNext");
			this.btNext.Name = "btNext";
			this.btNext.Click += new System.EventHandler(this.btNext_Click);
			// 
			// btReplace
			// 
			resources.ApplyResources(this.btReplace, "btReplace");
			this.btReplace.Name = "btReplace";
			this.btReplace.Click += new System.EventHandler(this.btReplace_Click);
			// 
			// btReplaceAll
			// 
			resources.ApplyResources(this.btReplaceAll, "btReplaceAll");
			this.btReplaceAll.Name = "btReplaceAll";
			this.btReplaceAll.Click += new System.EventHandler(this.btReplaceAll_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btCancel, "btCancel");
			this.btCancel.Name = "btCancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// ckCase
			// 
			resources.ApplyResources(this.ckCase, "ckCase");
			this.ckCase.Name = "ckCase";
			// 
			// ReplaceForm
			// 
			this.AcceptButton = this.btNext;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.Controls.Add(this.ckCase);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btReplaceAll);
			this.Controls.Add(this.btReplace);
			this.Controls.Add(this.btNext);
			this.Controls.Add(this.tbReplace);
			this.Controls.Add(this.tbFind);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ReplaceForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
