/*
 * Event data for showing a context menu: the menu, an optional tree node, and a Cancel flag that
 * handlers may set.
 */
using Crownwood.DotNetMagic.Controls;
using System;
using System.Windows.Forms;

namespace qualelia.Client.View
{
    public class ContextMenuEventArgs : EventArgs
    {
        public ContextMenuEventArgs(ContextMenuStrip contextMenu, Node node, bool cancel)
        {
            ContextMenu = contextMenu;
            Node = node;
            Cancel = cancel;
        }

        /// <summary>
        /// Leaves Node null, so handlers must check it before use.
        /// </summary>
        public ContextMenuEventArgs(ContextMenuStrip contextMenu, bool cancel)
            : this(contextMenu, null, cancel)
        { }

        public Node Node { get; }

        public ContextMenuStrip ContextMenu { get; }

        public bool Cancel { get; set; }
    }
}
