/*
 * Holds which columns the spectrum band table shows and how it auto-sorts. It moves these values
 * between memory, an XML element and the profile section "SpectrumTable". The base constructor's
 * LoadFromRegistry call dispatches to the override here, which reads every column flag and then
 * the sorting values, using the current fields as fallbacks. C# runs field initializers before the
 * base constructor, so the defaults are in place during that read. The XML and profile paths cover
 * the same eighteen values under the same names, with sort column and order stored as integers.
 */
using System.Windows.Forms;
using System.Xml;
using qualelia.View.FFT.Tables;
using qualelia.View.Utility;
using qualelia.Utility;
using XmlHelper = qualelia.View.Utility.XmlHelper;

namespace qualelia.View.FFT
{
    public class SpectrumBandTableSettings : TableSettings
    {
        /// <summary>
        /// Defaults used when neither the profile nor XML supplies a value; the low and upper
        /// columns start hidden and every other column flag starts shown.
        /// </summary>
        public bool ShowBandNameCol = true;
        public bool ShowBandNumber = true;
        public bool ShowCenterCol = true;
        public bool ShowDeltaCol = true;
        public bool ShowLowCol;
        public bool ShowUppCol;
        public bool ShowPeakCol = true;
        public bool ShowPeakFreqCol = true;
        public bool ShowRMSCol = true;
        public bool ShowPeakAlertCol = true;
        public bool ShowPeakAlarmCol = true;
        public bool ShowRMSAlertCol = true;
        public bool ShowRMSAlarmCol = true;
        public bool ShowEnabledCol = true;
        public bool ShowCollapsedCol = true;
        public bool AutoSort;
        /// <summary>
        /// Persisted as an int and cast back on load, so the enum holds whatever integer was
        /// stored.
        /// </summary>
        public SpectrumBandTableColumn AutoSortColumn;
        public SortOrder AutoSortOrder;

        /// <summary>
        /// Profile section used by every read and write in this class.
        /// </summary>
        private const string section = "SpectrumTable";

        /// <summary>
        /// The sorting values are read once more here, after the base constructor's full registry
        /// load.
        /// </summary>
        public SpectrumBandTableSettings(FFTView.ViewMode mode) : base(mode)
        {
            LoadSortingFromRegistry();
        }

        /// <summary>
        /// The base constructor first runs the full registry load. The body then forces the center
        /// and delta columns on and the low and upper columns off when centerMode is true, or the
        /// reverse when it is false.
        /// </summary>
        public SpectrumBandTableSettings(FFTView.ViewMode mode, bool centerMode) : base(mode)
        {
            ShowCenterCol = centerMode;
            ShowDeltaCol = centerMode;
            ShowLowCol = !centerMode;
            ShowUppCol = !centerMode;
        }

        /// <summary>
        /// The constructor first loads from the profile, then the object initializer overwrites all
        /// eighteen values, so the copy matches this instance rather than the stored profile.
        /// </summary>
        public override TableSettings Clone()
        {
            return new SpectrumBandTableSettings(Mode)
                       {
                           ShowBandNameCol = ShowBandNameCol,
                           ShowBandNumber = ShowBandNumber,
                           ShowCenterCol = ShowCenterCol,
                           ShowDeltaCol = ShowDeltaCol,
                           ShowLowCol = ShowLowCol,
                           ShowUppCol = ShowUppCol,
                           ShowCollapsedCol = ShowCollapsedCol,
                           ShowEnabledCol = ShowEnabledCol,
                           ShowPeakAlarmCol = ShowPeakAlarmCol,
                           ShowPeakAlertCol = ShowPeakAlertCol,
                           ShowRMSAlarmCol = ShowRMSAlarmCol,
                           ShowRMSAlertCol = ShowRMSAlertCol,
                           ShowRMSCol = ShowRMSCol,
                           ShowPeakFreqCol = ShowPeakFreqCol,
                           ShowPeakCol = ShowPeakCol,
                           AutoSort = AutoSort,
                           AutoSortColumn = AutoSortColumn,
                           AutoSortOrder = AutoSortOrder
                       };
        }

