/*
 * Holds event signals and arranges them on demand into a folder tree. GetRootFolder builds a root
 * folder with an annotations subfolder and files each signal under nested folders named by its MOD
 * info strings. It then sorts the signals and subfolders of every registered folder by position.
 * AddSignals appends signals and drops the cached tree, so the next GetRootFolder or
 * GetAnnotationFolder call rebuilds it from the whole list. Clone copies a clamped slice of the
 * signal list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Store of event signals. The folder tree is built on first request and again after signals
    /// are added; annotation signals go to their own folder under the root.
    /// </summary>
    [DataContract]
    public class EventReaderStore: HdReaderStore
    {
        /// <summary>
        /// Group type given to the annotations folder; it differs from the -1 that ordinary folders
        /// in this store receive.
        /// </summary>
        public static int TypeAnnotation = -2;

        [DataMember]
        public List<EventReaderSignal> Signals;

        /// <summary>
        /// Folder lookup by id. Null means the tree is not built yet or is stale, and GetRootFolder
        /// checks exactly this before rebuilding.
        /// </summary>
        Dictionary<string, ReaderSignalFolder<EventReaderSignal>> dictFolders;
        ReaderSignalFolder<EventReaderSignal> rootFolder;
        ReaderSignalFolder<EventReaderSignal> annotationFolder;

        public EventReaderStore(HdStoreId id, List<EventReaderSignal> signals) : base(id)
        {
            Signals = signals;
        }

        #region clone
        /// <summary>
        /// GetSignalRangeCount clamps maxSignals, where -1 means all signals; a start past the end
        /// yields an empty list instead of letting GetRange throw.
        /// </summary>
        protected EventReaderStore(EventReaderStore src, int start, int maxSignals) : base(src)
        {
            if (src.GetSignalRangeCount(start, ref maxSignals))
                Signals = src.Signals.GetRange(start, maxSignals);
            else
                Signals = new List<EventReaderSignal>();
        }
        #endregion

        private void InitializeRootFolder()
        {
            // The root gets the asterisk id for this server and store and is registered in
            // dictFolders, so the sorting pass in GetRootFolder reaches it.
            rootFolder = new ReaderSignalFolder<EventReaderSignal>(HdId.GetAsteriskId(Id.ServerHost, Id.StoreName), Id.StoreName, -1, null, 0);
            dictFolders = new Dictionary<string, ReaderSignalFolder<EventReaderSignal>>();
            dictFolders.Add(rootFolder.Id, rootFolder);
            // The resource text serves as both id and name, and this folder is not added to
            // dictFolders; only the root links to it.
            annotationFolder = new ReaderSignalFolder<EventReaderSignal>(Properties.Resources.FolderAnnotations, Properties.Resources.FolderAnnotations, EventReaderStore.TypeAnnotation, rootFolder, -1);
            rootFolder.SubFolders.Add(annotationFolder);
        }

        public override HdReaderStore Clone(int start = 0, int maxSignals = -1) 
        {
            return new EventReaderStore(this, start, maxSignals);
        }

        public override HdStoreType Type { get { return HdStoreType.Event; } }

        public override int SignalCount { 
            get { return Signals.Count; } 
        }

        protected override IEnumerable<HdReaderSignal> GetSignalRange(int start, int count)
        {
            return Signals.GetRange(start, count);
        }

        public override void AddSignals(ICollection<HdReaderSignal> signals)
        {
            foreach (var signal in signals)
            {
                var eventSig = signal as EventReaderSignal;
                if (eventSig != null)
                    Signals.Add(eventSig);
            }
            // Clearing both caches makes the next GetRootFolder build a fresh root and refile
            // every signal in Signals.
            dictFolders = null;
            rootFolder = null;
        }

        #region retrieve tree data

        private void AddEventSignal(ReaderSignalFolder<EventReaderSignal> parent, EventReaderSignal signal)
        {
            // Signals whose id starts with "[0:" are filed under the annotations folder instead of
            // the parent that was passed in.
            if (signal.Id.StartsWith("[0:"))
                parent = annotationFolder;

            // Each MOD entry adds one level of nesting. For entries A and B the signal ends up in
            // parent\A\B, and an existing subfolder with the same name is reused.
            var info = signal.GetInfoStrings("MOD");
            if (info != null)
            {
                bool parentIsRoot = true;
                foreach (var entry in info)
                {
                    ReaderSignalFolder<EventReaderSignal> folder = null;
                    foreach (var sub in parent.SubFolders)
                    {
                        if(sub.FolderName == entry)
                        {
                            folder = sub;
                            break;
                        }
                    }
                    if (folder == null)
                    {
                        // Only the first level gets the "(MOD) " prefix, built from the store
                        // name; deeper levels append to the parent id. For store S with entries A
                        // and B the ids are S\(MOD) A and S\(MOD) A\B.
                        string id = parentIsRoot ? Id.StoreName + '\\' + "(MOD) " + entry : parent.Id + '\\' + entry;
                        int pos = GetFolderPosFromName(entry);
                        folder = new ReaderSignalFolder<EventReaderSignal>(id, entry, -1, parent, pos);
                        parent.SubFolders.Add(folder);
                        // The indexer is used rather than Add, so an id that is already present is
                        // overwritten instead of throwing.
                        dictFolders[id] = folder;
                    }
                    parent = folder;
                    parentIsRoot = false;
                }
            }
            // A signal without MOD info stays directly in the root or in the annotations folder.
            parent.Signals.Add(signal);
        }

        public ReaderSignalFolder<EventReaderSignal> GetRootFolder()
        {
            // The tree is built once and then returned from the cache until AddSignals clears it.
            if (dictFolders == null)
            {
                dictFolders = new Dictionary<string, ReaderSignalFolder<EventReaderSignal>>();
                if (rootFolder == null)
                {
                    InitializeRootFolder();
                }
                foreach (var signal in Signals)
                {
                    AddEventSignal(rootFolder, signal);
                }
                foreach (var folder in dictFolders.Values)
                {
                    // CompareTo is used, as positions may be int.MinValue and a subtraction could overflow.
                    folder.Signals.Sort((sig1, sig2) => sig1.FolderPos.CompareTo(sig2.FolderPos));
                    // Pos comes from GetFolderPosFromName on the folder name, so names without a
                    // leading number get int.MinValue and sort first.
                    folder.SubFolders.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos));
                }
            }

            return rootFolder;
        }

        public ReaderSignalFolder<EventReaderSignal> GetAnnotationFolder()
        {
            if (dictFolders == null)
            {
                GetRootFolder(); // this initializes all folders
            }

            return annotationFolder;
        }
        #endregion
    }

}
