using System.Collections.Generic;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT
{
    /// <summary>
    /// In analyzer version 2.xx/7.xx/8.xx some signal related results were stored in clipboard format instead of inside the configuration response xml.
    /// This class is used to switch between data formats of these results especially when an analyzer layout, made in an old version, is loaded in a new version or vice versa.
    /// A new layout will always have to use the new xml format.
    /// </summary>
    public class OfflineBackwardsCompatibility
    {
        /// <summary>
        /// Builds one profile per curve, in offline mode only, and only when a synchronization
        /// curve exists. Otherwise it returns an empty list with mainProfileAndInputs set to null.
        /// </summary>
        public static List<SpectrumProfileAndInputs> GetProfileAndInputs(Manager m, out SpectrumProfileAndInputs mainProfileAndInputs)
        {
            mainProfileAndInputs = null;
            List<SpectrumProfileAndInputs> profileInputsList = new List<SpectrumProfileAndInputs>();

            if (m.View.Mode != FFTView.ViewMode.Offline)
                return profileInputsList;

            Curve synCurve = m.AcManager.GetSynchronizationCurve();
            if (synCurve == null)
                return profileInputsList;

            for (int i = 0; i < m.AcManager.Curves.Count; i++)
            {
                var c = m.AcManager.Curves[i];
                //CalculationProperties are no longer stored in curve but in c.FFTSettings
                InspectraSpectrumCalculationProperties icp = new InspectraSpectrumCalculationProperties(c.FFTSettings.UseAllBins);
                Curve.GetSpectrumCalculationProperties(c.FFTSettings).CopyEverythingTo(icp);

                InspectraSpectrumProfile profile = new InspectraSpectrumProfile();
                profile.Name = Properties.Resources.ProfileSignal + " " + (i + 1);
                profile.OverruleCalculationProperties(icp);
                profile.UpdateSpectrumUnitBasedOnFactor();

                var pi = new SpectrumProfileAndInputs();
                pi.Profile = profile;
                // An empty id is replaced with the unassigned marker, so later lookups never see
                // an empty string.
                pi.DataId = !string.IsNullOrEmpty(c.DataId) ? c.DataId : SpecialSignalValues.UnassignedIdString;
                pi.AdvanceId = !string.IsNullOrEmpty(c.AdvanceId) ? c.AdvanceId : SpecialSignalValues.UnassignedIdString;
                pi.Id = c.GetCurveId();

                profileInputsList.Add(pi);
            }

            // The main entry is the one whose id matches the synchronization curve. It is null if
            // there is no match.
            mainProfileAndInputs = profileInputsList.Find(x => x.Id == synCurve.GetCurveId());
            return profileInputsList;
        }

        /// <summary>
        /// Writes profile settings back into matching FFT curve settings. Ids without a matching
        /// curve are skipped. The changes are applied and propagated to the slave managers in this
        /// order.
        /// </summary>
        public static void UpdateProfileAndInputs(Manager m, List<SpectrumProfileAndInputs> profileAndInputs)
        {
            AcSettings acs = m.AcManager.CreateSettings();
            foreach (var pi in profileAndInputs)
            {
                if (acs.curveSettingsList.Find(x => x.CurveId == pi.Id) is FFTCurveSettings fcs)
                {
                    Curve.ApplySpectrumCalculationProperties(pi.Profile.CalculationProperties, fcs);
                    fcs.DataId = pi.DataId;
                    fcs.AdvanceId = pi.AdvanceId;
                    fcs.InspectraId = PdaId.CreateInspectraId(0);
                }
            }
            SettingsActions settingsActions = new SettingsActions(false, false);
            ManagerUpdatedObject mobject = new ManagerUpdatedObject(false);
            m.AcManager.ApplySettings(acs, settingsActions, mobject, true);
            m.PerformActions(settingsActions);
            m.View.AllSlavesManager.ManagerUpdated(mobject, false);
        }
    }
}
