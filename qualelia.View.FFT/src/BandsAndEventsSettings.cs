/*
 * Holds the band and event display options of the FFT view as public fields, and moves them
 * between the registry section named by section, an XML settings node, and copies of the object.
 * The constructor fills every field from the registry at once, so a new instance starts from
 * stored values or from the defaults in LoadFromRegistry. LoadFromXml then overlays only the
 * elements present in a node and keeps the current value for each missing one. Equals, GetHashCode
 * and Clone cover the same thirty fields, so a new field has to be added to all three as well as
 * to both save methods and both load methods.
 */
using cytaRio.Shared.Inspectra;
using System;
using System.Xml;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Holds general display settings
    /// </summary>
    public class BandsAndEventsSettings : MainRegistrySettings
    {
        /// <summary>
        /// Registry section used by both SaveToRegistry and LoadFromRegistry. It is a constant, so
        /// the mode passed to the constructor does not change where these values are stored.
        /// </summary>
        public const string section = "InspectraBandsAndEventsSettings";

        public bool ShowBands;
        public bool ShowRMS;
        public bool ShowPeak;
        public bool ShowPeakFreq;
        public bool ShowAdditionalPeakAlertZones;
        public bool ShowAdditionalPeakAlarmZones;
        /// <summary>
        /// Stored as "ShowAlerts" in both the registry and XML; the matching label and hover flags
        /// below use "ShowAlertLabels" and "ShowAlertsOnHover".
        /// </summary>
        public bool ShowAlertsOrLower;
        public bool ShowAlertsOrLowerLabels;
        public bool ShowAlertsOrLowerOnHover;
        /// <summary>
        /// Stored as "ShowAlarms", with its label and hover flags under "ShowAlarmLabels" and
        /// "ShowAlarmsOnHover".
        /// </summary>
        public bool ShowAlarmsOrUpper;
        public bool ShowAlarmsOrUpperLabels;
        public bool ShowAlarmsOrUpperOnHover;
        public bool DisplayLimitCurves;
        /// <summary>
        /// Empty here, but the constructor replaces it at once with the registry value or the
        /// default "%s"; BandLabel likewise gets "%n".
        /// </summary>
        public string EventLabel = "";
        public string BandLabel = "";
        /// <summary>
        /// Written as an int in both stores. When no int is stored, the load methods derive it from
        /// a boolean BandEndsAtPeak value instead.
        /// </summary>
        public BandEndsAt BandEndsAt;
        public bool BandStartsAtBottom;
        public bool EnableCollapsedBands;
        public bool HighlightFeatureOnHover;
        public bool HighlightBandOnHover;
        public bool HighlightEventOnHover;
        public bool ShowFeatureLabels;
        public bool FeatureLabelIsBandLabel;
        public bool LineBandMode;
        public bool ShowBandShading;
        public bool HideBands;
        public bool ShowBandLabels;
        /// <summary>
        /// Saved to XML as "ShowBandLabelsOnHoover" but to the registry as "ShowBandLabelsOnHover";
        /// LoadFromXml accepts either XML name.
        /// </summary>
        public bool ShowBandLabelsOnHover;
        public bool ApplyBandColorToSpectrum;
        public bool ApplyBandColorToMainWindow;

        /// <summary>
        /// Reads the registry before returning, so Clone and every other caller get an object
        /// already filled with stored values or defaults. The mode goes only to the base class.
        /// </summary>
        public BandsAndEventsSettings(FFTView.ViewMode mode)
            : base(mode)
        {
            LoadFromRegistry();
        }

        /// <summary>
        /// Writes one element per field through the caller's XmlWriter, so the caller owns the
        /// enclosing element. No BandEndsAtPeak element is written, so XML produced here always
        /// takes the int branch of LoadFromXml.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            Utility.XmlHelper.AddElement(xmlOut, "ShowBands", this.ShowBands);
            Utility.XmlHelper.AddElement(xmlOut, "ShowRMS", this.ShowRMS);
            Utility.XmlHelper.AddElement(xmlOut, "ShowPeak", this.ShowPeak);
            Utility.XmlHelper.AddElement(xmlOut, "ShowPeakFreq", this.ShowPeakFreq);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAdditionalPeakAlertZones", this.ShowAdditionalPeakAlertZones);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAdditionalPeakAlarmZones", this.ShowAdditionalPeakAlarmZones);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAlerts", this.ShowAlertsOrLower);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAlertLabels", this.ShowAlertsOrLowerLabels);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAlarms", this.ShowAlarmsOrUpper);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAlarmLabels", this.ShowAlarmsOrUpperLabels);
            Utility.XmlHelper.AddElement(xmlOut, "EventLabel", this.EventLabel);
            Utility.XmlHelper.AddElement(xmlOut, "BandLabel", this.BandLabel);
            // The enum goes out as its int value, which LoadFromXml casts back.
            Utility.XmlHelper.AddElement(xmlOut, "BandEndsAt", (int)this.BandEndsAt);
            Utility.XmlHelper.AddElement(xmlOut, "BandStartsAtBottom", this.BandStartsAtBottom);
            Utility.XmlHelper.AddElement(xmlOut, "EnableCollapsedBands", this.EnableCollapsedBands);
            Utility.XmlHelper.AddElement(xmlOut, "HighlightFeatureOnHover", this.HighlightFeatureOnHover);
            Utility.XmlHelper.AddElement(xmlOut, "HighlightBandOnHover", this.HighlightBandOnHover);
            Utility.XmlHelper.AddElement(xmlOut, "LineBandMode", this.LineBandMode);
            Utility.XmlHelper.AddElement(xmlOut, "ShowBandShading", this.ShowBandShading);
            Utility.XmlHelper.AddElement(xmlOut, "HideBands", this.HideBands);
            Utility.XmlHelper.AddElement(xmlOut, "ShowBandLabels", this.ShowBandLabels);
            Utility.XmlHelper.AddElement(xmlOut, "HighlightEventOnHover", this.HighlightEventOnHover);
            Utility.XmlHelper.AddElement(xmlOut, "ApplyBandColorToSpectrum", this.ApplyBandColorToSpectrum);
            Utility.XmlHelper.AddElement(xmlOut, "ApplyBandColorToMainWindow", this.ApplyBandColorToMainWindow);
            // This XML name differs from the registry key "ShowBandLabelsOnHover"; LoadFromXml
            // checks this spelling first.
            Utility.XmlHelper.AddElement(xmlOut, "ShowBandLabelsOnHoover", this.ShowBandLabelsOnHover);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAlertsOnHover", this.ShowAlertsOrLowerOnHover);
            Utility.XmlHelper.AddElement(xmlOut, "ShowAlarmsOnHover", this.ShowAlarmsOrUpperOnHover);
            Utility.XmlHelper.AddElement(xmlOut, "ShowFeatureLabels", this.ShowFeatureLabels);
            Utility.XmlHelper.AddElement(xmlOut, "FeatureLabelIsBandLabel", this.FeatureLabelIsBandLabel);
            Utility.XmlHelper.AddElement(xmlOut, "DisplayLimitCurves", this.DisplayLimitCurves);
        }

        /// <summary>
        /// Overlays XML values onto an existing object and reports whether the node held these
        /// settings. Each field is read with its current value as the default, so an element
        /// missing from the node leaves that field as the constructor or an earlier load set it.
        /// </summary>
        public static bool LoadFromXml(BandsAndEventsSettings s, XmlNode node)
        {
            // The EventLabel element marks the node as holding these settings. When it is absent,
            // the sentinel default comes back and the method returns false before changing any
            // field of s.
            if (Utility.XmlHelper.LoadElementString(node, "EventLabel", "notAvailable") == "notAvailable")
                return false;
            s.ShowBands = Utility.XmlHelper.LoadElementBool(node, "ShowBands", s.ShowBands);
            s.ShowRMS = Utility.XmlHelper.LoadElementBool(node, "ShowRMS", s.ShowRMS);
            s.ShowPeak = Utility.XmlHelper.LoadElementBool(node, "ShowPeak", s.ShowPeak);
            s.ShowPeakFreq = Utility.XmlHelper.LoadElementBool(node, "ShowPeakFreq", s.ShowPeakFreq);
            s.ShowAdditionalPeakAlertZones = Utility.XmlHelper.LoadElementBool(node, "ShowAdditionalPeakAlertZones", s.ShowAdditionalPeakAlertZones);
            s.ShowAdditionalPeakAlarmZones = Utility.XmlHelper.LoadElementBool(node, "ShowAdditionalPeakAlarmZones", s.ShowAdditionalPeakAlarmZones);
            s.ShowAlertsOrLower = Utility.XmlHelper.LoadElementBool(node, "ShowAlerts", s.ShowAlertsOrLower);
            s.ShowAlertsOrLowerLabels = Utility.XmlHelper.LoadElementBool(node, "ShowAlertLabels", s.ShowAlertsOrLowerLabels);
            s.ShowAlarmsOrUpper = Utility.XmlHelper.LoadElementBool(node, "ShowAlarms", s.ShowAlarmsOrUpper);
            s.ShowAlarmsOrUpperLabels = Utility.XmlHelper.LoadElementBool(node, "ShowAlarmLabels", s.ShowAlarmsOrUpperLabels);
            s.BandStartsAtBottom = Utility.XmlHelper.LoadElementBool(node, "BandStartsAtBottom", s.BandStartsAtBottom);
            s.EnableCollapsedBands = Utility.XmlHelper.LoadElementBool(node, "EnableCollapsedBands", s.EnableCollapsedBands);
            s.HighlightFeatureOnHover = Utility.XmlHelper.LoadElementBool(node, "HighlightFeatureOnHover", s.HighlightFeatureOnHover);
            s.HighlightBandOnHover = Utility.XmlHelper.LoadElementBool(node, "HighlightBandOnHover", s.HighlightBandOnHover);
            s.LineBandMode = Utility.XmlHelper.LoadElementBool(node, "LineBandMode", s.LineBandMode);
            s.ShowBandShading = Utility.XmlHelper.LoadElementBool(node, "ShowBandShading", s.ShowBandShading);
            s.HideBands = Utility.XmlHelper.LoadElementBool(node, "HideBands", s.HideBands);
            s.ShowBandLabels = Utility.XmlHelper.LoadElementBool(node, "ShowBandLabels", s.ShowBandLabels);
            // EventLabel was found by the check at the top, so this read always takes the
            // element's text rather than the default.
            s.EventLabel = Utility.XmlHelper.LoadElementString(node, "EventLabel", s.EventLabel);
            s.BandLabel = Utility.XmlHelper.LoadElementString(node, "BandLabel", s.BandLabel);
            s.HighlightEventOnHover = Utility.XmlHelper.LoadElementBool(node, "HighlightEventOnHover", s.HighlightEventOnHover);
            s.ApplyBandColorToSpectrum = Utility.XmlHelper.LoadElementBool(node, "ApplyBandColorToSpectrum", s.ApplyBandColorToSpectrum);
            s.ApplyBandColorToMainWindow = Utility.XmlHelper.LoadElementBool(node, "ApplyBandColorToMainWindow", s.ApplyBandColorToMainWindow);
            // The inner call reads the "ShowBandLabelsOnHover" spelling, falling back to the
            // current value, and its result becomes the default for the outer
            // "ShowBandLabelsOnHoover" read. If both elements are present the "Hoover" one wins;
            // if neither is, the field keeps its value.
            s.ShowBandLabelsOnHover = Utility.XmlHelper.LoadElementBool(node, "ShowBandLabelsOnHoover", Utility.XmlHelper.LoadElementBool(node, "ShowBandLabelsOnHover", s.ShowBandLabelsOnHover));
            s.ShowAlertsOrLowerOnHover = Utility.XmlHelper.LoadElementBool(node, "ShowAlertsOnHover", s.ShowAlertsOrLowerOnHover);
            s.ShowAlarmsOrUpperOnHover = Utility.XmlHelper.LoadElementBool(node, "ShowAlarmsOnHover", s.ShowAlarmsOrUpperOnHover);
            s.ShowFeatureLabels = Utility.XmlHelper.LoadElementBool(node, "ShowFeatureLabels", s.ShowFeatureLabels);
            s.FeatureLabelIsBandLabel = Utility.XmlHelper.LoadElementBool(node, "FeatureLabelIsBandLabel", s.FeatureLabelIsBandLabel);
            s.DisplayLimitCurves = Utility.XmlHelper.LoadElementBool(node, "DisplayLimitCurves", s.DisplayLimitCurves);

            // -1 marks a missing element, and unlike the other fields the current value is not
            // kept. Example: with no BandEndsAt element and BandEndsAtPeak false, s.BandEndsAt
            // becomes TopOfGraph; with neither element it becomes Peak, because the boolean read
            // defaults to true. Any other int is cast straight to the enum.
            int eAt = Utility.XmlHelper.LoadElementInt(node, "BandEndsAt", -1);
            if (eAt == -1)
            {
                // fallback: read 'BandEndsAtPeak'
                if (Utility.XmlHelper.LoadElementBool(node, "BandEndsAtPeak", true))
                    s.BandEndsAt = BandEndsAt.Peak;
                else
                    s.BandEndsAt = BandEndsAt.TopOfGraph;
            }
            else
                s.BandEndsAt = (BandEndsAt)eAt;

            // true tells the caller that the node was recognised, even when only some of the
            // fields were present in it.
            return true;
        }

        /// <summary>
        /// Compares the same thirty fields that GetHashCode combines, so objects that compare equal
        /// also hash alike. The two labels are strings, so == compares their text.
        /// </summary>
        public override bool Equals(object obj)
        {
            BandsAndEventsSettings bes = obj as BandsAndEventsSettings;
            // Any object that is not a BandsAndEventsSettings, including null, is handed to
            // base.Equals instead of being compared field by field.
            if (bes == null) return base.Equals(obj);

            if (bes.ShowBands == this.ShowBands
                &&
                bes.ShowAdditionalPeakAlarmZones == this.ShowAdditionalPeakAlarmZones
                &&
                bes.ShowAdditionalPeakAlertZones == this.ShowAdditionalPeakAlertZones
                &&
                bes.ShowAlarmsOrUpperLabels == this.ShowAlarmsOrUpperLabels
                &&
                bes.ShowAlertsOrLowerLabels == this.ShowAlertsOrLowerLabels
                &&
                bes.ShowAlarmsOrUpper == this.ShowAlarmsOrUpper
                &&
                bes.ShowAlertsOrLower == this.ShowAlertsOrLower
                &&
                bes.ShowPeak == this.ShowPeak
                &&
                bes.ShowPeakFreq == this.ShowPeakFreq
                &&
                bes.ShowRMS == this.ShowRMS
                &&
                bes.EventLabel == EventLabel
                &&
                bes.BandLabel == BandLabel
                &&
                bes.BandEndsAt == BandEndsAt
                &&
                bes.BandStartsAtBottom == BandStartsAtBottom
                &&
                bes.EnableCollapsedBands == EnableCollapsedBands
                &&
                bes.HighlightFeatureOnHover == HighlightFeatureOnHover
                &&
                bes.HighlightBandOnHover == HighlightBandOnHover
                &&
                bes.LineBandMode == LineBandMode
                &&
                bes.ShowBandShading == ShowBandShading
                &&
                bes.HideBands == HideBands
                &&
                bes.ShowBandLabels == ShowBandLabels
                &&
                bes.HighlightEventOnHover == HighlightEventOnHover
                &&
                bes.ApplyBandColorToSpectrum == ApplyBandColorToSpectrum
                &&
                bes.ApplyBandColorToMainWindow == ApplyBandColorToMainWindow
                && 
                bes.ShowBandLabelsOnHover == ShowBandLabelsOnHover
                &&
                bes.ShowAlertsOrLowerOnHover == ShowAlertsOrLowerOnHover
                &&
                bes.ShowAlarmsOrUpperOnHover == ShowAlarmsOrUpperOnHover
                &&
                bes.ShowFeatureLabels == ShowFeatureLabels
                &&
                bes.FeatureLabelIsBandLabel == FeatureLabelIsBandLabel
                &&
                bes.DisplayLimitCurves == DisplayLimitCurves
                )
                return true;
            else
                return false;
        }
        /// <summary>
        /// Combines the fields in the order Equals lists them, starting from 17 and multiplying by
        /// 23 before each addition. Example: with ShowBands true (bool hash 1) the first step gives
        /// 17*23+1 = 392, and the next step multiplies that to 9016 before adding
        /// ShowAdditionalPeakAlarmZones.
        /// </summary>
        public override int GetHashCode()
        {
            // Lets the repeated multiplications wrap around on overflow instead of throwing an
            // OverflowException, even in a build that checks arithmetic.
            unchecked
            {
                int hash = 17 * 23 + ShowBands.GetHashCode();
                hash = hash * 23 + ShowAdditionalPeakAlarmZones.GetHashCode();
                hash = hash * 23 + ShowAdditionalPeakAlertZones.GetHashCode();
                hash = hash * 23 + ShowAlarmsOrUpperLabels.GetHashCode();
                hash = hash * 23 + ShowAlertsOrLowerLabels.GetHashCode();
                hash = hash * 23 + ShowAlarmsOrUpper.GetHashCode();
                hash = hash * 23 + ShowAlertsOrLower.GetHashCode();
                hash = hash * 23 + ShowPeak.GetHashCode();
                hash = hash * 23 + ShowPeakFreq.GetHashCode();
                hash = hash * 23 + ShowRMS.GetHashCode();
                // Calling GetHashCode on a null string throws, so both labels must hold a string
                // here; the field initialisers give empty strings.
                hash = hash * 23 + EventLabel.GetHashCode();
                hash = hash * 23 + BandLabel.GetHashCode();
                hash = hash * 23 + BandEndsAt.GetHashCode();
                hash = hash * 23 + BandStartsAtBottom.GetHashCode();
                hash = hash * 23 + EnableCollapsedBands.GetHashCode();
                hash = hash * 23 + HighlightFeatureOnHover.GetHashCode();
                hash = hash * 23 + HighlightBandOnHover.GetHashCode();
                hash = hash * 23 + LineBandMode.GetHashCode();
                hash = hash * 23 + ShowBandShading.GetHashCode();
                hash = hash * 23 + HideBands.GetHashCode();
                hash = hash * 23 + ShowBandLabels.GetHashCode();
                hash = hash * 23 + HighlightEventOnHover.GetHashCode();
                hash = hash * 23 + ApplyBandColorToSpectrum.GetHashCode();
                hash = hash * 23 + ApplyBandColorToMainWindow.GetHashCode();
                hash = hash * 23 + ShowBandLabelsOnHover.GetHashCode();
                hash = hash * 23 + ShowAlertsOrLowerOnHover.GetHashCode();
                hash = hash * 23 + ShowAlarmsOrUpperOnHover.GetHashCode();
                hash = hash * 23 + ShowFeatureLabels.GetHashCode();
                hash = hash * 23 + FeatureLabelIsBandLabel.GetHashCode();
                return hash * 23 + DisplayLimitCurves.GetHashCode();
            }
        }


        /// <summary>
        /// Builds a new object for the same Mode. Its constructor first reads the registry, and the
        /// object initializer then overwrites every field with this object's value, so the copy
        /// equals the source rather than the registry. The two label strings are shared, which is
        /// harmless because strings are immutable.
        /// </summary>
        public BandsAndEventsSettings Clone()
        {
            return new BandsAndEventsSettings(Mode)
                {
                    ShowBands = this.ShowBands,
                    ShowAdditionalPeakAlarmZones = this.ShowAdditionalPeakAlarmZones,
                    ShowAdditionalPeakAlertZones = this.ShowAdditionalPeakAlertZones,
                    ShowAlarmsOrUpperLabels = this.ShowAlarmsOrUpperLabels,
                    ShowAlertsOrLowerLabels = this.ShowAlertsOrLowerLabels,
                    ShowAlarmsOrUpper = this.ShowAlarmsOrUpper,
                    ShowAlertsOrLower = this.ShowAlertsOrLower,
                    ShowPeak = this.ShowPeak,
                    ShowPeakFreq = this.ShowPeakFreq,
                    ShowRMS = this.ShowRMS,
                    EventLabel = this.EventLabel,
                    BandLabel = this.BandLabel,
                    BandEndsAt = this.BandEndsAt,
                    BandStartsAtBottom = this.BandStartsAtBottom,
                    EnableCollapsedBands = this.EnableCollapsedBands,
                    HighlightFeatureOnHover = this.HighlightFeatureOnHover,
                    HighlightBandOnHover = this.HighlightBandOnHover,
                    HighlightEventOnHover = this.HighlightEventOnHover,
                    LineBandMode = this.LineBandMode,
                    HideBands = this.HideBands,
                    ShowBandShading = this.ShowBandShading,
                    ShowBandLabels = this.ShowBandLabels,
                    ApplyBandColorToSpectrum = this.ApplyBandColorToSpectrum,
                    ApplyBandColorToMainWindow = this.ApplyBandColorToMainWindow,
                    ShowBandLabelsOnHover = this.ShowBandLabelsOnHover,
                    ShowAlertsOrLowerOnHover = this.ShowAlertsOrLowerOnHover,
                    ShowAlarmsOrUpperOnHover = this.ShowAlarmsOrUpperOnHover,
                    ShowFeatureLabels = this.ShowFeatureLabels,
                    FeatureLabelIsBandLabel = this.FeatureLabelIsBandLabel,
                    DisplayLimitCurves = this.DisplayLimitCurves,
                };
        }

        /// <summary>
        /// Writes every field under section, using the same key names that LoadFromRegistry reads,
        /// including the alert and alarm keys that differ from the field names. The enum is stored
        /// as an int.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler.WriteProfileBool(section, "ShowBands", ShowBands);
            Profiler.WriteProfileBool(section, "ShowAdditionalPeakAlarmZones", ShowAdditionalPeakAlarmZones);
            Profiler.WriteProfileBool(section, "ShowAdditionalPeakAlertZones", ShowAdditionalPeakAlertZones);
            Profiler.WriteProfileBool(section, "ShowAlarmLabels", ShowAlarmsOrUpperLabels);
            Profiler.WriteProfileBool(section, "ShowAlertLabels", ShowAlertsOrLowerLabels);
            Profiler.WriteProfileBool(section, "ShowAlarms", ShowAlarmsOrUpper);
            Profiler.WriteProfileBool(section, "ShowAlerts", ShowAlertsOrLower);
            Profiler.WriteProfileBool(section, "ShowPeak", ShowPeak);
            Profiler.WriteProfileBool(section, "ShowPeakFreq", ShowPeakFreq);
            Profiler.WriteProfileBool(section, "ShowRMS", ShowRMS);
            Profiler.WriteProfileString(section, "EventLabel", EventLabel);
            Profiler.WriteProfileString(section, "BandLabel", BandLabel);
            Profiler.WriteProfileInt(section, "BandEndsAt", (int)BandEndsAt);
            Profiler.WriteProfileBool(section, "BandStartsAtBottom", BandStartsAtBottom);
            Profiler.WriteProfileBool(section, "EnableCollapsedBands", EnableCollapsedBands);
            Profiler.WriteProfileBool(section, "HighlightFeatureOnHover", HighlightFeatureOnHover);
            Profiler.WriteProfileBool(section, "HighlightBandOnHover", HighlightBandOnHover);
            Profiler.WriteProfileBool(section, "HighlightEventOnHover", HighlightEventOnHover);
            Profiler.WriteProfileBool(section, "LineBandMode", LineBandMode);
            Profiler.WriteProfileBool(section, "ShowBandShading", ShowBandShading);
            Profiler.WriteProfileBool(section, "HideBands", HideBands);
            Profiler.WriteProfileBool(section, "ShowBandLabels", ShowBandLabels);            
            Profiler.WriteProfileBool(section, "ApplyBandColorToSpectrum", ApplyBandColorToSpectrum);
            Profiler.WriteProfileBool(section, "ApplyBandColorToMainWindow", ApplyBandColorToMainWindow);
            Profiler.WriteProfileBool(section, "ShowBandLabelsOnHover", ShowBandLabelsOnHover);
            Profiler.WriteProfileBool(section, "ShowAlertsOnHover", ShowAlertsOrLowerOnHover);
            Profiler.WriteProfileBool(section, "ShowAlarmsOnHover", ShowAlarmsOrUpperOnHover);
            Profiler.WriteProfileBool(section, "ShowFeatureLabels", ShowFeatureLabels);
            Profiler.WriteProfileBool(section, "FeatureLabelIsBandLabel", FeatureLabelIsBandLabel);
            Profiler.WriteProfileBool(section, "DisplayLimitCurves", DisplayLimitCurves);

        }

        /// <summary>
        /// Sets every field from the registry, using the literal default shown when a key is
        /// missing. The constructor calls it, so these defaults are the values of a fresh object
        /// when nothing has been saved.
        /// </summary>
        public void LoadFromRegistry()
        {
            // With nothing stored, bands, additional peak zones, alerts and alarms start on, while
            // their labels and hover displays start off.
            ShowBands = Profiler.ReadProfileBool(section, "ShowBands", true);
            ShowAdditionalPeakAlarmZones = Profiler.ReadProfileBool(section, "ShowAdditionalPeakAlarmZones", true);
            ShowAdditionalPeakAlertZones = Profiler.ReadProfileBool(section, "ShowAdditionalPeakAlertZones", true);
            ShowAlarmsOrUpperLabels = Profiler.ReadProfileBool(section, "ShowAlarmLabels", false);
            ShowAlertsOrLowerLabels = Profiler.ReadProfileBool(section, "ShowAlertLabels", false);
            ShowAlarmsOrUpper = Profiler.ReadProfileBool(section, "ShowAlarms", true);
            ShowAlertsOrLower = Profiler.ReadProfileBool(section, "ShowAlerts", true);
            ShowPeak = Profiler.ReadProfileBool(section, "ShowPeak", false);
            ShowPeakFreq = Profiler.ReadProfileBool(section, "ShowPeakFreq", false);
            ShowRMS = Profiler.ReadProfileBool(section, "ShowRMS", false);
            EventLabel = Profiler.ReadProfileString(section, "EventLabel", "%s");
            BandLabel = Profiler.ReadProfileString(section, "BandLabel", "%n");
            BandStartsAtBottom = Profiler.ReadProfileBool(section, "BandStartsAtBottom", true);
            EnableCollapsedBands = Profiler.ReadProfileBool(section, "EnableCollapsedBands", false);
            HighlightFeatureOnHover = Profiler.ReadProfileBool(section, "HighlightFeatureOnHover", true);
            HighlightBandOnHover = Profiler.ReadProfileBool(section, "HighlightBandOnHover", true);
            HighlightEventOnHover = Profiler.ReadProfileBool(section, "HighlightEventOnHover", true);
            LineBandMode = Profiler.ReadProfileBool(section, "LineBandMode", false);
            ShowBandShading = Profiler.ReadProfileBool(section, "ShowBandShading", true);
            HideBands = Profiler.ReadProfileBool(section, "HideBands", false);
            ShowBandLabels = Profiler.ReadProfileBool(section, "ShowBandLabels", false);
            ApplyBandColorToSpectrum = Profiler.ReadProfileBool(section, "ApplyBandColorToSpectrum", true);
            ApplyBandColorToMainWindow = Profiler.ReadProfileBool(section, "ApplyBandColorToMainWindow", false);
            ShowBandLabelsOnHover = Profiler.ReadProfileBool(section, "ShowBandLabelsOnHover", false);
            ShowAlertsOrLowerOnHover = Profiler.ReadProfileBool(section, "ShowAlertsOnHover", false);
            ShowAlarmsOrUpperOnHover = Profiler.ReadProfileBool(section, "ShowAlarmsOnHover", false);
            ShowFeatureLabels = Profiler.ReadProfileBool(section, "ShowFeatureLabels", false);
            FeatureLabelIsBandLabel = Profiler.ReadProfileBool(section, "FeatureLabelIsBandLabel", false);
            DisplayLimitCurves = Profiler.ReadProfileBool(section, "DisplayLimitCurves", false);

            // Same -1 sentinel and BandEndsAtPeak fallback as LoadFromXml; with neither key
            // present, the result is Peak.
            int eAt = Profiler.ReadProfileInt(section, "BandEndsAt", -1);
            if (eAt == -1)
            {
                // fallback: read 'BandEndsAtPeak'
                if (Profiler.ReadProfileBool(section, "BandEndsAtPeak", true))
                    BandEndsAt = BandEndsAt.Peak;
                else
                    BandEndsAt = BandEndsAt.TopOfGraph;
            }
            else
                BandEndsAt = (BandEndsAt)eAt;
        }

        /// <summary>
        /// True only when the caller's band flag and ApplyBandColorToSpectrum are set and
        /// LineBandMode is off. Example: with the defaults (ApplyBandColorToSpectrum true,
        /// LineBandMode false) the result equals bShowBand, and turning LineBandMode on makes it
        /// false whatever bShowBand is.
        /// </summary>
        public bool MustEnableZoneInSlave(bool bShowBand)
        {
            return (bShowBand && ApplyBandColorToSpectrum && !LineBandMode);
        }
    }
}
