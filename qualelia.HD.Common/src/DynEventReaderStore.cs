/*
 * Keeps a store's signals in a tree of DynEventFolder objects rooted at RootFolder, rather than in
 * a flat list. Folders are found in three ways: by id through a depth-first search that can also
 * record the path walked, by a backslash-separated path of folder names, or as the folder that
 * directly holds a given signal id. GetSignalRange walks the whole tree, yielding the signals of
 * each root subfolder before the root's own signals. The signal count is reported as -1, and
 * AddSignals is not supported.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class DynEventReaderStore : HdReaderStore
    {
        [DataMember]
        public DynEventFolder RootFolder;

        public DynEventReaderStore(HdStoreId id, DynEventFolder root) : base(id)
        {
            RootFolder = root;
        }

        //copy ctor
        public DynEventReaderStore(DynEventReaderStore copy, bool convertToDummyFolder, int start = 0,
            int maxSignals = -1)
            : base(copy)
        {
            // The whole tree is copied whatever start and maxSignals are; the flag only chooses
            // between ConvertToDumyFolder and the DynEventFolder copy constructor.
            if (convertToDummyFolder)
                RootFolder = copy.RootFolder.ConvertToDumyFolder();
            else
                RootFolder = new DynEventFolder(copy.RootFolder);
        }

        public override HdReaderStore Clone(int start = 0, int maxSignals = -1)
        {
            return new DynEventReaderStore(this, false, start, maxSignals);
        }

        public override HdStoreType Type => HdStoreType.DynEvent;

        public override int SignalCount => -1;

        public DynEventFolder GetFolder(string folderID, List<string> path, DynEventFolder parent = null)
        {
            if (parent == null)
            {
                parent = RootFolder;
                // At the top of the search the path starts with the store name, not the root
                // folder's name; each deeper call appends its folder's name before testing it.
                path?.Add(Id.StoreName); //add self-name
            }
            else path?.Add(parent.FolderName);

            if (parent.Id == folderID)
                return parent;

            // Depth-first search: the first match in subfolder order wins, and the recursion ends
            // at the first non-null result.
            foreach(DynEventFolder folder in parent.SubFolders)
            {
                var result = GetFolder(folderID, path, folder);
                if (result != null) return result;
            }

            
            // When a subtree has no match, its name is taken off again, so on success path lists
            // only the chain that leads to the match.
            path?.Remove(parent.FolderName);
            return null;
        }

        public DynEventFolder GetFolder(string path)
        {
            // For example, "Store\A\B" resolves to root, then A, then B; a path of just the store
            // name returns RootFolder. If two subfolders share a name, the first one wins.
            var pathName = path.Split('\\');
            if (pathName[0] != Id.StoreName)
                return null;

            //start at self
            DynEventFolder parent = RootFolder;

            //go through all subfolder in path
            for (int i = 1; i < pathName.Length; i++)
            {
                bool found = false;
                foreach (DynEventFolder folder in parent.SubFolders)
                {
                    if (pathName[i] == folder.FolderName)
                    {
                        found = true;
                        parent = folder;
                        break;
                    }
                }

                if (!found)
                    return null;
            }

            return parent;
        }

        public DynEventFolder GetParentFolder(string eventId)
        {
            return GetParentFolder(RootFolder, eventId);
        }

        private static DynEventFolder GetParentFolder(DynEventFolder root, string eventId)
        {
            // Only signals held directly in this folder are checked here, and subfolders are
            // searched recursively afterwards, so the deepest folder that holds the id is
            // returned.
            foreach (DynEventReaderSignal evSig in root.Signals)
            {
                if (evSig.Id == eventId)
                    return root;
            }
            foreach (DynEventFolder subFolder in root.SubFolders)
            {
                DynEventFolder rootFolder = GetParentFolder(subFolder, eventId);
                if (rootFolder != null)
                    return rootFolder;
            }
            return null;
        }

        protected override bool GetSignalRangeCount(int start, ref int count)
        {
            return true;
        }

        protected override IEnumerable<HdReaderSignal> GetSignalRange(int start, int count)
        {
            // counter is incremented before it is compared, so the first signal has index 0. With
            // start=2 and count=3, indexes 2, 3 and 4 are yielded and the loop stops at 5. A count
            // of -1 means no upper limit.
            int counter = -1;
            if (count == 0) yield break;

            //get all signals in folders
            foreach (DynEventFolder folder in RootFolder.SubFolders)
            {
                IEnumerable<HdReaderSignal> chSignals = folder.GetChildSignals();
                foreach (var signal in chSignals)
                {
                    if (++counter >= start)
                    {
                        if (count != -1 && counter >= (start + count))
                            yield break;

                        yield return signal;
                    }
                }
            }

            // The root's own signals are numbered after all the subfolder signals, so they come
            // last in any range.
            foreach (HdReaderSignal signal in RootFolder.Signals)
            {
                if (++counter >= start)
                {
                    if (count != -1 && counter >= (start + count))
                        yield break;

                    yield return signal;
                }
            }
        }

        public override void AddSignals(ICollection<HdReaderSignal> signals)
        {
            throw new System.NotSupportedException();
        }
    }
}
