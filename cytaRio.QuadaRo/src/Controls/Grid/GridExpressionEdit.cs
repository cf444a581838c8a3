using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using cytaRio.QuadaRo.Common.Controls;
using cytaRio.QuadaRo.Properties;
using qualelia;
using qualelia.Expressions;

namespace cytaRio.QuadaRo.Controls.Grid
{
    /// <summary>
    /// PopupContainerEdit with ExpressionEdit capability used as editor for ExpressionEdit RepositoryItem
    /// </summary>
    public class GridExpressionEdit : PopupContainerEdit, IControlWithHideSupport
    {
        private bool bCompileNeeded;
        private int tempSelectionStart;
        private int tempSelectionLength;
        private bool useTempSelectionParams;

        /// <summary>
        /// The static constructor runs once per type, before the first instance is created or any
        /// static member is used, so the editor type is registered before any instance exists.
        /// </summary>
        static GridExpressionEdit()
        {
            RepositoryItemExpressionEdit.RegisterExpressionEdit();
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public GridExpressionEdit()
        {
            // The repository item is told which editor is current only if the Tag already holds
            // one at construction time.
            var i = Tag as RepositoryItemExpressionEdit;
            if (i != null)
                i.CurrentEditor = this;
        }

        /// <summary>
        /// Returns the ExpressionEdit editor type name
        /// </summary>
        public override string EditorTypeName => "ExpressionEdit";

        /// <summary>
        /// Gets properties for the repository item which specifies appearance and behaivor settings for the ExpressionEdit item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemExpressionEdit Properties => base.Properties as RepositoryItemExpressionEdit;

        internal TextBox GetTextBox()
        {
            return MaskBox;
        }

        protected override PopupBaseForm CreatePopupForm()
        {
            return new PopupContainerFormWithLabel(this, string.Empty);
        }

        /// <summary>
        /// Replaces the default inner text box with one that selects a whole term on double-click.
        /// </summary>
        protected override TextBoxMaskBox CreateMaskBoxInstance()
        {
            return new ExpressionTextBox(this);
        }

        protected override void OnPopupShown()
        {
            base.OnPopupShown();
            var item = (RepositoryItemExpressionEdit)Tag;
            if (item == null)
                return;

            var popup = PopupForm as PopupContainerFormWithLabel;
            if (popup == null)
                return;

            // Only the signal id and signal name lists show the SwitchWithTAB label. Any other
            // list clears the label.
            var showType = item.CurrentIntellisenseType;
            if (showType == IntellisenseType.SignalIds || showType == IntellisenseType.SignalNames)
                popup.ChangeLabelText(Resources.SwitchWithTAB);
            else
                popup.ChangeLabelText(string.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The type support hint is only shown while this editor's form is the active form.
            // Otherwise a repaint behind another window would bring the hint up.
            if (CheckActiveFormForTypeSupport())
                ShowTypeSupport();
        }

        /// <summary>
        /// Sets the cursor at the end of the text
        /// </summary>
        protected void SetCursorToEnd()
        {
            // ExpressionInfo and plain string values both put the caret after the last character.
            // Any other value, including null, puts it at 0.
            SelectionLength = 0;
            var exprInfo = EditValue as ExpressionInfo;
            if (exprInfo != null)
                SelectionStart = exprInfo.Expression.Length;
            else if (EditValue is string s)
                SelectionStart = s.Length;
            else
                SelectionStart = 0;
        }

        protected ExpressionInputFilter Inputfilter
        {
            get
            {
                var item = Tag as RepositoryItemExpressionEdit;
                if (item != null)
                    return item.InputFilter;
                return null;
            }
        }

        public override object EditValue
        {
            get
            {
                return base.EditValue;
            }
            set
            {
                // SuppressValueChanging is raised only for the base assignment. The hint is
                // refreshed while focused before the flag is cleared.
                var item = Tag as RepositoryItemExpressionEdit;
                if (item != null)
                    item.SuppressValueChanging = true;
                base.EditValue = value;
                if (item != null)
                {
                    if (Focused)
                        ShowTypeSupport();
                    item.SuppressValueChanging = false;
                }
            }
        }

        protected void Compile(ExpressionInfo info)
        {
            // The pending flag is cleared first, so a null info or a missing compiler still counts
            // as compiled.
            bCompileNeeded = false;

            if (info == null)
                return;

            var compiler = Properties.ExpressionCompiler;
            if (compiler != null)
            {
                // CompileAlways selects a full compile. Otherwise only the virtual signal compile
                // runs.
                if (Properties.CompileAlways)
                    compiler.CompileExpression(info, Properties.DigitalExpected, true);
                else
                    compiler.CompileVirtualSignal(info, Properties.DigitalExpected);
            }
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            // A compile runs here only when ParseEditorValue or the editor dialog marked the
            // expression as changed. The additional handler then receives the compiler, which may
            // be null.
            if (bCompileNeeded)
            {
                var info = EditValue as ExpressionInfo;
                Compile(info);
                var item = Properties;
                item?.AdditionalCompilationHandler?.Invoke(item.ExpressionCompiler);
            }
        }

        /// <summary>
        /// Implementation of Interface IControlWithHideSupport
        /// </summary>
        public void ShowTypeSupport()
        {
            var item = Tag as RepositoryItemExpressionEdit;
            item?.ShowTypeSupportTooltipHint();
        }

        /// <summary>
        /// Implementation of Interface IControlWithHideSupport
        /// </summary>
        public void HideTypeSupport()
        {
            HideTypeSupport(false);
        }

        /// <summary>
        /// Hides the type support popup. If onlyHideIfEditorScreenLocationMoved is true the popup will not be hidden if the expression edit
        /// location stays the same.
        /// </summary>
        protected void HideTypeSupport(bool onlyHideIfEditorScreenLocationMoved)
        {
            var item = Tag as RepositoryItemExpressionEdit;
            item?.HideTypeSupportTooltipHint(onlyHideIfEditorScreenLocationMoved);
        }

        /// <summary>
        /// Implementation of Interface IControlWithHideSupport: returns the cell bounds of the active editor
        /// </summary>
        public Rectangle GetCellBoundsForTypeSupport()
        {
            // Inside a grid the hint is placed over the focused cell. Otherwise it uses the
            // editor's own bounds in screen coordinates, or Empty when there is no parent.
            if (Parent is GridControl gridControl)
            {
                var gv = gridControl.GetViewAt(Bounds.Location) as DevExpress.XtraGrid.Views.Grid.GridView;
                if (gv != null && gv.ActiveEditor == this)
                {
                    var gci = ((GridViewInfo)gv.GetViewInfo()).GetGridCellInfo(gv.FocusedRowHandle, gv.FocusedColumn);
                    if (gci != null)
                        return gridControl.RectangleToScreen(gci.Bounds);
                }
            }
            return Parent == null ? Rectangle.Empty : Parent.RectangleToScreen(Bounds);
        }

        /// <summary>
        /// Implementation of Interface IControlWithHideSupport
        /// </summary>
        public void HidePopupHint()
        {
            var item = Tag as RepositoryItemExpressionEdit;
            item?.HidePopup();
        }

        protected override void OnLeave(EventArgs e)
        {
            // we have to remember the selection state when leaving the cell editor.
            tempSelectionStart = SelectionStart;
            tempSelectionLength = SelectionLength;
            // The flag makes OnGotFocus restore this selection once.
            useTempSelectionParams = true;
            base.OnLeave(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            HideTypeSupport();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // The selection is read before the base call, which may change it, so it can be put
            // back afterwards.
            var oldSelectionLength = SelectionLength;
            var oldSelectionStart = SelectionStart;
            base.OnGotFocus(e);

            // we have to restore the selection state when going back into the cell editor.
            if (useTempSelectionParams)
            {
                useTempSelectionParams = false;
                SelectionStart = tempSelectionStart;
                SelectionLength = tempSelectionLength;
            }
            else
            {
                SelectionStart = oldSelectionStart;
                SelectionLength = oldSelectionLength;
            }
            ShowTypeSupport();
        }

        protected override void OnMaskBox_ValueChanged(object sender, EventArgs e)
        {
            base.OnMaskBox_ValueChanged(sender, e);
            // A value change drops the selection saved on leave, because its positions may no
            // longer fit the new text.
            useTempSelectionParams = false;
        }

        /// <summary>
        /// Event handler in case of button clicked.
        /// </summary>
        /// <param name="buttonInfo"></param>
        protected override void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            base.OnClickButton(buttonInfo);

            //Clicks on the first button are not handled here if the user specified a custom editor
            if (buttonInfo.Button.Index == 0 && Properties.ShowCustomEditor)
                return;

            //make sure edit value is in sync
            ParseEditorValue();

            var item = Tag as RepositoryItemExpressionEdit;
            if (item == null)
                return;

            // Index 0 opens the expression editor dialog. The filter setting is saved first
            // because the dialog may change it, and filter functions are rebuilt only if it did.
            if (buttonInfo.Button.Index == 0)
            {
                //normal button was clicked
                var saveSetting = item.DisableFilterFunctions;
                var info = EditValue as ExpressionInfo;
                using (var frm = new ExpressionEditorForm(item.InputFilter, FindForm() as IEditPreprocessors, item.FilterFunctions, item.AllowDisablingFilterFunctions)
                {
                    Config = item.Config,
                    Expression = info != null ? info.Expression : "",
                    Placeholders = item.Placeholders
                })
                {
                    if (frm.ShowDialog(this) == DialogResult.OK)
                    {
                        // With no existing ExpressionInfo, an empty result leaves the value as it
                        // was.
                        if (info != null)
                            info.Expression = frm.Expression;
                        else if (frm.Expression.Length == 0)
                            return;

                        Text = frm.Expression;               //this call update the textbox and parses the new value
                        
                        // The compile is deferred to OnValidated.
                        bCompileNeeded = true;
                    }
                }

                //if setting changed apply filter functions
                if (item.DisableFilterFunctions != saveSetting)
                    item.UpdateFilterFunctions();
            }
            else if (buttonInfo.Button.Index == 1)
            {
                //diagnose button
                ExpressionInfo info = EditValue as ExpressionInfo;
                if (info != null)
                {
                    // A pending compile runs first so the report matches the current text.
                    if (bCompileNeeded)
                        Compile(info);

                    using (var frm = new DiagnoseForm(info.CompiledExpression, info.CompileError))
                    {
                        frm.GoToSignalHandler = id => item.GoToSignalHandler?.Invoke(id) ?? false;
                        frm.ShowDialog(this);
                    }
                }
            }
            // After either dialog closes, the caret moves to the end of the text.
            SetCursorToEnd();
        }

        protected override void ParseEditorValue()
        {
            //check if value has really changed
            if (OldEditValue == EditValue)
                return;

            // Typed text comes back as a string. It is written into the previous ExpressionInfo,
            // or into a new one when there was none, and a compile is flagged only if the text
            // differs. A value that is not a string is left as it is.
            ExpressionInfo exi;
            if (OldEditValue == null)
            {
                exi = new ExpressionInfo(null, "");
            }
            else
            {
                exi = OldEditValue as ExpressionInfo;
            }

            if (exi == null)
                return;

            //update expression value and replace in edit value
            var newValue = EditValue as string;

            if (newValue == null)
                return;

            if (exi.Expression != newValue)
            {
                exi.Expression = newValue;
                bCompileNeeded = true;
            }

            EditValue = exi;

        }

        /// <summary>
        /// Checks if the active form is the form this editor is controlled by. If not the type support will not be shown.
        /// </summary>
        public bool CheckActiveFormForTypeSupport()
        {
            // A control that is not on any form counts as being on the active form.
            var form = FindForm();
            if (form == null)
                return true;

            if (form != Form.ActiveForm)
                return false;

            return true;
        }
    }
}
