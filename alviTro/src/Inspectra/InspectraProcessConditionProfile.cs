/*
 * Defines a process condition profile that holds an ordered list of condition parameters. Each
 * parameter has a name, a min/max range, zone settings and optional custom zone borders. Each
 * parameter's InputIndex is kept equal to its position in the list. The placeholders mirror that
 * list: one numeric ProcessConditionPlaceholderDefinition per parameter, keyed by InputIndex and
 * named after the parameter. The list is written to and read from a ConditionParameters element,
 * and ForceUpdatePlaceholders lets callers resync the placeholders after editing parameters.
 */
using qualelia.Processing;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace cytaRio.Shared.Inspectra
{
    public class InspectraProcessConditionProfile : InspectraProfileBase
    {
        public const int GlobalMaxNumberOfParameters = 4;

        /// <summary>
        /// Being readonly, the BindingList handed out by Parameters stays the same instance for the
        /// profile's lifetime; loading clears and refills it in place.
        /// </summary>
        protected readonly BindingList<ConditionParameter> parameters = new BindingList<ConditionParameter>();

        public InspectraProcessConditionProfile()
            : base(ProfileBaseType.ProcessCondition)
        {
            // The list is still empty here, so this removes any placeholders already present and
            // then runs the base update.
            UpdatePlaceholders();
        }

        public BindingList<ConditionParameter> Parameters
        {
            get { return parameters; }
        }

        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraProcessConditionProfile();
        }

        public int GetNrConditionParameters()
        {
            return Parameters.Count;
        }

        protected override bool IsSpecificPlaceholderDefault { get { return true; } }

        public ProcessConditionPlaceholderDefinition GetPlaceholderDefinition(int inputIndex)
        {
            foreach (var conditionDefinition in placeholders.OfType<ProcessConditionPlaceholderDefinition>())
            {
                if (conditionDefinition.InputIndex == inputIndex)
                {
                    return conditionDefinition;
                }
            }
            return null;
        }

        public override EnumOrString<InspectraUnit> SensorUnit
        {
            // Always reports the unit of the input signal, as a new object on each call; the
            // setter discards the value.
            get { return new EnumOrString<InspectraUnit>(InspectraUnit.UnitOfInputSignal); }
            set { /* do nothing */ }
        }

        public bool ValidMinMaxValues
        {
            get
            {
                // True for an empty list, and false as soon as one parameter reports invalid
                // values.
                foreach (var param in parameters)
                {
                    if (!param.ValidMinMaxValues)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool ValidCustomValues
        {
            get
            {
                foreach (var param in parameters)
                {
                    if (!param.ValidCustomValues)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SwitchParameters(int nb1, int nb2)
        {
            // Both numbers serve as list positions and as InputIndex values at once, which relies
            // on InputIndex matching each parameter's position.
            var param1 = GetParameter(nb1);
            var param2 = GetParameter(nb2);
            if (param1 != null && param2 != null)
            {
                // Swaps the indices and the list slots together: switching 0 and 2 puts the former
                // parameter 2 at position 0 with InputIndex 0. Out-of-range numbers leave the list
                // unchanged, and placeholders are not rebuilt here.
                param1.InputIndex = nb2;
                param2.InputIndex = nb1;
                parameters[nb2] = param1;
                parameters[nb1] = param2;
            }
        }

        public ConditionParameter GetParameter(int inputIndex)
        {
            if (inputIndex >= 0 && inputIndex < parameters.Count) // InputIndex is a zero-based index
            {
                return parameters[inputIndex];
            }
            else
            {
                return null;
            }
        }

        public void RemoveParameter(int inputIndex)
        {
            // RemoveAt throws for an out-of-range index before anything changes.
            this.parameters.RemoveAt(inputIndex);
            if (inputIndex < parameters.Count)
            {
                // Renumbers the parameters after the gap: removing index 1 from four parameters
                // leaves InputIndex values 0, 1, 2 instead of 0, 2, 3.
                for (int i = inputIndex; i < parameters.Count; i++)
                {
                    parameters[i].InputIndex = i;
                }
            }
        }

        /// <summary>
        /// Save current profile to xml.
        /// </summary>
        /// <returns>saved profile</returns>
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            // Parameters are appended after the base profile content, one p element each, in list
            // order.
            XmlElement profile = base.SaveToXml(doc, bHash, bFull);

            // condition parameters
            XmlElement paramsElement = doc.CreateElement("ConditionParameters");
            profile.AppendChild(paramsElement);
            foreach (var param in parameters)
            {
                XmlElement xmlParam = doc.CreateElement("p");
                xmlParam.AddElement("InputIndex", param.InputIndex);
                xmlParam.AddElement("Name", param.Name);
                xmlParam.AddElement("Min", param.Min);
                xmlParam.AddElement("Max", param.Max);
                xmlParam.AddElement("NrZones", param.NrZones);
                xmlParam.AddElement("Tolerance", param.Tolerance);
                xmlParam.AddElement("EnableLowerZone", param.EnableLowerZone);
                xmlParam.AddElement("EnableUpperZone", param.EnableUpperZone);
                xmlParam.AddElement("EnableCustomZoneBorders", param.EnableCustomZoneBorders);
                // The custom borders are saved even when EnableCustomZoneBorders is false.
                xmlParam.AddElement("CustomZoneBorders", param.CustomZoneBorders.ToList());
                paramsElement.AppendChild(xmlParam);
            }

            return profile;
        }

        /// <summary>
        /// Load an profile from xml
        /// </summary>
        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            // condition parameters
            XmlElement paramsElement = profileNode["ConditionParameters"];
            // A profile without a ConditionParameters element is rejected before the current
            // parameters are cleared.
            if (paramsElement == null)
                throw new AlviTroException("InvalidIoConfigFile");

            parameters.Clear();
            XmlNodeList xmlParameters = paramsElement.SelectNodes("child::p");
            if (xmlParameters == null) throw new AlviTroException("InvalidIoConfigFile");
            foreach (XmlNode node in xmlParameters)
            {
                ConditionParameter param = new ConditionParameter();
                // Missing elements get defaults: InputIndex -1, an empty name, zero range and
                // tolerance, 10 zones and every zone switch off. The saved InputIndex is taken as
                // it is, not recomputed from the position.
                param.InputIndex = node.LoadElementInt("InputIndex", -1);
                param.Name = node.LoadElementString("Name", "");
                param.Min = node.LoadElementDouble("Min", 0);
                param.Max = node.LoadElementDouble("Max", 0);
                param.NrZones = node.LoadElementInt("NrZones", 10);
                param.Tolerance = node.LoadElementDouble("Tolerance", 0);
                param.EnableLowerZone = node.LoadElementBool("EnableLowerZone", false);
                param.EnableUpperZone = node.LoadElementBool("EnableUpperZone", false);
                param.EnableCustomZoneBorders = node.LoadElementBool("EnableCustomZoneBorders", false);
                // Custom borders are set through UpdateCustomZoneBorders rather than assigned
                // directly.
                param.UpdateCustomZoneBorders(node.LoadElementDoubleList("CustomZoneBorders"));
                this.parameters.Add(param);
            }

            // The base profile loads after the parameters, so they are in place when
            // base.LoadFromXml runs.
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
        }

        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            LoadFromXml(profileNode, false, false);
        }

        protected override PlaceholderDefinition CreatePlaceholderDefinition(bool bSpecificPlaceholder)
        {
            return new ProcessConditionPlaceholderDefinition();
        }

        protected override void UpdatePlaceholders()
        {
            var newPlaceholders = new List<PlaceholderDefinition>();

            // For each parameter, reuses the placeholder whose InputIndex matches the parameter's,
            // or creates one with the loop position as its index; the two agree while InputIndex
            // equals the position. The placeholder string is set from the parameter name every
            // time, so renaming a parameter renames its placeholder on the next update.
            for (int i = 0; i < GetNrConditionParameters(); i++)
            {
                var condParam = Parameters[i];

                var existingPlaceholder = GetPlaceholderDefinition(condParam.InputIndex);
                if (existingPlaceholder == null)
                {
                    existingPlaceholder = new ProcessConditionPlaceholderDefinition();
                    existingPlaceholder.InputIndex = i;

                    placeholders.Add(existingPlaceholder);
                }                

                existingPlaceholder.PlaceholderString = condParam.Name;
                newPlaceholders.Add(existingPlaceholder);
            }

            // remove placeholders no longer used
            for (int i = placeholders.Count - 1; i >= 0; i--)
            {
                // Drops any placeholder not matched above, such as one for a removed parameter;
                // walking backwards keeps RemoveAt from skipping entries.
                if (!newPlaceholders.Contains(placeholders[i]))
                {
                    placeholders.RemoveAt(i);
                }
            }

            base.UpdatePlaceholders();
        }

        public void ForceUpdatePlaceholders()
        {
            // Public entry point to the protected rebuild, for callers that have changed
            // parameters or their names.
            UpdatePlaceholders();
        }
    }

    /// <summary>
    /// Ties a numeric placeholder to a condition parameter through InputIndex, which is saved with
    /// it.
    /// </summary>
    public class ProcessConditionPlaceholderDefinition : PlaceholderDefinition
    {
        public int InputIndex;

        public ProcessConditionPlaceholderDefinition() : base(PlaceholderValueType.Numeric) { }

        public override bool IsSpecificPlaceholder
        {
            get { return true; }
        }

        internal override XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement xmlPlaceholder = base.SaveToXml(pDoc);
            xmlPlaceholder.AddElement("InputIndex", InputIndex);
            return xmlPlaceholder;
        }

        internal override void LoadFromXml(XmlNode placeholderNode)
        {
            base.LoadFromXml(placeholderNode);
            // A missing InputIndex element loads as 0.
            InputIndex = placeholderNode.LoadElementInt("InputIndex", 0);
        }
    }
}
