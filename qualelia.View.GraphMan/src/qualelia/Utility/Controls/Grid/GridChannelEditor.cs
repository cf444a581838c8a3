/*
 * Lets a grid cell pick a channel from a host-supplied channel tree shown in a drop-down popup,
 * storing the chosen channel id, or a special node's own value, as the cell value. The constructor
 * builds the repository item and wires its popup events. On opening, QueryPopUp selects the cell's
 * current channel in the tree and attaches the selection handlers. A selection then closes the
 * popup, QueryResultValue turns the tree's selection into the cell value, and QueryDisplayText
 * turns that value into text. Special nodes are added through AddSpecialNode and map a stored
 * value to a tree node id in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace qualelia.Utility.Controls.Grid
{
    internal class GridChannelEditor : IDisposable
    {
        /// <summary>
        /// Links the value stored in the cell to the id the tree gave the node, so either one can
        /// be found from the other.
        /// </summary>
        private class SpecialNode
        {
            public readonly string DisplayText;
            public Image Image;
            public readonly string Value;
            public readonly string ChannelId;

            public SpecialNode(string displayText, Image image, string value, string channelId)
            {
                DisplayText = displayText;
                Image = image;
                Value = value;
                ChannelId = channelId;
            }
        }

        private readonly IChannelIdParser parser;
        private readonly IChannelTree channelTree;
        private readonly RepositoryItemPopupContainerEdit editor;
        /// <summary>
        /// Set when the tree could not take the requested selection, so that the next AfterSelect
        /// is skipped instead of closing the popup.
        /// </summary>
        private bool bIgnoreFirst;

        /// <summary>
        /// Lookups return the first match, so a duplicate value or id resolves to the node added
        /// earliest.
        /// </summary>
        private readonly List<SpecialNode> specialNodes;

        public GridChannelEditor(IViewHost3 host)
        {
            specialNodes = new List<SpecialNode>();
            // With no host, no tree or editor is created, Tree and Editor return null, and
            // AddSpecialNode does nothing.
            if (host == null)
                return;

            parser = host.GetService(typeof (IChannelIdParser)) as IChannelIdParser;
            channelTree = host.CreateChannelTree();
            // A cell holds one channel, so only one node may be selected.
            channelTree.MultiSelect = false;

            var popup = new PopupContainerControl();
            channelTree.Control.Dock = DockStyle.Fill;
            popup.Controls.Add(channelTree.Control);
            popup.Height = 300;

            editor = new RepositoryItemPopupContainerEdit();
            editor.ShowPopupCloseButton = false;
            editor.PopupControl = popup;
            editor.QueryPopUp += new CancelEventHandler(editor_QueryPopUp);
            editor.QueryResultValue += new QueryResultValueEventHandler(editor_QueryResultValue);
            editor.QueryDisplayText += new QueryDisplayTextEventHandler(editor_QueryDisplayText);
        }

        public IChannelTree Tree
        {
            get
            {
                return channelTree;
            }
        }

        public RepositoryItem Editor
        {
            get
            {
                return editor;
            }
        }

        /// <summary>
        /// Also handles DoubleClick, so a double-click on a node closes the popup as well.
        /// </summary>
        private void channelTree_AfterSelect(IChannelTree sender, string id)
        {
            // A null id, or the flagged first event, clears the flag and leaves the popup open.
            if (id == null || bIgnoreFirst)
            {
                bIgnoreFirst = false;
                return;
            }    
            // Detached here and attached again by the next QueryPopUp, so selection changes made
            // while no popup is open close nothing.
            channelTree.AfterSelect -= channelTree_AfterSelect;
            channelTree.DoubleClick -= channelTree_AfterSelect;
            // OwnerEdit is the in-place editor that currently shows this popup.
            var popup = editor.PopupControl.OwnerEdit as PopupContainerEdit;
            if (popup != null)
                popup.ClosePopup();
        }

        private void editor_QueryPopUp(object sender, CancelEventArgs e)
        {
            var edit = sender as PopupContainerEdit;
            var value = (edit != null ? edit.EditValue : null) as string;
            // Example: if the cell holds a special value whose node has the id "s1", the tree is
            // asked to select "s1" rather than the raw value.
            var node = GetSpecialNodeFromValue(value);
            if (node != null)
                value = node.ChannelId;
            channelTree.SelectedChannel = value;
            // If the tree rejects the id, for example because it is unknown, SelectedChannel
            // differs from it and the flag is set.
            bIgnoreFirst = (channelTree.SelectedChannel != value);
            if (edit != null)
                channelTree.Control.Parent.Width = edit.Width - 1;
            // Removing the handlers before adding them keeps repeated popups from attaching them
            // twice.
            channelTree.AfterSelect -= channelTree_AfterSelect;
            channelTree.DoubleClick -= channelTree_AfterSelect;
            channelTree.AfterSelect += channelTree_AfterSelect;
            channelTree.DoubleClick += channelTree_AfterSelect;
        }

        private void editor_QueryResultValue(object sender, QueryResultValueEventArgs e)
        {
            // With nothing selected, e.Value is left unchanged, so the cell keeps its old value.
            var node = GetSpecialNodeFromId(channelTree.SelectedChannel);
            if (node != null)
                e.Value = node.Value;
            else if (channelTree.SelectedChannel != null)
                e.Value = channelTree.SelectedChannel;
        }

        private void editor_QueryDisplayText(object sender, QueryDisplayTextEventArgs e)
        {
            var value = e.EditValue as string;
            if (value != null)
            {
                var node = GetSpecialNodeFromValue(value);
                // Special values show their own text, and anything else is named by the parser.
                e.DisplayText = node != null ? node.DisplayText : parser.GetDisplayName(value);
            }
            else
                e.DisplayText = string.Empty;
        }

        public void AddSpecialNode(string value, string displayText, Image image)
        {
            if (channelTree == null)
                return;
            // The tree creates the node and returns its id, which is recorded for the reverse
            // lookups.
            var channelId = channelTree.AddSpecialNode(displayText, image);
            specialNodes.Add(new SpecialNode(displayText, image, value, channelId));
        }

        private SpecialNode GetSpecialNodeFromId(string id)
        {
            return specialNodes.Find(n => n.ChannelId == id);
        }

        private SpecialNode GetSpecialNodeFromValue(string value)
        {
            return specialNodes.Find(n => n.Value == value);
        }

        public void Dispose()
        {
            // Disposing the popup also disposes the tree control it contains.
            editor.PopupControl?.Dispose();

            editor.Dispose();
        }
    }
}
