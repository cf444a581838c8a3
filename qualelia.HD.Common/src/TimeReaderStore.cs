using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Store of time signals. The module, group and vector trees are built on first request and
    /// cached until signals are added.
    /// </summary>
    [DataContract]
    public class TimeReaderStore: HdReaderStore
    {
        [DataMember]
        public List<TimeReaderSignal> Signals;

        [DataMember]
        public List<TimeReaderPeriod> TimePeriods;

        Dictionary<string, ReaderSignalFolder<TimeReaderSignal>> dictModules;
        List<ReaderSignalFolder<TimeReaderSignal>> modules;

        Dictionary<string, ReaderSignalFolder<TimeReaderSignal>> dictGroups;
        List<ReaderSignalFolder<TimeReaderSignal>> groups;

        Dictionary<string, ReaderSignalFolder<TimeReaderSignal>> dictVectors;
        List<ReaderSignalFolder<TimeReaderSignal>> vectors;

        public TimeReaderStore(HdStoreId id, List<TimeReaderSignal> signals) : base(id)
        {
            Signals = signals;
            TimePeriods = new List<TimeReaderPeriod>();
            modules = null;
            groups = null;
            vectors = null;
        }

        #region clone

        /// <summary>
        /// Copies the requested range of signals and all time periods; the cached trees are not
        /// copied and are rebuilt on demand.
        /// </summary>
        protected TimeReaderStore(TimeReaderStore src, int start, int maxSignals) : base(src)
        {
            if(src.GetSignalRangeCount(start, ref maxSignals))
                Signals = src.Signals.GetRange(start, maxSignals);
            else
                Signals = new List<TimeReaderSignal>();
            TimePeriods = new List<TimeReaderPeriod>(src.TimePeriods);
        }

        public override HdReaderStore Clone(int start = 0, int maxSignals = -1) 
        {
            return new TimeReaderStore(this, start, maxSignals);
        }
        #endregion

        public override HdStoreType Type { get { return HdStoreType.Time; } }

        public override int SignalCount
        {
            get { return Signals.Count; }
        }

        protected override IEnumerable<HdReaderSignal> GetSignalRange(int start, int count)
        {
            return Signals.GetRange(start, count);
        }

        #region adding signals

        public override void AddSignals(ICollection<HdReaderSignal> signals)
        {
            foreach (var signal in signals)
            {
                var timeSig = signal as TimeReaderSignal;
                if (timeSig != null)
                    Signals.Add(timeSig);
            }
            modules = groups = vectors = null;
        }

        public void AddTimePeriods(List<TimeReaderPeriod> timePeriods)
        { 
            TimePeriods.AddRange(timePeriods);
        }

        /// <summary>
        /// A serialized form without TimePeriods would leave it null, so it is replaced with an
        /// empty list to keep AddTimePeriods and cloning working.
        /// </summary>
        [OnDeserialized()]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            if (TimePeriods == null)
            {
                TimePeriods = new List<TimeReaderPeriod>();
            }
        }

        #endregion


        #region tree data retrieval

        /// <summary>
        /// Get all time modules (period nodes), with contained time groups (signal nodes).
        /// Modules and Groups will be sorted by position.
        /// </summary>
        public List<ReaderSignalFolder<TimeReaderSignal>> GetModules()
        {
            if (modules == null)
            {
                dictModules = new Dictionary<string, ReaderSignalFolder<TimeReaderSignal>>();
                modules = new List<ReaderSignalFolder<TimeReaderSignal>>();
                var allModules = new List<ReaderSignalFolder<TimeReaderSignal>>();

                // Passes no ungrouped folder, so signals without MOD or 2D entries are left out of
                // the module tree.
                CollectGroupStructure(Signals, null, "MOD", null, dictModules, allModules);

                // Vector folders found during collection are moved under one "Vectors" folder
                // added last, after the position-sorted modules.
                ReaderSignalFolder<TimeReaderSignal> vectors = new ReaderSignalFolder<TimeReaderSignal>("Vectors", Properties.Resources.Vectors, 2 + 110, null, -1);
                foreach (var item in allModules)
                {
                    if (item.GroupType == 2 + 110)
                        vectors.SubFolders.Add(item);
                    else
                        modules.Add(item);
                }

                foreach (var module in dictModules.Values)
                {
                    module.Signals.Sort((TimeReaderSignal sig1, TimeReaderSignal sig2) =>
                    {
                        int posSig1 = sig1.ModPos;
                        int posSig2 = sig2.ModPos;
                        // If either signal has no position, the sort falls back to the id
                        // comparer.
                        if (posSig1 == int.MinValue || posSig2 == int.MinValue) 
                            return SignalComparer.Compare(sig1, sig2); // legacy case
                        // Subtraction is used because positions are known not to be int.MinValue
                        // here.
                        return sig1.ModPos - sig2.ModPos;
                    });
                    if (module.SubFolders.Count > 0)
                    {
                        module.SubFolders = module.SubFolders.OrderBy(f => f.Pos).ToList();
                    }
                }
                modules = modules.OrderBy(f => f.Pos).ToList();
                if (vectors.SubFolders.Count > 0)
                {
                    vectors.SubFolders.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos));
                    modules.Add(vectors);
                }
            }
            return modules;
        }

        public string GetUngroupedId()
        {
            return HdId.GetTimeGroupId(Id.ServerHost, Id.StoreName, "UNGROUPED");
        }

        /// <summary>
        /// Get all time groups (signal nodes), with contained vectors (period nodes).
        /// Signals without time group will be collected under the ungrouped node.
        /// Modules and Group top nodes will be sorted by position.
        /// </summary>
        public List<ReaderSignalFolder<TimeReaderSignal>> GetGroups()
        {
            if (groups == null)
            {
                groups = new List<ReaderSignalFolder<TimeReaderSignal>>();
                dictGroups = new Dictionary<string, ReaderSignalFolder<TimeReaderSignal>>();
                // The ungrouped folder has position Int32.MaxValue so it sorts last, and it sits
                // in dictGroups so GetGroup finds it.
                var ungroupedNode = new ReaderSignalFolder<TimeReaderSignal>(GetUngroupedId(), Properties.Resources.TreeNoGroup, -1, null, Int32.MaxValue);
                dictGroups.Add(ungroupedNode.Id, ungroupedNode);
                CollectGroupStructure(Signals, null, "GRP", ungroupedNode, dictGroups, groups);
                groups.Add(ungroupedNode);

                foreach (var group in dictGroups.Values)
                {
                    group.SubFolders.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos));
                }

                ungroupedNode.Signals.Sort(SignalComparer);
                // Positions may be int.MinValue, so CompareTo is used instead of a subtraction,
                // which could overflow and misorder.
                groups.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos));
            }
            return groups;
        }

        /// <summary>
        /// Get time groups of vector type (2d), with contained vectors (period nodes).
        /// Modules and Group top nodes will be sorted by position.
        /// </summary>
        public List<ReaderSignalFolder<TimeReaderSignal>> GetVectors()
        {
            if (vectors == null)
            {
                dictVectors = new Dictionary<string, ReaderSignalFolder<TimeReaderSignal>>();
                vectors = new List<ReaderSignalFolder<TimeReaderSignal>>();
                CollectGroupStructure(Signals, null, "2D", null, dictVectors, vectors);
                foreach (var vector in dictVectors.Values)
                {
                    vector.SubFolders.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos));
                }
                vectors.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos));
            }
            return vectors;
        }
        
        /// <summary>
        /// Retrieves time group node by given time group node id. If not yet created, creates the complete time group collection and finds the time group node. 
        /// </summary>
        public ReaderSignalFolder<TimeReaderSignal> GetGroup(string id)
        {
            // Builds all groups on first call; the id must match a key built from this store's
            // host and name.
            if (groups == null)
            {
                GetGroups();
            }
            if (dictGroups.TryGetValue(id, out var ret))
            {
                return ret;
            }
            return null;
        }
        #endregion

    }
}
