/*
 * Implements the variable editor used in grid cells. A variable is a constant number, unassigned,
 * a placeholder or a channel. VariableGridEdit creates a VariablePopup only when the popup opens
 * and disposes it on each close. The popup borrows the repository item's shared signal tree,
 * selects the node that matches the current value, and builds a new Variable from the first node
 * the user selects, then closes. The EditValue setter clamps constants to the limits and allows
 * typing only for constants. ParseEditorValue turns typed text into a constant Variable, and
 * VariableGridEditPainter draws an icon and caption for each variable type.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.HelperForms;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Editors;

using qualelia;
using qualelia.Icons.Gui.Standard;
using qualelia.Icons.Gui.All;
using qualelia.IoConfiguration;
using qualelia.Utility.CommonControls;

using cytaRio.QuadaRo.Controls.Tree;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Controls.Grid
{
    /// <summary>
    /// Sizeable popup form that hosts the repository item's signal tree and reports the chosen
    /// Variable through ResultValue.
    /// </summary>
    internal class VariablePopup : PopupBaseSizeableForm
    {
        private readonly bool usePopupFormWidth;
        private readonly RepositoryItemVariableGridEdit repositoryItem;
        private object resultValue;
        /// <summary>
        /// Empty until the form is first resized; after that it holds the client size so later size
        /// calculations keep it.
        /// </summary>
        private Size resizedSize = new Size();

        public VariablePopup(VariableGridEdit e) : base(e)
        {
            repositoryItem = (RepositoryItemVariableGridEdit)e.Properties;
            this.Tree = repositoryItem.SignalTree;
            // The tree belongs to the repository item and is shared across popups; Dispose removes
            // it from Controls again so it outlives this form.
            this.Controls.Add(this.Tree);
            this.Font = SystemFonts.DefaultFont;
            usePopupFormWidth = repositoryItem.UsePopupFormWidth;
        }

        /// <summary>
        /// Starts as the current edit value in OnBeforeShowPopup, so closing without a new
        /// selection returns the original variable.
        /// </summary>
        public override object ResultValue
        {
            get
            {
                return resultValue;
            }
        }

        private RepositoryItemVariableGridEdit VariableProperties
        {
            get
            {
                return (RepositoryItemVariableGridEdit)this.Properties;
            }
        }

        public CSignalTreeEx Tree { get; }

        protected override void OnBeforeShowPopup()
        {
            if (this.Tree != null)
            {
                this.Tree.Location = Point.Empty;
                this.Tree.Dock = DockStyle.None;
                UpdateTreeBounds();

                var variable = this.OwnerEdit.EditValue as Variable;
                // A null value and a constant both preselect the static node, so a new cell opens
                // on the constant choice.
                if (variable == null || variable.Type == VariableType.Constant)
                {
                    var node = this.Tree.GetSignalNode(SpecialSignalValues.StaticValueId);
                    node?.Select();
                }
                else if (variable.Type == VariableType.Unassigned)
                {
                    var node = this.Tree.GetSignalNode(SpecialSignalValues.UnassignedId);
                    node?.Select();
                }
                else if (variable.Type == VariableType.Placeholder)
                {
                    var node = this.Tree.GetSignalNode(SpecialSignalValues.PlaceholderValueId);
                    node?.Select();
                }
                else
                {
                    var node = this.Tree.GetSignalNode(variable.ChannelId);
                    node?.Select();
                }

                resultValue = variable;
                // The handler is attached only after the starting node is selected, so that
                // programmatic selection does not close the popup at once.
                this.Tree.Tree.AfterSelect += Tree_AfterSelect;
            }
            base.OnBeforeShowPopup();
        }

        /// <summary>
        /// Each result starts from a clone of the current value, or from a new Variable when the
        /// value is null, so fields other than the type and channel carry over. Only the first
        /// selected signal counts; with nothing selected the popup stays open.
        /// </summary>
        private void Tree_AfterSelect(Crownwood.DotNetMagic.Controls.TreeControl tc, Crownwood.DotNetMagic.Controls.NodeEventArgs e)
        {
            if (this.Tree == null) return;
            var orgVariable = this.OwnerEdit.EditValue as Variable;
            if (orgVariable == null) orgVariable = new Variable();

            var selected = this.Tree.GetSelectedSignals();
            if (selected == null || selected.Length < 1) return;
            var id = selected[0].Id;

            Variable newVar;
            if (id == VariableProperties.StaticId) //constant
            {
                newVar = orgVariable.Clone();
                newVar.Type = VariableType.Constant;
                // The constant keeps the number it had before, so switching back to constant does
                // not reset it.
                newVar.ConstantValue = orgVariable.ConstantValue;
            }
            else if (id == VariableProperties.UnassignedId) //unassigned
            {
                newVar = orgVariable.Clone();
                newVar.Type = VariableType.Unassigned;
            }
            else if (id == VariableProperties.PlaceholderId) //placeholder
            {
                newVar = orgVariable.Clone();
                newVar.Type = VariableType.Placeholder;
            }
            else
            {
                newVar = orgVariable.Clone();
                newVar.Type = VariableType.Channel;
                newVar.ChannelId = id;
            }
            
            resultValue = newVar;
            // A selection both sets the result and closes the popup, so one click commits.
            this.ClosePopup(PopupCloseMode.Normal);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.Tree != null)
            {
                // Detaching the handler and removing the tree before base disposal keeps the
                // shared tree from being disposed with this form, because a disposed control also
                // disposes its child controls.
                this.Tree.Tree.AfterSelect -= Tree_AfterSelect;
                this.Controls.Remove(this.Tree);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The width is PopupFormWidth only when UsePopupFormWidth is set and that width is
        /// positive; otherwise it is the edit's width. For example, with the flag set,
        /// PopupFormWidth 0 and an edit 120 wide, the width is 120. The height is 250. A size
        /// recorded by OnResize takes precedence over both.
        /// </summary>
        protected override Size CalcFormSizeCore()
        {
            var width = usePopupFormWidth ?
                (repositoryItem?.PopupFormWidth > 0 ? repositoryItem.PopupFormWidth : OwnerEdit.Width) : OwnerEdit.Width;

            if (resizedSize != Size.Empty)
            {
                return this.resizedSize;
            }
            return CalcFormSize(new Size(width, 250));
        }

        /// <summary>
        /// Leaves a 25 pixel strip for the size grip. With the grip at the top, a 200 by 250 client
        /// area gives the tree Y 25 and height 225; with the grip at the bottom, the tree keeps Y 0
        /// and also gets height 225.
        /// </summary>
        private void UpdateTreeBounds()
        {
            if (this.Tree == null) return;
            this.Tree.Location = Point.Empty;
            this.Tree.Dock = DockStyle.None;
            var toContentRect = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);
            var gripPosition = ((SimplePopupBaseSizeableFormViewInfo)ViewInfo).GripObjectInfo.GripPosition;
            if (gripPosition == DevExpress.Utils.Drawing.SizeGripPosition.LeftTop || gripPosition == DevExpress.Utils.Drawing.SizeGripPosition.RightTop)
            {
                toContentRect.Y = toContentRect.Y + 25;
                toContentRect.Height = toContentRect.Height - 25;
            }
            else
            {
                toContentRect.Height = toContentRect.Height - 25;
            }

            this.Tree.Bounds = toContentRect;
        }

        /// <summary>
        /// Refits the tree to every new size and records the size for CalcFormSizeCore. A new popup
        /// is built on each opening, so a dragged size lasts only for that opening.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateTreeBounds();
            resizedSize = this.ClientSize;
        }
    }

    /// <summary>
    /// Popup editor whose value is a Variable; see the overview for how it works with the popup and
    /// the painter.
    /// </summary>
    public class VariableGridEdit : PopupBaseEdit
    {
        #region Fields

        private VariablePopup popup;

        #endregion

        /// <summary>
        /// Ensures the editor is registered even when this class is used before its repository
        /// item.
        /// </summary>
        static VariableGridEdit()
        {
            RepositoryItemVariableGridEdit.RegisterVariableEdit();
        }

        public VariableGridEdit() : base ()
        {
            this.popup = null;
        }

        #region Properties

        private RepositoryItemVariableGridEdit VariableProperties
        {
            get
            {
                return this.Properties as RepositoryItemVariableGridEdit;
            }
        }

        public override string EditorTypeName
        {
            get
            {
                return typeof(VariableGridEdit).Name;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reuses the current popup if there is one; after a close it is null again, so the next
        /// opening builds a fresh popup.
        /// </summary>
        protected override PopupBaseForm CreatePopupForm()
        {
            if (popup == null)
            {
                popup = new VariablePopup(this);
            }
            return popup;
        }

        /// <summary>
        /// The base close runs first, then the popup is disposed and dropped. Disposing removes the
        /// shared tree from the popup and detaches its handler.
        /// </summary>
        protected override void ClosePopup(PopupCloseMode closeMode)
        {
            base.ClosePopup(closeMode);
            if (popup != null)
            {
                popup.Dispose();
                popup = null;
            }
        }

        /// <summary>
        /// Gets or sets the object being edited in the editor.
        /// </summary>
        public override object EditValue
        {
            get
            {
                return base.EditValue;
            }
            // Clamping writes into the passed Variable itself. For example, with MinValue 0 and
            // MaxValue 10, a ConstantValue of 12.5 becomes 10. This happens for every variable
            // type. Constants get a typeable text box; all other types can change only through the
            // popup. Values that are not a Variable, such as typed strings, pass through unclamped
            // and leave the style as it was.
            set
            {
                var v = value as Variable;
                if (v != null)
                {
                    //clip value
                    v.ConstantValue = Math.Min(MaxValue, Math.Max(MinValue, v.ConstantValue));
                    value = v;
                }

                base.EditValue = value;
                this.UpdateDisplayText();
                if (v != null)
                {
                    if (v.Type == VariableType.Constant)
                    {
                        Properties.TextEditStyle = TextEditStyles.Standard;
                    }
                    else
                    {
                        Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                    }
                }
            }
        }

        public double MinValue
        {
            get
            {
                return VariableProperties.MinValue;
            }
            set
            {
                VariableProperties.MinValue = value;
                // Assigning the value to itself reruns the setter, so the current value is clamped
                // to the new limit.
                EditValue = EditValue; //force re-validate
            }
        }

        public double MaxValue
        {
            get
            {
                return VariableProperties.MaxValue;
            }
            set
            {
                VariableProperties.MaxValue = value;
                EditValue = EditValue; //force re-validate
            }
        }

        public Variable Variable
        {
            get { return EditValue as Variable; }
            set { EditValue = value; }
        }
        #endregion
        #region Event Handler Methods

        /// <summary>
        /// The numeric keypad's decimal key inserts the current culture's separator, so in a
        /// culture that uses a comma it types a comma.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Decimal)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                SelectedText = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Only a string edit value is parsed, using NumberStyles.Any and the current culture. Text
        /// that parses becomes a new constant Variable. If it does not parse and the previous value
        /// was a Variable, the result is a new default Variable. In the last branch the previous
        /// value is not a Variable, so the value becomes null.
        /// </summary>
        protected override void ParseEditorValue()
        {
            var s = EditValue as string;
            if (s != null)
            {
                double d;
                if (double.TryParse(s, NumberStyles.Any, NumberFormatInfo.CurrentInfo, out d))
                {
                    var v = new Variable();
                    v.ConstantValue = d;
                    v.Type = VariableType.Constant;
                    EditValue = v;
                    return;
                }
                else if (OldEditValue is Variable)
                {
                    EditValue = new Variable();
                    return;
                }
                else
                {
                    EditValue = OldEditValue as Variable;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// This painter draws an adapted caption
    /// </summary>
    internal class VariableGridEditPainter : DevExpress.XtraEditors.Drawing.ButtonEditPainter
    {
        public ISignalInfo SignalInfo { get; set; }

        /// <summary>
        /// Nothing is drawn for a value that is not a Variable, or for a type outside the four
        /// handled ones. Each special type uses a fixed caption and the static image list index set
        /// up by the repository item. A channel uses the painter's SignalInfo when one is set, and
        /// otherwise the id's text with no image.
        /// </summary>
        protected override void DrawText(ControlGraphicsInfoArgs info)
        {
            var edit = info.ViewInfo as PopupBaseEditViewInfo;
            var variable = edit?.EditValue as Variable;
            if (variable == null) return;

            string text;
            Image img;
            if (variable.Type == VariableType.Constant)
            {
                text = variable.ConstantValue.ToString(NumberFormatInfo.CurrentInfo);
                img = RepositoryItemVariableGridEdit.ImageList.Images[1];
            }
            else if (variable.Type == VariableType.Unassigned)
            {
                text = Resources.Unassigned;
                img = RepositoryItemVariableGridEdit.ImageList.Images[0];
            }
            else if (variable.Type == VariableType.Placeholder)
            {
                text = Resources.Placeholder;
                img = RepositoryItemVariableGridEdit.ImageList.Images[2];
            }
            else if (variable.Type == VariableType.Channel)
            {
                if (SignalInfo != null)
                {
                    text = SignalInfo.GetDisplayName(variable.ChannelId);
                    img = SignalInfo.GetImage(variable.ChannelId);
                }
                else
                {
                    text = variable.ChannelId.ToString();
                    img = null;
                }
            }
            else
            {
                return;
            }

            // Calculate the area for text
            var contentRect = edit.ContentRect;
            var imgLoc = edit.ContentRect.Location;

            var imgHeight = 0;
            var imgWidth = 0;
            if (img != null)
            {
                imgHeight = img.Height;
                imgWidth = img.Width;
            }

            // adding image
            imgLoc = new Point(imgLoc.X + 1, imgLoc.Y + (contentRect.Height - imgHeight) / 2);

            var tmp = contentRect.Right;
            contentRect.X = imgLoc.X + imgWidth + 4;
            contentRect.Width = tmp - contentRect.X;

            if (img != null)
            {
                info.Graphics.DrawImageUnscaled(img, imgLoc);
            }

            edit.PaintAppearance.DrawString(info.Cache, text, contentRect);
        }
    }
}
