/*
 * Holds the column visibility and auto-sort choices for the spectrum combination table and moves
 * them between fields, an XML settings element and the profile store. Construction already reads
 * the stored sorting values, so every new instance, including clones and XML-loaded ones, starts
 * from the profile's sorting before any other values are applied. XML and profile reads both fall
 * back to the current field value when a key is missing.
 */
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using System.Xml;

namespace qualelia.View.FFT
{
    public class SpectrumCombinationTableSettings : TableSettings
    {
        /// <summary>
        /// Profile section under which both visibility and sorting keys are read and written.
        /// </summary>
        private const string section = "SpectrumCombinationsTable";
        public bool ShowCombinationNumberCol = true;
        public bool ShowCombinationNameCol = true;
        public bool ShowValueCol = true;
        public bool ShowAlertCol = true;
        public bool ShowAlarmCol = true;
        public bool AutoSort = false;
        /// <summary>
        /// Both sort fields start at their enum's zero value until LoadSortingFromRegistry
        /// overwrites them with stored values.
        /// </summary>
        public SpectrumCombinationsTableColumn AutoSortColumn;
        public SortOrder AutoSortOrder;

        /// <summary>
        /// The constructor reads sorting from the profile but not column visibility; that part is
        /// read only when LoadFromRegistry is called.
        /// </summary>
        public SpectrumCombinationTableSettings(FFTView.ViewMode mode) : base(mode) { LoadSortingFromRegistry(); }

        public override TableSettings Clone()
        {
            // The constructor reads the profile again, but every field is then overwritten in the
            // initializer, so the clone matches this instance regardless of what the profile
            // holds.
            var s = new SpectrumCombinationTableSettings(Mode)
            {
                ShowCombinationNameCol = ShowCombinationNameCol,
                ShowCombinationNumberCol = ShowCombinationNumberCol,
                ShowAlertCol = ShowAlertCol,
                ShowAlarmCol = ShowAlarmCol,
                ShowValueCol = ShowValueCol,
                AutoSort = AutoSort,
                AutoSortColumn = AutoSortColumn,
                AutoSortOrder = AutoSortOrder
            };
            return s;
        }

        public static SpectrumCombinationTableSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            var tblSettings = new SpectrumCombinationTableSettings(mode);
            // Looks for a child element of that name; if it is absent, the instance keeps its
            // defaults. For example, with AutoSort stored as true in the profile and no such
            // child, the result has AutoSort true and all columns shown.
            node = node["SpectrumCombinationTableSettings"];
            if (node != null) {
                tblSettings.ShowCombinationNameCol = XmlHelper.LoadElementBool(node, "ShowCombinationNameCol", tblSettings.ShowCombinationNameCol);
                tblSettings.ShowCombinationNumberCol = XmlHelper.LoadElementBool(node, "ShowCombinationNumberCol", tblSettings.ShowCombinationNumberCol);
                tblSettings.ShowAlertCol = XmlHelper.LoadElementBool(node, "ShowAlertCol", tblSettings.ShowAlertCol);
                tblSettings.ShowAlarmCol = XmlHelper.LoadElementBool(node, "ShowAlarmCol", tblSettings.ShowAlarmCol);
                tblSettings.ShowValueCol = XmlHelper.LoadElementBool(node, "ShowValueCol", tblSettings.ShowValueCol);
                tblSettings.AutoSort = XmlHelper.LoadElementBool(node, "AutoSort", tblSettings.AutoSort);
                // The stored integer is cast to the enum without a range check, so an unknown
                // number becomes an undefined enum value.
                tblSettings.AutoSortColumn = (SpectrumCombinationsTableColumn)XmlHelper.LoadElementInt(node, "AutoSortColumn", (int)tblSettings.AutoSortColumn);
                tblSettings.AutoSortOrder = (SortOrder)XmlHelper.LoadElementInt(node, "AutoSortOrder", (int)tblSettings.AutoSortOrder);
            }
            return tblSettings;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            // Element names here must match those read in LoadFromXml. The enums are written as
            // integers to match the LoadElementInt reads.
            xmlOut.WriteStartElement("SpectrumCombinationTableSettings");
            XmlHelper.AddElement(xmlOut, "ShowCombinationNameCol", ShowCombinationNameCol);
            XmlHelper.AddElement(xmlOut, "ShowCombinationNumberCol", ShowCombinationNumberCol);
            XmlHelper.AddElement(xmlOut, "ShowAlertCol", ShowAlertCol);
            XmlHelper.AddElement(xmlOut, "ShowAlarmCol", ShowAlarmCol);
            XmlHelper.AddElement(xmlOut, "ShowValueCol", ShowValueCol);
            XmlHelper.AddElement(xmlOut, "AutoSort", AutoSort);
            XmlHelper.AddElement(xmlOut, "AutoSortColumn", (int)AutoSortColumn);
            XmlHelper.AddElement(xmlOut, "AutoSortOrder", (int)AutoSortOrder);
            xmlOut.WriteEndElement();
        }


        /// <summary>
        /// Persists the visibility flags and then the sorting keys. Unlike the XML path, these keys
        /// sit in the shared section rather than in a nested element.
        /// </summary>
        public override void SaveToRegistry()
        {
            Profiler.WriteProfileBool(section, "ShowCombinationNameCol", ShowCombinationNameCol);
            Profiler.WriteProfileBool(section, "ShowCombinationNumberCol", ShowCombinationNumberCol);
            Profiler.WriteProfileBool(section, "ShowAlertCol", ShowAlertCol);
            Profiler.WriteProfileBool(section, "ShowAlarmCol", ShowAlarmCol);
            Profiler.WriteProfileBool(section, "ShowValueCol", ShowValueCol);
            SaveSortingToRegistry();
        }

        /// <summary>
        /// Public so that the sort state alone can be persisted without touching the visibility
        /// keys.
        /// </summary>
        public void SaveSortingToRegistry()
        {
            Profiler.WriteProfileBool(section, "AutoSort", AutoSort);
            Profiler.WriteProfileInt(section, "AutoSortColumn", (int)AutoSortColumn);
            Profiler.WriteProfileInt(section, "AutoSortOrder", (int)AutoSortOrder);
        }

        public override void LoadFromRegistry()
        {
            // Each read passes the current value as its default, so a key missing from the profile
            // leaves that field unchanged.
            ShowCombinationNameCol = Profiler.ReadProfileBool(section, "ShowCombinationNameCol", ShowCombinationNameCol);
            ShowCombinationNumberCol = Profiler.ReadProfileBool(section, "ShowCombinationNumberCol", ShowCombinationNumberCol);
            ShowAlertCol = Profiler.ReadProfileBool(section, "ShowAlertCol", ShowAlertCol);
            ShowAlarmCol = Profiler.ReadProfileBool(section, "ShowAlarmCol", ShowAlarmCol);
            ShowValueCol = Profiler.ReadProfileBool(section, "ShowValueCol", ShowValueCol);

            LoadSortingFromRegistry();
        }

        private void LoadSortingFromRegistry()
        {
            AutoSort = Profiler.ReadProfileBool(section, "AutoSort", AutoSort);
            AutoSortColumn = (SpectrumCombinationsTableColumn)Profiler.ReadProfileInt(section, "AutoSortColumn", (int)AutoSortColumn);
            AutoSortOrder = (SortOrder)Profiler.ReadProfileInt(section, "AutoSortOrder", (int)AutoSortOrder);
        }
    }
}
