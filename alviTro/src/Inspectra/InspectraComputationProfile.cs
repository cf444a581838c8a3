/*
 * Holds two ordered lists of computations, analog and digital, on top of the placeholder
 * definitions managed by `InspectraProfileBase`. A computation's position in its list is expected
 * to equal its `Number`: lookup goes by position, and the switch and remove helpers renumber
 * entries to keep the two in step. Placeholder upkeep runs in steps: collect the names the
 * computations use, add definitions for any that are missing, and find the definitions no longer
 * referenced. `Compile` binds the compiler to this profile only while the computations compile.
 * XML loading either rebuilds both lists or updates existing computation objects in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Expressions;
using qualelia.Logging;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    public class InspectraComputationProfile : InspectraProfileBase
    {
        /// <summary>
        /// Static and writable limits shared by every profile. `GetMaxNumber` selects between them:
        /// false gives the digital limit, true gives the analog limit.
        /// </summary>
        public static int GlobalMaxNumberOfAnalog = 512;
        public static int GlobalMaxNumberOfDigital = 512;

        public static int GetMaxNumber(bool bAnalog)
        {
            if (!bAnalog)
                return GlobalMaxNumberOfDigital;
            return GlobalMaxNumberOfAnalog;
        }

        /// <summary>
        /// Only `ProfileBaseType.Computation` gets the computations filter. Every other type gets
        /// the snapshot filter.
        /// </summary>
        public static ExpressionInputFilter GetFilter(ProfileBaseType profType)
        {
            if (profType == ProfileBaseType.Computation)
                return ExpressionInputFilters.InputFilterComputations;
            else
                return ExpressionInputFilters.InputFilterComputationSnapshots;
        }

        public InspectraComputationProfile(ProfileBaseType profType = ProfileBaseType.Computation) : base(profType) { }

        /// <summary>
        /// Always reports the unit of the input signal. Assignments are ignored.
        /// </summary>
        public override EnumOrString<InspectraUnit> SensorUnit { get => new EnumOrString<InspectraUnit>(InspectraUnit.UnitOfInputSignal); set { } }

        public bool UnitOutsideProfile { get; set; }

        /// <summary>
        /// The list references are readonly, but `AnalogComputations` and `DigitalComputations`
        /// expose them as editable `IList`s. Callers can therefore change the contents, which is
        /// what the static helpers below do.
        /// </summary>
        protected readonly List<Computation> analogComputations = new List<Computation>();
        protected readonly List<Computation> digitalComputations = new List<Computation>();

        public IList<Computation> AnalogComputations => analogComputations;

        public IList<Computation> DigitalComputations => digitalComputations;

        public int NbSignalsAnalog => analogComputations.Count;

        public int NbSignalsDigital => digitalComputations.Count;

        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraComputationProfile(ProfileBaseType.Computation);
        }

        public override bool IsDefaultPlaceholderValueSupported(PlaceholderDefinition pd)
        {
            return true;
        }

        /// <summary>
        /// Scans analog computations first, then digital ones. A computation is skipped only when
        /// `onlyUsed` is set and the computation is unused. Because `Computation.IsUsed` is always
        /// true, every computation is scanned. Names that refer to computation or snapshot
        /// placeholders of this profile type, or to special placeholders, are left out. Duplicates
        /// are dropped with a case-sensitive comparison.
        /// </summary>
        public override List<string> GetUsedPlaceholderStrings(CExpressionCompilerBase compiler, bool onlyUsed, bool bIncludeSpeed)
        {
            List<string> result = new List<string>();
            foreach (Computation computation in analogComputations)
            {
                if (!(!computation.IsUsed && onlyUsed))
                {
                    foreach (string placeholderString in computation.GetPresentPlaceholderStrings(compiler))
                    {
                        if (!ComputationPlaceholderDefinition.IsComputationPlaceholder(placeholderString, profileType, this) && !IsSpecialPlaceholder(placeholderString))//no computation/snapshot placeholders
                        {
                            if (!result.Contains(placeholderString))
                                result.Add(placeholderString);
                        }
                    }
                }
            }

            foreach (Computation computation in digitalComputations)
            {
                if (!(!computation.IsUsed && onlyUsed))
                {
                    foreach (string placeholderString in computation.GetPresentPlaceholderStrings(compiler))
                    {
                        if (!ComputationPlaceholderDefinition.IsComputationPlaceholder(placeholderString, profileType, this) && !IsSpecialPlaceholder(placeholderString)) //no computation/snapshot placeholders
                        {
                            if (!result.Contains(placeholderString))
                                result.Add(placeholderString);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the definitions from the last index down to 0, so the returned indices are in
        /// descending order. The caller can remove them one after another without the remaining
        /// indices shifting. Matching ignores case. For example, definitions [A, B, C] with used
        /// names ["a", "c"] return [1], and an empty used set returns [2, 1, 0].
        /// </summary>
        public List<int> GetPlaceholdersToRemoveWhenPruning(IEnumerable<string> usedPlaceholderStrings)
        {
            List<int> placeholdersToRemove = new List<int>();
            for (int n = placeholders.Count - 1; n >= 0; n--)
            {
                bool bPruned = false;
                foreach (string placeholderString in usedPlaceholderStrings)
                {
                    if (string.Compare(placeholderString, placeholders[n].PlaceholderString, true) == 0)
                    {
                        bPruned = true;
                        break;
                    }
                }

                if (!bPruned)
                    placeholdersToRemove.Add(n);
            }
            return placeholdersToRemove;
        }

        /// <summary>
        /// Looks the definition up by placeholder string, ignoring culture and case. If a match
        /// exists, that existing instance is returned and nothing is added, so callers should keep
        /// working with the returned object.
        /// </summary>
        public PlaceholderDefinition AddPlaceholder(PlaceholderDefinition definition)
        {
            PlaceholderDefinition existingDefinition = Placeholders.Find(el => string.Equals(definition.PlaceholderString, el.PlaceholderString, StringComparison.InvariantCultureIgnoreCase));
            if (existingDefinition != null)
                return existingDefinition;
            Placeholders.Add(definition);
            return definition;
        }

        /// <summary>
        /// Every used name not found among the current definitions, ignoring case, is appended to a
        /// copy as a definition of type `Any_DefaultValueNumeric`. The profile's list is replaced
        /// only when the copy grew.
        /// </summary>
        public bool AddNewPlaceholdersToProfile(IEnumerable<string> usedPlaceholderStrings)
        {
            List<PlaceholderDefinition> pdList = Placeholders;
            List<PlaceholderDefinition> modifiedPdList = new List<PlaceholderDefinition>(pdList);

            foreach (string placeholderString in usedPlaceholderStrings)
            {
                bool bFound = false;
                foreach (PlaceholderDefinition definition in pdList)
                {
                    if (string.Compare(definition.PlaceholderString, placeholderString, true) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    PlaceholderDefinition newDefinition = new PlaceholderDefinition(PlaceholderValueType.Any_DefaultValueNumeric);
                    newDefinition.PlaceholderString = placeholderString;
                    modifiedPdList.Add(newDefinition);
                }
            }

            //it might happen that a new placeholder was rejected --> we must return true if numbers changed
            if (pdList.Count < modifiedPdList.Count)
            {
                Placeholders.Clear();
                Placeholders.AddRange(modifiedPdList);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The compiler comes from the configuration, gets the computations input filter and is
        /// bound to this profile.
        /// </summary>
        protected override CExpressionCompilerBase CreateCompiler(IConfig config)
        {
            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            compiler.InputFilter = ExpressionInputFilters.InputFilterComputations;
            compiler.Profile = this;
            return compiler;
        }

        /// <summary>
        /// The base profile compiles first. Then the compiler is bound to this profile for the used
        /// analog and digital computations and unbound at the end, so it does not keep a reference
        /// to the profile.
        /// </summary>
        public override void Compile(CExpressionCompilerBase compiler)
        {
            base.Compile(compiler);
            compiler.Profile = this;
            foreach (Computation computation in analogComputations)
            {
                if (computation.IsUsed)
                    computation.Compile(compiler);
            }
            foreach (Computation computation in digitalComputations)
            {
                if (computation.IsUsed)
                    computation.Compile(compiler);
            }
            compiler.Profile = null;
        }

        /// <summary>
        /// Looks a computation up by list position, which assumes position equals `Number`. Indices
        /// below 0 or at `Count` or beyond return null.
        /// </summary>
        public static Computation GetComputation(IList<Computation> computations, int signalNr)
        {
            if (signalNr < 0 || signalNr >= computations.Count)
                return null;
            return computations[signalNr];
        }

        /// <summary>
        /// Swaps both the list slots and the stored numbers, so position and `Number` still agree
        /// afterwards. For example, switching 0 and 2 moves the former entry 0 to index 2 with
        /// `Number` 2, and the reverse for the other. If either index is out of range, nothing
        /// changes.
        /// </summary>
        public static void SwitchComputations(IConfig config, IList<Computation> computations, int signalNr1, int signalNr2)
        {
            Computation computation1 = GetComputation(computations, signalNr1);
            Computation computation2 = GetComputation(computations, signalNr2);

            if (computation1 == null || computation2 == null)
                return;

            computation1.Number = signalNr2;
            computation2.Number = signalNr1;

            computations[signalNr2] = computation1;
            computations[signalNr1] = computation2;
        }

        /// <summary>
        /// Removes the entry and renumbers everything after it to its new position. For example,
        /// removing index 1 from numbers [0, 1, 2, 3] leaves the former 2 and 3 renumbered as 1 and
        /// 2. There is no range check before `RemoveAt`.
        /// </summary>
        public static void RemoveComputation(IConfig config, IList<Computation> computations, int signalNr)
        {
            computations.RemoveAt(signalNr);

            for (int i = signalNr; i < computations.Count; ++i)
            {
                computations[i].Number = i;
            }
        }

        //change placeholder names in all expressions
        public override void PerformPlaceholderNameChangesInProfile(Dictionary<string, string> nameChanges)
        {
            // Both lists are rewritten, including computations that are not in use.
            foreach (Computation computation in analogComputations)
            {
                computation.PerformPlaceholderNameChanges(nameChanges);
            }
            foreach (Computation computation in digitalComputations)
            {
                computation.PerformPlaceholderNameChanges(nameChanges);
            }
        }

        /// <summary>
        /// Returns true at the first computation that needs a rename, checking analog computations
        /// before digital ones.
        /// </summary>
        public override bool PlaceholderNameChangesRequired(Dictionary<string, string> placeholderNameChanges)
        {
            foreach (Computation computation in analogComputations)
            {
                if (computation.PlaceholderNameChangesRequired(placeholderNameChanges))
                    return true;
            }
            foreach (Computation computation in digitalComputations)
            {
                if (computation.PlaceholderNameChangesRequired(placeholderNameChanges))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Both container elements are written even when empty, after the base profile content. The
        /// container a computation sits in is what records its `Analog` flag.
        /// </summary>
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement rootNode = base.SaveToXml(doc, bHash, bFull);

            XmlElement analogComputationsNode = doc.CreateElement("AnalogComputations");
            XmlElement digitalComputationsNode = doc.CreateElement("DigitalComputations");

            foreach (Computation computation in analogComputations)
                analogComputationsNode.AppendChild(computation.SaveToXml(doc));
            foreach (Computation computation in digitalComputations)
                digitalComputationsNode.AppendChild(computation.SaveToXml(doc));

            rootNode.AppendChild(analogComputationsNode);
            rootNode.AppendChild(digitalComputationsNode);
            XmlHelper.AddElement(rootNode, "UnitsOutsideProfile", UnitOutsideProfile);
            return rootNode;
        }
        
        /// <summary>
        /// Updates the existing computation objects matched by `Number`, so references to them held
        /// elsewhere stay valid. Each node with no matching position gets a new computation
        /// appended at the end of the list. Any exception, including a missing container element,
        /// is only logged, which can leave the lists partly updated.
        /// </summary>
        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            try
            {
                base.LoadFromXmlWithReuse(profileNode);

                XmlElement analogComputationsNode = profileNode["AnalogComputations"];

                int maxSignalNr = -1;
                foreach (XmlNode signalNode in analogComputationsNode.ChildNodes)
                {
                    if (signalNode.Name.Equals("Computation"))
                    {
                        int number = XmlHelper.LoadElementInt(signalNode, "Number");
                        maxSignalNr = Math.Max(maxSignalNr, number);
                        bool bNew = false;
                        Computation computation = GetComputation(analogComputations, number);
                        if (computation == null)
                        {
                            computation = new Computation();
                            bNew = true;
                        }
                        computation.LoadFromXml(signalNode, true);
                        if (bNew)
                            analogComputations.Add(computation);
                    }
                }
                // Trims the surplus entries beyond the highest number loaded. For example, with
                // `Count` 5 and `maxSignalNr` 2, n starts at 2, so two entries are removed and 3
                // remain. With no `Computation` nodes, `maxSignalNr` stays -1 and every entry is
                // removed.
                for (int n = analogComputations.Count - maxSignalNr - 1; (n > 0) && (analogComputations.Count > 0); n-- )
                {
                    analogComputations.RemoveAt(analogComputations.Count-1);
                }
                
                XmlElement digitalComputationsNode = profileNode["DigitalComputations"];
                
                // Reset so the digital trim is based only on the digital numbers.
                maxSignalNr = -1;
                foreach (XmlNode signalNode in digitalComputationsNode.ChildNodes)
                {
                    if (signalNode.Name.Equals("Computation"))
                    {
                        int number = XmlHelper.LoadElementInt(signalNode, "Number");
                        maxSignalNr = Math.Max(maxSignalNr, number);
                        bool bNew = false;
                        Computation computation = GetComputation(digitalComputations, number);
                        if (computation == null)
                        {
                            computation = new Computation();
                            bNew = true;
                        }
                        computation.LoadFromXml(signalNode, false);
                        if (bNew)
                            digitalComputations.Add(computation);
                    }
                }
                // Applies the same trim rule to the digital list.
                for (int n = digitalComputations.Count - maxSignalNr - 1; (n > 0) && (digitalComputations.Count > 0); n--)
                {
                    digitalComputations.RemoveAt(digitalComputations.Count - 1);
                }
                UnitOutsideProfile = XmlHelper.LoadElementBool(profileNode, "UnitsOutsideProfile", false);
            }
            catch (Exception ex)
            {
                // The exception is logged through `garroVik` and not rethrown.
                garroVik.DebugFormat("Load xml with reuse exception, stack trace = " + ex.StackTrace);
            }
        }
        
        /// <summary>
        /// Clears both lists and rebuilds them from new `Computation` objects in XML order. The
        /// loaded `Number` values are not checked against list positions. There is no exception
        /// handling here, so a missing container element makes this method throw.
        /// </summary>
        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            XmlElement analogComputationsNode = profileNode["AnalogComputations"];
            XmlNode digitalComputationsNode = profileNode["DigitalComputations"];

            analogComputations.Clear();
            digitalComputations.Clear();

            foreach (XmlNode signalNode in analogComputationsNode.ChildNodes)
            {
                if (signalNode.Name.Equals("Computation"))
                {
                    Computation computation = new Computation();
                    computation.LoadFromXml(signalNode, true);
                    analogComputations.Add(computation);
                }
            }

            foreach (XmlNode signalNode in digitalComputationsNode.ChildNodes)
            {
                if (signalNode.Name.Equals("Computation"))
                {
                    Computation computation = new Computation();
                    computation.LoadFromXml(signalNode, false);
                    digitalComputations.Add(computation);
                }
            }
            UnitOutsideProfile = XmlHelper.LoadElementBool(profileNode, "UnitsOutsideProfile", false);
        }
    }
}
