using System;
using System.IO;
using qualelia.HD.Common;

namespace qualelia.HD.Client
{
    /// <summary>
    /// Process-wide HD client services: access to the file shares the files to import lie on.
    /// </summary>
    public class HdClient
    {
        public static HdClient Instance { get; } = new HdClient();

        /// <summary>
        /// Makes the share of the path reachable; true when its folder can be read.
        /// </summary>
        public bool Connect(UncPath path, out string error)
        {
            error = null;
            if (path != null && Directory.Exists(path.Dir))
                return true;
            error = "The folder " + path?.Dir + " cannot be reached.";
            return false;
        }

        public void Disconnect(UncPath path)
        {
        }
    }
}