        /// <summary>
        /// Starts from profile-backed values and replaces each one with the XML reading, passing
        /// the current value as the fallback argument.
        /// </summary>
        public static SpectrumBandTableSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
        {
            var settings = new SpectrumBandTableSettings(mode);

            // XmlNode's string indexer returns the first child element with this name, or null;
            // with no such child the registry values are returned unchanged.
            node = node["SpectrumTableSettings"];
            if (node != null)
            {
                settings.ShowBandNameCol = XmlHelper.LoadElementBool(node, "ShowBandNameCol", settings.ShowBandNameCol);
                settings.ShowCenterCol = XmlHelper.LoadElementBool(node, "ShowCenterCol", settings.ShowCenterCol);
                settings.ShowDeltaCol = XmlHelper.LoadElementBool(node, "ShowDeltaCol", settings.ShowDeltaCol);
                settings.ShowLowCol = XmlHelper.LoadElementBool(node, "ShowLowCol", settings.ShowLowCol);
                settings.ShowUppCol = XmlHelper.LoadElementBool(node, "ShowUppCol", settings.ShowUppCol);
                settings.ShowCollapsedCol = XmlHelper.LoadElementBool(node, "ShowCollapsedCol", settings.ShowCollapsedCol);
                settings.ShowEnabledCol = XmlHelper.LoadElementBool(node, "ShowEnabledCol", settings.ShowEnabledCol);
                settings.ShowPeakAlarmCol = XmlHelper.LoadElementBool(node, "ShowPeakAlarmCol", settings.ShowPeakAlarmCol);
                settings.ShowPeakAlertCol = XmlHelper.LoadElementBool(node, "ShowPeakAlertCol", settings.ShowPeakAlertCol);
                settings.ShowRMSAlarmCol = XmlHelper.LoadElementBool(node, "ShowRMSAlarmCol", settings.ShowRMSAlarmCol);
                settings.ShowRMSAlertCol = XmlHelper.LoadElementBool(node, "ShowRMSAlertCol", settings.ShowRMSAlertCol);
                settings.ShowRMSCol = XmlHelper.LoadElementBool(node, "ShowRMSCol", settings.ShowRMSCol);
                settings.ShowPeakFreqCol = XmlHelper.LoadElementBool(node, "ShowPeakFreqCol", settings.ShowPeakFreqCol);
                settings.ShowPeakCol = XmlHelper.LoadElementBool(node, "ShowPeakCol", settings.ShowPeakCol);
                settings.ShowBandNumber = XmlHelper.LoadElementBool(node, "ShowBandNumber", settings.ShowBandNumber);
                settings.AutoSort = XmlHelper.LoadElementBool(node, "AutoSort", settings.AutoSort);
                // Integers from XML are cast directly to the enums.
                settings.AutoSortColumn = (SpectrumBandTableColumn)XmlHelper.LoadElementInt(node, "AutoSortColumn", (int)settings.AutoSortColumn);
                settings.AutoSortOrder = (SortOrder)XmlHelper.LoadElementInt(node, "AutoSortOrder", (int)settings.AutoSortOrder);
            }

            return settings;
        }

        /// <summary>
        /// Writes a SpectrumTableSettings element at the writer's current position; LoadFromXml
        /// looks for it as a child of the node it receives.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("SpectrumTableSettings");
            XmlHelper.AddElement(xmlOut, "ShowBandNameCol", ShowBandNameCol);
            XmlHelper.AddElement(xmlOut, "ShowCenterCol", ShowCenterCol);
            XmlHelper.AddElement(xmlOut, "ShowDeltaCol", ShowDeltaCol);
            XmlHelper.AddElement(xmlOut, "ShowLowCol", ShowLowCol);
            XmlHelper.AddElement(xmlOut, "ShowUppCol", ShowUppCol);
            XmlHelper.AddElement(xmlOut, "ShowCollapsedCol", ShowCollapsedCol);
            XmlHelper.AddElement(xmlOut, "ShowEnabledCol", ShowEnabledCol);
            XmlHelper.AddElement(xmlOut, "ShowPeakAlarmCol", ShowPeakAlarmCol);
            XmlHelper.AddElement(xmlOut, "ShowPeakAlertCol", ShowPeakAlertCol);
            XmlHelper.AddElement(xmlOut, "ShowRMSAlarmCol", ShowRMSAlarmCol);
            XmlHelper.AddElement(xmlOut, "ShowRMSAlertCol", ShowRMSAlertCol);
            XmlHelper.AddElement(xmlOut, "ShowRMSCol", ShowRMSCol);
            XmlHelper.AddElement(xmlOut, "ShowPeakFreqCol", ShowPeakFreqCol);
            XmlHelper.AddElement(xmlOut, "ShowPeakCol", ShowPeakCol);
            XmlHelper.AddElement(xmlOut, "ShowBandNumber", ShowBandNumber);
            XmlHelper.AddElement(xmlOut, "AutoSort", AutoSort);
            XmlHelper.AddElement(xmlOut, "AutoSortColumn", (int)AutoSortColumn);
            XmlHelper.AddElement(xmlOut, "AutoSortOrder", (int)AutoSortOrder);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The column flags are written first, then the sorting values through
        /// SaveSortingToRegistry, so both parts land in the same section.
        /// </summary>
        public override void SaveToRegistry()
        {
            Profiler.WriteProfileBool(section, "ShowBandNameCol", ShowBandNameCol);
            Profiler.WriteProfileBool(section, "ShowCenterCol", ShowCenterCol);
            Profiler.WriteProfileBool(section, "ShowDeltaCol", ShowDeltaCol);
            Profiler.WriteProfileBool(section, "ShowLowCol", ShowLowCol);
            Profiler.WriteProfileBool(section, "ShowUppCol", ShowUppCol);
            Profiler.WriteProfileBool(section, "ShowCollapsedCol", ShowCollapsedCol);
            Profiler.WriteProfileBool(section, "ShowEnabledCol", ShowEnabledCol);
            Profiler.WriteProfileBool(section, "ShowPeakAlarmCol", ShowPeakAlarmCol);
            Profiler.WriteProfileBool(section, "ShowPeakAlertCol", ShowPeakAlertCol);
            Profiler.WriteProfileBool(section, "ShowRMSAlarmCol", ShowRMSAlarmCol);
            Profiler.WriteProfileBool(section, "ShowRMSAlertCol", ShowRMSAlertCol);
            Profiler.WriteProfileBool(section, "ShowRMSCol", ShowRMSCol);
            Profiler.WriteProfileBool(section, "ShowPeakFreqCol", ShowPeakFreqCol);
            Profiler.WriteProfileBool(section, "ShowPeakCol", ShowPeakCol);
            Profiler.WriteProfileBool(section, "ShowBandNumber", ShowBandNumber);

            SaveSortingToRegistry();
        }

