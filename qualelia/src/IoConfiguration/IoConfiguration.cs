/*
 * Holds an I/O configuration as an array of modules, each with analog and digital signal arrays,
 * plus an array of groups, and answers lookups over them. A string lookup first tries to parse a
 * signal id, which routes through the module number to the module's own signal lookup, and only
 * falls back to a name search when parsing fails. CountSignals walks every module's two signal
 * arrays, and the second constructor stores its valid-only result once as ActiveSignals.
 * Technostring section names are turned into analog signal ids, with the last matched module
 * cached between entries. CIoMetadata maps module numbers to data id strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using qualelia.Utility;
using System.Linq;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// This class represents modules, analog, digital and technostring signals configured in the cytaRio server.
    /// </summary>
    [Serializable]
    public class CIoConfig
    {
        /// <summary>
        /// Zero-length arrays rather than nulls let Search, CountSignals and the LINQ lookups
        /// iterate without null checks.
        /// </summary>
        public CIoConfig()
        {
            modules = new CModule[0];
            groups = new CGroup[0];
            activeSignals = 0;
        }
        public CIoConfig(CModule[] modules, CGroup[] groups)
        {
            // The passed array references are stored as they are, so changes the caller makes to
            // these arrays later are seen here.
            this.modules = modules;
            this.groups = groups;
            // This must follow the modules assignment because CountSignals reads modules, and it
            // runs only once, so ActiveSignals is not recomputed when signals change afterwards.
            activeSignals = CountSignals(true);
        }

        protected CModule[] modules;
        public CModule[] Modules => modules;

        protected CGroup[] groups;
        public CGroup[] Groups
        {
            get { return groups; }
            set { groups = value; }
        }

        /// <summary>
        /// Searches for a signal by its id or, if the id can't be parsed, by its name.
        /// </summary>
        public CSignal Search(string id)
        {
            // A null or empty id returns null before any parse or name search is tried.
            if (string.IsNullOrEmpty(id))
                return null;

            bool valid;
            var sigId = SignalId.Parse(id, out valid);
            // Any string that parses as an id is looked up only by module and signal number, so a
            // signal whose name happens to parse as an id cannot be found by name here.
            if (valid)
                return Search(sigId);

            // The name fallback scans modules in array order, checking analog before digital in
            // each, ignoring case, and returns the first hit, so duplicate names resolve to the
            // earliest signal.
            foreach (CModule module in Modules)
            {
                CSignal[] analog = module.Analog;
                foreach (CSignal signal in analog)
                    if (String.Compare(signal.Name, id, true) == 0)
                        return signal;

                CSignal[] digital = module.Digital;
                foreach (CSignal signal in digital)
                    if (String.Compare(signal.Name, id, true) == 0)
                        return signal;
            }

            return null;
        }

        public CSignal Search(SignalId id)
        {
            // The null-conditional turns an unknown module number into a null result instead of an
            // exception.
            return GetModule((int)id.ModuleNr)?.GetSignal(id);
        }

        public CModule GetModule(int modNr)
        {
            // Returns the first module with that number, or null if none matches.
            return modules.FirstOrDefault(m => m.ModuleNr == modNr);
        }

        /// <summary>
        /// Determines the minimum of all timebases
        /// </summary>
        /// <returns>Returns the minimum timebase.</returns>
        public int GetMinimumTimebase()
        {
            // Only the first signal of each module is read, with analog preferred over digital,
            // and modules without signals are skipped; e.g. analog[0].Timebase 20 in one module
            // and only digital[0].Timebase 5 in another gives 5.
            int timebase = int.MaxValue;
            foreach (CModule module in modules)
            {
                if (module.Analog.Length > 0)
                    timebase = Math.Min(timebase, module.Analog[0].Timebase);
                else if (module.Digital.Length > 0)
                    timebase = Math.Min(timebase, module.Digital[0].Timebase);
            }
            // With no modules, or none that has any signal, the sentinel is still int.MaxValue and
            // 10000 is returned instead.
            if (timebase == int.MaxValue)
                timebase = 10000;
            return timebase;
        }

        /// <summary>
        /// Determines the amount of signals in the signal tree. No possible runtime 
        /// configuration like "SignalsHidden", "SignalsDisplaydefinition" or
        /// "SignalsInDataStore" is taken into amount. Even if a module is not enabled
        /// it is counted, too...
        /// </summary>
        /// <returns>Returns the amount of signals in the signaltree.</returns>
        public int CountSignals(bool bOnlyValid)
        {
            // Example: one module with 3 analog signals, 2 of them Valid, and 1 valid digital
            // signal gives 4 when bOnlyValid is false and 3 when true.
            int nSignals = 0;
            for (int mod = 0; mod < modules.Length; mod++)
            {
                if (!bOnlyValid)
                    nSignals += modules[mod].Analog.Length + modules[mod].Digital.Length;
                else
                {
                    for (int sig = 0; sig < modules[mod].Analog.Length; sig++)
                        if (modules[mod].Analog[sig].Valid)
                            ++nSignals;
                    for (int sig = 0; sig < modules[mod].Digital.Length; sig++)
                        if (modules[mod].Digital[sig].Valid)
                            ++nSignals;
                }
            }
            return nSignals;
        }

        /// <summary>
        /// Set only by the constructors: 0 for an empty configuration, otherwise the valid-signal
        /// count at construction time.
        /// </summary>
        private readonly int activeSignals;
        public int ActiveSignals => activeSignals;

        /// <summary>
        /// With bRemoveMissing false the result has one entry per input name, SignalId.Unassigned
        /// marking each unresolved one, so positions line up; with true, unresolved names are
        /// dropped and positions shift.
        /// </summary>
        public List<SignalId> ConvertTechnostringSectionNamesToIds(IEnumerable<string> names, bool bRemoveMissing)
        {
            List<SignalId> ret;
            if (names is ICollection c)
                ret = new List<SignalId>(c.Count);
            else
                ret = new List<SignalId>();
            // Holds the last looked-up module so consecutive sections of the same module skip the
            // search; a failed lookup leaves it null, forcing a new search next time.
            CModule currentModule = null;
            foreach (string section in names)
            {
                bool bFound = false;
                if (!string.IsNullOrEmpty(section))
                {
                    CTechnostringConfig.SplitSectionName(section, out string moduleTechnoName, out string signalName);
                    // Module names are matched with ordinal, case-sensitive equality, unlike the
                    // case-insensitive name search in Search.
                    if (currentModule is null || currentModule.Name != moduleTechnoName)
                        currentModule = Modules.FirstOrDefault(m => m.Name == moduleTechnoName);
                    if (currentModule != null)
                    {
                        // A section with no signal part maps to the module's first analog signal,
                        // and counts as missing if the module has no analog signals.
                        if (string.IsNullOrEmpty(signalName))
                        {
                            if (currentModule.Analog.Length != 0)
                            {
                                bFound = true;
                                ret.Add(currentModule.Analog[0].Id);
                            }
                        }
                        else
                        {
                            // Only analog signals are searched, by exact case-sensitive name, and
                            // the first match is taken.
                            foreach (CSignal sig in currentModule.Analog)
                            {
                                if (sig.Name == signalName)
                                {
                                    bFound = true;
                                    ret.Add(sig.Id);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Null or empty section names also reach this point unresolved.
                if (!bFound && !bRemoveMissing)
                    ret.Add(SignalId.Unassigned);
            }
            return ret;
        }

    }


    [Serializable]
    public class CIoMetadata
    {
        /// <summary>
        /// Keyed by module number; the field is public and can be replaced or edited directly.
        /// </summary>
        public Dictionary<int, string> InspectraDataIds;

        public CIoMetadata()
        {
            InspectraDataIds = new Dictionary<int, string>();
        }

        public string GetDataId(int moduleNr)
        {
            // A module number with no entry yields an empty string, never null.
            if (InspectraDataIds.TryGetValue(moduleNr, out var dataId))
                return dataId;
            else
                return string.Empty;
        }
    }
    
}
