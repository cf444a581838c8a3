/*
 * Input settings for the Computation profile, adding a timebase and an integer expressions-file
 * setting to the base settings. Clone, equality, XML save and XML load each run the base step
 * first and then handle these two fields, so a new field has to be added to all four. Signal input
 * ids leave out static values.
 */
using qualelia.Utility;
using System.Collections.Generic;
using System.Xml;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Inputsettings for Computation profile
    /// </summary>
    public class InputSettingsComputation : InputSettings
    {
        public int Timebase;
        public int FileForExpressions;

        /// <summary>
        /// Instance field whose initializer has already run when the constructor body copies it
        /// into Timebase. It is also the fallback when the XML has no Timebase element.
        /// </summary>
        public int DefaultTimebase = 100000;

        public InputSettingsComputation()
            : base()
        {
            Timebase = DefaultTimebase;
        }

        public override InputSettings Create()
        {
            return new InputSettingsComputation();
        }

        public override ProfileBaseType ProfileType
        {
            get { return ProfileBaseType.Computation; }
        }

        public override InputSettings Clone()
        {
            // The cast yields null when the base clone is not an InputSettingsComputation, and
            // null is then returned instead of a partial copy.
            var cl = base.Clone() as InputSettingsComputation;
            if (cl == null) return null;
            cl.Timebase = this.Timebase;
            cl.FileForExpressions = this.FileForExpressions;

            return cl;
        }

        public override IEnumerable<string> GetSignalInputIds()
        {
            var ret = new List<string>();
            // Ids come out in NamesToValues' enumeration order, and an empty map gives an empty
            // list.
            foreach (var kvp in NamesToValues)
            {
                if (!kvp.Value.IsStatic()) //skip static values
                {
                    ret.Add(kvp.Value.StringId);
                }
            }
            return ret;
        }

        public override bool EqualsNotOverride(InputSettings ips)
        {
            // Base fields are compared first; a different runtime type then fails the cast and
            // counts as not equal.
            if (!base.EqualsNotOverride(ips)) return false;
            var ipc = ips as InputSettingsComputation;
            if (ipc == null) return false;
            if (this.Timebase != ipc.Timebase) return false;
            if (this.FileForExpressions != ipc.FileForExpressions) return false;
            return true;
        }

        protected override void SaveToXmlInternal(XmlWriter xmlOut)
        {
            base.SaveToXmlInternal(xmlOut);
            XmlHelper.AddElement(xmlOut, "Timebase", Timebase);
            XmlHelper.AddElement(xmlOut, "FileForExpressions", FileForExpressions);
        }

        protected override void LoadFromXmlInternal(XmlNode xmlIn)
        {
            base.LoadFromXmlInternal(xmlIn);

            // Missing elements reset the fields to DefaultTimebase and 0 rather than keeping their
            // current values.
            Timebase = XmlHelper.LoadElementInt(xmlIn, "Timebase", DefaultTimebase);
            FileForExpressions = XmlHelper.LoadElementInt(xmlIn, "FileForExpressions", 0);
        }
        public override List<string> GetSupportedInputs()
        {
            return base.GetSupportedInputs();
        }

        protected override void UpdateDefaultValuesForPlaceholders(List<PlaceholderDefinition> placeholders)
        {
            UpdateDefaultValuesForPlaceholdersHelp(placeholders);
        }

    }
}
