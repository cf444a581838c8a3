/*
 * Keeps a registry of preprocessor settings keyed by name, with rules for valid and unique names,
 * automatic naming, renaming and registration. The same dictionary is written to and read from XML
 * in two forms. The plain save holds only public settings. The save for restore is sorted by name
 * and records each setting's protection scheme, which RestoreFromSave uses to reattach protection.
 * The protection manager passed to the constructor is used only by that save-and-restore pair.
 */
using cytaRio.Interfaces;
using cytaRio.Shared.Properties;
using qualeliaUtil;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace cytaRio.Shared.Preprocessing
{
    public class PreprocessManager
    {
        /// <summary>
        /// Each setting is stored under its Name, and renaming goes through DoNameChange so that
        /// the key and Name stay equal.
        /// </summary>
        private readonly Dictionary<string, CPreprocessSettings> preprocessorSettings;
        private readonly IProtectionManager protectionManager;

        public PreprocessManager(IProtectionManager m)
        {
            preprocessorSettings = new Dictionary<string, CPreprocessSettings>();
            protectionManager = m;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it bypass the
        /// name checks below.
        /// </summary>
        public virtual Dictionary<string, CPreprocessSettings> Preprocessors
        {
            get { return preprocessorSettings; }
        }

        /// <summary>
        /// <c>true</c> if given name is not empty and starts with a letter or digit
        /// </summary>
        public static bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            // The pattern tests only the first character, so a name like "A b-c" is valid.
            Regex regex = new Regex(@"^[a-zA-Z0-9]");
            return regex.IsMatch(name);
        }

        public static string CreateNewName(SpecificPreprocessType specificPreprocessType, List<string> existingNames)
        {
            return CreateNewName(EnumUtilityShared.GetStringByEnum(specificPreprocessType), existingNames);
        }

        public static string CreateNewName(List<string> existingNames)
        {
            return CreateNewName(Resources.PreprocessorInitialName, existingNames);
        }

        public static string CreateNewName(string startName, List<string> existingNames)
        {
            // Example: if "Gain" and "Gain1" are taken, the counter reaches 2 and "Gain2" is
            // returned; the comparison is case-sensitive.
            if (!existingNames.Contains(startName))
                return startName;
            int counter = 1;
            string newName = startName + counter.ToString();
            while (existingNames.Contains(newName))
            {
                ++counter;
                newName = startName + counter.ToString();
            }
            return newName;
        }

        public bool IsValidNewName(string name)
        {
            if (!IsValidName(name))
                return false;
            CPreprocessSettings dummy;
            // A name counts as unique when no key equals it; the dictionary uses default string
            // comparison, so names that differ only in case count as different.
            return !preprocessorSettings.TryGetValue(name, out dummy);
        }

        public CPreprocessSettings GetPreprocessor(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            CPreprocessSettings result;
            if (preprocessorSettings.TryGetValue(name, out result))
                return result;
            return null;
        }

        public SpecificPreprocessType GetSpecificPreprocessType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return SpecificPreprocessType.None;
            CPreprocessSettings setting = GetPreprocessor(name);
            // A name not in the registry gives None, the same as an empty name.
            if (setting == null)
                return SpecificPreprocessType.None;
            return setting.SpecificPreprocessType;
        }

        public PreprocessType GetPreprocessType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return PreprocessType.None;
            CPreprocessSettings setting = GetPreprocessor(name);
            if (setting == null)
                return PreprocessType.None;
            return setting.PreprocessType;
        }

        public void DoNameChange(string oldName, string newName)
        {
            CPreprocessSettings p;
            // An unknown oldName is ignored. If newName is already taken, that entry is replaced
            // and drops out of the registry.
            if (preprocessorSettings.TryGetValue(oldName, out p))
            {
                preprocessorSettings.Remove(oldName);
                preprocessorSettings[newName] = p;
                p.Name = newName;
            }
        }

        public string RegisterNamelessPreprocessor(CPreprocessSettings preprocessor)
        {
            List<string> existingNames = new List<string>();
            foreach (var sett in preprocessorSettings)
                existingNames.Add(sett.Key);
            // The name follows the setting's specific type, with a counter suffix added until it
            // is unused, so this registration never overwrites an entry.
            string newName = CreateNewName(preprocessor.SpecificPreprocessType, existingNames);
            preprocessor.Name = newName;
            preprocessorSettings[newName] = preprocessor;
            return newName;
        }


        public bool RegisterPreprocessor(CPreprocessSettings preprocessor, bool bAllowOverwrite)
        {
            string name = preprocessor.Name;
            // With overwrite allowed, only the first-character rule is checked; otherwise the name
            // must also be unused.
            bool bNameOK = bAllowOverwrite ? IsValidName(name) : IsValidNewName(name);
            if (!bNameOK)
                return false;
            preprocessorSettings[name] = preprocessor; // overwrites existing CPreprocessSettings instance with same name
            return true;
        }

        public void UnregisterPreprocessor(string name)
        {
            preprocessorSettings.Remove(name);
        }


        public XmlElement SaveToXml(XmlDocument doc)
        {
            XmlElement elementPreprocessorSettings = doc.CreateElement("Preprocessors");
            foreach (var kvp in preprocessorSettings)
            {
                CPreprocessSettings preprocessSetting = kvp.Value;
                // Non-public settings, such as the order anti-aliasing filter, are left out.
                if (preprocessSetting.IsPublic)
                {
                    XmlElement elementPreprocessSetting = preprocessSetting.SaveToXml(doc);
                    elementPreprocessorSettings.AppendChild(elementPreprocessSetting);
                }
            }
            return elementPreprocessorSettings;
        }

        public void LoadFromXml(XmlNode node, bool bCheckVersionCompatibility = false)
        {
            // The registry is cleared before any check, so a null or incomplete node leaves it
            // empty.
            preprocessorSettings.Clear();
            if (node == null)
                return;
            XmlNode nodePreprocessorSettings = node["Preprocessors"];
            if (nodePreprocessorSettings == null)
                return;
            XmlNodeList preprocessorNodes = nodePreprocessorSettings.SelectNodes("child::Preprocessor");
            if (preprocessorNodes == null)
                return;
            foreach (XmlNode preProcessorNode in preprocessorNodes)
            {
                CPreprocessSettings preProcessSetting = new CPreprocessSettings();
                preProcessSetting.LoadFromXml(preProcessorNode, false, bCheckVersionCompatibility);
                // A later node with the same name replaces an earlier one.
                preprocessorSettings[preProcessSetting.Name] = preProcessSetting;
            }
        }

        public XmlElement SaveForRestore(XmlDocument doc, bool bPublicOnly)
        {
            XmlElement elementPreprocessorSettings = doc.CreateElement("Preprocessors");

            List<CPreprocessSettings> preprocessors = new List<CPreprocessSettings>();
            foreach (KeyValuePair<string, CPreprocessSettings> kvp in preprocessorSettings)
            {
                preprocessors.Add(kvp.Value);
            }
            // Sorting by Name makes the output order independent of dictionary order.
            preprocessors.Sort((x, y) => x.Name.CompareTo(y.Name));
            for (int i = 0; i < preprocessors.Count; ++i)
            {
                CPreprocessSettings setting = preprocessors[i];
                if (!bPublicOnly || setting.IsPublic)
                {
                    XmlElement elementPreprocessSetting = setting.SaveToXml(doc);
                    // When the setting has a protection scheme, its identifier is stored in the
                    // element so that RestoreFromSave can reattach it.
                    CProtectionScheme scheme = protectionManager.GetProtectionScheme(setting);
                    if (scheme != null)
                        XmlHelper.AddElement(elementPreprocessSetting, "ProtectionSchemeIdentifier", scheme.Identifier.FullId.ToString());
                    if (elementPreprocessSetting != null)
                        elementPreprocessorSettings.AppendChild(elementPreprocessSetting);
                }
            }

            return elementPreprocessorSettings;
        }

        public void RestoreFromSave(XmlElement e, bool bPublicOnly)
        {
            List<CPreprocessSettings> parkedPreprocessors = new List<CPreprocessSettings>();
            // Iterates over a copy because entries are removed inside the loop, which the live
            // dictionary's enumerator would reject.
            foreach (var kvp in new Dictionary<string, CPreprocessSettings>(preprocessorSettings))
            {
                // With bPublicOnly false, every entry is parked. With it true, only public entries
                // are parked, and non-public entries stay registered untouched.
                if (kvp.Value.IsPublic || !bPublicOnly)
                {
                    preprocessorSettings.Remove(kvp.Key);
                    parkedPreprocessors.Add(kvp.Value);
                }
            }
            foreach (XmlNode child in e.ChildNodes)
            {
                CPreprocessSettings preprocessor = new CPreprocessSettings();
                preprocessor.LoadFromXml(child, false, false);
                // When a loaded setting's Identifier matches a parked one, the XML is reloaded
                // into that parked instance so outside references to it stay valid. Parked entries
                // with no match are dropped.
                var parked = parkedPreprocessors.Find((x) => { return x.Identifier == preprocessor.Identifier; });
                if (parked != null)
                {
                    preprocessor = parked;
                    preprocessor.LoadFromXml(child);
                }
                // When bPublicOnly is true, non-public settings in the XML are not registered.
                if (!bPublicOnly || preprocessor.IsPublic)
                {
                    preprocessorSettings[preprocessor.Name] = preprocessor;
                    string schemeIdentifier = XmlHelper.LoadElementString(child, "ProtectionSchemeIdentifier", "");
                    Guid guid;
                    // The identifier must parse as a Guid. The scheme is then looked up by the
                    // string and, if found, the setting is added under it.
                    if (Guid.TryParse(schemeIdentifier, out guid))
                    {
                        CProtectionScheme scheme = protectionManager.GetProtectionScheme(schemeIdentifier);
                        if (scheme != null)
                            protectionManager.AddProtectedElement(preprocessor, scheme);
                    }
                }
            }
        }
    }
}
