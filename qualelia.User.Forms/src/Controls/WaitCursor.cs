using System;
using System.Windows.Forms;

namespace qualelia.User.Forms.Controls
{
    /// <summary>
    /// 015's qualelia.Utility.WaitCursor, which 027 can't reference while 015 is out of the build:
    /// shows the wait cursor until disposed. Once 015 builds, drop this file for a reference to it.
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
