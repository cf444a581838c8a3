/*
 * Holds a flat list of LengthReaderSignal and builds tree views of it on demand, grouped first by
 * measurement location. CalcMeasurementLocations creates one MeasurementLocation for each distinct
 * signal Location. The Refresh methods then fill that location's module, group or vector folders
 * through CollectGroupStructure, keyed by the MOD, GRP and 2D info keys. Each view is built only
 * while its list on the location is still null. AddSignals drops the whole locations cache, so
 * every view is rebuilt on the next request. The Get methods refresh the view they need and then
 * join the per-location lists into one list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using qualelia.HD.Common.Properties;

namespace qualelia.HD.Common
{
    [DataContract]
    public class LengthReaderStore : HdReaderStore
    {
        public LengthReaderStore(HdStoreId id, List<LengthReaderSignal> signals) : base(id)
        {
            Signals = signals;
        }

        protected LengthReaderStore(LengthReaderStore src, int start, int maxSignals) : base(src)
        {
            // GetSignalRangeCount may adjust maxSignals through ref before it is used as the count
            // for GetRange; when it returns false, the clone gets an empty list.
            if (src.GetSignalRangeCount(start, ref maxSignals))
                Signals = src.Signals.GetRange(start, maxSignals);
            else
                Signals = new List<LengthReaderSignal>();
        }

        public override HdReaderStore Clone(int start = 0, int maxSignals = -1)
        {
            return new LengthReaderStore(this, start, maxSignals);
        }

        public override HdStoreType Type => HdStoreType.Length;
        
        [DataMember] public List<LengthReaderSignal> Signals;

        public override int SignalCount => Signals.Count;

        /// <summary>
        /// Lazily built cache keyed by Location. Signals added later through AddSignals reset it.
        /// </summary>
        Dictionary<string, MeasurementLocation> locations;

        protected override IEnumerable<HdReaderSignal> GetSignalRange(int start, int count)
        {
            // List.GetRange copies the slice and throws if start and count fall outside the list.
            return Signals.GetRange(start, count);
        }

        public override void AddSignals(ICollection<HdReaderSignal> signals)
        {
            foreach (var signal in signals)
            {
                // Signals of any other type are skipped without notice.
                if (signal is LengthReaderSignal lSignal)
                    Signals.Add(lSignal);
            }
            // Dropping the cache means every module, group and vector tree is rebuilt from all
            // signals on the next request.
            locations = null;
        }

        void CalcMeasurementLocations()
        {
            // Built once per set of signals; later calls reuse the cached locations.
            if (locations != null)
                return;

            locations = new Dictionary<string, MeasurementLocation>();

            foreach (LengthReaderSignal signal in Signals)
            {
                var locName = signal.Location;
                // Only the first signal seen for a location creates its entry; the folder trees
                // are filled in later by the Refresh methods.
                if (!locations.ContainsKey(locName))
                    locations[locName] = new MeasurementLocation(locName);
            }
        }

        void RefreshModules()
        {
            CalcMeasurementLocations();

            //collect MODs
            foreach (var ml in locations.Values)
            {
                // A null Modules list marks a location not built yet, so this work runs once per
                // location until AddSignals resets the cache.
                if (ml.Modules == null)
                {
                    var gf = new List<ReaderSignalFolder<LengthReaderSignal>>();
                    ml.Modules = new List<ReaderSignalFolder<LengthReaderSignal>>();
                    ml.DictModules = new Dictionary<string, ReaderSignalFolder<LengthReaderSignal>>();
                    // Here a signal belongs to a location through its Location property; the group
                    // and vector predicates use the first ML info value instead.
                    Func<LengthReaderSignal, bool> lsPred = (sig) => ml.Name == sig.Location;
                    this.CollectGroupStructure(Signals, lsPred, "MOD", null, ml.DictModules, gf);

                    var Vectors = new ReaderSignalFolder<LengthReaderSignal>("Vectors", Resources.Vectors,
                        112, null, -1);
                    //separate 2D Signals in group "Vectors"
                    foreach (var folder in gf)
                    {
                        // Folders with GroupType 112 leave the module list and become children of
                        // the synthetic Vectors folder.
                        if (folder.GroupType == 112)
                            Vectors.SubFolders.Add(folder);
                        else
                            ml.Modules.Add(folder);
                    }

                    foreach (var mf in ml.DictModules.Values)
                    {
                        // Every folder registered in the dictionary is sorted, including nested
                        // ones, not just the top-level list.
                        mf.Signals.Sort(SignalComparer);
                        mf.SubFolders.Sort((f1, f2)=>f1.Pos.CompareTo(f2.Pos)); //sort lists
                    }
                    
                    //insert vectors as last module
                    if (Vectors.SubFolders.Count > 0)
                    {
                        Vectors.SubFolders.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos)); //sort 2D signals
                        ml.Modules.Add(Vectors);
                    }
                }
            }
        }

        public List<ReaderSignalFolder<LengthReaderSignal>> GetModules()
        {
            RefreshModules();
             //collect all in single list
            List<ReaderSignalFolder<LengthReaderSignal>> flds = new List<ReaderSignalFolder<LengthReaderSignal>>();
            // Locations come in dictionary order and each location's modules stay together, so the
            // result is grouped by location.
            foreach (MeasurementLocation loc in locations.Values)
                flds.AddRange(loc.Modules);

            return flds;
        }

        public string GetUngroupedId()
        {
            return HdId.GetTimeGroupId(Id.ServerHost,Id.StoreName, "UNGROUPED");
        }

        void RefreshGroups()
        {
            CalcMeasurementLocations();

            //collect all Groups
            foreach (var ml in locations.Values)
            {
                if (ml.Groups == null)
                {
                    ml.Groups = new List<ReaderSignalFolder<LengthReaderSignal>>();
                    ml.DictGroups = new Dictionary<string, ReaderSignalFolder<LengthReaderSignal>>();
                    // Each signal must carry at least one ML info value, whose first entry is
                    // matched against the location name.
                    Func<HdReaderSignal, bool> lsPred = (sig) => ml.Name == sig.GetInfoStrings("ML")[0];

                    //the folder containing all signals not assigned to a group
                    var gUnassigned = new ReaderSignalFolder<LengthReaderSignal>(GetUngroupedId(), Resources.TreeNoGroup,
                        -1, null, Int32.MaxValue); //add to bottom

                    //add unassigned folder
                    ml.DictGroups.Add(gUnassigned.Id, gUnassigned);

                    //collect groups along the way for each signal
                    this.CollectGroupStructure(Signals, lsPred, "GRP", gUnassigned, ml.DictGroups, ml.Groups);
                    ml.Groups.Add(gUnassigned); //add unassigned folder

                    foreach (var gf in ml.DictGroups.Values)
                    {
                        gf.Signals.Sort(SignalComparer);
                        gf.SubFolders.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos)); //sort lists
                    }
                    //sort whole tree
                    ml.Groups.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos));
                }
            }
        }

        public List<ReaderSignalFolder<LengthReaderSignal>> GetGroups()
        {
            RefreshGroups();
            
             //collect all in single list
            List<ReaderSignalFolder<LengthReaderSignal>> flds = new List<ReaderSignalFolder<LengthReaderSignal>>();
            foreach (MeasurementLocation loc in locations.Values)
                flds.AddRange(loc.Groups);

            return flds;
        }

        void RefreshVectors()
        {
            CalcMeasurementLocations();

            //collect all vectors
            foreach (var ml in locations.Values)
            {
                if (ml.Vectors == null)
                {
                    ml.Vectors = new List<ReaderSignalFolder<LengthReaderSignal>>();
                    ml.DictVectors = new Dictionary<string, ReaderSignalFolder<LengthReaderSignal>>();
                    // As with groups, a signal's location comes from its first ML info value.
                    Func<HdReaderSignal, bool> lsPred = (sig) => ml.Name == sig.GetInfoStrings("ML")[0];

                    //collect groups along the way for each signal
                    this.CollectGroupStructure(Signals, lsPred, "2D", null, ml.DictVectors, ml.Vectors);

                    foreach (var gf in ml.DictVectors.Values)
                    {
                        gf.Signals.Sort(SignalComparer);
                        gf.SubFolders.Sort((f1, f2) => f1.Pos.CompareTo(f2.Pos)); //sort lists
                    }
                }
            }
        }

        public List<ReaderSignalFolder<LengthReaderSignal>> GetVectors()
        {
            RefreshVectors();

            //collect all in single list
            List<ReaderSignalFolder<LengthReaderSignal>> flds = new List<ReaderSignalFolder<LengthReaderSignal>>();
            foreach (MeasurementLocation loc in locations.Values)
                flds.AddRange(loc.Vectors);

            return flds;
        }

        public IEnumerable<MeasurementLocation> GetMeasurementLocations(HdTreeMode mode)
        {
            // Signals and Modules both build the module view; Groups builds the group view; any
            // other mode builds neither.
            switch (mode)
            {
                case HdTreeMode.Signals:
                    RefreshModules();
                    break;
                case HdTreeMode.Modules:
                    RefreshModules();
                    break;
                case HdTreeMode.Groups:
                    RefreshGroups();
                    break;
            }

            // Vectors are built in every mode, after the mode's own view.
            RefreshVectors();

            // Returns the live Values collection of the cache, so a later AddSignals call does not
            // change it, because that call replaces the dictionary instead of clearing it.
            return locations.Values;
        }
    }
}
