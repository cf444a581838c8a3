/*
 * Provides a DevExpress combo editor for choosing how a channel is drawn. The edited value is a
 * SignalPropertiesTab.ChannelRefInfo, not the chosen style itself. Choosing a ChannelPaintStyle
 * through EditValue, SelectedItem, SelectedIndex or the view info writes the style into that
 * object's PaintStyle and keeps the object as the value. ShowPopup rebuilds the item list from the
 * channel's kind each time the popup opens. The popup handlers add a hover tooltip with each
 * style's description, and the painter draws a sample of the current style instead of text.
 */
namespace qualelia.View.GraphMan
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.Popup;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.ViewInfo;

    class PaintStyleComboEdit : ComboBoxEdit
    {
        /// <summary>
        /// Runs once before the first instance is created, so the repository item registration is
        /// in place before any editor of this type is built.
        /// </summary>
        static PaintStyleComboEdit()
        {
            RepositoryItemPaintStyleComboEdit.RegisterPaintStyleComboEdit();
        }

        public PaintStyleComboEdit()
        { }


        public override string EditorTypeName => "PaintStyleComboEdit";

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public new RepositoryItemPaintStyleComboEdit Properties
        {
            get { return base.Properties as RepositoryItemPaintStyleComboEdit; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                // A chosen style is not stored as the value: it is written into the current
                // ChannelRefInfo, and that object is passed on instead. If the current value is
                // not a ChannelRefInfo, info is null and null is passed on.
                if (value is ChannelPaintStyle style)
                {
                    SignalPropertiesTab.ChannelRefInfo info = base.EditValue as SignalPropertiesTab.ChannelRefInfo;
                    if (info != null)
                    {
                        info.PaintStyle = style;
                    }

                    value = info;
                }

                base.EditValue = value;
            }
        }

        public override object SelectedItem
        {
            get
            {
                SignalPropertiesTab.ChannelRefInfo info = base.EditValue as SignalPropertiesTab.ChannelRefInfo;
                // Returns the style boxed, or null when the value holds no ChannelRefInfo.
                return info?.PaintStyle;
            }
            set
            {
                // A null value, or no ChannelRefInfo behind the editor, leaves everything
                // unchanged. Otherwise the cast below throws for anything that is not a
                // ChannelPaintStyle.
                if (value == null)
                    return;

                SignalPropertiesTab.ChannelRefInfo info = base.EditValue as SignalPropertiesTab.ChannelRefInfo;
                if (info == null)
                    return;

                info.PaintStyle = (ChannelPaintStyle)value;
            }
        }

        public override int SelectedIndex
        {
            get
            {
                SignalPropertiesTab.ChannelRefInfo info = base.EditValue as SignalPropertiesTab.ChannelRefInfo;
                if (info != null)
                {
                    // Linear search for the item equal to the current style. For a digital channel
                    // drawn as Circle this returns 2; it returns -1 when there is no match or no
                    // ChannelRefInfo.
                    for (int i = 0; i < Properties.Items.Count; i++)
                    {
                        if ((ChannelPaintStyle)Properties.Items[i] == info.PaintStyle)
                        {
                            return i;
                        }
                    }
                }

                return -1;
            }
            set
            {
                if (value < 0 || value >= Properties.Items.Count)
                {
                    // An out-of-range index sets SelectedItem to null, which that setter ignores,
                    // so the style stays as it was.
                    SelectedItem = null;
                    return;
                }

                SelectedItem = (ChannelPaintStyle)Properties.Items[value];
            }
        }

        public override void ShowPopup()
        {
            // The list is rebuilt on each open because the allowed styles depend on the channel
            // kind. With no ChannelRefInfo the method returns before base.ShowPopup, so the list
            // stays empty and the base popup is not opened.
            Properties.Items.Clear();
            SignalPropertiesTab.ChannelRefInfo info = base.EditValue as SignalPropertiesTab.ChannelRefInfo;
            if (info == null)
            {
                return;
            }

            // Text and HdEvent channels get the four text styles, digital channels get lines plus
            // seven marker shapes, and all others get the four line and fill variants.
            if (info.IsText() || info.IsHdEvent())
            {
                Properties.Items.Add(ChannelPaintStyle.Text);
                Properties.Items.Add(ChannelPaintStyle.TextBold);
                Properties.Items.Add(ChannelPaintStyle.TextItalic);
                Properties.Items.Add(ChannelPaintStyle.TextBoldItalic);
            }
            else if (info.IsDigital())
            {
                Properties.Items.Add(ChannelPaintStyle.Line);
                Properties.Items.Add(ChannelPaintStyle.FilledLine);
                Properties.Items.Add(ChannelPaintStyle.Circle);
                Properties.Items.Add(ChannelPaintStyle.Square);
                Properties.Items.Add(ChannelPaintStyle.Diamond);
                Properties.Items.Add(ChannelPaintStyle.TriangleUp);
                Properties.Items.Add(ChannelPaintStyle.TriangleDown);
                Properties.Items.Add(ChannelPaintStyle.TriangleLeft);
                Properties.Items.Add(ChannelPaintStyle.TriangleRight);
            }
            else
            {
                Properties.Items.Add(ChannelPaintStyle.Line);
                Properties.Items.Add(ChannelPaintStyle.FilledLine);
                Properties.Items.Add(ChannelPaintStyle.FilledLineBottom);
                Properties.Items.Add(ChannelPaintStyle.FilledLineTop);
            }

            // One row per item so the list fits without scrolling, for example 9 rows for a
            // digital channel.
            Properties.DropDownRows = Properties.Items.Count;
            base.ShowPopup();
        }

        /// <summary>
        /// The tooltip exists only between OnPopupShown and OnPopupClosed; prevPos holds the anchor
        /// point where it was last shown.
        /// </summary>
        System.Windows.Forms.ToolTip tooltip;
        System.Drawing.Point prevPos;

        protected override void OnPopupShown()
        {
            base.OnPopupShown();
            // A fresh tooltip is created for each popup and disposed when the popup closes. The
            // MouseMove handler is removed first so it cannot reach the disposed tooltip.
            tooltip = new ToolTip();
            PopupForm.ListBox.MouseMove += ListBox_MouseMove;
        }

        protected override void OnPopupClosed(PopupCloseMode closeMode)
        {
            PopupForm.ListBox.MouseMove -= ListBox_MouseMove;
            tooltip.Dispose();
            base.OnPopupClosed(closeMode);
        }

        void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            var listBox = sender as PopupListBox;
            if (listBox is null)
            {
                return;
            }

            var parentForm = FindForm();
            if (parentForm == null)
            {
                return;
            }

            // IndexFromPoint returns a negative value when the pointer is not over an item. The
            // range check covers that case before the item is cast.
            int index = listBox.IndexFromPoint(e.Location);
            if (index >= 0 && index < Properties.Items.Count)
            {
                //would have been better to get the hint from the repository item; which could get it from the Gettext or something; but didn't find a way how to.
                string hint = ((ChannelPaintStyle)Properties.Items[index]).GetDescription();
                Rectangle itemBounds = listBox.GetItemRectangle(index);
                // The tip is anchored at the item's top-right corner. That point is converted to
                // screen coordinates, then shifted by the parent form's Left and Top to give a
                // point for the form-relative Show call.
                Point location = new Point(itemBounds.Right, itemBounds.Top);
                location = listBox.PointToScreen(location);
                location.X -= parentForm.Left;
                location.Y -= parentForm.Top;
                // The tip is shown again only when the anchor changes, so moving within one item
                // does not re-show it on every mouse event.
                if (prevPos != location)
                {
                    tooltip.Show(hint, parentForm, location);
                    prevPos = location;
                }
            }
            else
            {
                // An empty text hides the tip while the pointer is off every item.
                tooltip.Show(string.Empty, parentForm);
            }
        }
    }

    class PaintStyleViewInfo : ComboBoxViewInfo
    {
        public PaintStyleViewInfo(RepositoryItem item)
            : base(item)
        { }

        public override object EditValue
        {
            get
            {
                return base.EditValue;
            }
            set
            {
                // Same interception as the editor's EditValue, except that the style passes
                // through unchanged when the owner's value is not a ChannelRefInfo.
                if (value is ChannelPaintStyle)
                {
                    ChannelPaintStyle style = (ChannelPaintStyle)value;
                    if (OwnerEdit.EditValue is SignalPropertiesTab.ChannelRefInfo info)
                    {
                        info.PaintStyle = style;
                        value = info;
                    }
                }
                base.EditValue = value;
            }
        }
    }

    class PaintStyleEditPainter : ButtonEditPainter
    {
        protected override void DrawText(ControlGraphicsInfoArgs info)
        {
            // Draws a sample of the style instead of text. If the view info is not a
            // ComboBoxViewInfo, nothing is drawn.
            if (!(info.ViewInfo is ComboBoxViewInfo viewInfo))
            {
                return;
            }

            Rectangle clientRect = viewInfo.ClientRect;

            if (viewInfo.EditValue is SignalPropertiesTab.ChannelRefInfo chanInfo)
            {
                RepositoryItemPaintStyleComboEdit.PaintItem(info.Graphics, clientRect,
                                                         chanInfo.GetColor(),
                                                         SignalPropertiesTab.ChannelRefInfo.BackgroundColor,
                                                         chanInfo.PaintStyle,
                                                         chanInfo.IsDigital());
            }
            else
            {
                // Without a ChannelRefInfo, a default sample is drawn: a blue line on white.
                RepositoryItemPaintStyleComboEdit.PaintItem(info.Graphics, clientRect,
                                                         Color.Blue,
                                                         Color.White,
                                                         ChannelPaintStyle.Line, false);
            }
        }
    }
}
