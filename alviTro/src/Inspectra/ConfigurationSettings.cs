/*
 * Holds the input configuration of one analysis profile as a list of per-input settings objects,
 * and saves, loads, clones and compares it. InputSettings is the shared base. Each profile type
 * has a subclass that adds its own signal slots and extends cloning, equality, XML and input
 * renaming by calling the base version first. Every input in a configuration is built through the
 * static factory for the configuration's profile type. Named placeholder values live in a
 * dictionary that Update keeps in step with a list of placeholder definitions. Callers read signal
 * and vector ids back through the GetSignalInputIds and GetVectorInputIds chains.
 */
using cytaRio.Shared.Inspectra.Import;
using cytaRio.Shared.Preprocessing;
using qualelia;
using qualelia.SharedUtility;
using qualelia.SharedUtility.Runs;
using qualelia.Utility;
using cytaRio.Shared.Properties;
using qualelia.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Owns the ordered input list of one profile; the index of an input is its position in
    /// inputSettings and drives its default title.
    /// </summary>
    public class ConfigurationSettings
    {
        /// <summary>
        /// Starts with one default input at index 0 and an empty profile name; the profile type is
        /// fixed for the object's lifetime.
        /// </summary>
        public ConfigurationSettings(ProfileBaseType profileType)
        {
            InputSettings s = CreateInputSettings(profileType, 0);
            inputSettings.Add(s);
            this.profileType = profileType;
            profileName = String.Empty;
        }

        /// <summary>
        /// Builds a fresh settings object of the profile's subclass and gives it the default title
        /// for its position, e.g. index 0 becomes the title resource followed by " 1".
        /// </summary>
        private static InputSettings CreateInputSettings(ProfileBaseType profileType, int inputIndex)
        {
            InputSettings ips = InputSettings.CreateInputSettings(profileType);
            ips.InitInputTitle(inputIndex);
            return ips;
        }

        /// <summary>
        /// Returns null rather than throwing for an index outside 0..Count-1.
        /// </summary>
        public InputSettings GetInputSettings(int index)
        {
            if ((index >= 0) && (index < inputSettings.Count))
                return inputSettings[index];
            return null;
        }

        /// <summary>
        /// Gives the stored name when it is non-empty, otherwise the default title for that index;
        /// an out-of-range index or a null entry yields an empty string.
        /// </summary>
        public string GetInputTitle(int inputIndex)
        {
            if ((inputIndex < 0) || (inputIndex >= inputSettings.Count))
                return string.Empty;

            InputSettings input = inputSettings[inputIndex];
            if (input == null)
                return string.Empty;
            string title = input.Name;
            if (!string.IsNullOrEmpty(title))
                return title;
            return InputSettings.GetDefaultInputTitle(inputIndex, ProfileType);
        }

        public int GetNrInputSettings()
        {
            return inputSettings.Count;
        }

        /// <summary>
        /// Returns the live internal list, so adding or removing through it changes this
        /// configuration and skips the one-input check in RemoveInputSettings.
        /// </summary>
        public List<InputSettings> GetAllInputSettings()
        {
            return inputSettings;
        }

        /// <summary>
        /// The new input's index is the count before adding, so with two inputs it lands at index 2
        /// with a default title ending in " 3"; that index is returned.
        /// </summary>
        public int AddInputSettings()
        {
            inputSettings.Add(CreateInputSettings(profileType, inputSettings.Count));
            return inputSettings.Count - 1;
        }

        /// <summary>
        /// Refuses to remove the last remaining input; otherwise returns whether the object was
        /// found by reference and removed.
        /// </summary>
        public bool RemoveInputSettings(InputSettings ips)
        {
            if (inputSettings.Count == 1) 
                return false;
            return inputSettings.Remove(ips);
        }

        /// <summary>
        /// Replaces the whole list with the given elements without checking their profile type; the
        /// elements themselves are shared, not copied.
        /// </summary>
        public void OverruleInputSettings(List<InputSettings> l)
        {
            inputSettings.Clear();
            inputSettings.AddRange(l);
        }
        /// <summary>
        /// Silently ignores a null value, a value of another profile type and an out-of-range
        /// index, so the caller cannot tell whether the replacement happened.
        /// </summary>
        public void OverruleInputSettings(int inputIndex, InputSettings s)
        {
            if (s == null)
                return;
            if (s.ProfileType != profileType)
                return;
            if ((inputIndex >= 0) && (inputIndex < inputSettings.Count))
                inputSettings[inputIndex] = s;
        }

        public string ProfileName
        {
            get { return profileName;  }
            set { profileName = value; }
        }

        public ProfileBaseType ProfileType => profileType;

        protected string profileName;
        protected ProfileBaseType profileType;
        /// <summary>
        /// Initialised here so the constructor's Add has a list to fill.
        /// </summary>
        protected List<InputSettings> inputSettings = new List<InputSettings>();

        /// <summary>
        /// Compares profile name and inputs position by position; the profile type itself is not
        /// compared, but differing subclasses fail in the per-input checks.
        /// </summary>
        public bool EqualsNotOverride(ConfigurationSettings other)
        {
            if (other == null)
                return false;
            if (profileName != other.ProfileName)
                return false;
            if (inputSettings.Count != other.inputSettings.Count)
                return false;
            for (int i = 0; i < inputSettings.Count; i++)
            {
                if (!inputSettings[i].EqualsNotOverride(other.inputSettings[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Deep copy: each input is cloned, then the default input made by the constructor is
        /// discarded by OverruleInputSettings in favour of the clones.
        /// </summary>
        public ConfigurationSettings Clone()
        {
            List<InputSettings> newInputSettings = new List<InputSettings>();
            foreach (InputSettings inpSettings in inputSettings)
            {
                newInputSettings.Add(inpSettings.Clone());
            }

            ConfigurationSettings newConfigurationSettings = new ConfigurationSettings(this.profileType)
            {
                ProfileName = this.ProfileName
            };
            newConfigurationSettings.OverruleInputSettings(newInputSettings);
            return newConfigurationSettings;
        }

        /// <summary>
        /// Writes one ConfigurationSettings element holding ProfileName followed by one
        /// InputSettings element per input, in list order, which LoadFromXml relies on.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("ConfigurationSettings");
            XmlHelper.AddElement(xmlOut, "ProfileName", this.ProfileName);
            foreach (InputSettings inpSettings in inputSettings)
            {
                inpSettings.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Looks for a ConfigurationSettings child of the given node; if absent the current state
        /// is left untouched.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            XmlNode xmlConfigurationSettings = xmlIn["ConfigurationSettings"];
            if (xmlConfigurationSettings == null)
                return;
            profileName = XmlHelper.LoadElementString(xmlConfigurationSettings, "ProfileName");
            
            // The list is cleared only after the element is found, so with no InputSettings
            // children the configuration ends with zero inputs.
            XmlNodeList inputNodes = xmlConfigurationSettings.SelectNodes("child::InputSettings");
            inputSettings.Clear();
            if (inputNodes != null)
            {
                foreach (XmlNode inputNode in inputNodes)
                {
                    // Each input is created through AddInputSettings with this object's profile
                    // type and default title, then overwritten by the stored values; the profile
                    // type is not read from the XML.
                    InputSettings inpSettings = inputSettings[AddInputSettings()];
                    inpSettings.LoadFromXml(inputNode);
                }
            }
        }
        /// <summary>
        /// Concatenates every input's ids in list order; duplicates and unassigned markers are kept
        /// as they are.
        /// </summary>
        public IEnumerable<string> GetSignalInputIds()
        {
            List<string> l = new List<string>();
            foreach (var i in inputSettings)
                l.AddRange(i.GetSignalInputIds());
            return l;
        }
        public IEnumerable<string> GetVectorInputIds()
        {
            List<string> l = new List<string>();
            foreach (var i in inputSettings)
                l.AddRange(i.GetVectorInputIds());
            return l;
        }
    }

    /// <summary>
    /// Base for one input's settings: the main signal id, an enable signal id, a hold flag, a title
    /// and named placeholder values that can be static or bound to a signal.
    /// </summary>
    public abstract class InputSettings
    {
        /// <summary>
        /// New inputs start with the main signal unassigned, calculations enabled by the always id,
        /// no placeholders and an empty title.
        /// </summary>
        protected InputSettings()
        {
            SignalId nameToIdType = SignalId.Unassigned;
            MainId = nameToIdType.ToString();
            NamesToValues = new Dictionary<string, StaticOrStringValue>();
            EnableCalculations = SpecialSignalValues.AlwaysId.ToString();
            Name = string.Empty;
        }
        public string MainId;
        /// <summary>
        /// Keyed by placeholder string; Update adds and removes keys to match the current
        /// placeholder definitions.
        /// </summary>
        public Dictionary<string, StaticOrStringValue> NamesToValues;
        public string EnableCalculations;
        public bool HoldValues;
        public string Name;

        /// <summary>
        /// Must return a new, empty instance of the concrete subclass; Clone builds on it.
        /// </summary>
        public abstract InputSettings Create();

        public abstract ProfileBaseType ProfileType
        {
            get;
        }

        /// <summary>
        /// Starts from a fresh instance of the same subclass and copies the base fields; each
        /// placeholder value is cloned so the copy can be edited independently.
        /// </summary>
        public virtual InputSettings Clone()
        {
            InputSettings newInputSettings = this.Create();
            newInputSettings.Name = Name;
            newInputSettings.MainId = MainId;
            newInputSettings.EnableCalculations = EnableCalculations;
            newInputSettings.HoldValues = HoldValues;
            foreach (var pair in NamesToValues)
            {
                newInputSettings.NamesToValues.Add(pair.Key, pair.Value.Clone());
            }
            return newInputSettings;
        }
        /// <summary>
        /// Placeholders are compared by key lookup, so dictionary order does not matter; the values
        /// are compared with their own Equals.
        /// </summary>
        public virtual bool EqualsNotOverride(InputSettings ips)
        {
            if (Name != ips.Name)
                return false;
            if (HoldValues != ips.HoldValues)
                return false;
            if (EnableCalculations != ips.EnableCalculations)
                return false;
            if (MainId != ips.MainId)
                return false;
            if (NamesToValues.Count != ips.NamesToValues.Count)
                return false;
            foreach (var pair in NamesToValues)
            {
                if (!ips.NamesToValues.TryGetValue(pair.Key, out var otherValue) || !pair.Value.Equals(otherValue))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The base reports the main and enable ids only; subclasses replace this list and add
        /// placeholders bound to signals.
        /// </summary>
        public virtual IEnumerable<string> GetSignalInputIds()
        {
            return new List<string> { MainId, EnableCalculations };
        }
        public virtual IEnumerable<string> GetVectorInputIds()
        {
            return new List<string>();
        }
        /// <summary>
        /// Wraps the subclass-extended content in one InputSettings element, the name
        /// ConfigurationSettings.LoadFromXml selects on.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("InputSettings");
            SaveToXmlInternal(xmlOut);
            xmlOut.WriteEndElement();
        }
        protected virtual void SaveToXmlInternal(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "MainId", MainId);
            XmlHelper.AddElement(xmlOut, "EnableCalculations", EnableCalculations);
            XmlHelper.AddElement(xmlOut, "HoldValues", HoldValues);
            // Each placeholder becomes a PlaceholderElement holding its Name plus whatever element
            // the value writes; the load side reads both back from that same element.
            xmlOut.WriteStartElement("Placeholders");
            foreach (var pair in NamesToValues)
            {
                string key = pair.Key;
                xmlOut.WriteStartElement("PlaceholderElement");
                XmlHelper.AddElement(xmlOut, "Name", key);
                // The value writes into a temporary document, and the resulting node is then
                // copied into the writer's stream.
                XmlDocument tempDoc = new XmlDocument();
                NamesToValues[key].SaveToXml(tempDoc).WriteTo(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }
        public void LoadFromXml(XmlNode xmlInputSettings)
        {
            LoadFromXmlInternal(xmlInputSettings);
        }
        /// <summary>
        /// Reads the base fields, then rebuilds the placeholder dictionary from scratch, so
        /// placeholders absent from the XML are dropped.
        /// </summary>
        protected virtual void LoadFromXmlInternal(XmlNode xmlIn)
        {
            Name = XmlHelper.LoadElementString(xmlIn, "Name", string.Empty);
            MainId = XmlHelper.LoadElementString(xmlIn, "MainId");
            EnableCalculations = XmlHelper.LoadElementString(xmlIn, "EnableCalculations");
            HoldValues = XmlHelper.LoadElementBool(xmlIn, "HoldValues");
            NamesToValues.Clear();

            XmlNode xmlPlaceholders = xmlIn["Placeholders"];
            if (xmlPlaceholders != null)
            {
                XmlNodeList placeholderElementNodes = xmlPlaceholders.SelectNodes("child::PlaceholderElement");
                if (placeholderElementNodes != null)
                {
                    foreach (XmlNode placeholderElementNode in placeholderElementNodes)
                    {
                        string key = XmlHelper.LoadElementString(placeholderElementNode, "Name");
                        // Elements without a name are skipped; a repeated name keeps the last
                        // value because the indexer overwrites.
                        if (!string.IsNullOrEmpty(key))
                        {
                            StaticOrStringValue value = new StaticOrStringValue();
                            value.LoadFromXml(placeholderElementNode);
                            NamesToValues[key] = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a profile type to its settings subclass; any other value returns null.
        /// </summary>
        public static InputSettings CreateInputSettings(ProfileBaseType profileType)
        {
            switch (profileType)
            {
                case ProfileBaseType.Orbit:
                    return new InputSettingsOrbit();
                case ProfileBaseType.Spectrum:
                    return new InputSettingsSpectrum();
                case ProfileBaseType.Cycle:
                    return new InputSettingsCycle();
                case ProfileBaseType.Maps:
                    return new InputSettingsMaps();
                case ProfileBaseType.Computation:
                    return new InputSettingsComputation();
            }
            return null;
        }

        /// <summary>
        /// Lists the input names ChangeInput accepts: the two base fields and every placeholder
        /// key.
        /// </summary>
        public virtual List<string> GetSupportedInputs()
        {
            var list = new List<string>();
            list.Add("MainId");
            list.Add("EnableCalculations");
            foreach (var pair in NamesToValues)
                list.Add(pair.Key);
            return list;
        }

        /// <summary>
        /// Unknown names are ignored; a placeholder name switches that value to the given signal id
        /// through SetDynamic.
        /// </summary>
        public virtual void ChangeInput(string input, string id)
        {
            if (input == "MainId")
                MainId = id;
            else if (input == "EnableCalculations")
                EnableCalculations = id;
            else if (NamesToValues.TryGetValue(input, out var val))
                val.SetDynamic(id);
        }

        /// <summary>
        /// Brings the placeholder dictionary in line with the definitions in three steps: add
        /// missing keys, drop keys with no definition, then let the subclass refresh defaults.
        /// </summary>
        public void Update(List<PlaceholderDefinition> placeholders)
        {
            // add missing
            foreach (var placeholder in placeholders)
            {
                if (!NamesToValues.ContainsKey(placeholder.PlaceholderString))
                {
                    var v = new StaticOrStringValue();
                    // New entries take the definition's default, with the extra flag that the
                    // refresh step later checks through IsDefault.
                    v.SetStatic(placeholder.DefaultValue, true);
                    NamesToValues[placeholder.PlaceholderString] = v;
                }
            }

            // remove obsolete
            var toRemove = new List<string>();
            // Removal is collected first because removing from a dictionary while enumerating its
            // keys throws.
            foreach (var name in NamesToValues.Keys)
            {
                if (placeholders.Find(x => x.PlaceholderString == name) == null)
                    toRemove.Add(name);
            }

            foreach (var remove in toRemove)
                NamesToValues.Remove(remove);

            // update
            UpdateDefaultValuesForPlaceholders(placeholders);
        }

        /// <summary>
        /// The base keeps existing values; only subclasses that call the helper below adopt changed
        /// defaults.
        /// </summary>
        protected virtual void UpdateDefaultValuesForPlaceholders(List<PlaceholderDefinition> placeholders)
        {
        }

        /// <summary>
        /// Only values still in their default state follow a changed definition, e.g. a placeholder
        /// left at default 1 becomes 2 when the definition's default changes to 2, while a user-set
        /// value stays.
        /// </summary>
        protected void UpdateDefaultValuesForPlaceholdersHelp(List<PlaceholderDefinition> placeholders)
        {
            // update default values
            foreach (var placeholder in placeholders)
            {
                if (NamesToValues.TryGetValue(placeholder.PlaceholderString, out var val) && val.IsDefault())
                    val.SetStatic(placeholder.DefaultValue);
            }
        }

        /// <summary>
        /// Overwrites any existing title with the default one for the given position.
        /// </summary>
        public void InitInputTitle(int inputIndex)
        {
            Name = GetDefaultInputTitle(inputIndex, ProfileType);
        }

        /// <summary>
        /// Dispatches to the subclass title builder; profile types without a case below, such as
        /// computation, use the generic input resource.
        /// </summary>
        public static string GetDefaultInputTitle(int inputIndex, ProfileBaseType t)
        {
            switch (t)
            {
                case ProfileBaseType.Orbit:
                    return InputSettingsOrbit.GetDefaultInputTitle(inputIndex);
                case ProfileBaseType.Spectrum:
                    return InputSettingsSpectrum.GetDefaultInputTitle(inputIndex);
                case ProfileBaseType.Cycle:
                    return InputSettingsCycle.GetDefaultInputTitle(inputIndex);
                case ProfileBaseType.Maps:
                    return InputSettingsMaps.GetDefaultInputTitle(inputIndex);
                default:
                    return Resources.Input + @" " + (inputIndex + 1);
            }
        }
    }

    /// <summary>
    /// Orbit input: MainId serves as the X signal, with separate Y and key phasor signals.
    /// </summary>
    public class InputSettingsOrbit : InputSettings
    {
        public InputSettingsOrbit()
        {
            Y = SignalId.Unassigned.ToString();
            KeyPhasor = SignalId.Unassigned.ToString();
        }
        public override InputSettings Create()
        {
            return new InputSettingsOrbit();
        }
        public override ProfileBaseType ProfileType => ProfileBaseType.Orbit;
        /// <summary>
        /// Returns null if the base clone is not an orbit instance; otherwise adds the two orbit
        /// fields.
        /// </summary>
        public override InputSettings Clone()
        {
            var ips = base.Clone() as InputSettingsOrbit;
            if (ips == null)
                return null;
            ips.Y = Y;
            ips.KeyPhasor = KeyPhasor;
            return ips;
        }
        /// <summary>
        /// X, Y, enable and key phasor ids, plus the signal ids of placeholders that are not
        /// static.
        /// </summary>
        public override IEnumerable<string> GetSignalInputIds()
        {
            var ids = new List<string> { X, Y, EnableCalculations, KeyPhasor};
            foreach (var pair in NamesToValues)
            {
                if (!pair.Value.IsStatic())
                    ids.Add(pair.Value.StringId);
            }
            return ids;
        }
        /// <summary>
        /// Alias of MainId, so setting X also changes what the base saves, compares and renames as
        /// MainId.
        /// </summary>
        public string X
        {
            get { return MainId; }
            set { MainId = value; }
        }
        public string Y;
        public string KeyPhasor;

        /// <summary>
        /// The type check follows the base comparison, so an object of another subclass compares as
        /// unequal.
        /// </summary>
        public override bool EqualsNotOverride(InputSettings ips)
        {
            if (!base.EqualsNotOverride(ips))
                return false;
            var other = ips as InputSettingsOrbit;
            if (other == null)
                return false;
            if (Y != other.Y)
                return false;
            if (KeyPhasor != other.KeyPhasor)
                return false;
            return true;
        }
        protected override void SaveToXmlInternal(XmlWriter xmlOut)
        {
            base.SaveToXmlInternal(xmlOut);
            XmlHelper.AddElement(xmlOut, "Y", Y);
            XmlHelper.AddElement(xmlOut, "KeyPhasor", KeyPhasor);
        }
        protected override void LoadFromXmlInternal(XmlNode xmlIn)
        {
            base.LoadFromXmlInternal(xmlIn);
            Y = XmlHelper.LoadElementString(xmlIn, "Y");
            KeyPhasor = XmlHelper.LoadElementString(xmlIn, "KeyPhasor");
        }
        /// <summary>
        /// Runs the base renaming first, so a placeholder whose key matches one of the names below
        /// is both rebound and copied into the field.
        /// </summary>
        public override void ChangeInput(string input, string id)
        {
            base.ChangeInput(input, id);
            if (input == "KeyPhasor")
                KeyPhasor = id;
            else if (input == "SignalX")
                X = id;
            else if (input == "SignalY")
                Y = id;
        }
        public override List<string> GetSupportedInputs()
        {
            var list = base.GetSupportedInputs();
            list.Add("KeyPhasor");
            list.Add("SignalX");
            list.Add("SignalY");
            return list;
        }
        public static string GetDefaultInputTitle(int inputIndex)
        {
            return Resources.Orbit + @" " + (inputIndex + 1);
        }
    }

    /// <summary>
    /// Cycle input: start, stop, reset and progress triggers, a skip-data signal and an optional
    /// vector input with its sampling timebase.
    /// </summary>
    public class InputSettingsCycle : InputSettings
    {
        public InputSettingsCycle()
        {
            TriggerStart = SignalId.Unassigned.ToString();
            TriggerStop = SignalId.Unassigned.ToString();
            SkipData = SignalId.Unassigned.ToString();
            TriggerReset = SignalId.Unassigned.ToString();
            TriggerProgress = SignalId.Unassigned.ToString();
            InputVector = string.Empty;
        }
        public override InputSettings Create()
        {
            return new InputSettingsCycle();
        }
        public override ProfileBaseType ProfileType => ProfileBaseType.Cycle;
        /// <summary>
        /// Copies every cycle field, including the sampling timebase.
        /// </summary>
        public override InputSettings Clone()
        {
            var ips = base.Clone() as InputSettingsCycle;
            if (ips == null)
                return null;
            ips.TriggerStart = TriggerStart;
            ips.TriggerStop = TriggerStop;
            ips.TriggerProgress = TriggerProgress;
            ips.TriggerReset = TriggerReset;
            ips.SkipData = SkipData;
            ips.InputVector = InputVector;
            ips.SamplingTimebaseMsForVectors = SamplingTimebaseMsForVectors;
            return ips;
        }
        public string TriggerStart;
        public string TriggerStop;
        public string TriggerReset;
        public string SkipData;
        public string TriggerProgress;
        public string InputVector;
        /// <summary>
        /// Milliseconds; starts at the default and is set from XML or by callers.
        /// </summary>
        public int SamplingTimebaseMsForVectors = DefaultVectorSamplingTimebase;
        public const int DefaultVectorSamplingTimebase = 1000;
        public const int MinimumVectorSamplingTimebase = 100;

        /// <summary>
        /// Includes the main id, four trigger ids and skip data, plus dynamic placeholder ids;
        /// EnableCalculations is not in this list.
        /// </summary>
        public override IEnumerable<string> GetSignalInputIds()
        {
            var ids = new List<string> { MainId, TriggerStart, TriggerStop, TriggerProgress, TriggerReset, SkipData };
            foreach (var pair in NamesToValues)
            {
                if (!pair.Value.IsStatic())
                    ids.Add(pair.Value.StringId);
            }
            return ids;
        }
        /// <summary>
        /// Adds the vector input only when it is set, since an empty string means none.
        /// </summary>
        public override IEnumerable<string> GetVectorInputIds()
        {
            var ids = new List<string>(base.GetVectorInputIds());
            if (!string.IsNullOrEmpty(InputVector))
                ids.Add(InputVector);
            return ids;
        }
        public override bool EqualsNotOverride(InputSettings ips)
        {
            if (!base.EqualsNotOverride(ips))
                return false;
            var other = ips as InputSettingsCycle;
            if (other == null)
                return false;
            if (TriggerStart != other.TriggerStart)
                return false;
            if (TriggerStop != other.TriggerStop)
                return false;
            if (TriggerReset != other.TriggerReset)
                return false;
            if (TriggerProgress != other.TriggerProgress)
                return false;
            if (SkipData != other.SkipData)
                return false;
            if (InputVector != other.InputVector)
                return false;
            if (SamplingTimebaseMsForVectors != other.SamplingTimebaseMsForVectors)
                return false;
            return true;
        }
        protected override void SaveToXmlInternal(XmlWriter xmlOut)
        {
            base.SaveToXmlInternal(xmlOut);
            XmlHelper.AddElement(xmlOut, "TriggerStart", TriggerStart);
            XmlHelper.AddElement(xmlOut, "TriggerStop", TriggerStop);
            XmlHelper.AddElement(xmlOut, "TriggerReset", TriggerReset);
            XmlHelper.AddElement(xmlOut, "TriggerProgress", TriggerProgress);
            XmlHelper.AddElement(xmlOut, "SkipData", SkipData);
            XmlHelper.AddElement(xmlOut, "InputVector", InputVector);
            XmlHelper.AddElement(xmlOut, "SamplingTimebaseMsForVectors", SamplingTimebaseMsForVectors);
        }
        protected override void LoadFromXmlInternal(XmlNode xmlIn)
        {
            base.LoadFromXmlInternal(xmlIn);
            TriggerStart = XmlHelper.LoadElementString(xmlIn, "TriggerStart");
            TriggerStop = XmlHelper.LoadElementString(xmlIn, "TriggerStop");
            TriggerReset = XmlHelper.LoadElementString(xmlIn, "TriggerReset");
            TriggerProgress = XmlHelper.LoadElementString(xmlIn, "TriggerProgress");
            SkipData = XmlHelper.LoadElementString(xmlIn, "SkipData");
            InputVector = XmlHelper.LoadElementString(xmlIn, "InputVector");
            // A missing element falls back to the default timebase of 1000 ms through the helper's
            // default argument.
            SamplingTimebaseMsForVectors = XmlHelper.LoadElementInt(xmlIn, "SamplingTimebaseMsForVectors", DefaultVectorSamplingTimebase);
        }

        /// <summary>
        /// Older names Trigger and TriggerResetVector are still accepted and map to the same fields
        /// as their current names.
        /// </summary>
        public override void ChangeInput(string input, string id)
        {
            base.ChangeInput(input, id);
            if (input == "TriggerStart" || input == "Trigger")  // Trigger for compatibility
                TriggerStart = id;
            else if (input == "TriggerStop")
                TriggerStop = id;
            else if (input == "TriggerReset" || input == "TriggerResetVector") // TriggerResetVector for compatibility
                TriggerReset = id;
            else if (input == "TriggerProgress")
                TriggerProgress = id;
            else if (input == "SkipData")
                SkipData = id;
            else if (input == "VectorId")
                InputVector = id;
        }
        /// <summary>
        /// Both current and older names are listed, matching what ChangeInput accepts.
        /// </summary>
        public override List<string> GetSupportedInputs()
        {
            var list = base.GetSupportedInputs();
            list.Add("TriggerStart");
            list.Add("Trigger");    // for compatibility
            list.Add("TriggerStop");
            list.Add("TriggerProgress");
            list.Add("TriggerReset");
            list.Add("TriggerResetVector"); // for compatibility
            list.Add("SkipData");
            list.Add("VectorId");
            return list;
        }
        public static string GetDefaultInputTitle(int inputIndex)
        {
            return Resources.Curve + @" " + (inputIndex + 1);
        }
    }

    /// <summary>
    /// Spectrum input: a speed signal, up to five preprocessing step ids and a sixth slot that
    /// holds the antialiasing preprocessor id.
    /// </summary>
    public class InputSettingsSpectrum : InputSettings
    {
        public InputSettingsSpectrum()
        {
            Speed = SignalId.Unassigned.ToString();
            // A new spectrum input has no steps, all five step slots empty and a freshly generated
            // antialiasing id.
            numberOfPreprocessingSteps = InspectraNumberOfSteps.None;
            for (int i = 0; i < 5; i++)
                Preprocessors[i] = string.Empty;
            Preprocessors[5] = Guid.NewGuid().ToString();
        }
        public override InputSettings Create()
        {
            return new InputSettingsSpectrum();
        }
        public override ProfileBaseType ProfileType => ProfileBaseType.Spectrum;

        /// <summary>
        /// Create generates a new antialiasing id, which the copy loop overwrites with this
        /// object's id; the step count is set on the field, so the setter's clearing is skipped.
        /// </summary>
        public override InputSettings Clone()
        {
            var ips = base.Clone() as InputSettingsSpectrum;
            if (ips == null)
                return null;
            ips.Speed = Speed;
            ips.numberOfPreprocessingSteps = this.numberOfPreprocessingSteps;
            for (int i = 0; i < Preprocessors.Length; i++)
                ips.Preprocessors[i] = Preprocessors[i];
            return ips;
        }

        /// <summary>
        /// Slots 0 to 4 are preprocessing steps, slot 5 is the antialiasing id; the length of 6 is
        /// assumed throughout.
        /// </summary>
        public string[] Preprocessors = new string[6];
        /// <summary>
        /// Setting the count empties the slots from its integer value up to 4, e.g. a count whose
        /// value is 2 keeps slots 0 and 1 and clears 2, 3 and 4; slot 5 is never touched.
        /// </summary>
        public InspectraNumberOfSteps NumberOfPreprocessingSteps { 
            get { return numberOfPreprocessingSteps; }
            set
            {
                numberOfPreprocessingSteps = value;
                for (int i = (int)value; i < 5; i++)
                    Preprocessors[i] = string.Empty;
            }
        }

        /// <summary>
        /// Read-only view of slot 5.
        /// </summary>
        public string AntialiasingPreprocessor { get { return Preprocessors[5]; } }

        private InspectraNumberOfSteps numberOfPreprocessingSteps;

        public string Speed;

        /// <summary>
        /// Main, enable and speed ids, plus the signal ids of dynamic placeholders.
        /// </summary>
        public override IEnumerable<string> GetSignalInputIds()
        {
            var ids = new List<string> { MainId, EnableCalculations, Speed };
            foreach (var pair in NamesToValues)
                if (!pair.Value.IsStatic())
                    ids.Add(pair.Value.StringId);
            return ids;
        }
        public override bool EqualsNotOverride(InputSettings ips)
        {
            if (!base.EqualsNotOverride(ips))
                return false;
            var other = ips as InputSettingsSpectrum;
            if (other == null)
                return false;
            if (Speed != other.Speed)
                return false;
            if(NumberOfPreprocessingSteps != other.NumberOfPreprocessingSteps)
                return false;
            for (int i = 0; i < Preprocessors.Length; i++)
            {
                if (Preprocessors[i] != other.Preprocessors[i])
                    return false;
            }
            return true;
        }
        protected override void SaveToXmlInternal(XmlWriter xmlOut)
        {
            base.SaveToXmlInternal(xmlOut);
            XmlHelper.AddElement(xmlOut, "Speed", Speed);
            XmlHelper.AddElementEnum(xmlOut, "NumberOfPreprocessingSteps", NumberOfPreprocessingSteps);
            // All six slots, including the antialiasing id, are written as one tab-separated list.
            XmlHelperWithoutSignalId.AddElement(xmlOut, "Preprocessors", new List<string>(Preprocessors), '\t');
        }
        protected override void LoadFromXmlInternal(XmlNode xmlIn)
        {
            base.LoadFromXmlInternal(xmlIn);
            Speed = XmlHelper.LoadElementString(xmlIn, "Speed");
            // Goes through the property, so step slots beyond the stored count are cleared before
            // the list is copied in.
            NumberOfPreprocessingSteps = XmlHelper.LoadElementEnum(xmlIn, "NumberOfPreprocessingSteps", InspectraNumberOfSteps.None);
            // The stored list is copied into the fixed 6 slots after the step count has already
            // cleared its range. Missing steps become empty, and a missing antialiasing slot keeps
            // its current id. Extra stored entries are ignored.
            string[] loadedPreprocessors = XmlHelperWithoutSignalId.LoadElementStringList(xmlIn, "Preprocessors", '\t').ToArray();
            for (int i = 0; i < Preprocessors.Length; i++)
            {
                if (i < loadedPreprocessors.Length)
                    Preprocessors[i] = loadedPreprocessors[i];
                else if (i < 5)
                    Preprocessors[i] = string.Empty;
            }
        }
        public override void ChangeInput(string input, string id)
        {
            base.ChangeInput(input, id);
            if (input == "Speed")
                Speed = id;
        }
        public override List<string> GetSupportedInputs()
        {
            var list = base.GetSupportedInputs();
            list.Add("Speed");
            return list;
        }
        public static string GetDefaultInputTitle(int inputIndex)
        {
            return Resources.Spectrum + @" " + (inputIndex + 1);
        }

        /// <summary>
        /// Spectrum is the subclass here that lets placeholders left at their default follow
        /// changed definition defaults.
        /// </summary>
        protected override void UpdateDefaultValuesForPlaceholders(List<PlaceholderDefinition> placeholders)
        {
            UpdateDefaultValuesForPlaceholdersHelp(placeholders);
        }
    }

    /// <summary>
    /// Map input: MainId serves as longitude, with separate latitude and label signals.
    /// </summary>
    public class InputSettingsMaps : InputSettings
    {
        public InputSettingsMaps()
        {
            Latitude = SignalId.Unassigned.ToString();
            Label = SignalId.Unassigned.ToString();
        }

        public override InputSettings Create()
        {
            return new InputSettingsMaps();
        }
        public override ProfileBaseType ProfileType => ProfileBaseType.Maps;

        public override InputSettings Clone()
        {
            var ips = base.Clone() as InputSettingsMaps;
            if (ips == null)
                return null;
            ips.Latitude = Latitude;
            ips.Label = Label;
            return ips;
        }

        public string Latitude { get; set; }
        /// <summary>
        /// Alias of MainId, so longitude is saved, compared and listed under the base MainId field.
        /// </summary>
        public string Longitude { get => MainId; set { MainId = value; } }
        public string Label { get; set; }

        /// <summary>
        /// Longitude, latitude and label ids, plus dynamic placeholder ids; EnableCalculations is
        /// not included.
        /// </summary>
        public override IEnumerable<string> GetSignalInputIds()
        {
            var ids = new List<string> { MainId, Latitude, Label };
            foreach (var pair in NamesToValues)
            {
                if (!pair.Value.IsStatic())
                    ids.Add(pair.Value.StringId);
            }
            return ids;
        }
        public override bool EqualsNotOverride(InputSettings ips)
        {
            if (!base.EqualsNotOverride(ips))
                return false;
            var other = ips as InputSettingsMaps;
            if (other == null)
                return false;
            if (Latitude != other.Latitude)
                return false;
            if (Label != other.Label)
                return false;
            return true;
        }
        protected override void SaveToXmlInternal(XmlWriter xmlOut)
        {
            base.SaveToXmlInternal(xmlOut);
            XmlHelper.AddElement(xmlOut, "Latitude", Latitude);
            XmlHelper.AddElement(xmlOut, "Label", Label);
        }
        protected override void LoadFromXmlInternal(XmlNode xmlIn)
        {
            base.LoadFromXmlInternal(xmlIn);
            Latitude = XmlHelper.LoadElementString(xmlIn, "Latitude");
            Label = XmlHelper.LoadElementString(xmlIn, "Label");
        }
        /// <summary>
        /// Does not call the base, so only these three names are handled; MainId,
        /// EnableCalculations and placeholder names are ignored.
        /// </summary>
        public override void ChangeInput(string input, string id)
        {
            if (input == "Latitude")
                Latitude = id;
            else if (input == "Longitude")
                MainId = id;
            else if (input == "Label")
                Label = id;
        }
        /// <summary>
        /// Replaces the base list entirely to match the three names ChangeInput handles.
        /// </summary>
        public override List<string> GetSupportedInputs()
        {
            return new List<string>
            {
                "Latitude",
                "Longitude",
                "Label"
            };
        }
        public static string GetDefaultInputTitle(int inputIndex)
        {
            return Resources.Route + @" " + (inputIndex + 1);
        }
    }
}
