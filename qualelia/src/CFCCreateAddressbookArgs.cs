/*
 * Serializable bundle of inputs for creating an address book: an id, name and version strings, a
 * processor list, a timeout, a filter flag, a progress reporter and untyped extra settings.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class CFCCreateAddressbookArgs
    {
        public IQualeliaProgressReporter Progress;

        public int Id;
        public string BgtName;
        public string BgName;
        public string PartnerName;
        public string SoftwareVersion;
        public string ProcessorList;
        public int Timeout;
        public bool MacroFilter;

        public object ExtraSettings;
    }
}
