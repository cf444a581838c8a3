/*
 * Shows the non-specific placeholder definitions of a loaded profile in an editable DevExpress
 * grid and writes edits back into that profile. LoadData fills a binding list of view objects and
 * records each definition's current name. CommitChanges, reached through FireChanged after cell
 * edits, moves, deletes and pastes, replaces the profile's non-specific placeholders with the grid
 * rows, dropping case-insensitive duplicate names, and hands old-to-new name pairs to the profile.
 * Rows can also be moved, deleted, copied as tab-separated text and pasted back, with pasted
 * values checked by the same ValidateInternal used for typed names and by the find-and-replace
 * form. The pastingOrDeleting flag keeps focus and selection events from refreshing the external
 * buttons while bulk changes run.
 */
using DevExpress.Data;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia;
using qualelia.Icons.Gui.Standard;
using qualelia.Utility;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    public class InspectraPlaceholderControl : 
      System.Windows.Forms.UserControl,
      IChanged,
      ICopyPasteHandler
    {
      /// <summary>
      /// Profile whose placeholders are shown; null means nothing is loaded, which makes the grid
      /// read-only and turns commit, move and paste into no-ops.
      /// </summary>
      private InspectraProfileBase loadedProfile = null;
      protected GridControl gridControl;
      protected DevExpress.XtraGrid.Views.Grid.GridView gridView;
      private GridColumn colName;
      private RepositoryItemTextEdit repositoryItemTextEdit1;
      private GridColumn colDefaultValue;
      private GridColumn colComment;
      private GridColumn colType;
      private RepositoryItemComboBox repositoryItemComboBox1;
      private RepositoryItemComboBox repositoryItemComboBox2;
      private RepositoryItemSpinEdit repositoryItemSpinEdit1;
      private GridColumn colUnit;
      /// <summary>
      /// Right-aligned format used to draw row numbers in the row indicator column.
      /// </summary>
      private static readonly System.Drawing.StringFormat IndicatorFormat = new System.Drawing.StringFormat()
      {
        Alignment = System.Drawing.StringAlignment.Far
      };
      /// <summary>
      /// Grid data source: one view object per non-specific placeholder, in grid order.
      /// MoveCurrentPlaceholders and DeleteCurrentPlaceholders edit this list directly.
      /// </summary>
      private readonly BindingList<PlaceholderDefinitionViewObject> viewObjects;
      /// <summary>
      /// Maps each non-specific definition object to the name it had at the last load or commit.
      /// GetCurrentNameChanges compares against it to find renames, so it must be rebuilt after
      /// every commit or the same rename would be reported again.
      /// </summary>
      private readonly Dictionary<PlaceholderDefinition, string> currentPlaceholderDefinitionsToNames = new Dictionary<PlaceholderDefinition, string>();
      private ReplaceForm replaceForm = null;
      private readonly InspectraEditablePlaceholderTableControl editableTableControl;
      /// <summary>
      /// Set while a paste or delete runs so FocusedRowChanged and SelectionChanged do not
      /// recompute the external buttons for every intermediate row change.
      /// </summary>
      private bool pastingOrDeleting = false;
      /// <summary>
      /// Column and row of the cell currently being pasted, read by HandleInvalidValueDuringPasting
      /// to build its error message; pasteColumn is null outside a paste.
      /// </summary>
      private GridColumn pasteColumn = null;
      private int pasteRow;
      /// <summary>
      /// bPasteFirstError lets only the first invalid value of a paste show a dialog; bPasteAbort
      /// records that the user chose Yes in that dialog to stop the paste.
      /// </summary>
      private bool bPasteFirstError = false;
      private bool bPasteAbort = false;
      /// <summary>
      /// Set by Ctrl+V so that an editor opened as a side effect of the paste is cancelled in
      /// viewPlaceholders_ShownEditor.
      /// </summary>
      private bool bPastedViaKeyboard = false;
      private System.ComponentModel.IContainer components = null;

      public event System.EventHandler Changed;

      /// <summary>
      /// Only builds the designer layout: no data source, no event handlers from the other
      /// constructor, and editableTableControl stays null so UpdateExternalButtons does nothing.
      /// </summary>
      public InspectraPlaceholderControl()
      {
        this.InitializeComponent();
      }

      /// <summary>
      /// The table control, if given, receives move and delete button states from
      /// UpdateExternalButtons.
      /// </summary>
      public InspectraPlaceholderControl(
        InspectraEditablePlaceholderTableControl editableTableControl)
      {
        this.InitializeComponent();
        this.editableTableControl = editableTableControl;
        this.viewObjects = new BindingList<PlaceholderDefinitionViewObject>();
        this.gridControl.DataSource = this.viewObjects;
        this.gridView.CustomDrawRowIndicator += new RowIndicatorCustomDrawEventHandler(this.gridView_CustomDrawRowIndicator);
        this.gridView.InitNewRow += new InitNewRowEventHandler(this.gridView_InitNewRow);
        this.gridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseDown);
        this.gridView.CellValueChanging += new CellValueChangedEventHandler(this.gridView_CellValueChanging);
        this.gridView.CellValueChanged += new CellValueChangedEventHandler(this.GridView_CellValueChanged);
        this.gridView.FocusedRowChanged += new FocusedRowChangedEventHandler(this.viewPlaceholders_FocusedRowChanged);
        this.gridView.SelectionChanged += new SelectionChangedEventHandler(this.viewPlaceholders_SelectionChanged);
        this.gridView.ShownEditor += new System.EventHandler(this.viewPlaceholders_ShownEditor);
        this.gridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.viewPlaceholders_KeyDown);
        this.gridView.PopupMenuShowing += new PopupMenuShowingEventHandler(this.viewPlaceholders_PopupMenuShowing);
        this.gridView.ShowingEditor += new CancelEventHandler(this.GridView_ShowingEditor);
        this.gridView.CustomDrawCell += new RowCellCustomDrawEventHandler(this.GridView_CustomDrawCell);
        this.gridView.InvalidValueException += new InvalidValueExceptionEventHandler(this.GridView_InvalidValueException);
        // The type combo holds the display strings of six value types; ValidateInternal also uses
        // this list as the set of accepted type strings.
        this.repositoryItemComboBox1.Items.Add(EnumUtilityShared.GetStringByEnum(PlaceholderValueType.Integer));
        this.repositoryItemComboBox1.Items.Add(EnumUtilityShared.GetStringByEnum(PlaceholderValueType.Boolean));
        this.repositoryItemComboBox1.Items.Add(EnumUtilityShared.GetStringByEnum(PlaceholderValueType.String));
        this.repositoryItemComboBox1.Items.Add(EnumUtilityShared.GetStringByEnum(PlaceholderValueType.Double));
        this.repositoryItemComboBox1.Items.Add(EnumUtilityShared.GetStringByEnum(PlaceholderValueType.Password));
        this.repositoryItemComboBox1.Items.Add(EnumUtilityShared.GetStringByEnum(PlaceholderValueType.SecuredString));
        this.repositoryItemComboBox1.Closed += new ClosedEventHandler(this.RepositoryItemComboBox1_Closed);
        // The boolean combo holds the bool values themselves, not strings;
        // gridView_CustomRowCellEdit assigns it to default-value cells of boolean placeholders.
        this.repositoryItemComboBox2.Items.Add(true);
        this.repositoryItemComboBox2.Items.Add(false);
        // Keeps the blank new-item row at the bottom, which Paste and gridView_InitNewRow rely on
        // to append placeholders.
        this.gridView.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
      }

      private void GridView_InvalidValueException(
        object sender,
        InvalidValueExceptionEventArgs e)
      {
      }

      /// <summary>
      /// For rows where DisplayUnitColumnForRow is false, paints the unit cell as an empty
      /// background and marks it handled, so no unit text appears; GridView_ShowingEditor also
      /// blocks editing of that cell.
      /// </summary>
      private void GridView_CustomDrawCell(
        object sender,
        RowCellCustomDrawEventArgs e)
      {
        if (e.Column != this.colUnit || this.DisplayUnitColumnForRow(e.RowHandle))
          return;
        e.Graphics.FillRectangle(new System.Drawing.SolidBrush(e.Appearance.BackColor), e.Bounds);
        e.Handled = true;
      }

      /// <summary>
      /// Tied directly to the type column's visibility; when false, DisplayUnitColumnForRow shows
      /// the unit for every row.
      /// </summary>
      public bool SupportPlaceholderTypes
      {
        get
        {
          return this.colType.Visible;
        }
        set
        {
          this.colType.Visible = value;
        }
      }

      /// <summary>
      /// Replaces the grid contents with the profile's non-specific placeholders and records their
      /// names; specific placeholders are never shown but remain in the profile because
      /// CommitPlaceHoldersInProfile removes only non-specific ones.
      /// </summary>
      public void LoadData(InspectraProfileBase p)
      {
        this.loadedProfile = p;
        // The name record must be taken from the profile before any edits, since it is the
        // baseline for rename detection.
        this.InitializeCurrentPlaceholderDefinitionsToNames();
        this.viewObjects.Clear();
        if (this.loadedProfile != null)
        {
          foreach (PlaceholderDefinition placeholder in this.loadedProfile.Placeholders)
          {
            if (!placeholder.IsSpecificPlaceholder)
            {
              PlaceholderDefinitionViewObject definitionViewObject = new PlaceholderDefinitionViewObject();
              definitionViewObject.PlaceholderDefinition = placeholder;
              this.viewObjects.Add(definitionViewObject);
            }
          }
        }
        // Read-only when no profile is loaded or the profile itself is read-only.
        this.gridView.OptionsBehavior.ReadOnly = this.loadedProfile == null || this.loadedProfile.IsReadOnly;
        this.gridView.RefreshData();
      }

      /// <summary>
      /// Returns the definitions in grid order, which becomes their order in the profile on commit.
      /// </summary>
      private List<PlaceholderDefinition> GetCurrentPlaceholders()
      {
        List<PlaceholderDefinition> currentPlaceholders = new List<PlaceholderDefinition>();
        foreach (PlaceholderDefinitionViewObject viewObject in this.viewObjects)
          currentPlaceholders.Add(viewObject.PlaceholderDefinition);
        return currentPlaceholders;
      }

      /// <summary>
      /// Closing the type drop-down ends the edit at once so the new type is posted, raising
      /// CellValueChanged, and repaints so the unit cell reflects the new type.
      /// </summary>
      private void RepositoryItemComboBox1_Closed(
        object sender,
        ClosedEventArgs e)
      {
        this.gridView.CloseEditor();
        this.gridView.Invalidate();
      }

      /// <summary>
      /// Gives a row created through the new-item row its own fresh definition.
      /// </summary>
      private void gridView_InitNewRow(object sender, InitNewRowEventArgs e)
      {
        if (!(this.gridView.GetRow(e.RowHandle) is PlaceholderDefinitionViewObject row))
          return;
        InspectraPlaceholderControl.InitNewPlaceholderDefinitionViewObject(row);
      }

      /// <summary>
      /// New definitions are Double typed with an empty name; the empty string also gives
      /// CommitPlaceHoldersInProfile a non-null name to upper-case. Also used when moving the last
      /// row down.
      /// </summary>
      private static void InitNewPlaceholderDefinitionViewObject(
        PlaceholderDefinitionViewObject vo)
      {
        vo.PlaceholderDefinition = new PlaceholderDefinition(PlaceholderValueType.Double);
        vo.PlaceholderDefinition.PlaceholderString = string.Empty;
      }

      /// <summary>
      /// Draws the row handle as the row number, right-aligned with 4 pixels of right padding and 2
      /// pixels down, so the first data row shows 0. The default indicator is painted first with
      /// text and image cleared; the new-item row and rows without a data object get no number.
      /// </summary>
      private void gridView_CustomDrawRowIndicator(
        object sender,
        RowIndicatorCustomDrawEventArgs e)
      {
        // Skips work when the indicator cell lies outside the area being repainted.
        if (!e.Graphics.ClipBounds.IntersectsWith((System.Drawing.RectangleF) e.Bounds))
          return;
        if (e.RowHandle < 0 || !(sender is DevExpress.XtraGrid.Views.Grid.GridView grid))
          return;
        e.Info.DisplayText = null;
        e.Info.ImageIndex = -1;
        e.Painter.DrawObject(e.Info);
        if (grid.IsNewItemRow(e.RowHandle) || grid.GetRow(e.RowHandle) == null)
          return;
        System.Drawing.RectangleF bounds = new System.Drawing.RectangleF((float) e.Bounds.Left, (float) e.Bounds.Top + 2f, (float) e.Bounds.Width - 4f, (float) e.Bounds.Height);
        int rowHandle = e.RowHandle;
        e.Graphics.DrawString(rowHandle.ToString(), e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), bounds, InspectraPlaceholderControl.IndicatorFormat);
        e.Handled = true;
      }

      /// <summary>
      /// A click in the empty area below the rows validates and closes any open editor, then
      /// UpdateCurrentRow finishes the focused row, which commits a row being entered in the
      /// new-item row.
      /// </summary>
      private void gridView_MouseDown(
        object sender,
        System.Windows.Forms.MouseEventArgs e)
      {
        if (!(sender is DevExpress.XtraGrid.Views.Grid.GridView grid) || grid.CalcHitInfo(e.X, e.Y).HitTest != GridHitTest.EmptyRow)
          return;
        if (grid.ValidateEditor())
          grid.CloseEditor();
        grid.UpdateCurrentRow();
      }

      /// <summary>
      /// Picks the editor for a default-value cell from the row's placeholder type: Boolean gets
      /// the true/false combo, Decimal the spin editor, and every other static type the text
      /// editor. Other columns keep their configured editors.
      /// </summary>
      private void gridView_CustomRowCellEdit(
        object sender,
        CustomRowCellEditEventArgs e)
      {
        if (!(this.gridView.GetRow(e.RowHandle) is PlaceholderDefinitionViewObject row) || e.Column != this.colDefaultValue)
          return;
        StaticValueType staticValueType = ValueTypeConverter.GetStaticValueType(row.PlaceholderType);
        if (staticValueType == StaticValueType.Boolean)
          e.RepositoryItem = this.repositoryItemComboBox2;
        else if (staticValueType == StaticValueType.Decimal)
          e.RepositoryItem = this.repositoryItemSpinEdit1;
        else
          e.RepositoryItem = this.repositoryItemTextEdit1;
      }

      public void CloseEditor()
      {
        this.gridView.CloseEditor();
      }

      /// <summary>
      /// Commits first, so handlers of Changed see the profile already updated.
      /// </summary>
      internal void FireChanged()
      {
        this.CommitChanges();
        this.Changed?.Invoke(this, System.EventArgs.Empty);
      }

      /// <summary>
      /// Closing the editor on focus loss posts any half-typed value into the grid.
      /// </summary>
      protected override void OnLostFocus(System.EventArgs e)
      {
        base.OnLostFocus(e);
        this.CloseEditor();
      }

      /// <summary>
      /// Deferred with BeginInvoke so the button state is computed after the grid has finished
      /// changing focus; needs the control's handle to exist.
      /// </summary>
      private void viewPlaceholders_FocusedRowChanged(
        object sender,
        FocusedRowChangedEventArgs e)
      {
        if (this.pastingOrDeleting)
          return;
        this.BeginInvoke(new InspectraPlaceholderControl.InvokeDelegate(this.UpdateExternalButtons));
      }

      private void viewPlaceholders_SelectionChanged(
        object sender,
        SelectionChangedEventArgs e)
      {
        if (this.pastingOrDeleting)
          return;
        this.UpdateExternalButtons();
      }

      /// <summary>
      /// Repaints the row while a value is being edited so cells that depend on it, such as the
      /// unit cell after a type change, update immediately.
      /// </summary>
      private void gridView_CellValueChanging(
        object sender,
        CellValueChangedEventArgs e)
      {
        this.gridView.InvalidateRow(e.RowHandle);
      }

      /// <summary>
      /// Every posted cell edit is written to the profile and announced through Changed.
      /// </summary>
      private void GridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
      {
        this.CommitChanges();
        this.FireChanged();
      }

      /// <summary>
      /// Only the name column is validated while typing; the type column cannot receive free text
      /// because its combo disables the text editor. A rejected name keeps the editor open with the
      /// error text.
      /// </summary>
      private void gridView_ValidatingEditor(
        object sender,
        BaseContainerValidateEditorEventArgs e)
      {
        if (e.Value is string newValueProposal && this.gridView.FocusedColumn == this.colName)
        {
          string errorText = this.ValidateInternal(this.colName, this.gridView.FocusedRowHandle, newValueProposal);
          if (!string.IsNullOrEmpty(errorText))
          {
            e.Valid = false;
            e.ErrorText = errorText;
            return;
          }
        }
        e.Valid = true;
      }

      /// <summary>
      /// Returns an error message, or null when the value is acceptable. Names are checked against
      /// the profile type, defaulting to Online when no profile is loaded; the type column accepts
      /// only strings present in the type combo; all other columns accept anything.
      /// </summary>
      private string ValidateInternal(
        GridColumn col,
        int rowHandle,
        string newValueProposal)
      {
        if (col == this.colName)
        {
          if (!PlaceholderDefinition.IsValidPlaceholderName(newValueProposal, this.loadedProfile?.ProfileType ?? ProfileBaseType.Online))
            return Resources.NameCannotContainSeveralThings;
        }
        else if (col == this.colType && !this.repositoryItemComboBox1.Items.Contains(newValueProposal))
        {
          // Builds the list of allowed types for the message: items before the last two are
          // followed by a comma, the second-to-last by the localized "or", the last by nothing.
          // For items X, Y, Z this gives "X, Y or Z".
          StringBuilder stringBuilder = new StringBuilder();
          for (int index = 0; index < (this.repositoryItemComboBox1.Items).Count; ++index)
          {
            object item = this.repositoryItemComboBox1.Items[index];
            stringBuilder.Append(item);
            if (index < (this.repositoryItemComboBox1.Items).Count - 2)
              stringBuilder.Append(", ");
            else if (index < (this.repositoryItemComboBox1.Items).Count - 1)
              stringBuilder.Append(" " + Resources.OrSmallCapitals + " ");
          }
          return string.Format(Resources.ValueTypeCannotContainSeveralThings, stringBuilder);
        }
        return null;
      }

      /// <summary>
      /// Order matters: closing the editor posts pending input into the view objects, the profile
      /// is rebuilt from the grid, renames are passed to the profile, and only then is the name
      /// record refreshed to the new names.
      /// </summary>
      public void CommitChanges()
      {
        this.CloseEditor();
        if (this.loadedProfile == null)
          return;
        this.CommitPlaceHoldersInProfile();
        this.loadedProfile.PerformPlaceholderNameChangesInProfile(this.GetCurrentNameChanges());
        this.InitializeCurrentPlaceholderDefinitionsToNames();
      }

      /// <summary>
      /// Rebuilds the profile's non-specific placeholders from the grid rows, appended after the
      /// remaining specific placeholders.
      /// </summary>
      private void CommitPlaceHoldersInProfile()
      {
        if (this.loadedProfile == null)
          return;
        // Remove all non-specific placeholders first
        this.loadedProfile.Placeholders.RemoveAll(x => !x.IsSpecificPlaceholder);
        // Remove duplicate ones in the grid.
        List<PlaceholderDefinition> currentPlaceholders = this.GetCurrentPlaceholders();
        // Duplicates are detected on the upper-cased name and the first row wins; grid rows
        // "Speed", "speed", "Gain" leave "Speed" and "Gain" in the profile. The dropped row still
        // stays in the grid.
        List<PlaceholderDefinition> setPlaceholders = new List<PlaceholderDefinition>();
        List<string> addedPlaceholders = new List<string>();
        foreach(PlaceholderDefinition p in currentPlaceholders)
        {
          if(!addedPlaceholders.Contains(p.PlaceholderString.ToUpper()))
          {
            setPlaceholders.Add(p);
            addedPlaceholders.Add(p.PlaceholderString.ToUpper());
          }
        }
        this.loadedProfile.Placeholders.AddRange((IEnumerable<PlaceholderDefinition>) setPlaceholders);
      }

      /// <summary>
      /// Yields old name to new name for every recorded definition still in the profile whose name
      /// changed; a row "A" renamed to "B" gives {"A": "B"}. Deleted or deduplicated definitions
      /// are not in the profile and produce no entry, and rows added since the last record are
      /// never keys.
      /// </summary>
      private Dictionary<string, string> GetCurrentNameChanges()
      {
        Dictionary<string, string> currentNameChanges = new Dictionary<string, string>();
        if (this.loadedProfile == null)
          return currentNameChanges;
        List<PlaceholderDefinition> placeholders = this.loadedProfile.Placeholders;
        foreach (PlaceholderDefinition key in this.currentPlaceholderDefinitionsToNames.Keys)
        {
          if (placeholders.Contains(key) && key.PlaceholderString != this.currentPlaceholderDefinitionsToNames[key])
            currentNameChanges.Add(this.currentPlaceholderDefinitionsToNames[key], key.PlaceholderString);
        }
        return currentNameChanges;
      }

      private void InitializeCurrentPlaceholderDefinitionsToNames()
      {
        this.currentPlaceholderDefinitionsToNames.Clear();
        if (this.loadedProfile == null)
          return;
        foreach (PlaceholderDefinition placeholder in this.loadedProfile.Placeholders)
        {
          if (!placeholder.IsSpecificPlaceholder)
            this.currentPlaceholderDefinitionsToNames.Add(placeholder, placeholder.PlaceholderString);
        }
      }

      /// <summary>
      /// When the focused row is part of the selection, the whole selection is returned; otherwise
      /// the selection is replaced by the focused row alone. Selected {2, 3} with focus on 5 gives
      /// {5}.
      /// </summary>
      private void GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows)
      {
        focusedRowHandle = this.gridView.FocusedRowHandle;
        selectedRows = this.gridView.GetSelectedRows();
        bool focusedRowSelected = false;
        foreach (int rowHandle in selectedRows)
        {
          if (rowHandle == this.gridView.FocusedRowHandle)
          {
            focusedRowSelected = true;
            break;
          }
        }
        if (focusedRowSelected)
          return;
        selectedRows = new int[1]{ focusedRowHandle };
      }

      /// <summary>
      /// Every affected row must be a real data row; moving up is refused if any of them is the
      /// first row. Moving down is allowed even for the last row, because MoveCurrentPlaceholders
      /// appends a blank row in that case.
      /// </summary>
      public bool CanMoveCurrentPlaceholders(bool moveDown)
      {
        if (this.loadedProfile == null || this.loadedProfile.IsReadOnly)
          return false;
        this.GetSelectedAndFocusedRows(out int _, out int[] selectedRows);
        if (selectedRows.Length == 0)
          return false;
        foreach (int sourceHandle in selectedRows)
        {
          if (sourceHandle < 0)
            return false;
          if (!(this.gridView.GetRow(sourceHandle) is PlaceholderDefinitionViewObject))
            return false;
          if (!moveDown && sourceHandle <= 0)
            return false;
        }
        return true;
      }

      /// <summary>
      /// Requires a focused data row as well as data rows for every affected handle, so the
      /// new-item row blocks deletion.
      /// </summary>
      public bool CanDeleteCurrentPlaceholders()
      {
        if (this.loadedProfile == null || this.loadedProfile.IsReadOnly)
          return false;
        this.GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows);
        if (selectedRows.Length == 0)
          return false;
        if (focusedRowHandle < 0 || this.gridView.GetRow(focusedRowHandle) == null)
          return false;
        foreach (int sourceHandle in selectedRows)
        {
          if (sourceHandle < 0)
            return false;
          if (this.gridView.GetRow(sourceHandle) == null)
            return false;
        }
        return true;
      }

      /// <summary>
      /// The flag keeps focus and selection events quiet while rows disappear; the finally block
      /// clears it and refreshes the buttons once, also on the early returns.
      /// </summary>
      public void DeleteCurrentPlaceholders()
      {
        this.pastingOrDeleting = true;
        try
        {
          this.GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows);
          if (selectedRows.Length == 0)
            return;
          if (focusedRowHandle < 0)
            return;
          // Removes from the highest index down so earlier removals do not shift later targets.
          // Deleting indices 1 and 3 in ascending order would remove 1, then the item that moved
          // from 4 to 3.
          Array.Sort<int>(selectedRows);
          Array.Reverse((Array) selectedRows);
          foreach (int sourceHandle in selectedRows)
          {
            if (this.gridView.GetRow(sourceHandle) != null)
            {
              // Converts the row handle to a list position before removing from the binding list.
              int sourceIndex = this.gridView.GetDataSourceRowIndex(sourceHandle);
              if (sourceIndex >= 0 && sourceIndex < this.viewObjects.Count)
                this.viewObjects.RemoveAt(sourceIndex);
            }
          }
          this.gridView.LayoutChanged();
          this.gridView.ClearSelection();
          this.gridView.FocusedRowHandle = -1;
          this.gridView.Focus();
          this.FireChanged();
        }
        finally
        {
          this.pastingOrDeleting = false;
          this.UpdateExternalButtons();
        }
      }

      /// <summary>
      /// Swaps each affected view object with its neighbour in the binding list, then reselects the
      /// rows at their new positions and commits.
      /// </summary>
      public void MoveCurrentPlaceholders(bool moveDown)
      {
        if (this.loadedProfile == null)
          return;
        this.gridView.CloseEditor();
        this.GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows);
        // The rows are sorted. When moving down, the bottom row is handled first so that each swap
        // does not push a selected row into the slot of the next selected row. Moving up handles
        // the top row first for the same reason.
        Array.Sort<int>(selectedRows);
        if (moveDown)
          Array.Reverse((Array) selectedRows);
        if (focusedRowHandle < 0 || !(this.gridView.GetRow(focusedRowHandle) is PlaceholderDefinitionViewObject))
          return;
        int newFocusedRowHandle = focusedRowHandle;
        List<int> movedRowIndices = new List<int>();
        foreach (int rowHandle in selectedRows)
        {
          if (rowHandle < 0)
            return;
          if (!(this.gridView.GetRow(rowHandle) is PlaceholderDefinitionViewObject))
            return;
          // Uses the row handle directly as the list position; this matches because sorting,
          // filtering and grouping are switched off in InitializeComponent.
          int index = rowHandle;
          if (!moveDown && index > 0)
          {
            int targetIndex = index - 1;
            movedRowIndices.Add(targetIndex);
            PlaceholderDefinitionViewObject viewObject = this.viewObjects[index];
            this.viewObjects[index] = this.viewObjects[targetIndex];
            this.viewObjects[targetIndex] = viewObject;
            if (rowHandle == focusedRowHandle)
              newFocusedRowHandle = targetIndex;
          }
          else if (moveDown && index <= this.viewObjects.Count - 1)
          {
            int targetIndex = index + 1;
            movedRowIndices.Add(targetIndex);
            // Moving the last row down first appends a blank placeholder so there is a slot to
            // swap into: with 3 rows, row 2 moves to 3 and the new blank row takes position 2.
            if (index == this.viewObjects.Count - 1)
            {
              PlaceholderDefinitionViewObject vo = new PlaceholderDefinitionViewObject();
              InspectraPlaceholderControl.InitNewPlaceholderDefinitionViewObject(vo);
              this.viewObjects.Add(vo);
            }
            PlaceholderDefinitionViewObject viewObject = this.viewObjects[index];
            this.viewObjects[index] = this.viewObjects[targetIndex];
            this.viewObjects[targetIndex] = viewObject;
            if (rowHandle == focusedRowHandle)
              newFocusedRowHandle = targetIndex;
          }
          else
            movedRowIndices.Add(index);
        }
        // Selection and focus are rebuilt from list positions because the swaps leave the old
        // selection on the wrong objects.
        this.gridView.ClearSelection();
        foreach (int rowIndex in movedRowIndices)
          this.gridView.SelectRow(this.gridView.GetRowHandle(rowIndex));
        this.gridView.FocusedRowHandle = this.gridView.GetRowHandle(newFocusedRowHandle);
        this.gridView.Focus();
        if (movedRowIndices.Count > 0)
          this.gridView.MakeRowVisible(movedRowIndices[0], false);
        this.UpdateExternalButtons();
        this.FireChanged();
      }

      /// <summary>
      /// Public entry points used by the context menu handlers below and possibly by the external
      /// buttons.
      /// </summary>
      public void MoveCurrentPlaceholdersUp()
      {
        this.MoveCurrentPlaceholders(false);
        this.UpdateExternalButtons();
      }

      public void MoveCurrentPlaceholdersDown()
      {
        this.MoveCurrentPlaceholders(true);
        this.UpdateExternalButtons();
      }

      private void OnMovePlaceholdersUp(
        object sender,
        System.EventArgs args)
      {
        this.MoveCurrentPlaceholdersUp();
      }

      private void OnMovePlaceholdersDown(
        object sender,
        System.EventArgs args)
      {
        this.MoveCurrentPlaceholdersDown();
      }

      private void OnDeletePlaceholders(
        object sender,
        System.EventArgs args)
      {
        this.DeleteCurrentPlaceholders();
      }

      public bool CanCopy()
      {
        return this.CanCopy(true);
      }

      /// <summary>
      /// True copies all rows and only needs any row in the list; false needs at least one selected
      /// data row.
      /// </summary>
      public bool CanCopy(bool copyAllTrueSelectedRowsFalse)
      {
        int length = System.Array.FindAll<int>(this.gridView.GetSelectedRows(), x => this.gridView.GetRow(x) is PlaceholderDefinitionViewObject).Length;
        return copyAllTrueSelectedRowsFalse ? this.viewObjects.Count > 0 : length > 0;
      }

      /// <summary>
      /// Puts rows on the clipboard as text: one line per row ending in CRLF, cells tab-separated
      /// in visible column order, with null cells as empty text. A row with cells "A" and "5"
      /// becomes "A\t5\r\n". The new-item row is never copied.
      /// </summary>
      public void Copy(bool bSelectedRows)
      {
        DevExpress.XtraGrid.Views.Grid.GridView view = this.gridView;
        if (view == null)
          return;
        view.CloseEditor();
        ArrayList arrayList = new ArrayList();
        // GetVisibleColumn returns null beyond the last visible column, so hidden columns are left
        // out.
        for (int visibleIndex = 0; visibleIndex < (view.Columns).Count; ++visibleIndex)
        {
          GridColumn visibleColumn = view.GetVisibleColumn(visibleIndex);
          if (visibleColumn != null)
            arrayList.Add(visibleColumn);
        }
        GridColumn[] columnArray = (GridColumn[]) arrayList.ToArray(typeof (GridColumn));
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int rowHandle = 0; rowHandle < view.DataRowCount; ++rowHandle)
        {
          if (!view.IsNewItemRow(rowHandle) && (!bSelectedRows || view.IsRowSelected(rowHandle)))
          {
            for (int index = 0; index < columnArray.Length; ++index)
            {
              GridColumn column = columnArray[index];
              object rowCellValue = view.GetRowCellValue(rowHandle, column);
              if (index != 0)
                stringBuilder.Append("\t" + rowCellValue?.ToString());
              else
                stringBuilder.Append(rowCellValue);
            }
            stringBuilder.Append("\r\n");
          }
        }
        // Clipboard failures are ignored and nothing is copied.
        try
        {
          System.Windows.Forms.Clipboard.SetDataObject(new System.Windows.Forms.DataObject(stringBuilder.ToString()), true);
        }
        catch (System.Exception)
        {
        }
      }

      /// <summary>
      /// Without an argument every row is copied, not just the selection.
      /// </summary>
      public void Copy()
      {
        this.Copy(false);
      }

      /// <summary>
      /// True only for an editable loaded profile and clipboard content available as text.
      /// </summary>
      public bool CanPaste()
      {
        if (this.loadedProfile == null || this.loadedProfile.IsReadOnly)
          return false;
        IDataObject dataObject = Clipboard.GetDataObject();
        return dataObject != null ? dataObject.GetDataPresent(System.Windows.Forms.DataFormats.Text) : false;
      }

      public virtual void Paste()
      {
        this.Paste(true);
      }

      /// <summary>
      /// Writes clipboard text into the grid starting at the focused row, one line per row, moving
      /// down and appending rows through the new-item row when lines run past the end. Reading
      /// stops at the first empty line.
      /// </summary>
      public virtual void Paste(bool startOnSelectedCol)
      {
        DevExpress.XtraGrid.Views.Grid.GridView view = this.gridView;
        if (view == null || this.loadedProfile == null)
          return;
        IDataObject dataObject = Clipboard.GetDataObject();
        if (dataObject == null || !dataObject.GetDataPresent(System.Windows.Forms.DataFormats.Text))
          return;
        StringReader stringReader = new StringReader(dataObject.GetData(System.Windows.Forms.DataFormats.Text) as string);
        // int.MinValue is the grid's invalid handle; with nothing focused the paste starts at the
        // first row.
        if (view.FocusedRowHandle == int.MinValue)
          view.MoveFirst();
        int focusedRowHandle = view.FocusedRowHandle;
        // Fields map to columns from the starting column onwards. Starting on a column at visible
        // index 1, the line "5\tx" puts "5" in that column and "x" in the next visible one; extra
        // fields are ignored and missing fields leave cells unchanged.
        int startColumnVisibleIndex = 0;
        if (view.FocusedColumn != null & startOnSelectedCol)
          startColumnVisibleIndex = view.FocusedColumn.VisibleIndex;
        List<GridColumn> columnList = new List<GridColumn>();
        for (int visibleIndex = 0; visibleIndex < (view.Columns).Count; ++visibleIndex)
        {
          GridColumn visibleColumn = view.GetVisibleColumn(startColumnVisibleIndex + visibleIndex);
          if (visibleColumn != null)
            columnList.Add(visibleColumn);
        }
        if (columnList.Count == 0)
          return;
        this.pastingOrDeleting = true;
        GridColumn[] pasteColumns = columnList.ToArray();
        // Grid rejections of a set value are routed to the same first-error dialog as
        // ValidateInternal failures while the paste runs.
        view.InvalidValueException += new InvalidValueExceptionEventHandler(this.view_InvalidValueException);
        this.bPasteAbort = false;
        this.bPasteFirstError = true;
        this.gridView.BeginUpdate();
        // Pasting onto the new-item row means each line must first create a row.
        bool addNewRow = view.IsNewItemRow(focusedRowHandle);
        bool rowsAdded = false;
        string[] fields;
        for (string line = stringReader.ReadLine(); !string.IsNullOrEmpty(line); line = stringReader.ReadLine())
        {
          if (addNewRow)
          {
            view.AddNewRow();
            rowsAdded = true;
          }
          fields = line.Split('\t');
          for (int columnIndex = 0; columnIndex < pasteColumns.Length; ++columnIndex)
          {
            // Read-only columns are skipped, though their field still occupies its position in the
            // line.
            if (!pasteColumns[columnIndex].ReadOnly)
            {
              int fieldIndex = pasteColumns[columnIndex].VisibleIndex - startColumnVisibleIndex;
              if (fieldIndex < fields.Length)
              {
                try
                {
                  this.pasteRow = focusedRowHandle;
                  this.pasteColumn = pasteColumns[columnIndex];
                  string errorText = this.ValidateInternal(pasteColumns[columnIndex], focusedRowHandle, fields[fieldIndex]);
                  if (string.IsNullOrEmpty(errorText))
                    view.SetRowCellValue(focusedRowHandle, pasteColumns[columnIndex], fields[fieldIndex]);
                  else
                    this.HandleInvalidValueDuringPasting(fields[fieldIndex], errorText);
                }
                catch (System.Exception)
                {
                  // An exception from setting a cell abandons the paste and returns immediately,
                  // after clearing pastingOrDeleting and ending the update.
                  view.InvalidValueException -= new InvalidValueExceptionEventHandler(this.view_InvalidValueException);
                  this.pastingOrDeleting = false;
                  this.gridView.EndUpdate();
                  return;
                }
                if (this.bPasteAbort)
                  break;
              }
            }
          }
          if (this.bPasteAbort)
            break;
          // After each line focus moves down; if it did not move (last row) or landed on the
          // new-item row, the next line appends a new row. An invalid handle ends the paste.
          int previousRowHandle = focusedRowHandle;
          view.MoveNext();
          focusedRowHandle = view.FocusedRowHandle;
          addNewRow = previousRowHandle == focusedRowHandle || view.IsNewItemRow(focusedRowHandle);
          if (focusedRowHandle == int.MinValue)
            break;
        }
        view.InvalidValueException -= new InvalidValueExceptionEventHandler(this.view_InvalidValueException);
        this.pasteColumn = null;
        // When rows were appended, focus steps back and forward once, moving the grid off the last
        // added row and back.
        if (rowsAdded)
        {
          view.MovePrev();
          view.MoveNext();
        }
        this.gridControl.RefreshDataSource();
        this.UpdateExternalButtons();
        this.FireChanged();
        this.pastingOrDeleting = false;
        this.gridView.EndUpdate();
      }

      /// <summary>
      /// Reports the rejected value through the paste dialog and tells the grid to take no further
      /// action, so the paste continues unless the user chose to abort.
      /// </summary>
      private void view_InvalidValueException(
        object sender,
        InvalidValueExceptionEventArgs e)
      {
        this.HandleInvalidValueDuringPasting(e.Value.ToString(), e.ErrorText);
        e.ExceptionMode = ExceptionMode.NoAction;
      }

      /// <summary>
      /// Only the first error of a paste shows a dialog, naming the column, the row (or the
      /// localized new-row text for negative handles), the value and the reason; answering Yes
      /// aborts the paste.
      /// </summary>
      private void HandleInvalidValueDuringPasting(
        object invalidValue,
        string errorText)
      {
        if (!this.bPasteFirstError)
          return;
        this.bPasteFirstError = false;
        if (this.pasteColumn == null)
          return;
        string rowText = this.pasteRow < 0 ? Resources.NewRow : this.pasteRow.ToString();
        // Ends the grid update around the dialog so the grid can repaint behind it, then restarts
        // it to keep BeginUpdate and EndUpdate balanced for Paste.
        this.gridView.EndUpdate();
        this.bPasteAbort = MessageBox.Show(this, string.Format(Resources.SignalGridPasteError, this.pasteColumn.Caption, rowText, invalidValue?.ToString() ?? "NULL", errorText), "", MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes;
        this.gridView.BeginUpdate();
      }

      /// <summary>
      /// Handles shortcuts only when no editor is open. Ctrl+C copies the selected rows; Ctrl+V, if
      /// the grid is editable and not read-only, pastes whole rows starting at the first visible
      /// column.
      /// </summary>
      private void viewPlaceholders_KeyDown(
        object sender,
        System.Windows.Forms.KeyEventArgs e)
      {
        if (!(sender is DevExpress.XtraGrid.Views.Grid.GridView grid) || !grid.IsDefaultState)
          return;
        if (e.KeyData == (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C))
        {
          this.Copy(true);
          e.Handled = true;
        }
        else
        {
          if (e.KeyData != (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V) || !grid.OptionsBehavior.Editable || grid.OptionsBehavior.ReadOnly)
            return;
          grid.FocusedColumn = grid.GetVisibleColumn(0);
          this.bPastedViaKeyboard = true;
          this.Paste(false);
          e.Handled = true;
        }
      }

      /// <summary>
      /// An editor shown right after a keyboard paste is discarded: pending row changes are
      /// cancelled and the editor closed. The flag is consumed so only that one editor is affected.
      /// </summary>
      private void viewPlaceholders_ShownEditor(
        object sender,
        System.EventArgs e)
      {
        if (!this.bPastedViaKeyboard)
          return;
        this.bPastedViaKeyboard = false;
        this.gridView.CancelUpdateCurrentRow();
        this.gridView.CloseEditor();
      }

      /// <summary>
      /// The unit cell is hidden only when placeholder types are supported and the row's type is
      /// Boolean or String; all other rows and non-data rows show it.
      /// </summary>
      private bool DisplayUnitColumnForRow(int rowHandle)
      {
        if (this.SupportPlaceholderTypes && this.gridView.GetRow(rowHandle) is PlaceholderDefinitionViewObject row)
        {
          switch (row.PlaceholderType)
          {
            case PlaceholderValueType.Boolean:
            case PlaceholderValueType.String:
              return false;
          }
        }
        return true;
      }

      /// <summary>
      /// Stops editing of unit cells that GridView_CustomDrawCell paints blank.
      /// </summary>
      private void GridView_ShowingEditor(object sender, CancelEventArgs e)
      {
        if (this.gridView.FocusedColumn != this.colUnit || this.DisplayUnitColumnForRow(this.gridView.FocusedRowHandle))
          return;
        e.Cancel = true;
      }

      /// <summary>
      /// Adds move, delete, find-and-replace, copy and paste items to the grid menu. A click
      /// outside any row gets a fresh menu whose row-specific items are disabled; find-and-replace
      /// is always enabled.
      /// </summary>
      private void viewPlaceholders_PopupMenuShowing(
        object sender,
        PopupMenuShowingEventArgs e)
      {
        bool isRowMenu = e.MenuType == GridMenuType.Row;
        if (e.MenuType == GridMenuType.User)
          e.Menu = new GridViewMenu(this.gridView);
        DevExpress.Utils.Menu.DXMenuItem moveUpItem = new DevExpress.Utils.Menu.DXMenuItem(Resources.MoveUp, new System.EventHandler(this.OnMovePlaceholdersUp), Images.ArrowUp(16));
        e.Menu.Items.Add(moveUpItem);
        moveUpItem.Enabled = this.CanMoveCurrentPlaceholders(false) & isRowMenu;
        DevExpress.Utils.Menu.DXMenuItem moveDownItem = new DevExpress.Utils.Menu.DXMenuItem(Resources.MoveDown, new System.EventHandler(this.OnMovePlaceholdersDown), Images.ArrowDown(16));
        e.Menu.Items.Add(moveDownItem);
        moveDownItem.Enabled = this.CanMoveCurrentPlaceholders(true) & isRowMenu;
        DevExpress.Utils.Menu.DXMenuItem deleteItem = new DevExpress.Utils.Menu.DXMenuItem(Resources.Delete, new System.EventHandler(this.OnDeletePlaceholders), Images.Delete(16));
        e.Menu.Items.Add(deleteItem);
        deleteItem.Enabled = this.CanDeleteCurrentPlaceholders() & isRowMenu;
        System.Drawing.Image replaceImage = Resources.replace16;
        System.Drawing.Image copyImage = Images.Copy(16);
        System.Drawing.Image pasteImage = Images.Paste(16);
        DevExpress.Utils.Menu.DXMenuItem replaceItem = new DevExpress.Utils.Menu.DXMenuItem(Resources.GridFindReplace, new System.EventHandler(this.ReplacePopupHandler), replaceImage);
        replaceItem.BeginGroup = true;
        e.Menu.Items.Add(replaceItem);
        DevExpress.Utils.Menu.DXMenuItem copyItem = new DevExpress.Utils.Menu.DXMenuItem("&" + Resources.CopyPlaceholders, new System.EventHandler(this.OnCopyRows), copyImage);
        e.Menu.Items.Add(copyItem);
        copyItem.Enabled = isRowMenu && this.CanCopy(false);
        DevExpress.Utils.Menu.DXMenuItem pasteItem = new DevExpress.Utils.Menu.DXMenuItem("&" + Resources.Paste, new System.EventHandler(this.OnPasteRows), pasteImage);
        e.Menu.Items.Add(pasteItem);
        pasteItem.Enabled = isRowMenu && this.CanPaste();
      }

      private void OnCopyRows(object sender, System.EventArgs e)
      {
        this.Copy(true);
      }

      private void OnPasteRows(object sender, System.EventArgs e)
      {
        this.Paste(false);
      }

      /// <summary>
      /// Opens the find-and-replace form as an owned, non-modal form, validating replacements with
      /// ValidateInternal, centred on the parent form: a parent at (100, 100) sized 800 by 600
      /// places a 300 by 200 form at (350, 300). Needs a parent form.
      /// </summary>
      private void ReplacePopupHandler(object sender, System.EventArgs e)
      {
        this.replaceForm = new ReplaceForm(this.gridView, new ReplaceForm.CellValueValidator(this.ValidateInternal));
        this.replaceForm.FormClosing += new FormClosingEventHandler(this.OnReplaceFormClose);
        this.ParentForm.AddOwnedForm(this.replaceForm);
        System.Drawing.Point location = this.ParentForm.Location;
        System.Drawing.Size size = this.ParentForm.Size;
        this.replaceForm.Location = new System.Drawing.Point(location.X + size.Width / 2 - this.replaceForm.Width / 2, location.Y + size.Height / 2 - this.replaceForm.Height / 2);
        this.replaceForm.Show();
      }

      /// <summary>
      /// Detaches from whichever replace form is closing, clears the reference only if it is the
      /// current one, and returns activation to the parent form.
      /// </summary>
      private void OnReplaceFormClose(object sender, CancelEventArgs e)
      {
        Form closingForm = (Form) sender;
        this.ParentForm.RemoveOwnedForm(closingForm);
        closingForm.FormClosing -= new FormClosingEventHandler(this.OnReplaceFormClose);
        if (this.replaceForm == closingForm)
          this.replaceForm = null;
        this.ParentForm.Activate();
      }

      /// <summary>
      /// Pushes move-up, move-down and delete availability to the table control when one was
      /// supplied.
      /// </summary>
      private void UpdateExternalButtons()
      {
        if (this.editableTableControl == null)
          return;
        this.editableTableControl.UpdateButtons(this.CanMoveCurrentPlaceholders(false), this.CanMoveCurrentPlaceholders(true), this.CanDeleteCurrentPlaceholders(), false);
      }

      /// <summary>
      /// Forces the unit column visible when the type column is hidden; when types are supported
      /// the unit column is left as it is.
      /// </summary>
      public void UpdateUnitColumnVisibility()
      {
        if (this.SupportPlaceholderTypes)
          return;
        this.colUnit.Visible = true;
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing && this.components != null)
          this.components.Dispose();
        base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the grid with five columns bound to the view object's Name, DefaultValue,
      /// PlaceholderTypeString, Unit and Comment properties. Sorting, filtering, grouping and
      /// column moving are disabled, which keeps row handles aligned with list positions for the
      /// move and delete code; multi-select is on, and both combos reject typed text.
      /// CustomRowCellEdit and ValidatingEditor are wired here rather than in the constructor.
      /// </summary>
      private void InitializeComponent()
      {
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (InspectraPlaceholderControl));
        this.gridControl = new GridControl2();
        this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colName = new GridColumn();
        this.repositoryItemTextEdit1 = new RepositoryItemTextEdit();
        this.colDefaultValue = new GridColumn();
        this.colType = new GridColumn();
        this.repositoryItemComboBox1 = new RepositoryItemComboBox();
        this.colComment = new GridColumn();
        this.repositoryItemComboBox2 = new RepositoryItemComboBox();
        this.repositoryItemSpinEdit1 = new RepositoryItemSpinEdit();
        this.colUnit = new GridColumn();
        ((System.ComponentModel.ISupportInitialize) this.gridControl).BeginInit();
        ((System.ComponentModel.ISupportInitialize) this.gridView).BeginInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemTextEdit1).BeginInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemComboBox1).BeginInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemComboBox2).BeginInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemSpinEdit1).BeginInit();
        this.SuspendLayout();
        componentResourceManager.ApplyResources((object) this.gridControl, "gridControl");
        GridLevelNode gridLevelNode = new GridLevelNode();
        gridLevelNode.RelationName = "Level1";
        ((GridLevelNode) this.gridControl.LevelTree).Nodes.AddRange(new GridLevelNode[1]
        {
          gridLevelNode
        });
        this.gridControl.MainView = (DevExpress.XtraGrid.Views.Base.BaseView) this.gridView;
        this.gridControl.Name = "gridControl";
        (this.gridControl.RepositoryItems).AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[4]
        {
          (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemTextEdit1,
          (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemComboBox1,
          (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemComboBox2,
          (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemSpinEdit1
        });
        this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[1]
        {
          (DevExpress.XtraGrid.Views.Base.BaseView) this.gridView
        });
        this.gridView.Appearance.Row.BackColor = (System.Drawing.Color) componentResourceManager.GetObject("gridView.Appearance.Row.BackColor");
        this.gridView.Appearance.Row.Options.UseBackColor = true;
        this.gridView.Appearance.Row.Options.UseTextOptions = true;
        this.gridView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        (this.gridView.Columns).AddRange(new DevExpress.XtraGrid.Columns.GridColumn[5]
        {
          (DevExpress.XtraGrid.Columns.GridColumn) this.colName,
          (DevExpress.XtraGrid.Columns.GridColumn) this.colDefaultValue,
          (DevExpress.XtraGrid.Columns.GridColumn) this.colType,
          (DevExpress.XtraGrid.Columns.GridColumn) this.colUnit,
          (DevExpress.XtraGrid.Columns.GridColumn) this.colComment
        });
        this.gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
        this.gridView.GridControl = this.gridControl;
        this.gridView.HorzScrollVisibility = ScrollVisibility.Never;
        this.gridView.IndicatorWidth = 24;
        this.gridView.Name = "gridView";
        this.gridView.OptionsBehavior.AutoPopulateColumns = false;
        this.gridView.OptionsBehavior.AutoSelectAllInEditor = false;
        this.gridView.OptionsBehavior.AutoUpdateTotalSummary = false;
        this.gridView.OptionsBehavior.KeepGroupExpandedOnSorting = false;
        this.gridView.OptionsCustomization.AllowColumnMoving = false;
        this.gridView.OptionsCustomization.AllowFilter = false;
        this.gridView.OptionsCustomization.AllowGroup = false;
        this.gridView.OptionsCustomization.AllowSort = false;
        this.gridView.OptionsDetail.AllowZoomDetail = false;
        this.gridView.OptionsDetail.EnableMasterViewMode = false;
        this.gridView.OptionsMenu.EnableColumnMenu = false;
        this.gridView.OptionsMenu.EnableFooterMenu = false;
        this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
        this.gridView.OptionsNavigation.EnterMoveNextColumn = true;
        this.gridView.OptionsPrint.AutoWidth = false;
        this.gridView.OptionsPrint.ExpandAllGroups = false;
        this.gridView.OptionsPrint.PrintFooter = false;
        this.gridView.OptionsPrint.PrintGroupFooter = false;
        this.gridView.OptionsPrint.PrintHeader = false;
        this.gridView.OptionsPrint.PrintHorzLines = false;
        this.gridView.OptionsPrint.PrintVertLines = false;
        this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
        this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
        this.gridView.OptionsSelection.MultiSelect = true;
        this.gridView.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
        this.gridView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
        this.gridView.OptionsView.ShowDetailButtons = false;
        this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
        this.gridView.OptionsView.ShowGroupPanel = false;
        this.gridView.ScrollStyle = ScrollStyleFlags.LiveVertScroll;
        this.gridView.CustomRowCellEdit += new CustomRowCellEditEventHandler(this.gridView_CustomRowCellEdit);
        this.gridView.ValidatingEditor += new BaseContainerValidateEditorEventHandler(this.gridView_ValidatingEditor);
        this.colName.AppearanceCell.Options.UseTextOptions = true;
        this.colName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        componentResourceManager.ApplyResources((object) this.colName, "colName");
        this.colName.ColumnEdit = (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemTextEdit1;
        this.colName.FieldName = "Name";
        this.colName.Name = "colName";
        this.repositoryItemTextEdit1.Appearance.Options.UseTextOptions = true;
        this.repositoryItemTextEdit1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        componentResourceManager.ApplyResources((object) this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
        this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
        this.colDefaultValue.AppearanceCell.Options.UseTextOptions = true;
        this.colDefaultValue.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        componentResourceManager.ApplyResources((object) this.colDefaultValue, "colDefaultValue");
        this.colDefaultValue.ColumnEdit = (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemTextEdit1;
        this.colDefaultValue.FieldName = "DefaultValue";
        this.colDefaultValue.Name = "colDefaultValue";
        this.colType.AppearanceCell.Options.UseTextOptions = true;
        this.colType.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
        componentResourceManager.ApplyResources((object) this.colType, "colType");
        this.colType.ColumnEdit = (DevExpress.XtraEditors.Repository.RepositoryItem) this.repositoryItemComboBox1;
        this.colType.FieldName = "PlaceholderTypeString";
        this.colType.Name = "colType";
        componentResourceManager.ApplyResources((object) this.repositoryItemComboBox1, "repositoryItemComboBox1");
        this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
        {
          new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines) componentResourceManager.GetObject("repositoryItemComboBox1.Buttons"))
        });
        this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
        this.repositoryItemComboBox1.TextEditStyle = TextEditStyles.DisableTextEditor;
        componentResourceManager.ApplyResources((object) this.colComment, "colComment");
        this.colComment.FieldName = "Comment";
        this.colComment.Name = "colComment";
        componentResourceManager.ApplyResources((object) this.repositoryItemComboBox2, "repositoryItemComboBox2");
        this.repositoryItemComboBox2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
        {
          new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines) componentResourceManager.GetObject("repositoryItemComboBox2.Buttons"))
        });
        this.repositoryItemComboBox2.Name = "repositoryItemComboBox2";
        this.repositoryItemComboBox2.TextEditStyle = TextEditStyles.DisableTextEditor;
        componentResourceManager.ApplyResources((object) this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
        this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
        {
          new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines) componentResourceManager.GetObject("repositoryItemSpinEdit1.Buttons"))
        });
        this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
        componentResourceManager.ApplyResources((object) this.colUnit, "colUnit");
        this.colUnit.FieldName = "Unit";
        this.colUnit.Name = "colUnit";
        componentResourceManager.ApplyResources((object) this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add((System.Windows.Forms.Control) this.gridControl);
        this.Name = nameof (InspectraPlaceholderControl);
        ((System.ComponentModel.ISupportInitialize) this.gridControl).EndInit();
        ((System.ComponentModel.ISupportInitialize) this.gridView).EndInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemTextEdit1).EndInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemComboBox1).EndInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemComboBox2).EndInit();
        ((System.ComponentModel.ISupportInitialize) this.repositoryItemSpinEdit1).EndInit();
        this.ResumeLayout(false);
      }

      /// <summary>
      /// Parameterless delegate used to post UpdateExternalButtons through BeginInvoke.
      /// </summary>
      private delegate void InvokeDelegate();
    }
}
