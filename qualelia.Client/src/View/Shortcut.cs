/*
 * Ties a key to an event handler, a display name and an optional tag.
 */
using System;
using System.Windows.Forms;

namespace qualelia.Client.View
{
    public class Shortcut
    {
        /// <summary>
        /// Leaves Key as Keys.None and the handler, display name and tag null.
        /// </summary>
        public Shortcut()
        {

        }
        public Shortcut(Keys key, EventHandler handler, string displayName) : this(key, handler, displayName, null)
        { }

        public Shortcut(Keys key, EventHandler handler, string displayName, object tag)
        {
            Key = key;
            Handler = handler;
            DisplayName = displayName;
            Tag = tag;
        }

        public Keys Key;
        public EventHandler Handler;
        public string DisplayName;
        public object Tag;
    }
}