        /// <summary>
        /// Can be called on its own to persist only the three sorting values.
        /// </summary>
        public void SaveSortingToRegistry()
        {
            Profiler.WriteProfileBool(section, "AutoSort", AutoSort);
            Profiler.WriteProfileInt(section, "AutoSortColumn", (int)AutoSortColumn);
            Profiler.WriteProfileInt(section, "AutoSortOrder", (int)AutoSortOrder);
        }

        /// <summary>
        /// Each read passes the current field as its fallback, so on first construction the
        /// initializer defaults apply wherever the profile has no entry.
        /// </summary>
        public override void LoadFromRegistry()
        {
            ShowBandNameCol = Profiler.ReadProfileBool(section, "ShowBandNameCol", ShowBandNameCol);
            ShowCenterCol = Profiler.ReadProfileBool(section, "ShowCenterCol", ShowCenterCol);
            ShowDeltaCol = Profiler.ReadProfileBool(section, "ShowDeltaCol", ShowDeltaCol);
            ShowLowCol = Profiler.ReadProfileBool(section, "ShowLowCol", ShowLowCol);
            ShowUppCol = Profiler.ReadProfileBool(section, "ShowUppCol", ShowUppCol);
            ShowCollapsedCol = Profiler.ReadProfileBool(section, "ShowCollapsedCol", ShowCollapsedCol);
            ShowEnabledCol = Profiler.ReadProfileBool(section, "ShowEnabledCol", ShowEnabledCol);
            ShowPeakAlarmCol = Profiler.ReadProfileBool(section, "ShowPeakAlarmCol", ShowPeakAlarmCol);
            ShowPeakAlertCol = Profiler.ReadProfileBool(section, "ShowPeakAlertCol", ShowPeakAlertCol);
            ShowRMSAlarmCol = Profiler.ReadProfileBool(section, "ShowRMSAlarmCol", ShowRMSAlarmCol);
            ShowRMSAlertCol = Profiler.ReadProfileBool(section, "ShowRMSAlertCol", ShowRMSAlertCol);
            ShowRMSCol = Profiler.ReadProfileBool(section, "ShowRMSCol", ShowRMSCol);
            ShowPeakFreqCol = Profiler.ReadProfileBool(section, "ShowPeakFreqCol", ShowPeakFreqCol);
            ShowPeakCol = Profiler.ReadProfileBool(section, "ShowPeakCol", ShowPeakCol);
            ShowBandNumber = Profiler.ReadProfileBool(section, "ShowBandNumber", ShowBandNumber);

            LoadSortingFromRegistry();
        }

        /// <summary>
        /// Called at the end of LoadFromRegistry and from the mode-only constructor.
        /// </summary>
        private void LoadSortingFromRegistry()
        {
            AutoSort = Profiler.ReadProfileBool(section, "AutoSort", AutoSort);
            AutoSortColumn = (SpectrumBandTableColumn)Profiler.ReadProfileInt(section, "AutoSortColumn", (int)AutoSortColumn);
            AutoSortOrder = (SortOrder)Profiler.ReadProfileInt(section, "AutoSortOrder", (int)AutoSortOrder);
        }
    }
}
