/*
 * Settings page that edits the table's font, colors, selected-row display style and an ordered
 * list of color rules. LoadProperties copies settings into the editors and binds the rule grid
 * directly to settings.ColorRules. Add, remove, edit and move therefore change the settings list
 * at once, while the simple values only go back in SaveProperties. With showDefaults the rule
 * group is hidden and saving also writes the settings to the registry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.HD.Client.Forms.Reader;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;

namespace qualelia.View.TimePeriodsTable.Dialogs;

internal partial class VisualsSettingsControl : UserControl, IViewPropertyControl
{
  private readonly bool showDefaults;
  private readonly IHdReaderWF hdReader;
  private readonly TimePeriodsTableSettings settings;
  private readonly GenericValueEditor edFont;
  private readonly LocalizableCombobox cbSelectedRowDisplayStyle;

  public VisualsSettingsControl(TimePeriodsTableSettings settings, IHdReaderWF hdReader, bool showDefaults)
  {
    this.settings = settings;
    this.hdReader = hdReader;
    this.showDefaults = showDefaults;
    this.InitializeComponent();
    this.InitializeControlIcons();

    // The designer only places a placeholder combobox; the returned control is the one that
    // LoadProperties and SaveProperties use.
    this.cbSelectedRowDisplayStyle = LocalizableCombobox.ReplaceControlWithLocalizableCombobox(this.cbSelectedRowDisplayStyleDummy, typeof(GridSelectedRowDisplayStyle));

    // The font editor takes the text box's bounds, anchor and parent, and the text box is then
    // detached, so the editor fills its slot.
    this.edFont = new GenericValueEditor(typeof(Font));
    this.edFont.Bounds = this.tbFont.Bounds;
    this.edFont.Anchor = this.tbFont.Anchor;
    this.tbFont.Parent.Controls.Add(this.edFont);
    this.tbFont.Parent = null;

    // The minimum height is shrunk to end 3 pixels below the general group, which leaves no room
    // for the hidden rule group.
    if (showDefaults)
    {
      this.gbRowStyles.Visible = false;
      this.MinimumSize = new Size(this.MinimumSize.Width, this.gbGeneral.Location.Y + this.gbGeneral.Size.Height + 3);
    }

    AutoSelectionHelper.Register(this.Controls);
  }

  private void InitializeControlIcons()
  {
    this.btnAdd.Image = Icons.Gui.Standard.Images.Plus(16);
    this.btnRemove.Image = Icons.Gui.Standard.Images.Delete(16);
    this.btnDown.Image = Icons.Gui.Standard.Images.ArrowDown(16);
    this.btnUp.Image = Icons.Gui.Standard.Images.ArrowUp(16);
  }

  public void LoadProperties()
  {
    this.edFont.Value = this.settings.scaledFont.ActualFont;
    this.btnBackColor.SelectedColor = this.settings.BackColor;
    this.btnForeColor.SelectedColor = this.settings.ForeColor;
    this.btnGridColor.SelectedColor = this.settings.GridColor;
    this.cbSelectedRowDisplayStyle.SelectedItem = this.settings.SelectedRowDisplayStyle;
    // Binding the live list means rule edits bypass SaveProperties.
    this.gridControl.DataSource = this.settings.ColorRules;
  }

  public void SaveProperties()
  {
    this.settings.scaledFont.ActualFont = (Font)this.edFont.Value;
    this.settings.BackColor = this.btnBackColor.SelectedColor;
    this.settings.ForeColor = this.btnForeColor.SelectedColor;
    this.settings.GridColor = this.btnGridColor.SelectedColor;
    this.settings.SelectedRowDisplayStyle = (GridSelectedRowDisplayStyle)this.cbSelectedRowDisplayStyle.SelectedItem;

    // The registry is written only in defaults mode.
    if (this.showDefaults)
      this.settings.SaveToRegistry();
  }

  /// <summary>
  /// Nothing to undo here: the simple values only reach settings in SaveProperties.
  /// </summary>
  public void CancelProperties()
  {
  }

  public void CloseProperties()
  {
  }

  private void gridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
  {
    // Setting Handled suppresses the grid's own empty-grid drawing; the description is drawn in
    // gray, inset by 4 pixels on each side.
    e.Handled = true;
    using (Brush brush = new SolidBrush(SystemColors.GrayText))
    {
      e.Graphics.DrawString(Resources.TimePeriodStyleDescription, e.Appearance.Font, brush, Rectangle.Inflate(e.Bounds, -4, -4));
    }
  }

  private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
  {
    // With 3 rows and focus on handle 2, Up and Remove are enabled and Down is disabled.
    bool hasRows = this.gridView.RowCount > 0;
    this.btnUp.Enabled = hasRows && e.FocusedRowHandle > 0;
    this.btnRemove.Enabled = hasRows && e.FocusedRowHandle >= 0;
    this.btnDown.Enabled = hasRows && e.FocusedRowHandle < this.gridView.RowCount - 1;
  }

  private void btnAdd_Click(object sender, EventArgs e)
  {
    // The dialog opens with an empty name, no expressions and the Or option off; if it is
    // cancelled, nothing is added.
    using (var form = new FormRule(string.Empty, new List<RuleExpression>(), false, this.hdReader))
    {
      if (form.ShowDialog(this) != DialogResult.OK)
        return;

      // The new rule goes to the end of the list, with the window text color, the back color
      // currently shown on the button (possibly unsaved), regular font style and StyleModes.All.
      this.settings.ColorRules.Add(new ColorRule(
        form.GetName(),
        form.GetExpressions(),
        form.OrOperator(),
        new ColorStyle(SystemColors.WindowText, this.btnBackColor.SelectedColor, FontStyle.Regular),
        StyleModes.All));
      // List<T> raises no change notifications, so the grid must be refreshed by hand.
      this.gridView.RefreshData();
    }
  }

  private void btnRemove_Click(object sender, EventArgs e)
  {
    if (this.gridView.FocusedRowHandle < 0)
      return;

    // The row handle is converted to a position in ColorRules before removal.
    int index = this.gridView.GetDataSourceRowIndex(this.gridView.FocusedRowHandle);
    this.settings.ColorRules.RemoveAt(index);
    this.gridView.RefreshData();
  }

  private void buttonEdit_ButtonPressed(object sender, ButtonPressedEventArgs e)
  {
    if (this.gridView.FocusedRowHandle < 0)
      return;

    // The dialog's results are written into the existing rule object, not into a replacement.
    int index = this.gridView.GetDataSourceRowIndex(this.gridView.FocusedRowHandle);
    ColorRule rule = this.settings.ColorRules[index];
    using (var form = new FormRule(rule.DisplayName, rule.Expressions, rule.Or, this.hdReader))
    {
      if (form.ShowDialog(this) == DialogResult.OK)
      {
        rule.Name = form.GetName();
        rule.Expressions = form.GetExpressions();
        rule.Or = form.OrOperator();
        this.gridView.RefreshData();
      }
    }
  }

  private void buttonEdit_DoubleClick(object sender, EventArgs e)
  {
    // Hit-tests the cursor position; the editor opens only over a data row in the rule column. The
    // null event args are never read.
    GridHitInfo hitInfo = this.gridView.CalcHitInfo(this.gridControl.PointToClient(Cursor.Position));
    if (hitInfo.RowHandle >= 0 && hitInfo.Column == this.colRule)
      this.buttonEdit_ButtonPressed(this.gridView, null);
  }

  private void btnUp_Click(object sender, EventArgs e)
  {
    // Swaps the rule with the previous entry and moves the focus with it. For example, with focus
    // on 2, rules[1] and rules[2] swap and the focus becomes 1.
    if (this.gridView.FocusedRowHandle > 0 && this.gridView.FocusedRowHandle < this.gridView.RowCount)
    {
      List<ColorRule> rules = this.settings.ColorRules;
      int index = this.gridView.GetDataSourceRowIndex(this.gridView.FocusedRowHandle);
      if (index <= 0)
        return;

      ColorRule previous = rules[index - 1];
      rules[index - 1] = rules[index];
      rules[index] = previous;
      this.gridView.FocusedRowHandle = this.gridView.FocusedRowHandle - 1;
      this.gridView.RefreshData();
    }
  }

  private void btnDown_Click(object sender, EventArgs e)
  {
    // Mirrors btnUp_Click: a next row must exist, and the index check guards the end of the list.
    if (this.gridView.FocusedRowHandle >= 0 && this.gridView.FocusedRowHandle < this.gridView.RowCount - 1)
    {
      List<ColorRule> rules = this.settings.ColorRules;
      int index = this.gridView.GetDataSourceRowIndex(this.gridView.FocusedRowHandle);
      if (index >= rules.Count - 1)
        return;

      ColorRule next = rules[index + 1];
      rules[index + 1] = rules[index];
      rules[index] = next;
      this.gridView.FocusedRowHandle = this.gridView.FocusedRowHandle + 1;
      this.gridView.RefreshData();
    }
  }
}
