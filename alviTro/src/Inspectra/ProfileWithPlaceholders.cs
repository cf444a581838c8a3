using System;
using System.Collections.Generic;
using System.Xml;
using qualelia;
using qualelia.Utility;
namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Base class for all detailed profiles that have placeholders.
    /// The profiles where the compound signals are not configurable, for Rotating equipment and Reciprocating  machines use this profile type.
    /// </summary>
    public abstract class ProfileWithPlaceholders : ProfileBase
    {
        /// <summary>
        /// Event is fired after the LoadFromXml method and all additional calculation and data manipulation has been done.
        /// </summary>
        public event EventHandler ProfilePlaceholdersUpdated;
        /// <summary>
        /// Owned by the profile and exposed directly through Placeholders, so callers mutate this
        /// same list; it is cleared and refilled in place on load and clone rather than replaced.
        /// </summary>
        protected List<PlaceholderDefinition> placeholders;

        protected ProfileWithPlaceholders(ProfileBaseType profileType) : base(profileType)
        {
            placeholders = new List<PlaceholderDefinition>();
        }

        /// <summary>
        /// Placeholder definition for the profile.
        /// </summary>
        public List<PlaceholderDefinition> Placeholders => placeholders;

        /// <summary>
        /// Returns true if the default placeholder value is supported for the given placeholder definition.
        /// </summary>
        public virtual bool IsDefaultPlaceholderValueSupported(PlaceholderDefinition pd) { return false; }

        /// <summary>
        /// Returns true if the placeholder name changes are required for at least one placeholder definition in the profile.
        /// </summary>
        public virtual bool PlaceholderNameChangesRequired(Dictionary<string, string> placeholderNameChanges) { return false; }

        /// <summary>
        /// Performs placeholder name changes in the profile.
        /// </summary>
        /// <param name="nameChanges">Dictionary between old placeholder name (key) and new placeholder name (value).</param>
        public virtual void PerformPlaceholderNameChangesInProfile(Dictionary<string, string> nameChanges)
        {
        }

        /// <summary>
        /// Returns true if the default placeholder value is supported for the given placeholder definition.
        /// </summary>
        public bool IsDefaultPlaceholderValueSupported(string placeholderName)
        {
            // Lookup is case-sensitive, unlike pruning and adding, which compare ignoring case; a
            // miss passes null to the virtual overload, which must tolerate it.
            PlaceholderDefinition pd = placeholders.Find(x => x.PlaceholderString == placeholderName);
            return IsDefaultPlaceholderValueSupported(pd);
        }

        /// <summary>
        /// Performs clone of the placeholders from source profile to target profile.
        /// </summary>
        /// <param name="sourceProfile">Source profile.</param>
        /// <param name="targetProfile">Target profile.</param>
        public static void ClonePlaceholders(InspectraProfileBase sourceProfile, InspectraProfileBase targetProfile)
        {
            // The target list is cleared and refilled in place, so any reference held to the
            // target's Placeholders list sees the cloned definitions.
            List<PlaceholderDefinition> targetPlaceholders = targetProfile.Placeholders;
            targetPlaceholders.Clear();
            foreach (PlaceholderDefinition def in sourceProfile.Placeholders)
            {
                // Each definition is cloned so later edits on the target do not change the source
                // profile.
                targetPlaceholders.Add(def.Clone());
            }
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
            // The base element is written first and the Placeholders node is appended to it, so
            // derived classes add their elements after this one.
            XmlElement thisNode = base.SaveToXml(doc, bHash, bFull);
            XmlElement placeholderRootNode = doc.CreateElement("Placeholders");
            foreach (PlaceholderDefinition def in placeholders)
            {
                XmlElement placeholderNode = def.SaveToXml(doc);
                // The specific flag is written next to each placeholder so that loading can pick
                // the right definition type before reading the rest of the node.
                XmlHelper.AddElement(placeholderNode, "IsSpecificPlaceholder", def.IsSpecificPlaceholder);
                placeholderRootNode.AppendChild(placeholderNode);
            }
            thisNode.AppendChild(placeholderRootNode);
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
            // A missing Placeholders node still clears the list, so loading an old file leaves no
            // placeholders from a previous state.
            XmlNode placeholderRootNode = profileNode["Placeholders"];
            placeholders.Clear();
            if (placeholderRootNode != null)
            {
                foreach (XmlNode node in placeholderRootNode.ChildNodes)
                {
                    if (node.Name.Equals("Placeholder"))
                    {
                        // The flag is read before creating the definition because
                        // CreatePlaceholderDefinition chooses the concrete type from it; files
                        // without the flag fall back to IsSpecificPlaceholderDefault.
                        bool bSpecific = XmlHelper.LoadElementBool(node, "IsSpecificPlaceholder", IsSpecificPlaceholderDefault);
                        var placeholder = CreatePlaceholderDefinition(bSpecific);
                        placeholder.LoadFromXml(node);
                        placeholders.Add(placeholder);
                    }
                }
            }
            // Called last so that subscribers to ProfilePlaceholdersUpdated see the fully loaded
            // list.
            UpdatePlaceholders();
        }

        /// <summary>
        /// Used only when a Placeholder node carries no IsSpecificPlaceholder element.
        /// </summary>
        protected virtual bool IsSpecificPlaceholderDefault
        {
            get { return false; }
        }

        /// <summary>
        /// Derived profiles override this to return a specific definition type; the base ignores
        /// the flag and always returns a numeric default definition.
        /// </summary>
        protected virtual PlaceholderDefinition CreatePlaceholderDefinition(bool bSpecific)
        {
            return new PlaceholderDefinition(PlaceholderValueType.Any_DefaultValueNumeric);
        }

        /// <summary>
        /// Method is called after the LoadFromXml method and all additional calculation and data manipulation.
        /// </summary>
        protected virtual void UpdatePlaceholders()
        {
            ProfilePlaceholdersUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the specified placeholders from structure.
        /// </summary>
        /// <param name="usedPlaceholderStrings">Placeholder strings present in formulas.</param>
        public void PrunePlaceholders(List<string> usedPlaceholderStrings)
        {
            // Iterates backwards so RemoveAt does not shift the entries still to be checked.
            for (int i = placeholders.Count - 1; i >= 0; i--)
			{
                // pruning does not apply to specific placeholders
                if (!placeholders[i].IsSpecificPlaceholder)
                {
                    bool bFound = false;
                    foreach (string str in usedPlaceholderStrings)
                    {
                        // Comparison ignores case, so "Speed" in a formula keeps a placeholder
                        // named "speed".
                        if (string.Compare(str, placeholders[i].PlaceholderString, true) == 0)
                        {
                            bFound = true;
                            break;
                        }
                    }
                
                    if (!bFound)
                    {
                        // An empty usedPlaceholderStrings removes every non-specific placeholder.
                        placeholders.RemoveAt(i);
                    }
                }
			}
        }

        /// <summary>
        /// Gets the placeholders to remove when pruning.
        /// </summary>
        /// <param name="usedPlaceholderStrings">The used placeholder strings.</param>
        /// <returns>Placeholder strings that would be removed.</returns>
        public List<string> GetPlaceholdersToRemoveWhenPruning(List<string> usedPlaceholderStrings)
        {
            // Mirrors PrunePlaceholders without modifying the list, so callers can show what
            // pruning would drop; the result is in reverse list order.
            var placeholdersToRemove = new List<string>();
            for (int i = placeholders.Count - 1; i >= 0; i--)
            {
                // pruning does not apply to specific placeholders
                if (!placeholders[i].IsSpecificPlaceholder)
                {
                    bool bFound = false;
                    foreach (string str in usedPlaceholderStrings)
                    {
                        if (string.Compare(str, placeholders[i].PlaceholderString, true) == 0)
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (!bFound)
                    {
                        placeholdersToRemove.Add(placeholders[i].PlaceholderString);
                    }
                }
            }
            return placeholdersToRemove;
        }

        /// <summary>
        /// Removes the unused placeholders from structure.
        /// </summary>
        /// <param name="compiler">Compiler.</param>
        public void PrunePlaceholders(CExpressionCompilerBase compiler)
        {
            // Do not enable count this profile. Some placeholders may be used in marker/band expressions only,
            // which are removed during Inspectra synchronization of sensors.
            // In this case the placeholders used in these expressions will not be added to the profile.
            // This action would result in second synchronization of inspectra upon any change in the profile,
            // which may be undesired (for ex. in case of size grouping).
            List<string> usedPlaceholderStrings = GetUsedPlaceholderStrings(compiler, false, false);
            // Both flags are false, so every marker is considered and the speed placeholder is not
            // reported as used, which makes it a pruning candidate unless it is specific.
            PrunePlaceholders(usedPlaceholderStrings);
        }

        /// <summary>
        /// Adds the new placeholders to structure, which are part of the formulas and measaurements in other structures.
        /// </summary>
        /// <param name="usedPlaceholderStrings">The placeholders to be checked if they are missing in profile.</param>
        /// <returns>True if new placeholders were added.</returns>
        public bool AddNewPlaceholdersToProfile(List<string> usedPlaceholderStrings)
        {
            // This local shadows the field but refers to the same list; the new list starts as a
            // copy so existing order is kept and new names go to the end.
            List<PlaceholderDefinition> placeholders = Placeholders;
            var newList = new List<PlaceholderDefinition>(placeholders);
            foreach (string str in usedPlaceholderStrings)
            {
                bool bFound = false;
                // Only existing definitions are checked, not names already added in this call, so
                // a name repeated in usedPlaceholderStrings is added once per occurrence.
                foreach (PlaceholderDefinition def in placeholders)
                {
                    if (string.Compare(def.PlaceholderString, str, true) == 0)
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                {
                    PlaceholderDefinition def = new PlaceholderDefinition(PlaceholderValueType.Any_DefaultValueNumeric)
                    {
                        PlaceholderString = str
                    };
                    newList.Add(def);
                }
            }
            // The count grows only when something was added, so this doubles as the "changed"
            // test.
            if (placeholders.Count < newList.Count)
            {
                // Replaced in place so that references to Placeholders stay valid.
                Placeholders.Clear();
                Placeholders.AddRange(newList);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the new placeholders to the profile.
        /// </summary>
        /// <param name="config">The config.</param>
        public void AddNewPlaceholdersToProfile(IConfig config)
        {
            // The base CreateCompiler returns null; profiles that do not override it pass null on
            // to the next overload.
            CExpressionCompilerBase compiler = CreateCompiler(config);
            AddNewPlaceholdersToProfile(compiler);
        }

        /// <summary>
        /// Adds the new placeholders to the profile.
        /// </summary>
        /// <param name="compiler">The compiler.</param>
        public void AddNewPlaceholdersToProfile(CExpressionCompilerBase compiler)
        {
            List<string> usedPlaceholderStrings = GetUsedPlaceholderStrings(compiler, false, false);
            if (AddNewPlaceholdersToProfile(usedPlaceholderStrings))
            {
                // Recompiles only when placeholders were added, so expressions can bind to the new
                // definitions.
                Compile(compiler);
            }
        }

        /// <summary>
        /// Performs compilation of all placeholder expression in the profile.
        /// </summary>
        /// <param name="compiler">Compiler.</param>
        public virtual void Compile(CExpressionCompilerBase compiler)
        {

        }

        /// <summary>
        /// Gets the used placeholder strings recursively in the structure profile.
        /// </summary>
        /// <param name="compiler">Compiler.</param>
        /// <param name="onlyUsed">Only used/enabled elements of the profile are considered..</param>
        /// <param name="bIncludeSpeed">Placeholder "speed" is included in results.</param>
        /// <returns>List off placeholder strings.</returns>
        public virtual List<string> GetUsedPlaceholderStrings(CExpressionCompilerBase compiler, bool onlyUsed, bool bIncludeSpeed)
        {
            // Base profiles report no used placeholders, so pruning through the compiler overload
            // would remove every non-specific placeholder here.
            return new List<string>();
        }

        /// <summary>
        /// Creates the compiler and sets some basic properties.
        /// </summary>
        /// <param name="config">Config.</param>
        /// <returns>Compiler.</returns>
        protected virtual CExpressionCompilerBase CreateCompiler(IConfig config)
        {
            // Derived profiles must override this before AddNewPlaceholdersToProfile(IConfig) is
            // used.
            return null;
        }
    }
}
