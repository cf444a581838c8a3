using System;
using System.Windows.Forms;

namespace qualelia.User.Forms.Controls
{
    /// <summary>
    /// Like alviTro's qualelia.Utility.WaitCursor, which qualelia.User.Forms does not reference:
    /// shows the wait cursor until disposed.
    /// </summary>
    internal class WaitCursor : IDisposable
    {
        private readonly Cursor savedCursor = Cursor.Current;

        public WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = savedCursor;
        }
    }
}
