/*
 * Builds a tree node of typed reader signals, with an id, display name, group type, sort position
 * Pos and parent link, plus its own signals and child folders. GetChildSignals flattens the
 * subtree lazily.
 */
using System.Collections.Generic;

namespace qualelia.HD.Common
{
    public class ReaderSignalFolder<TReaderSignal> where TReaderSignal : HdReaderSignal
    {
        public Dictionary<string, List<string>> InfoFields { get; }
        public int Pos { get; set; }
        public string Id { get; set; }
        public string FolderName { get; set; }
        public int GroupType { get; set; }
        public List<TReaderSignal> Signals { get; set; }
        public List<ReaderSignalFolder<TReaderSignal>> SubFolders { get; set; }

        public ReaderSignalFolder<TReaderSignal> Parent { get; set; }

        public ReaderSignalFolder(string id, string groupName, int type,
            ReaderSignalFolder<TReaderSignal> parent, int pos)
        {
            this.Id = id;
            this.FolderName = groupName;
            this.GroupType = type;
            this.Signals = new List<TReaderSignal>();
            this.SubFolders = new List<ReaderSignalFolder<TReaderSignal>>();
            Parent = parent;
            Pos = pos;
            InfoFields = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Recursion is depth-first. Signals from the subfolders, in subfolder order, come before
        /// this folder's own signals, so a parent's direct signals follow all of its descendants'
        /// signals.
        /// </summary>
        public IEnumerable<TReaderSignal> GetChildSignals()
        {
            foreach (ReaderSignalFolder<TReaderSignal> folder in SubFolders)
            {
                var signals = folder.GetChildSignals();
                foreach (HdReaderSignal signal in signals)
                    yield return (TReaderSignal)signal; //already of type TReaderSignal because they are subfolders of this folder
            }

            foreach (var signal in Signals)
            {
                yield return signal;
            }
        }
    }
}
