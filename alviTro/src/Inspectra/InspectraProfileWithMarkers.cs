using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

using qualelia;
using qualelia.Utility;
using qualelia.Data;
using qualelia.Logging;

using cytaRio.Shared.Logging;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Base class for spectrum profiles for Inspectra.
    /// </summary>
    public abstract class InspectraProfileWithMarkers : InspectraProfileBase
    {
        /// <summary>
        /// Maximal number of markers in the profile.
        /// </summary>
        public const int GlobalMaxNumberOfMarkers = 512;

        /// <summary>
        /// Index in this list must equal each marker's MarkerNumber; insert, remove and swap
        /// renumber markers to keep this.
        /// </summary>
        protected BindingList<CInspectraMarker> profileMarkers;

        protected InspectraProfileWithMarkers(ProfileBaseType profileType) : base(profileType)
        {
            // A BindingList is used so bound views are notified when markers are added, removed or
            // replaced.
            profileMarkers = new BindingList<CInspectraMarker>();
        }

        /// <summary>
        /// Returns the binding list of markers.
        /// </summary>
        public BindingList<CInspectraMarker> ProfileMarkers
        {
            get { return profileMarkers; }
            set { profileMarkers = value; }
        }

        /// <summary>
        /// Gets the number of markers.
        /// </summary>
        /// <returns>The number of markers.</returns>
        public int GetNumberOfMarkers()
        {
            return profileMarkers.Count;
        }

        /// <summary>
        /// Gets the used markers from the marker list.
        /// </summary>
        /// <returns>List of used markers.</returns>
        public List<CInspectraMarker> GetUsedMarkers()
        {
            List<CInspectraMarker> usedMarkers = new List<CInspectraMarker>();
            foreach (CInspectraMarker marker in profileMarkers)
            {
                if (marker.IsUsed)
                {
                    usedMarkers.Add(marker);
                }
            }
            return usedMarkers;
        }

        /// <summary>
        /// Removes the marker at specified position.
        /// </summary>
        /// <param name="markerNumber">Number of the marker to be removed.</param>
        /// <param name="updatePlaceholders"> if true change marker numbers in marker placeholders, else not</param>
        public void RemoveMarker(int markerNumber, bool updatePlaceholders, IConfig config)
        {
            // markerNumber is used as a list index; values outside 0..Count-1 throw
            // ArgumentOutOfRangeException from the list.
            if (updatePlaceholders)
            {
                // Runs before the list changes, so references are matched by the old numbers.
                // Renumbering starts at markerNumber + 1 because references to the removed marker
                // itself are left unchanged; references to higher markers drop by one.
                DecreaseMarkerNumberOfPlaceholders(config, markerNumber + 1, 1);
            }
            profileMarkers.RemoveAt(markerNumber);
            if (markerNumber < profileMarkers.Count)
            {
                // Markers after the removed one move down by one, so their numbers are reset to
                // their new index, e.g. removing 2 of 5 makes old 3 and 4 become 2 and 3.
                for (int i = markerNumber; i < profileMarkers.Count; i++)
                {
                    profileMarkers[i].MarkerNumber = i;
                }
            }
        }

        /// <summary>
        /// Inserts the marker.
        /// </summary>
        /// <param name="newMarker">The new marker.</param>
        /// <param name="updatePlaceholders"> if true change marker numbers in marker placeholders, else not </param>
        /// <returns>True if the marker was inserted.</returns>
        public bool InsertMarker(CInspectraMarker newMarker, bool updatePlaceholders, IConfig config)
        {
            // Caps the list at GlobalMaxNumberOfMarkers; the caller gets false and nothing
            // changes.
            if (profileMarkers.Count >= GlobalMaxNumberOfMarkers)
            {
                return false;
            }
            else
            {
                // MarkerNumber equal to Count appends at the end; larger values would leave a gap
                // and are refused. A negative number throws from Insert.
                if (newMarker.MarkerNumber > profileMarkers.Count)
                {
                    return false;
                }
                else
                {
                    profileMarkers.Insert(newMarker.MarkerNumber, newMarker);
                    // Every marker after the insert position moves up by one, e.g. inserting at 1
                    // into 3 markers turns old 1 and 2 into 2 and 3.
                    for (int i = newMarker.MarkerNumber + 1; i < profileMarkers.Count; i++)
                    {
                        profileMarkers[i].MarkerNumber++;
                    }

                    if (updatePlaceholders)
                    {
                        // Starts at the new number; placeholder references for numbers from
                        // the new position onward are handled by ChangeMarkerNumberOfPlaceholders,
                        // which compares against MarkerNumber after the list was already
                        // renumbered.
                        IncreaseMarkerNumberOfPlaceholders(config, newMarker.MarkerNumber, 1);
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Gets the marker.
        /// </summary>
        /// <param name="markerNumber">The marker number.</param>
        /// <returns>Marker at given position.</returns>
        public CInspectraMarker GetMarker(int markerNumber)
        {
            // Out-of-range numbers, including negatives, return null instead of throwing.
            if (markerNumber >= 0 && markerNumber < profileMarkers.Count)
            {
                return profileMarkers[markerNumber];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Performs switch of two markers with given numbers.
        /// </summary>
        /// <param name="config">Config.</param>
        /// <param name="markerNumber1">Marker number 1.</param>
        /// <param name="markerNumber2">Marker number 2.</param>
        public void SwitchMarkers(IConfig config, int markerNumber1, int markerNumber2)
        {
            CInspectraMarker marker1 = GetMarker(markerNumber1);
            CInspectraMarker marker2 = GetMarker(markerNumber2);
            if (marker1 == null || marker2 == null)
            {
                return;
            }
            // Numbers and list positions are swapped together so index and MarkerNumber stay
            // equal.
            marker1.MarkerNumber = markerNumber2;
            marker2.MarkerNumber = markerNumber1;
            profileMarkers[markerNumber2] = marker1;
            profileMarkers[markerNumber1] = marker2;
            // Runs after the swap, so the lookups inside it return the markers in their new
            // positions.
            SwitchMarkerPlaceholders(config, markerNumber1, markerNumber2);
        }

        /// <summary>
        /// Performs clone of the markers from source profile to target profile.
        /// </summary>
        /// <param name="sourceProfile">Source profile.</param>
        /// <param name="targetProfile">Target profile.</param>
        public static void CloneMarkers(InspectraSpectrumProfile sourceProfile, InspectraSpectrumProfile targetProfile)
        {
            var sourceList = sourceProfile.ProfileMarkers;
            var targetList = targetProfile.ProfileMarkers;
            int count = sourceList.Count;
            // Target is capped at GlobalMaxNumberOfMarkers even if the source holds more.
            if (count > GlobalMaxNumberOfMarkers)
            {
                count = GlobalMaxNumberOfMarkers;
            }
            XmlDocument doc = new XmlDocument();
            for (int i = 0; i < count; i++)
            {
                if (i >= targetList.Count)
                {
                    targetList.Add(new CInspectraMarker());
                }

                // Each marker is copied through XML so the target keeps its own marker instances,
                // which existing bindings to targetList may hold.
                XmlElement temp = sourceList[i].SaveToXml(doc);
                targetList[i].LoadFromXml(temp);
            }

            // Trims surplus target markers; when the source exceeds the cap diff is negative and
            // the loop does nothing.
            var diff = targetList.Count - sourceList.Count;
            for (int i = 0; i < diff; i++)
            {
                targetList.RemoveAt(targetList.Count - 1);
            }
        }

        /// <summary>
        /// Determines whether the specified object has equal markers.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>True if the markers are equal.</returns>
        public bool HasEqualMarkers(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var profile = obj as InspectraSpectrumProfile;
            if (profile == null)
            {
                return false;
            }
            // Marker order matters; the same markers in a different order are not equal.
            if (profileMarkers.Count != profile.ProfileMarkers.Count)
            {
                return false;
            }

            for (int j = 0; j < ProfileMarkers.Count; ++j)
            {
                if (!ProfileMarkers[j].EqualsNotOverride(profile.ProfileMarkers[j]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the profile for an inspectra in XML format.
        /// </summary>
        /// <param name="doc">Document.</param>
        /// <param name="bHash">True when saved to disk = always false for the AdvancedDetailed and BasicDetailed profiles since they do not support formulas.</param>
        /// <param name="bFull">True when Pda files should also be included.</param>
        /// <returns>XmlElement containing all the information from the profile.</returns>
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement thisNode = base.SaveToXml(doc, bHash, bFull);
            // No Markers element is written for an empty list; loading then yields an empty list
            // too.
            if (ProfileMarkers.Count > 0)
            {
                XmlElement markerRoot = doc.CreateElement("Markers");
                foreach (CInspectraMarker marker in ProfileMarkers)
                {
                    markerRoot.AppendChild(marker.SaveToXml(doc));
                }
                thisNode.AppendChild(markerRoot);
            }
            return thisNode;
        }

        /// <summary>
        /// Loads the profile from XML format.
        /// </summary>
        /// <param name="profileNode">Profile node in XML format.</param>
        /// <param name="bCreateNewInternalId">In true create a new internal ID for the new profile.</param>
        /// <param name="bCheckVersionCompatibility">In true check is the version of the XML document compatible with the version required for the current profile.</param>
        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
            // Cleared even when the Markers node is absent, so no markers from a previous state
            // survive.
            profileMarkers.Clear();
            XmlNode markerRoot = profileNode["Markers"];
            if (markerRoot != null)
            {
                foreach (XmlNode node in markerRoot.ChildNodes)
                {
                    // Markers are added in document order; their stored MarkerNumber is not
                    // checked against the position.
                    if (node.Name.Equals("Marker"))
                    {
                        CInspectraMarker marker = new CInspectraMarker();
                        marker.LoadFromXml(node);
                        profileMarkers.Add(marker);
                    }
                }
            }
        }

        /// <summary>
        /// Loads this profile from xml with reuse.
        /// </summary>
        /// <param name="profileNode">XML profile node.</param>
        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            // Unlike LoadFromXml, existing marker instances are updated in place so references to
            // them stay valid.
            base.LoadFromXmlWithReuse(profileNode);
            XmlNode markerRoot = profileNode["Markers"];
            if (markerRoot != null)
            {
                int maxMarkerNumber = -1;
                foreach (XmlNode node in markerRoot.ChildNodes)
                {
                    if (node.Name.Equals("Marker"))
                    {
                        int markerNumber = XmlHelper.LoadElementInt(node, "MarkerNumber");
                        // Numbers outside 0..GlobalMaxNumberOfMarkers-1 abort the load with
                        // InvalidIoConfigFile.
                        if (markerNumber < 0 || markerNumber >= GlobalMaxNumberOfMarkers)
                        {
                            throw new AlviTroException("InvalidIoConfigFile");
                        }
                        maxMarkerNumber = Math.Max(markerNumber, maxMarkerNumber);
                        bool bAddNew = false;
                        // An existing marker at that number is reused; otherwise a new one is
                        // appended at the end, not at markerNumber.
                        CInspectraMarker marker = GetMarker(markerNumber);
                        if (marker == null)
                        {
                            marker = new CInspectraMarker();
                            bAddNew = true;
                        }
                        marker.LoadFromXml(node);
                        if (bAddNew)
                        {
                            profileMarkers.Add(marker);
                        }
                    }
                }
                // Drops trailing markers beyond the highest number in the file, e.g. 6 markers
                // with a maximum of 3 removes 2. With no Marker nodes maxMarkerNumber stays -1 and
                // every marker is removed.
                for (int i = profileMarkers.Count - maxMarkerNumber - 1; i > 0 && profileMarkers.Count > 0; --i)
                {
                    profileMarkers.RemoveAt(profileMarkers.Count - 1);
                }
            }
        }

        /// <summary>
        /// Performs placeholder name changes in the profile.
        /// </summary>
        /// <param name="nameChanges">Dictionary between old placeholder name (key) and new placeholder name (value).</param>
        public override void PerformPlaceholderNameChangesInProfile(Dictionary<string, string> nameChanges)
        {
            base.PerformPlaceholderNameChangesInProfile(nameChanges);
            foreach (var marker in profileMarkers)
            {
                marker.PerformPlaceholderNameChanges(nameChanges);
            }
        }

        public override bool PlaceholderNameChangesRequired(Dictionary<string, string> placeholderNameChanges)
        {
            // The base result is checked first; then markers decide whether changes are needed.
            if (base.PlaceholderNameChangesRequired(placeholderNameChanges))
            {
                return true;
            }

            foreach (CInspectraMarker marker in profileMarkers)
            {
                if (marker.PlaceholderNameChangesRequired(placeholderNameChanges))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets all expression infos in profile recursively.
        /// </summary>
        /// <param name="expressionInfos">Expression infos list to be updated.</param>
        public virtual void GetAllExpressionInfos(List<ExpressionInfo> expressionInfos)
        {
            foreach (CInspectraMarker marker in profileMarkers)
            {
                marker.GetAllExpressionInfos(expressionInfos);
            }
        }

        private void SwitchMarkerPlaceholders(IConfig config, int markerNumber1, int markerNumber2)
        {
            List<ExpressionInfo> expressionInfos = new List<ExpressionInfo>();
            // Expressions are collected before resolving names so both replacements use the
            // original markers.
            GetAllExpressionInfos(expressionInfos);
            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            compiler.Profile = this;
            CInspectraMarker marker1 = GetMarker(markerNumber1);
            CInspectraMarker marker2 = GetMarker(markerNumber2);
            if (marker1 == null || marker2 == null)
            {
                return;
            }
            string markerName1 = marker1.MarkerName;
            string markerName2 = marker2.MarkerName;

            foreach (ExpressionInfo expressionInfo in expressionInfos)
            {
                if (expressionInfo.CompiledExpression != null)
                {
                    HashSet<string> placeholders = new HashSet<string>();
                    expressionInfo.CompiledExpression.GetPlaceholders(placeholders);
                    bool bChanged = false;
                    var replacements = new Dictionary<string, string>();
                    foreach (var placeholder in placeholders)
                    {
                        string replaced = null;
                        CInspectraMarker placeholderMarker;
                        // Placeholders that cannot be parsed, have no marker, or refer to a marker
                        // of another profile are left unchanged.
                        if (MarkerPlaceholderDefinition.ParseExpressionInfo(placeholder, this, out placeholderMarker, out _, out bool bDifferentMarker) != null && placeholderMarker != null && !bDifferentMarker)
                        {
                            // Marker numbers here are already swapped, so a placeholder resolving
                            // to markerNumber1 now points at the marker that moved there.
                            if (placeholderMarker.MarkerNumber == markerNumber1)
                            {
                                replaced = MarkerPlaceholderDefinition.ReplaceMarkerNumberOrNameInMarkerPlaceholder(placeholder, markerName2, ProfileType, markerNumber2, false);
                            }
                            else if (placeholderMarker.MarkerNumber == markerNumber2)
                            {
                                replaced = MarkerPlaceholderDefinition.ReplaceMarkerNumberOrNameInMarkerPlaceholder(placeholder, markerName1, ProfileType, markerNumber1, false);
                            }
                        }
                        if (replaced != null)
                        {
                            string search = PlaceholderDefinition.GetPlaceholderStringWithBrackets(placeholder);
                            string with = PlaceholderDefinition.GetPlaceholderStringWithBrackets(replaced);
                            // Every occurrence of the bracketed placeholder is rewritten, all
                            // placeholders in one pass, so a rewritten one is not rewritten back.
                            replacements[search] = with;
                            bChanged = true;
                        }
                    }
                    if (bChanged)
                    {
                        expressionInfo.Expression = ReplacePlaceholdersAtOnce(expressionInfo.Expression, replacements);
                        // Recompiled only when the text changed, so untouched expressions keep
                        // their compiled form.
                        compiler.CompileExpression(expressionInfo, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Increases the number in marker placeholders recursively for the given interval.
        /// </summary>
        /// <param name="config">Config.</param>
        /// <param name="markerNumberFrom">The inclusive lower bound of marker number.</param>
        /// <param name="numberToIncrease">Number by which is incremented.</param>
        public void IncreaseMarkerNumberOfPlaceholders(IConfig config, int markerNumberFrom, int numberToIncrease)
        {
            ChangeMarkerNumberOfPlaceholders(config, markerNumberFrom, numberToIncrease, true);
        }

        /// <summary>
        /// Decreases the number in marker placeholders recursively for the given interval.
        /// </summary>
        /// <param name="config">Config.</param>
        /// <param name="markerNumberFrom">The inclusive lower bound of marker number.</param>
        /// <param name="numberToDecrease">Number by which is decremented.</param>
        public void DecreaseMarkerNumberOfPlaceholders(IConfig config, int markerNumberFrom, int numberToDecrease)
        {
            ChangeMarkerNumberOfPlaceholders(config, markerNumberFrom, numberToDecrease, false);
        }

        private void ChangeMarkerNumberOfPlaceholders(IConfig config, int markerNumberFrom, int numberToChange, bool increaseTrueDecreaseFalse)
        {
            List<ExpressionInfo> expressionInfos = new List<ExpressionInfo>();
            GetAllExpressionInfos(expressionInfos);
            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            compiler.Profile = this;
            int sign = increaseTrueDecreaseFalse ? 1 : -1;

            foreach (ExpressionInfo expressionInfo in expressionInfos)
            {
                // Compiled first so the placeholders reflect the current expression text.
                compiler.CompileExpression(expressionInfo, false, true);
                if (expressionInfo.CompiledExpression != null)
                {
                    HashSet<string> placeholders = new HashSet<string>();
                    expressionInfo.CompiledExpression.GetPlaceholders(placeholders);
                    bool bChanged = false;
                    var replacements = new Dictionary<string, string>();
                    foreach (var placeholder in placeholders)
                    {
                        string replaced = null;
                        ExpressionInfo expressionInfoPlaceholder = MarkerPlaceholderDefinition.ParseExpressionInfo(placeholder, this, out CInspectraMarker placeholderMarker, out SpecialPlaceholderType specialType, out bool bDifferentMarker);
                        if (placeholderMarker != null)
                        {
                            // Special placeholders that require an expression are renumbered only
                            // when their expression could be parsed.
                            if (expressionInfoPlaceholder != null || !SpecialPlaceholderDefinition.RequiresExpression(specialType))
                            {
                                // Only references at or above markerNumberFrom move, e.g. from 3
                                // with a decrease of 1 turns marker 4 into 3 and leaves 2 alone.
                                if (!bDifferentMarker && placeholderMarker.MarkerNumber >= markerNumberFrom)
                                {
                                    int newNumber = placeholderMarker.MarkerNumber + sign * numberToChange;
                                    // The marker name is passed empty so only the number is
                                    // written into the placeholder.
                                    replaced = MarkerPlaceholderDefinition.ReplaceMarkerNumberOrNameInMarkerPlaceholder(placeholder, string.Empty, ProfileType, newNumber, false);
                                }
                            }
                        }
                        if (replaced != null)
                        {
                            string search = PlaceholderDefinition.GetPlaceholderStringWithBrackets(placeholder);
                            string with = PlaceholderDefinition.GetPlaceholderStringWithBrackets(replaced);
                            replacements[search] = with;
                            bChanged = true;
                        }
                    }
                    if (bChanged)
                    {
                        expressionInfo.Expression = ReplacePlaceholdersAtOnce(expressionInfo.Expression, replacements);
                        compiler.CompileExpression(expressionInfo, false, true);
                    }

                }
            }
        }

        /// <summary>
        /// Replaces all given placeholders in one pass, so a replaced text is never replaced again.
        /// </summary>
        protected static string ReplacePlaceholdersAtOnce(string expression, Dictionary<string, string> replacements)
        {
            // The longest placeholder that matches at a position wins.
            string pattern = String.Join("|", replacements.Keys.OrderByDescending(p => p.Length).Select(Regex.Escape));
            return Regex.Replace(expression, pattern, m => replacements[m.Value]);
        }

        /// <summary>
        /// Gets the used placeholder strings recursively in the structure profile.
        /// </summary>
        /// <param name="compiler">Compiler.</param>
        /// <param name="onlyUsed">Only used/enabled elements of the profile are considered..</param>
        /// <param name="bIncludeSpeed">Placeholder "speed" is included in results.</param>
        /// <returns>List off placeholder strings.</returns>
        public override List<string> GetUsedPlaceholderStrings(CExpressionCompilerBase compiler, bool onlyUsed, bool bIncludeSpeed)
        {
            List<string> placeholders = new List<string>();
            // With onlyUsed false all markers are scanned, including unused ones.
            var markers = onlyUsed ? GetUsedMarkers() : new List<CInspectraMarker>(this.profileMarkers);
            foreach (CInspectraMarker marker in markers)
            {
                List<string> list = marker.GetPresentPlaceholderStrings(compiler, onlyUsed);
                foreach (string placeholder in list)
                {
                    // Marker, band and special placeholders are excluded because they are resolved
                    // from the profile itself rather than stored as definitions; duplicates are
                    // skipped with a case-sensitive check.
                    if (!placeholders.Contains(placeholder)
                        && !MarkerPlaceholderDefinition.IsMarkerPlaceholder(placeholder, profileType, null)
                        && !BandPlaceholderDefinition.IsBandPlaceholder(placeholder, profileType, null, true)
                        && !IsSpecialPlaceholder(placeholder))
                    {
                        // Speed is left out unless requested, compared ignoring case.
                        if (bIncludeSpeed || string.Compare(placeholder, PlaceholderDefinition.SpeedPlaceholderName, true) != 0)
                        {
                            placeholders.Add(placeholder);
                        }
                    }
                }
            }
            return placeholders;
        }

        /// <summary>
        /// Creates the compiler and sets some basic properties.
        /// </summary>
        /// <param name="config">Config.</param>
        /// <returns>Compiler.</returns>
        protected override CExpressionCompilerBase CreateCompiler(IConfig config)
        {
            CExpressionCompilerBase compiler = config.CreateCompiler(true);
            // Marker expressions in this profile are compiled with the band input filter.
            compiler.InputFilter = ExpressionInputFilters.InputFilterBands;
            compiler.Profile = this;
            return compiler;
        }

        public override void Compile(CExpressionCompilerBase compiler)
        {
            base.Compile(compiler);
            // The compiler is tied to this profile only for the loop and reset to null afterwards,
            // so it is not left pointing here.
            compiler.Profile = this;
            foreach (CInspectraMarker marker in profileMarkers)
            {
                // Unused markers are not compiled.
                if (marker.IsUsed)
                {
                    marker.Compile(compiler);
                }
            }
            compiler.Profile = null;
        }

    }
}
