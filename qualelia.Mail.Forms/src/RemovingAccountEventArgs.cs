using System;

namespace qualelia.Mail.Forms
{
    /// <summary>
    /// Raised before an account is removed; set Cancel to keep it.
    /// </summary>
    public class RemovingAccountEventArgs : EventArgs
    {
        public RemovingAccountEventArgs(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public bool Cancel { get; set; }
    }
}
