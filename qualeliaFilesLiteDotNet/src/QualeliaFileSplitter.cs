/*
 * Opens one source file in raw mode and builds a splitter channel for each of its channels that
 * the channel factory accepts. Only one file can be open at a time: Close shuts the reader and
 * clears the channels, and Dispose(true) calls Close. IsAllowedHeaderItem filters info-field keys
 * case-insensitively against prefix and suffix lists. These lists are static, so they are shared
 * by all instances and are built on the first call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace qualelia.qualeliaFilesLiteDotNet
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class QualeliaFileSplitter : IDisposable
    {
        private QualeliaFileReader srcFile;
        private string password;
        private List<QualeliaFileSplitterChannel> splitterChannels;
        private static List<string> prefixList;
        private static List<string> suffixList;

        public QualeliaFileSplitter()
        {
            srcFile = null;
            splitterChannels = new List<QualeliaFileSplitterChannel>();
        }
        public void Open(string fileName, string password)
        {
            // Calling Open a second time without Close throws, because Close is what sets srcFile
            // back to null.
            if(srcFile != null)
            {
                throw new Exception("Another file is still open.");
            }
            this.password = password;
            srcFile = new QualeliaFileReader();
            srcFile.Open(fileName, password);
            // Set after Open. According to the RawMode documentation, this reads W-values, the
            // mode meant for copying channels between files.
            srcFile.RawMode = true;
            // Drops the channels of any earlier file before the new ones are added.
            splitterChannels.Clear();
            foreach(QualeliaChannelReader src in srcFile.Channels)
            {
                QualeliaFileSplitterChannel dest = QualeliaFileSplitterChannel.Create(src);
                // Create returns null for unsupported types, and for text or non-equidistant types
                // whose reader flags do not match, so those channels are skipped.
                if (dest != null)
                {
                    splitterChannels.Add(dest);
                }
            }
            GC.KeepAlive(this);
        }
        public void Close()
        {
            if (srcFile != null)
            {
                srcFile.Close();
                // Cleared so that a later Open is accepted.
                srcFile = null;
            }
            splitterChannels.Clear();
            GC.KeepAlive(this);
        }
        bool IsAllowedHeaderItem(string keyName)
        {  
            // Both lists are filled in the same block, so checking prefixList alone also covers
            // suffixList.
            if (prefixList==null)
            {
                prefixList = new List<string>();
                prefixList.Add("starttrigger");
                prefixList.Add("stoptrigger");
                prefixList.Add("$pda_tbase");
                prefixList.Add("$pda_typ");
                prefixList.Add("$pda_comment");
                prefixList.Add("$pda_camera");
                prefixList.Add("$pda_reftimestamp");
                prefixList.Add("$qdr");
                prefixList.Add("starttime");
                prefixList.Add("clk");
                prefixList.Add("frames");
                prefixList.Add("typ");
                prefixList.Add("export");
                prefixList.Add("$ibaanalyzer");
                prefixList.Add("ibafiles");
                prefixList.Add("$datcoor");
                prefixList.Add("synchtime");
                prefixList.Add("dcftime");


                suffixList = new List<string>();
                suffixList.Add(".capturecam");
                suffixList.Add(".capturecam.videoserver");
                suffixList.Add(".capturecam.user");
                suffixList.Add(".capturecam.pass");
                suffixList.Add(".capture");
                suffixList.Add(".capture.path");
                suffixList.Add(".capture.user");
                suffixList.Add(".capture.pass");

            }
            // Lowercasing makes matching case-insensitive. For example, "Clk_1" becomes "clk_1",
            // starts with "clk" and is rejected, and "Cam1.Capture.Path" ends with ".capture.path"
            // and is rejected.
            keyName = keyName.ToLower();
            foreach (string prefix in prefixList)
            {
                if (keyName.StartsWith(prefix))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            foreach (string suffix in suffixList)
            {
                if (keyName.EndsWith(suffix))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // Only keys that match no prefix and no suffix are allowed.
            return true;
        }

        /// <summary>
        /// With disposing false nothing happens.
        /// </summary>
        protected virtual void Dispose(Boolean disposing) //dispose managed and unmanaged resources, if flag is true 
        {
            if(disposing)
            {
                Close();
            }

         }

        public void Dispose()
        {
            Dispose(true); //Dispose must be available for public
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
