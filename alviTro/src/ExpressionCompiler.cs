/*
 * Detects circular references between signals and compiles expression texts into ExpressionInfo
 * objects for an I/O configuration and profile. HasCircRef walks signal references depth first,
 * keeping the current path in a caller-owned list. It shares cyclic and acyclic results through a
 * CircularReferenceCacheBase, which also resolves id strings or names to signals.
 * CExpressionCompilerBase owns an ExpressionManager that calls back into it as channel store and
 * resolves placeholder names from the profile. It also stamps each ExpressionInfo with a
 * compile-run number, so an expression compiles at most once per run unless forced.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Text;
using cytaRio.Shared.Inspectra;
using qualelia;
using qualelia.Logging;
using qualelia.Expressions;
using qualelia.Expressions.Data;


namespace cytaRio.Shared
{
    using qualelia.Utility;
    /// <summary>
    /// Static helpers that search for reference loops and format a found loop for display.
    /// </summary>
    public static class CircularReferenceCommon
    {
        /// <summary>
        /// HasCircRef reports a loop once the path already holds more than this many signals, that
        /// is 33 or more, without searching further.
        /// </summary>
        public const int MaxRecursions = 32;

        /// <summary>
        /// Depth-first search in which passedSignals is the path from the start signal. On true the
        /// path ends with the signal that closed the loop; on false it is left as it was on entry.
        /// </summary>
        public static bool HasCircRef(this ICircularReferenceSignal signal, List<ISignal> passedSignals, CircularReferenceCacheBase circularCache)
        {
            if (signal == null)
                return false;

            // shortcuts
            if (circularCache.NonCircularSignals.Contains(signal.Id))
                return false;

            // Because the HasAdditionalCircRef makes  circular reference check on methods,
            // it is possible to create an  "infinite loop" error.
            // To be on the safe side, the circular reference algorithm will return with
            // the found circular reference,if the number of recursions goes above 32.
            // This will mean a false alarm sometimes, but this will be much more safe.

            if (passedSignals.Count > MaxRecursions)
            {
                passedSignals.Add(signal);
                garroVik.DebugFormat("The circular reference detection algorithm has reached the maximum number of recursions");
                return true;
            }

            // shortcut
            if (circularCache.CircularSignals.TryGetValue(signal.Id, out var circList))
            {
                // A loop cached by an earlier search is appended to the current path, so the path
                // may hold signals before the loop's start.
                passedSignals.AddRange(circList);
                return true;
            }

            // check if signal is already in passedSignals, i.e. we have circular ref.
            for (int i = 0; i < passedSignals.Count; i++)
            {
                // Identity, not id, decides a repeat. Example: path [A, B, C] reaching B again
                // becomes [A, B, C, B], and the loop [B, C, B] is cached under B's id.
                if (ReferenceEquals(passedSignals[i], signal))
                {
                    passedSignals.Add(signal);
                    List<ISignal> circList2 = new List<ISignal>();
                    for (int j = i; j < passedSignals.Count; j++)
                    {
                        circList2.Add(passedSignals[j]);
                    }
                    circularCache.CircularSignals[signal.Id] = circList2;
                    return true;   // circular reference!
                }
            }

            // Subclass hook, checked before the signal is pushed, so an override sees the path
            // without it.
            if (circularCache.HasAdditionalCircRef(signal, passedSignals))
            {
                passedSignals.Add(signal);
                return true;
            }

            // The set drops repeated references, and ids that resolve to no signal are ignored. A
            // signal with no resolvable references counts as acyclic.
            HashSet<ICircularReferenceSignal> returnList = new HashSet<ICircularReferenceSignal>();
            foreach (string id in signal.GetSignalIdsForCircRefCheck())
            {
                ICircularReferenceSignal? newSignal = circularCache.GetCircularSignal(id);
                if (newSignal != null)
                {
                    returnList.Add(newSignal);
                }
            }

            if (returnList.Count > 0)
            {
                // The signal goes onto the path before its references are searched, so any
                // reference back to it is seen as a repeat.
                passedSignals.Add(signal);
                foreach (ICircularReferenceSignal circSignal in returnList)
                {
                    // On a loop the path is returned unpopped, so it still spells out the loop for
                    // GetLoopString.
                    if (HasCircRef(circSignal, passedSignals, circularCache))
                    {
                        return true;
                    }
                }

                passedSignals.RemoveLastIfAny();
            }

            // Recorded only after the whole subtree proved free of loops, letting later searches
            // stop at this signal at once.
            circularCache.NonCircularSignals.Add(signal.Id);
            return false;
        }

        /// <summary>
        /// Joins the entries of GetLoopStringList with newlines and adds no trailing newline. For
        /// example, [A, B, A] gives three lines, the second and third starting with "--&gt; ".
        /// </summary>
        public static string GetLoopString(List<ISignal> loopList)
        {
            if (loopList.Count == 0)
                return string.Empty;

            List<string> list = GetLoopStringList(loopList);
             if (list.Count == 0)
                 return string.Empty;

            StringBuilder sb = new StringBuilder();
            sb.Append(list[0]);
            for (int j = 1; j < list.Count; j++)
            {
                sb.AppendLine();
                sb.Append(list[j]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each entry is the signal's id text, followed by a space and the name when the name is
        /// non-empty. Every entry after the first starts with "--&gt; ".
        /// </summary>
        public static List<string> GetLoopStringList(List<ISignal> loopList)
        {
            List<string> list = new List<string>();

            if (loopList.Count < 1)
                return list;

            for (int i = 0; i < loopList.Count; i++)
            {
                var loopSignal = loopList[i];

                string s;

                s = string.Empty;
                if (i > 0)
                    s += "--> ";
                s += loopSignal.Id.ToString();

                if (!string.IsNullOrEmpty(loopSignal.Name))
                {
                    s = s + " " + loopSignal.Name;
                }

                list.Add(s);
            }

            return list;
        }
    }

    /// <summary>
    /// Resolves id strings and names to signals for the loop search and holds the shared result
    /// caches. With bCacheAllSignals, all input signals are loaded at construction and a missed
    /// lookup returns null. Otherwise signals are fetched from the configuration on demand and
    /// memoized.
    /// </summary>
    public abstract class CircularReferenceCacheBase
    {
        protected IConfig ioConfig;
        private Dictionary<string, ICircularReferenceSignal> idStringToSignal;
        private Dictionary<string, ICircularReferenceSignal> nameToSignal;
        private readonly bool bCacheAllSignals;

        /// <summary>
        /// Ids of signals proven free of loops; read and written by HasCircRef.
        /// </summary>
        public HashSet<SignalId> NonCircularSignals;
        /// <summary>
        /// Maps a signal id to the loop found through it, as a list that starts and ends with that
        /// signal.
        /// </summary>
        public Dictionary<SignalId, List<ISignal>> CircularSignals;

        protected CircularReferenceCacheBase(IConfig ioConfig, bool bCacheAllSignals)
        {
            this.ioConfig = ioConfig;
            this.idStringToSignal = new Dictionary<string, ICircularReferenceSignal>();
            this.nameToSignal = new Dictionary<string, ICircularReferenceSignal>();
            this.bCacheAllSignals = bCacheAllSignals;
            if(bCacheAllSignals)
            {
                CacheAllSignals();
            }

            NonCircularSignals = new HashSet<SignalId>();
            CircularSignals = new Dictionary<SignalId, List<ISignal>>();
        }

        /// <summary>
        /// Only signals implementing ICircularReferenceSignal are kept. Add throws if two of them
        /// share an id string, and for a shared name the first one enumerated wins.
        /// </summary>
        private void CacheAllSignals()
        {
            this.idStringToSignal = new Dictionary<string, ICircularReferenceSignal>();
            this.nameToSignal = new Dictionary<string, ICircularReferenceSignal>();

            foreach (ISignal signal in ioConfig.EnumerateInputSignals())
            {
                if (signal is ICircularReferenceSignal cirSignal)
                {
                    idStringToSignal.Add(signal.Id.IdString, cirSignal);
                    string name = signal.Name;
                    if (!string.IsNullOrEmpty(name) && !nameToSignal.ContainsKey(name))
                    {
                        nameToSignal.Add(name, cirSignal);
                    }
                }
            }
        }

        /// <summary>
        /// Lookup order is the cached id string, then the cached name, then the configuration (only
        /// without full caching). An empty or null id gives null.
        /// </summary>
        internal ICircularReferenceSignal? GetCircularSignal(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            if (idStringToSignal.TryGetValue(id, out ICircularReferenceSignal? signal))
            {
                return signal;
            }
            if (nameToSignal.TryGetValue(id, out signal))
            {
                return signal;
            }

            if (bCacheAllSignals)
                return null;

            SignalId signalId = SignalId.Parse(id, out bool bOk, false);

            // Text that parses as a SignalId is looked up by id only; if no signal matches, null
            // is returned without trying the name. A found signal is cached under the text as
            // given.
            if (bOk)
            {
                ICircularReferenceSignal? x = ioConfig.GetSignalWithSignalId(signalId) as ICircularReferenceSignal;
                if (x != null)
                {
                    idStringToSignal[id] = x;
                    string name = x.Name;
                    if (!string.IsNullOrEmpty(name) && !nameToSignal.ContainsKey(name))
                    {
                        nameToSignal[name] = x;
                    }
                }
                return x;
            }

            // Name with prefix (Band) or without prefix (Channel), will both be found with GetSignalWithName
            ICircularReferenceSignal? channel = ioConfig.GetSignalWithName(id) as ICircularReferenceSignal;
            // A name hit is cached under the signal's IdString and under the given name, replacing
            // any earlier entry for that name.
            if (channel != null)
            {
                idStringToSignal[channel.Id.IdString] = channel;
                nameToSignal[id] = channel;
            }
            return channel;
        }

        /// <summary>
        /// Returns false here; subclasses can report loops that the referenced ids alone do not
        /// show.
        /// </summary>
        public virtual bool HasAdditionalCircRef(ISignal signal, List<ISignal> passedSignals)
        {
            return false;
        }
    }

    public abstract class CExpressionCompilerBase : IChannelDataStore2
    {
        protected IConfig config;

        /// <summary>
        /// Number of the current compile run. An ExpressionInfo whose LastCompileRun equals it
        /// counts as already compiled.
        /// </summary>
        protected int lastCompileRun;
        /// <summary>
        /// Shared by all compilers. Interlocked.Increment gives each new run its own number even
        /// across threads, so stamps from different compilers do not collide.
        /// </summary>
        protected static int globalCompileRun;

        protected ExpressionManager exprManager;
        protected List<PlaceholderDefinition> placeholderDefinitions;
        protected InspectraProfileBase profile;
        protected bool allowUnusedSpecialPlaceholders;

        public abstract bool Offline { get; }

        protected ExpressionInputFilter inputFilter;
        protected bool useCheckCircRefChannelData;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public abstract IChannelData SearchChannel(string id);
        public abstract IChannelData GetTimeChannel();

        /// <summary>
        /// Set to null by Init, and by UpdateIoConfiguration when the configuration changes or a
        /// clear is requested.
        /// </summary>
        protected Hashtable signalDict;
        public abstract IChannelData SearchTextChannel(string id);
        protected abstract void CreateSignalDictionary();

        /// <summary>
        /// After construction no placeholder definitions are known until Profile is set, and unused
        /// special placeholders are allowed.
        /// </summary>
        protected CExpressionCompilerBase(IConfig ioConfig)
        {
            Init(ioConfig);
            placeholderDefinitions = null;
            AllowUnusedSpecialPlaceholders = true;
        }

        /// <summary>
        /// Starts a new compile run, so every ExpressionInfo compiled earlier is compiled again on
        /// its next CompileExpression call. A new ExpressionManager is made each time, so
        /// FilterFunctions set earlier stay with the old manager.
        /// </summary>
        public void Init(IConfig ioConfig)
        {
            config = ioConfig;
            this.signalDict = null;
            exprManager = new ExpressionManager(this);
            lastCompileRun = Interlocked.Increment(ref globalCompileRun);
        }

        /// <summary>
        /// Resolves a name in this order: the profile's band, marker and computation placeholders,
        /// then placeholder definitions by case-insensitive name, then a plain placeholder if the
        /// filter allows it. Returns null when the filter disables placeholders or nothing matches.
        /// </summary>
        public virtual IChannelData SearchPlaceholder(string name)
        {
            if (inputFilter != null
                && !inputFilter.PlaceholdersSupported)
            {
                return null;
            }

            if (profile != null)
            {
                ExpressionInfo expr;
                CInspectraBand? band;
                var type = SpecialPlaceholderType.Peak;
                bool usesLinePlotOrColumb;

                expr = BandPlaceholderDefinition.ParseExpressionInfo(name, profile, out band, out type, out usesLinePlotOrColumb);
                
                // A band needs no parsed expression if its placeholder type requires none. Finding
                // it sets ForceCalculation on the band as a side effect.
                if (CheckBand(band, type))
                {
                    if (!SpecialPlaceholderDefinition.RequiresExpression(type) || expr != null)
                    {
                        band.ForceCalculation = true;
                        return new DummyBandPlaceholderChannelData(band, profile.ProfileType, type);
                    }
                }

                // Markers and computations are tried only when the band parse gave no expression.
                // A band expression rejected by CheckBand therefore goes straight to the
                // definitions.
                if(expr == null)
                {
                    CInspectraMarker? marker;
                    expr = MarkerPlaceholderDefinition.ParseExpressionInfo(name, profile, out marker, out type, out usesLinePlotOrColumb);

                    // Center and Delta marker placeholders need filter support; all marker types
                    // need a used marker or permission for unused ones.
                    if (marker != null
                        && (marker.IsUsed || allowUnusedSpecialPlaceholders)
                        && expr != null
                        && (type != SpecialPlaceholderType.Center && type != SpecialPlaceholderType.Delta || inputFilter == null || inputFilter.CenterDeltaPlaceholdersSupported))
                    {
                        return new DummyMarkerPlaceholderChannelData(marker, profile.ProfileType, type);
                    }
                }

                if(expr == null)
                {
                    Computation computation;
                    expr = ComputationPlaceholderDefinition.ParseExpressionInfo(name, profile, out computation, out type, out usesLinePlotOrColumb);

                    // Only analog and digital signal placeholders of a computation are accepted,
                    // and only if the filter allows result placeholders.
                    if (computation != null 
                        && expr != null
                        && (type == SpecialPlaceholderType.AnalogSignal || type == SpecialPlaceholderType.DigitalSignal)
                        && (inputFilter == null || inputFilter.ResultPlaceholdersSupported))
                    {
                        return new DummyComputationPlaceholderChannelData(computation, profile.ProfileType, type);
                    }
                }
            }

            if (placeholderDefinitions == null)
            {
                return null;
            }

            foreach (PlaceholderDefinition placeholder in placeholderDefinitions)
            {
                // The returned channel carries the definition's own spelling of the name; the
                // Digital and Text value types set its flags.
                if (string.Compare(placeholder.PlaceholderString, name, true) == 0)
                {
                    return new PlaceholderChannelData(placeholder.PlaceholderString,
                        placeholder.ValueType == PlaceholderValueType.Digital,
                        placeholder.ValueType == PlaceholderValueType.Text);
                }
            }

            // With no filter, any unknown name becomes a plain placeholder.
            if (inputFilter == null || inputFilter.IsSupportedSpecialPlaceholder(name))
            {
                return new PlaceholderChannelData(name);
            }

            return null;
        }

        /// <param name="id">identifies the signal to get the info. Can be id (string version), or name with or without prefix.</param>
        public string GetChannelMetadata(string id, ChannelMetaDataType infoType)
        {
            ISignal3? signalResult;

            // The id is tried as a SignalId first and otherwise as a name with or without prefix.
            // No match, a signal that is not ISignal3, or an unknown info type all give an empty
            // string.
            SignalId signalId = SignalId.Parse(id, out bool bOk, false);

            if (bOk)
            {
                signalResult = config.GetSignalWithSignalId(signalId) as ISignal3;
            }
            else
            {
                // Name with prefix (Band) or without prefix (Channel), will both be found with GetSignalWithName
                signalResult = config.GetSignalWithName(id) as ISignal3;
            }

            if (signalResult == null)
            {
                return string.Empty;
            }


            string s;
            switch (infoType)
            {
                case ChannelMetaDataType.Name:
                    s = signalResult.Name;
                    break;
                case ChannelMetaDataType.Unit:
                    s = signalResult.Unit;
                    break;
                case ChannelMetaDataType.Comment1:
                    s = signalResult.Comment1;
                    break;
                case ChannelMetaDataType.Comment2:
                    s = signalResult.Comment2;
                    break;
                default:
                    s = string.Empty;
                    break;
            }

            return s;
        }

        /// <summary>
        /// Example: an unused band fails whatever the filter says when unused placeholders are
        /// disallowed. With a filter lacking result support, Peak, PeakFrequency, RMS, PeakPhase
        /// and Crest are rejected.
        /// </summary>
        protected virtual bool CheckBand(CInspectraBand? band, SpecialPlaceholderType placeholderType)
        {
            if (band == null)
            {
                return false;
            }

            bool returnValue = band.IsUsed || allowUnusedSpecialPlaceholders;
            if (inputFilter == null)
            {
                return returnValue;
            }

            if (!inputFilter.CenterDeltaPlaceholdersSupported)
            {
                returnValue &= placeholderType != SpecialPlaceholderType.Center && 
                    placeholderType != SpecialPlaceholderType.Delta;
            }

            if (!inputFilter.ResultPlaceholdersSupported)
            {
                returnValue &= placeholderType is not SpecialPlaceholderType.Peak and
                    not SpecialPlaceholderType.PeakFrequency and
                    not SpecialPlaceholderType.RMS and
                    not SpecialPlaceholderType.PeakPhase and
                    not SpecialPlaceholderType.Crest;
            }

            return returnValue;
        }

        public virtual void UpdateIoConfiguration(IConfig newConfig, bool bClearSignalCache)
        {
            // The compile-run stamp is kept, so expressions already compiled in this run are not
            // recompiled against the new configuration unless forced.
            if (config != newConfig || bClearSignalCache)
            {
                signalDict = null;
            }
            config = newConfig;
        }

        /// <summary>
        /// Unless bCompileAlways is set, an info already stamped with this run returns at once. The
        /// stamp is written before compiling, so a failing expression is not retried in the same
        /// run.
        /// </summary>
        public void CompileExpression(ExpressionInfo info, bool bDigitalExpected, bool bCompileAlways)
        {
            if (!bCompileAlways)
            {
                if (info.LastCompileRun == lastCompileRun)
                {
                    return; //compile only once per run
                }
                info.LastCompileRun = lastCompileRun;
            }

            // Expression is never null, since its setter turns null into an empty string. Empty
            // text clears every result field.
            if (info.Expression.Length == 0)
            {
                info.Errorpos = -1;
                info.TypeOk = true;
                info.CompiledExpression = null;
                info.CompileError = null;
                return;
            }

            try
            {
                qualelia.Expressions.IExpressionItem? expr = exprManager.Compile(info.Expression, out qualelia.Expressions.ExpressionException? exception);

                if (exception == null)
                {
                    info.Errorpos = -1;
                    // TypeOk only tells whether the result kind matches bDigitalExpected; a
                    // mismatch still keeps the compiled expression.
                    info.TypeOk = expr.Digital == bDigitalExpected; // type ok!
                    info.CompiledExpression = expr;
                    info.CompileError = null;
                }
                else
                {
                    info.Errorpos = exception.ErrorPos;
                    info.TypeOk = true;
                    info.CompiledExpression = null;

                    // A negative error position leaves CompileError null even though
                    // CompiledExpression is null, so a failed compile can carry no message.
                    if (exception.ErrorPos >= 0)
                    {
                        string desc = string.Format(Properties.Resources.ExpressionErrorAtPos, exception.ErrorPos);
                        if (!string.IsNullOrEmpty(exception.SpecificMessage))
                        {
                            info.CompileError = desc + "\r\n" + exception.SpecificMessage;
                        }
                        else
                        {
                            info.CompileError = desc;
                        }
                    }
                    else
                    {
                        info.CompileError = null;
                    }
                }
            }
            catch (System.Exception x)
            {
                // Exceptions thrown while compiling are reported at position 0 with their message.
                info.Errorpos = 0;
                info.TypeOk = true;
                info.CompiledExpression = null;
                info.CompileError = x.Message;
            }
        }

        public void CompileVirtualSignal(ExpressionInfo info, bool bDigitalExpected)
        {
            // A fresh run number makes the stamp check pass, so this always compiles. It also
            // makes every other expression of this compiler count as not yet compiled.
            lastCompileRun = Interlocked.Increment(ref globalCompileRun);
            CompileExpression(info, bDigitalExpected, false);
        }

        public IConfig GetConfig() { return config; }

        private void UpdatePlaceholders(List<PlaceholderDefinition> placeholders)
        {
            placeholderDefinitions = placeholders;
        }

        public InspectraProfileBase Profile
        {
            get { return profile; }
            set
            {
                // A null profile leaves an empty definition list, so SearchPlaceholder falls
                // through to plain placeholders.
                profile = value;
                if (profile != null)
                {
                    UpdatePlaceholders(profile.Placeholders);
                }
                else
                {
                    UpdatePlaceholders(new List<PlaceholderDefinition>());
                }
            }
        }
        public bool AllowUnusedSpecialPlaceholders
        {
            get { return allowUnusedSpecialPlaceholders; }
            set { allowUnusedSpecialPlaceholders = value; }
        }
        public IFilterFunctions FilterFunctions
        {
            get { return exprManager.FilterFunctions; }
            set { exprManager.FilterFunctions = value; }
        }

        /// <summary>
        /// A null filter places no limits on placeholder lookup.
        /// </summary>
        public ExpressionInputFilter InputFilter
        {
            get { return inputFilter; }
            set { inputFilter = value; }
        }

        public bool CheckCircReferences
        {
            get { return useCheckCircRefChannelData; }
            set { useCheckCircRefChannelData = value; }
        }
    }
}
