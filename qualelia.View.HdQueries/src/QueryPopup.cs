/*
 * Implements the sizeable drop-down of QueryEdit: a query tree filling the form and one button
 * that calls the owner's edit handler. Before each showing, the tree is loaded from the owner's
 * server and local lists and given the owner's selection. A selection in the tree is written back
 * to the owner and normally closes the popup. While the popup lives, the owner's source name
 * events are forwarded to the tree, and Dispose detaches them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using qualelia.HD.Common;
using qualelia.View.HdQueries.Controls;
using qualelia.View.HdQueries.Properties;

namespace qualelia.View.HdQueries
{
    public class QueryPopup : PopupBaseSizeableForm
    {
        #region fields

        private readonly QueryEdit owner;
        private readonly QueryTreeControl tree;
        private readonly Button btnEditQueries;
        /// <summary>
        /// True except while RefreshTree restores the selection, so that a selection set by code at
        /// that point does not close the popup.
        /// </summary>
        private bool closePopup;
        /// <summary>
        /// Size.Empty means the user has not yet resized the open form, and CalcFormSizeCore then
        /// falls back to a default size.
        /// </summary>
        private Size resizedSize = Size.Empty;

        #endregion

        public QueryPopup(QueryEdit owner) : base(owner)
        {
            this.owner = owner;

            owner.LocalSourceNameChanged += OnOwnerLocalNameSourceChanged;
            owner.ServerSourceNameChanged += OnOwnerServerSourceNameChanged;
            MinimumSize = new Size(180, 30);
            // Dock is None because UpdateContainedControlsBounds sets the tree's bounds by hand to
            // leave room for the button.
            tree = new QueryTreeControl(owner.QueryType, owner.ServerSourceName, owner.LocalSourceName)
            {
                MultiSelect = false,
                AutoScroll = true,
                AllowDrop = false,
                LabelEdit = false,
                Location = Point.Empty,
                Dock = DockStyle.None,
            };
            tree.SelectionChanged += OnTreeSelectionChanged;
            Controls.Add(tree);

            btnEditQueries = new Button();
            btnEditQueries.Size = new Size(150, 22);
            btnEditQueries.Text = Resources.EditQueries;
            btnEditQueries.Click += BtnEditQueriesOnClick;
            Controls.Add(btnEditQueries);

            closePopup = true;
        }

        private void OnOwnerServerSourceNameChanged(object sender, QueryNodeSourceChangedEventArgs e)
        {
            tree?.SetServerNodeSource((string)e.NewValue);
        }

        private void OnOwnerLocalNameSourceChanged(object sender, QueryNodeSourceChangedEventArgs e)
        {
            tree?.SetLocalNodeSource((string)e.NewValue);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing keeps the owner from holding, and calling into, a disposed popup.
            owner.LocalSourceNameChanged -= OnOwnerLocalNameSourceChanged;
            owner.ServerSourceNameChanged -= OnOwnerServerSourceNameChanged;
            tree?.Dispose();
            btnEditQueries?.Dispose();
            base.Dispose(disposing);
        }


        /// <summary>
        /// The popup has no separate result. The value was already set on the owner through
        /// SelectedQuery.
        /// </summary>
        public override object ResultValue => owner.EditValue;

        protected override void OnBeforeShowPopup()
        {
            UpdateContainedControlsBounds();
            // Any exception while filling the tree is swallowed, so the popup still opens and the
            // button state below is still set.
            try
            {
                tree.SetServerQueries(owner.ServerQueries);
                tree.SetLocalQueries(owner.LocalQueries);
                tree.SelectedQuery = owner.SelectedQuery;

                // A selection missing from both owner lists is appended to the owner's local list.
                // This runs after the tree has been filled.
                if (!owner.ContainsQuery(tree.SelectedQuery) && tree.SelectedQuery != null) {
                    owner.LocalQueries.Add(tree.SelectedQuery);
                }
            }
            catch
            {
            }

            // The button is disabled for a locked editor, so its queries cannot be edited from
            // here.
            btnEditQueries.Enabled = !owner.Locked;
            base.OnBeforeShowPopup();
        }

        private void OnTreeSelectionChanged(IMultiHdQuery query)
        {
            // A null selection is ignored and the owner keeps its current query.
            if (query == null)
                return;
            owner.SelectedQuery = query;
            if (closePopup)
                ClosePopup(PopupCloseMode.Normal);
        }

        private void BtnEditQueriesOnClick(object sender, EventArgs e)
        {
            owner.EditQueriesClick?.Invoke(this, EventArgs.Empty);
            // The handler may have changed the owner's lists, so the tree is reloaded without
            // closing the popup.
            RefreshTree();
        }

        private void RefreshTree()
        {
            tree.SetServerQueries(owner.ServerQueries);
            tree.SetLocalQueries(owner.LocalQueries);
            // With closePopup off, if setting SelectedQuery raises SelectionChanged, the owner is
            // updated but the popup stays open.
            closePopup = false;
            tree.SelectedQuery = owner.SelectedQuery;
            closePopup = true;
        }

        /// <summary>
        /// Without a remembered size, the form is requested as a square whose sides equal the
        /// owner's width.
        /// </summary>
        protected override Size CalcFormSizeCore() => resizedSize != Size.Empty
            ? resizedSize
            : CalcFormSize(new Size(owner.Width, owner.Width));

        private void UpdateContainedControlsBounds()
        {
            if (tree == null)
                return;
            tree.Location = Point.Empty;
            tree.Dock = DockStyle.None;
            Rectangle contents = ClientRectangle;
            Point btnPos;
            // 27 pixels are set aside for the button strip, which holds the 22-pixel button plus
            // margins. With the size grip at the bottom, the strip goes on top and the tree moves
            // down. Otherwise the strip sits at the bottom, with the button 2 pixels below the
            // tree.
            switch (ViewInfo.GripObjectInfo.GripPosition)
            {
                case DevExpress.Utils.Drawing.SizeGripPosition.RightBottom:
                case DevExpress.Utils.Drawing.SizeGripPosition.LeftBottom:
                    contents.Y += 27;
                    contents.Height -= 27;
                    btnPos = new Point(2, 2);
                    break;
                default:
                    contents.Height -= 27;
                    btnPos = new Point(2, contents.Height + 2);
                    break;
            }
            tree.Bounds = contents;
            btnEditQueries.Location = btnPos;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateContainedControlsBounds();
            // Only resizes made while the form is visible are remembered, so layout passes before
            // showing do not become the user's size.
            if (Visible)
                resizedSize = Size;
        }
    }
}
