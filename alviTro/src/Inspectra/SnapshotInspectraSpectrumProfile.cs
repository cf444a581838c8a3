/*
 * Spectrum profile for snapshots. Static input filters for bands, markers and combinations start
 * from the plain spectrum filters and also accept the snapshot duration placeholder. A converting
 * constructor copies an existing spectrum profile by saving it to XML and loading it back, then
 * marks the copy as a snapshot spectrum profile.
 */
using System;
using System.Linq;
using System.Xml;
using qualelia.Utility;
using qualelia.Data;
using qualelia.Logging;

namespace cytaRio.Shared.Inspectra
{
    public class SnapshotInspectraSpectrumProfile : InspectraSpectrumProfile
    {
        #region static stuff
        static readonly ExpressionInputFilter inputFilterBands;
        static readonly ExpressionInputFilter inputFilterMarkers;
        static readonly ExpressionInputFilter inputFilterCombinations;

        static SnapshotInspectraSpectrumProfile()
        {
            inputFilterBands = new ExpressionInputFilter(InspectraSpectrumProfile.GetFilter(ProfileBaseType.Spectrum, InspectraSpectrumProfileSection.Bands));
            inputFilterBands.AddSpecialPlaceholders(PlaceholderDefinition.SnapshotDurationPlaceholderName);

            inputFilterMarkers = new ExpressionInputFilter(InspectraSpectrumProfile.GetFilter(ProfileBaseType.Spectrum, InspectraSpectrumProfileSection.Markers));
            inputFilterMarkers.AddSpecialPlaceholders(PlaceholderDefinition.SnapshotDurationPlaceholderName);

            inputFilterCombinations = new ExpressionInputFilter(InspectraSpectrumProfile.GetFilter(ProfileBaseType.Spectrum, InspectraSpectrumProfileSection.Combinations));
            inputFilterCombinations.AddSpecialPlaceholders(PlaceholderDefinition.SnapshotDurationPlaceholderName);
        }

        internal static ExpressionInputFilter GetFilter(InspectraSpectrumProfileSection section)
        {
            switch (section)
            {
                case InspectraSpectrumProfileSection.Bands:
                    return inputFilterBands;
                case InspectraSpectrumProfileSection.Markers:
                    return inputFilterMarkers;
                case InspectraSpectrumProfileSection.Combinations:
                    return inputFilterCombinations;

            }
            // Any section other than bands, markers or combinations yields null.
            return null;
        }
        #endregion

        public SnapshotInspectraSpectrumProfile()
            :base(ProfileBaseType.SnapshotSpectrum)
        {
        }

        public SnapshotInspectraSpectrumProfile(InspectraSpectrumProfile src)
        {
            if ( src == null )
            {
                // A null source leaves the profile as the implicit base constructor made it, and
                // profileType is not set to SnapshotSpectrum.
                return;
            }
            XmlDocument doc = new XmlDocument();
            XmlElement e = src.SaveToXml(doc, false, false);
            LoadFromXml(e);
            // Set after loading, so this type wins over any value the load assigned.
            profileType = ProfileBaseType.SnapshotSpectrum;
        }

        public override bool IsSpecialPlaceholder(string name)
        {
            if ( base.IsSpecialPlaceholder(name) )
            {
                return true;
            }
            return string.Equals(name, PlaceholderDefinition.SnapshotDurationPlaceholderName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// When loading, the number is always raised with UpdateNumber(8, 12, 0). When saving, it
        /// is raised only if a combination lacks its alarm or alert band event or a band has no
        /// band events.
        /// </summary>
        internal override int GetPDAVersionCompatibilityNumber(bool bLoading)
        {
            int res = base.GetPDAVersionCompatibilityNumber(bLoading);
            if ( bLoading )
            {
                return VersionCompatibility.UpdateNumber(res, 8, 12, 0);
            }
            //version is required if there are bands or combinations without events
            if ( ProfileCombinations.Any( el=> el.AlarmBandEvent == null || el.AlertBandEvent == null ) || profileBands.Any(el => !el.HasBandEvents ) )
            {
                res = VersionCompatibility.UpdateNumber(res, 8, 12, 0);
            }
            return res;
        }
    }
}
