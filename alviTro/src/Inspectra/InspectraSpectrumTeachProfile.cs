/*
 * Models a spectrum profile whose band limits are taught. It binds a LearningInfo to the profile
 * and exposes the teach settings stored in its teach calculation properties. The learning
 * properties pass straight through to TeachCalculationProperties, so they only work while
 * calculationProperties holds that type. Changing the event mode re-applies the monitoring mode to
 * every band. XML save and load handle the inherited profile first and then the learning
 * information, and the compatibility number reflects learning data and logarithmic band widths.
 * Static helpers build placeholder names for teach limits and teach references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using qualelia;
using qualelia.Utility;
using qualelia.Processing;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{
    #region InspectraSpectrumTeachProfile ************************************
    public class InspectraSpectrumTeachProfile : InspectraSpectrumProfile, ITeachProfile
    {
        #region constructor and properties

        public static string PlaceholderTeachLimit = "tl";
        public static string PlaceholderTeachReference = "tr";

        /// <summary>
        /// LearningInfo is created once here and bound to this instance; its property has no
        /// setter.
        /// </summary>
        public InspectraSpectrumTeachProfile() : base(ProfileBaseType.SpectrumTeach)
        {
            LearningInfo = new LearningInfo(this);
        }

        public LearningInfo LearningInfo { get; }

        /// <summary>
        /// Null when calculationProperties is of another type, in which case the pass-through
        /// properties below throw.
        /// </summary>
        public InspectraSpectrumTeachCalculationProperties TeachCalculationProperties
        {
            get { return calculationProperties as InspectraSpectrumTeachCalculationProperties; }
        }

        public override InspectraEventMode EventMode
        {
            get => eventMode;

            // The base setter runs first; then each band present at the time of the call is
            // limited to band events for the current monitoring mode.
            set
            {
                base.EventMode = value;

                foreach (var band in profileBands)
                {
                    band.UseOnlyBandEvents(TeachCalculationProperties.MonitoringMode);
                }
            }
        }

        //envelopes always come from spectrum
        public EnvelopeSource Source => EnvelopeSource.Spectrum;

        //learning configuration

        public InspectraAveragingType LearningAveragingType
        {
            get { return TeachCalculationProperties.LearningAveragingType; }
            set { TeachCalculationProperties.LearningAveragingType = value; }
        }

        public double ExponentialLearningPercentage
        {
            get { return TeachCalculationProperties.ExponentialLearningPercentage; }
            set { TeachCalculationProperties.ExponentialLearningPercentage = value; }
        }

        public int FixedNrAverages
        {
            get { return TeachCalculationProperties.FixedNrAverages; }
            set { TeachCalculationProperties.FixedNrAverages = value; }
        }

        public InspectraTeachMonitoringMode MonitoringMode
        {
            get => TeachCalculationProperties.MonitoringMode;
            set => TeachCalculationProperties.MonitoringMode = value;
        }

        /// <summary>
        /// Builds a new list on each call with the two offered modes and their display texts.
        /// </summary>
        public IEnumerable<KeyValuePair<InspectraTeachMonitoringMode, string>> GetMonitoringModes()
        {
            return new List<KeyValuePair<InspectraTeachMonitoringMode, string>>
            {
                new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.PeakOrMaximum,EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.PeakOrMaximum)),
                new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.RMS,EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.RMS))
            };
        }

        #endregion

        #region public methods

        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraSpectrumTeachProfile();
        }

        /// <summary>
        /// Sorts in place, ascending by the absolute percentual difference, so the smallest
        /// difference comes first. If any entry does not implement ITeachBandresult, the method
        /// returns before sorting and the list keeps its order.
        /// </summary>
        public void SortTeachBandResults(List<BandResult> bandResults)
        {
            foreach (var bandResult in bandResults)
            {
                if (!(bandResult is ITeachBandresult))
                    return;
            }

            // In LowerUpper mode each band's largest lower/upper percentual difference is
            // compared. For example, -30 and 20 compare as 30 and 20, so the second band sorts
            // first.
            if (EventMode == InspectraEventMode.LowerUpper)
            {
                bandResults.Sort((x, y) =>
                {
                    var tx = x as ITeachBandresult;
                    var ty = y as ITeachBandresult;

                    var difference1 = DifferenceValueHelp.GetBiggestPercentualDifferenceLowerUpper(tx);
                    var difference2 = DifferenceValueHelp.GetBiggestPercentualDifferenceLowerUpper(ty);

                    return Math.Abs(difference1).CompareTo(Math.Abs(difference2));
                });
            }
            else
            {
                bandResults.Sort((x, y) =>
                {
                    var tbrX = x as ITeachBandresult;
                    var tbrY = y as ITeachBandresult;

                    var difference1 = Math.Abs(DifferenceValueHelp.GetPercentualDifferenceAlertAlarm(tbrX, true));
                    var difference2 = Math.Abs(DifferenceValueHelp.GetPercentualDifferenceAlertAlarm(tbrY, true));

                    // A tie on the difference computed with true is broken by the difference
                    // computed with false.
                    if (difference1 != difference2)
                        return Math.Abs(difference1).CompareTo(Math.Abs(difference2));

                    difference1 = Math.Abs(DifferenceValueHelp.GetPercentualDifferenceAlertAlarm(tbrX, false));
                    difference2 = Math.Abs(DifferenceValueHelp.GetPercentualDifferenceAlertAlarm(tbrY, false));

                    return Math.Abs(difference1).CompareTo(Math.Abs(difference2));
                });
            }
        }
        #endregion

        #region internal methods
        /// <summary>
        /// When loading, the number is always raised with 8, 1, 0. When saving, learning signal
        /// names take precedence and raise it with 8, 1, 0. Only without them do logarithmic band
        /// widths raise it with 8, 0, 1. Otherwise the base number stands.
        /// </summary>
        internal override int GetPDAVersionCompatibilityNumber(bool bLoading)
        {
            int number = base.GetPDAVersionCompatibilityNumber(bLoading);
            if (bLoading)
                return VersionCompatibility.UpdateNumber(number, 8, 1, 0);

            if (LearningInfo.SignalNames.Count > 0)
                return VersionCompatibility.UpdateNumber(number, 8, 1, 0);

            if (BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
                return VersionCompatibility.UpdateNumber(number, 8, 0, 1);

            return number;
        }

        /// <summary>
        /// The learning element is appended only when LearningInfo produces one.
        /// </summary>
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            var xmlProfile = base.SaveToXml(doc, bHash, bFull);
            var learning = LearningInfo.SaveToXml(doc);
            if (learning != null)
                xmlProfile.AppendChild(learning);
            return xmlProfile;
        }


        /// <summary>
        /// LearningInfo reads from the same profile node, after the inherited profile data has been
        /// loaded.
        /// </summary>
        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
            LearningInfo.LoadFromXml(profileNode);
        }
        #endregion

        #region Static helpers
        /// <summary>
        /// Example: band 3 and event 2 give "tl_3_2"; unlike the reference helpers, there is no
        /// "e_" prefix.
        /// </summary>
        public static string GetTeachLimitPlaceholder(int bandNumber, int eventNumber)
        {
            return PlaceholderTeachLimit + "_" + bandNumber + "_" + eventNumber;
        }

        /// <summary>
        /// Example: band 4 gives "e_tr_4"; Lower and Upper below give "e_trl_4" and "e_tru_4".
        /// </summary>
        public static string GetTeachReferencePlaceholder_Avg(int bandNumber)
        {
            return "e_" + PlaceholderTeachReference + "_" + bandNumber;
        }

        public static string GetTeachReferencePlaceholder_Lower(int bandNumber)
        {
            return "e_" + PlaceholderTeachReference + "l_" + bandNumber;
        }

        public static string GetTeachReferencePlaceholder_Upper(int bandNumber)
        {
            return "e_" + PlaceholderTeachReference + "u_" + bandNumber;
        }
        #endregion
    }
    #endregion
}
