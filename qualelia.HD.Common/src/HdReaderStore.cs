/*
 * Abstract base for the reader stores. It keeps the serialized store identity, the disabled flag,
 * the backup and attachment ranges and the info fields, and it implements paging and filtering on
 * top of the abstract SignalCount and GetSignalRange. GetSignals clamps a requested range before
 * asking the subclass for it. GetFilteredSignals walks all signals and yields those that match a
 * SignalIdCollection by signal, module or group id. CollectGroupStructure turns per-signal MOD,
 * GRP or 2D info strings into a folder hierarchy that subclasses cache, using GetFolderPosFromName
 * and RemoveClassIndex to parse the folder names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    [KnownType(typeof(TimeReaderStore))]
    [KnownType(typeof(EventReaderStore))]
    [KnownType(typeof(DynEventReaderStore))]
    [KnownType(typeof(LengthReaderStore))]
    [KnownType(typeof(DiagnosticReaderStore))]
    public abstract class HdReaderStore
    {
        [DataMember]
        public HdStoreId Id;

        [DataMember]
        public bool Disabled;

        /// <summary>
        /// Holds an invalid range by default; IsBackup treats the store as a backup only when the
        /// range is valid and is not a single stamp.
        /// </summary>
        [DataMember]
        public TimeRangeUtc BackupRange;

        /// <summary>
        /// Null and empty both mean the store has no attachments, as HasAttachments checks.
        /// </summary>
        [DataMember]
        public List<TimeRangeUtc> AttachRanges;

        [DataMember]
        public Dictionary<string, string> InfoFields;

        /// <summary>
        /// Created on first use by SignalComparer; it is not a DataMember, so a deserialized store
        /// creates it again when needed.
        /// </summary>
        private IComparer<HdReaderSignal> signalComparer;
        /// <summary>
        /// Group type used for entries that carry no type information.
        /// </summary>
        private const int GroupTypeInvalid = -1;

        /// <summary>
        /// start and maxSignals select the slice of signals the copy receives; -1 means through the
        /// end.
        /// </summary>
        public abstract HdReaderStore Clone(int start = 0, int maxSignals = -1);
        public abstract HdStoreType Type { get; }
        public abstract int SignalCount { get; }
        /// <summary>
        /// Within these stores it is called only from GetSignals, after GetSignalRangeCount has
        /// clamped the range.
        /// </summary>
        protected abstract IEnumerable<HdReaderSignal> GetSignalRange(int start, int count);

        public abstract void AddSignals(ICollection<HdReaderSignal> signals); 

        /// <summary>
        /// InfoFields is left null by this constructor.
        /// </summary>
        protected HdReaderStore(HdStoreId id)
        {
            Id = id;
            Disabled = false;
            AttachRanges = null;
            BackupRange = TimeRangeUtc.Invalid;
        }

        /// <summary>
        /// Copy constructor used by Clone. The id, attach ranges and info fields go into new
        /// objects, so the clone can change them without touching the source.
        /// </summary>
        protected HdReaderStore(HdReaderStore src)
        {
            Id = new HdStoreId(src.Id);
            Disabled = src.Disabled;
            BackupRange = src.BackupRange;
            AttachRanges = (src.AttachRanges == null) ? null : new List<TimeRangeUtc>(src.AttachRanges);
            InfoFields = (src.InfoFields == null) ? null : new Dictionary<string, string>(src.InfoFields);
        }
        public bool IsEnabled()
        {
            return Disabled == false;
        }
        public bool IsBackup()
        {
            return (BackupRange.IsValid() && !BackupRange.IsStamp());
        }
        public bool IsDatFile()
        {
            return Id.StoreName.ToLower().EndsWith(".dat");
        }
        public bool HasAttachments()
        {
            return AttachRanges != null && AttachRanges.Count > 0;
        }

        /// <summary>
        /// Normalizes a range: count -1 means all signals, and a count that reaches past the end is
        /// cut back. With 10 signals, start 8 and count 5 give count 2 and true; start 10 gives
        /// false.
        /// </summary>
        protected virtual bool GetSignalRangeCount(int start, ref int count)
        {
            int countAll = SignalCount;
            if (count == -1)
                count = countAll;
            if ((start >= countAll))
                return false;
            if ((start + count) > countAll)
                count = countAll - start;
            return true;
        }

        /// <summary>
        /// Out-of-range requests return an empty list and never reach the subclass's
        /// GetSignalRange.
        /// </summary>
        public IEnumerable<HdReaderSignal> GetSignals(int start = 0, int count = -1)
        {
            if (GetSignalRangeCount(start, ref count) == false)
                return new List<HdReaderSignal>();

            return GetSignalRange(start, count);
        }

        public virtual IEnumerable<HdReaderSignal> GetFilteredSignals(SignalIdCollection filter)
        {
            //NOTE: Calling filtered signals will load all signals!
            if (filter == null || filter.SignalIds == null || filter.SignalIds.Count == 0 || filter.SignalIds.Contains(HdId.GetAsteriskId(Id.ServerHost, "*")))
            {
                // A null or empty filter, or one that contains the store-wide asterisk id, lets
                // every signal through.
                foreach (var signal in GetSignals(0, -1))
                {
                    yield return signal;
                }
            }
            else
            {
                // Caches, per module number or group entry, whether its id is in the filter, so
                // each id is built and looked up only once.
                Dictionary<string, bool> knownIds = new Dictionary<string, bool>();
                foreach (var signal in GetSignals(0, -1))
                {
                    // Signals mode matches only the full signal id including its aggregation.
                    if (filter.SignalIdMode == HdTreeMode.Signals && filter.SignalIds.Contains(//full signal id with aggregation
                        HdId.GetId(Id.ServerHost, "*", signal, HdId.GetAggregate(signal.Id))))
                    {
                        yield return signal;
                    }
                    else if (filter.SignalIdMode == HdTreeMode.Modules)
                    {
                        // -1 marks a module number that is not set yet; SetIdNrs is called on such
                        // a signal before its module number is used as a key.
                        if (signal.IdModuleNr == -1)
                        {
                            PdaSignalComparer.SetIdNrs(signal);
                        }
                        bool included;
                        if (!knownIds.TryGetValue(signal.IdModuleNr.ToString(), out included))
                        {
                            included = filter.SignalIds.Contains(HdId.GetTimeModuleId(Id.ServerHost, "*", signal.IdModuleNr.ToString()));
                            knownIds.Add(signal.IdModuleNr.ToString(), included);
                        }
                        if (included)
                        {
                            yield return signal;
                        }
                        else if (filter.SignalIds.Contains(HdId.GetId(Id.ServerHost, "*", signal, HdId.GetAggregate(signal.Id))))
                        {
                            // A signal outside every selected module still passes when its own
                            // full id is in the filter.
                            yield return signal;
                        }
                    }
                    else if (filter.SignalIdMode == HdTreeMode.Groups)
                    {
                        // In Groups mode a signal is yielded once for each GRP entry that maps to
                        // a selected group, and once more if its full id is selected, so the same
                        // signal can appear several times.
                        List<string> sigInfo = signal.GetInfoStrings("GRP");
                        if (sigInfo != null)
                        {
                            foreach (var entry in sigInfo)
                            {
                                bool included;
                                if (!knownIds.TryGetValue(entry, out included))
                                {
                                    //check with class name prefix (including attachment!)
                                    string strGroupName = RemoveClassIndex(entry);
                                    // The class index is stripped only to build the group id; the
                                    // cache key stays the raw entry.
                                    included = filter.SignalIds.Contains(HdId.GetTimeGroupId(Id.ServerHost, "*", strGroupName));
                                    knownIds.Add(entry, included);
                                }
                                if (included)
                                {
                                    yield return signal;
                                }
                            }
                        }
                        if (filter.SignalIds.Contains(//full signal id with aggregation
                        HdId.GetId(Id.ServerHost, "*", signal, HdId.GetAggregate(signal.Id))))
                        {
                            yield return signal;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one PdaSignalComparer per store instance and reuses it afterwards.
        /// </summary>
        protected IComparer<HdReaderSignal> SignalComparer
        {
            get
            {
                if (signalComparer == null)
                {
                    signalComparer = new PdaSignalComparer();
                }
                return signalComparer;
            }
        }

        /// <summary>
        /// Builds folders from each signal's info strings for key MOD, GRP or 2D; any other key
        /// gives flat folders with ids like Store\(key) name. New top-level folders are added to
        /// dict and rootCollections, while nested sub-folders go only into dict and their parent.
        /// Signals without entries go to nodeNoClass when one is given. For GRP and 2D each folder
        /// keeps one signal per axis position, while MOD and other keys keep every signal.
        /// </summary>
        protected void CollectGroupStructure<TReaderSignal>(IEnumerable<TReaderSignal> signals, System.Func<TReaderSignal,bool> filter, string key,
            ReaderSignalFolder<TReaderSignal> nodeNoClass,
            Dictionary<string, ReaderSignalFolder<TReaderSignal>> dict, List<ReaderSignalFolder<TReaderSignal>> rootCollections)
            where TReaderSignal : HdReaderSignal
        {
            // Maps each folder to its axis position and chosen signal. It is filled during the
            // loop and copied into the folders only after all signals have been seen.
            Dictionary<ReaderSignalFolder<TReaderSignal>, Dictionary<int, TReaderSignal>> unconfiguredGroupSignals = new Dictionary<ReaderSignalFolder<TReaderSignal>, Dictionary<int, TReaderSignal>>();
            bool grp = (key == "GRP");
            bool mod = (key == "MOD");
            bool vec = (key == "2D");

            // Scratch lists reused for every signal and cleared per signal or per entry.
            List<string> infoStrings = new List<string>();
            List<int> infoInts = new List<int>();
            List<int> ordInfoInts = new List<int>();
            List<string> vectors = new List<string>();
            List<string> subMod = new List<string>();
            List<int> subModTypes = new List<int>();

            foreach (var sig in signals)
            {
                if (filter != null && filter(sig) == false)
                    continue;

                infoStrings.Clear();
                vectors.Clear();
                infoStrings.AddRange(sig.GetInfoStringsSafe(key));
                // For GRP and MOD the 2D entries are appended after the key's own entries, and
                // vectors keeps them so later steps can tell the two kinds apart.
                if (grp || mod)
                {
                    vectors.AddRange(sig.GetInfoStringsSafe("2D"));
                    infoStrings.AddRange(vectors);
                }
                // Signals with no entries are collected in nodeNoClass, or dropped when it is
                // null.
                if (infoStrings == null || infoStrings.Count == 0)
                {
                    if (nodeNoClass != null)
                    {
                        nodeNoClass.Signals.Add(sig);
                    }
                }
                else
                {
                    infoInts.Clear();
                    if (grp)
                    {
                        infoInts.AddRange(sig.GetInfoIntsSafe("GRP_T"));
                    }
                    else if (mod)
                    {
                        infoInts.AddRange(sig.GetInfoIntsSafe("MOD_T"));
                    }
                    if (vec || grp || mod)
                    {
                        infoInts.AddRange(sig.GetInfoIntsSafe("2D_T"));
                    }
                    // Missing types are padded with 2 for the non-vector entries first, then with
                    // 112 for the rest. GRP entries A and B plus vector V with no types give [2,
                    // 2, 112].
                    if (infoInts.Count < infoStrings.Count)
                    {
                        infoInts.AddRange(System.Linq.Enumerable.Repeat(2, infoStrings.Count - infoInts.Count - vectors.Count));
                        infoInts.AddRange(System.Linq.Enumerable.Repeat(112, infoStrings.Count - infoInts.Count));
                    }
                    // Axis positions from GRPOS, then 2DPOS, are read in parallel with
                    // infoStrings. The axis step below reads ordInfoInts[i], so every GRP or 2D
                    // entry needs a position here.
                    ordInfoInts.Clear();
                    if (grp)
                    {
                        ordInfoInts.AddRange(sig.GetInfoIntsSafe("GRPOS"));
                    }
                    if (vec || grp || mod)
                    {
                        ordInfoInts.AddRange(sig.GetInfoIntsSafe("2DPOS"));
                    }
                    for (int i = 0; i < infoStrings.Count; i++)
                    {
                        subMod.Clear();
                        subModTypes.Clear();
                        if (grp)
                        {
                            // A GRP entry may hold sub-groups separated by backslashes: the first
                            // part names the group and the rest become nested folders. "G\S1\S2"
                            // gives group G with S1 typed 313 and S2 given the entry's type. The
                            // group's own type becomes 313 unless it is 2 or -1.
                            var groupsplit = infoStrings[i].Split('\\');
                            infoStrings[i] = groupsplit[0];
                            if (groupsplit.Length > 1)
                            {
                                subMod = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Skip(groupsplit, 1));
                            }
                            if (infoInts != null && subMod != null)
                            {
                                for (int iSubMod = 0; iSubMod < subMod.Count - 1; iSubMod++)
                                {
                                    subModTypes.Add(313);
                                }
                                // Pads the types so index i exists; such entries get
                                // GroupTypeInvalid.
                                if (i >= infoInts.Count)
                                    infoInts.Add(GroupTypeInvalid);
                                subModTypes.Add(infoInts[i]);
                                if (infoInts[i] != GroupTypeInvalid && infoInts[i] != 2)  // inherit group type unless it is 2 or -1
                                    infoInts[i] = 313;
                            }

                        }

                        //retrieve or create group folder
                        ReaderSignalFolder<TReaderSignal> node;
                        string key2;

                        // Vector entries get a group id, MOD entries a module id, and GRP entries
                        // a group id without class index, so GRP entries that differ only in class
                        // index share one folder.
                        if (vectors.Contains(infoStrings[i]))
                        {
                            key2 = HdId.GetTimeGroupId(Id.ServerHost, Id.StoreName, infoStrings[i]);
                        }
                        else if (mod)
                        {
                            key2 = HdId.GetTimeModuleId(Id.ServerHost, Id.StoreName, infoStrings[i]);
                        }
                        else if (grp)
                        {
                            key2 = HdId.GetTimeGroupId(Id.ServerHost, Id.StoreName, RemoveClassIndex(infoStrings[i]));
                        }
                        else
                        {
                            key2 = Id.StoreName + '\\' + '(' + key + ") " + infoStrings[i];
                        }

                        // Folders are reused across signals. A newly created one is top-level,
                        // with no parent, and takes its position from the entry name.
                        dict.TryGetValue(key2, out node);
                        if (node == null)
                        {

                            int groupType;
                            if (vectors.Contains(infoStrings[i]))
                            {
                                groupType = 2 + 110;  //vector
                            }
                            else
                            {
                                if (infoInts == null || i >= infoInts.Count)
                                    groupType = GroupTypeInvalid;
                                else
                                    groupType = infoInts[i];
                            }
                            node = new ReaderSignalFolder<TReaderSignal>(key2, infoStrings[i], groupType, null, GetFolderPosFromName(infoStrings[i]));
                            // A module folder takes its comment from the first signal that creates
                            // it; MOD_C on later signals is not read.
                            if (mod)
                            {
                                List<string> comments = sig.GetInfoStringsSafe("MOD_C");
                                if (comments.Count > 0 && !string.IsNullOrEmpty(comments[0]))
                                {
                                    string comment = RemoveClassIndex(comments[0]);
                                    node.InfoFields["Comment"] = new List<string>() { comment };
                                }
                            }
                            dict.Add(key2, node);
                            rootCollections.Add(node);
                        }
                        else if (sig.LastConfigured && node.FolderName != infoStrings[i])
                        {
                            node.FolderName = infoStrings[i]; // update folder name if it changed
                        }

                        // MOD takes sub-folder names and types from SUBMOD and SUBMOD_T, and GRP
                        // from the backslash split above. Each level extends key2, so node ends at
                        // the deepest folder and the signal is stored there.
                        if (mod | grp)
                        {
                            if (mod)
                            {
                                subMod = sig.GetInfoStringsSafe("SUBMOD");
                                subModTypes = sig.GetInfoIntsSafe("SUBMOD_T");
                            }
                            for (int iSub = 0; iSub < subMod.Count; iSub++)
                            {
                                var parent = node;
                                key2 = key2 + '\\' + subMod[iSub];
                                dict.TryGetValue(key2, out node);
                                if (node == null)
                                {
                                    int groupType;
                                    if (subModTypes == null || iSub >= subModTypes.Count)
                                        groupType = GroupTypeInvalid;
                                    else
                                        groupType = subModTypes[iSub]; // inherit group type, is changed below if necessary
                                    string key3 = key2;
                                    // For type-112 sub-folders the folder id gets the text before
                                    // the first '.' inserted after the first '}'. The dictionary
                                    // key stays key2 unchanged.
                                    if (subModTypes != null && iSub < subModTypes.Count && subModTypes[iSub] == 112)
                                    {
                                        string selector = null;  //for random inputs in HDQ, add selector definition
                                        var selectorsplit = infoStrings[i].Split('.');
                                        if (selectorsplit.Length > 1 && selectorsplit[0].Length > 0)
                                        {
                                            selector = selectorsplit[0] + ". ";
                                        }
                                        int indexPos = key3.IndexOf('}') + 1;
                                        if (selector != null && indexPos < key3.Length)
                                            key3 = key3.Insert(indexPos, selector);
                                    }
                                    // MOD sub-folders are positioned by their own name and GRP
                                    // sub-folders by the entry's name, so GRP siblings share one
                                    // position.
                                    int pos = mod ? GetFolderPosFromName(subMod[iSub]) : GetFolderPosFromName(infoStrings[i]);
                                    node = new ReaderSignalFolder<TReaderSignal>(key3, subMod[iSub], groupType, parent, pos);
                                    dict.Add(key2, node);
                                    parent.SubFolders.Add(node);
                                }
                            }
                        }
                        // A signal replaces the one stored for its axis when its revision is equal
                        // or higher, so on ties the later signal wins.
                        if (vec | grp)
                        {
                            // save signals with highest revision number
                            Dictionary<int, TReaderSignal> newSigs;
                            if (!unconfiguredGroupSignals.TryGetValue(node, out newSigs))
                            {
                                newSigs = new Dictionary<int, TReaderSignal>();
                                unconfiguredGroupSignals[node] = newSigs;
                            }
                            int axisPos = ordInfoInts[i];
                            if (!newSigs.ContainsKey(axisPos) || newSigs[axisPos].GetRevisionNumber() <= sig.GetRevisionNumber())
                            {
                                newSigs[axisPos] = sig;
                            }
                        }
                        else
                        {
                            // Modules and other keys keep every matching signal, in input order.
                            node.Signals.Add(sig);
                        }
                    }
                }
            }
            // Each folder keeps only the axes whose signal has the folder's highest revision, then
            // adds them sorted by axis. Axes 0 (rev 5), 1 (rev 7) and 2 (rev 7) leave axes 1 and
            // 2.
            foreach (var item in unconfiguredGroupSignals)
            {
                List<int> axisNumbers = new List<int>(item.Value.Keys);
                ulong biggestRevNr = 0;
                foreach (int axis in axisNumbers)
                {
                    ulong revNr = item.Value[axis].GetRevisionNumber();
                    if (revNr > biggestRevNr)
                    {
                        biggestRevNr = revNr;
                    }
                }
                foreach (int axis in axisNumbers)
                {
                    if (item.Value[axis].GetRevisionNumber() != biggestRevNr)
                    {
                        item.Value.Remove(axis);
                    }
                }

                axisNumbers = new List<int>(item.Value.Keys);
                axisNumbers.Sort();
                foreach (int axis in axisNumbers)
                {
                    item.Key.Signals.Add(item.Value[axis]);
                }
            }

            if (grp)
            {
                //set group type of newly created nodes which are with unconfigured axis (only for GROUP to avoid HD 3.9 format incompatibility)
                foreach (var node in dict)
                {
                    var group = node.Value;
                    if (group.GroupType == 313 && group.Parent != null && group.Parent.GroupType == 2) //real group with axis -> unconfigured axis
                    {
                        group.GroupType = 2; //vector
                    }
                }
            }
        }

        /// <summary>
        /// Takes the text before the first space, splits it on '.', and returns the last part that
        /// parses as an int: "1.2.3 Name" gives 3 and "4.x Name" gives 4. An empty name, a name
        /// without a space (where Substring throws and the catch handles it) and a name without a
        /// number all give int.MinValue.
        /// </summary>
        protected static int GetFolderPosFromName(string name)
        {
            try
            {
                //in PDA config only PDO names may start with pos number
                if (string.IsNullOrEmpty(name))
                    return int.MinValue;
                var split = name.Substring(0, name.IndexOf(' ')).Split('.');
                for (int i = split.Length - 1; i >= 0; i--)
                {
                    int lastInt;
                    if (split[i].Length > 0 && int.TryParse(split[i], out lastInt))
                        return lastInt;
                }
            } catch { }
            return int.MinValue;
        }

        /// <summary>
        /// Drops everything up to the first '.' plus the character after it, so "3. Pressure"
        /// becomes "Pressure". Names without '.' or with fewer than two characters after it are
        /// returned unchanged.
        /// </summary>
        protected static string RemoveClassIndex(string name)
        {
            int pos = name.IndexOf('.');
            if (pos >= 0 && pos + 2 < name.Length)
                return name.Remove(0, pos + 2);
            return name;
        }
    }
}
