/*
 * Exposes a spectrum band table row's show and collapsed flags as properties, backed by band
 * metadata held in the view of the manager's slave manager. Each getter reads a cloned metadata
 * copy, looked up by curveGuid and BandNumber from the base class. Each setter edits that copy,
 * writes it back through UpdateSpectrumBandMetadata and redraws the chart. Changing the show flag
 * also updates the band's color zone for slave curves.
 */
using System;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT.Tables
{
    public class SpectrumBandValuesForTableExtended : SpectrumBandValuesForTable
    {
        protected SpectrumSlaveAcManager spectrumSlaveAcManager;

        public SpectrumBandValuesForTableExtended(SpectrumSlaveAcManager spectrumSlaveAcManager) : base()
        {
            this.spectrumSlaveAcManager = spectrumSlaveAcManager;
        }

        /// <summary>
        /// Reads false and ignores writes when the view has no metadata for this band, and setting
        /// the current value does nothing.
        /// </summary>
        public bool Enabled
        {
            get
            {
                var spectrumBandMetadata = GetSpectrumBandMetadata();
                if (spectrumBandMetadata == null)
                    return false;

                return spectrumBandMetadata.ShowBand;
            }
            set
            {
                // Any exception from the lookup, save, zone update or redraw is swallowed, so the
                // steps before a failing one stay applied.
                try
                {
                    var spectrumBandMetadata = GetSpectrumBandMetadata();
                    if (spectrumBandMetadata == null)
                        return;

                    if (spectrumBandMetadata.ShowBand == value)
                        return;

                    spectrumBandMetadata.ShowBand = value;
                    SaveSpectrumBandMetadata(spectrumBandMetadata);
                    SetDeltaZoneState(value);
                    spectrumSlaveAcManager.SlaveManager.Chart.Invalidate();
                }
                catch(Exception)
                {
                }
            }
        }

        public bool Collapsed
        {
            get
            {
                var spectrumBandMetadata = GetSpectrumBandMetadata();
                if (spectrumBandMetadata == null)
                    return false;

                return spectrumBandMetadata.ShowCollapsed;
            }
            // Unlike Enabled, this setter does not catch exceptions, so failures reach the caller.
            set
            {
                var spectrumBandMetadata = GetSpectrumBandMetadata();
                if (spectrumBandMetadata == null)
                    return;

                if (spectrumBandMetadata.ShowCollapsed == value)
                    return;

                spectrumBandMetadata.ShowCollapsed = value;
                SaveSpectrumBandMetadata(spectrumBandMetadata);
                spectrumSlaveAcManager.SlaveManager.Chart.Invalidate();
            }
        }

        void SaveSpectrumBandMetadata(ViewBandMetadata spectrumBandMetadata)
        {
            spectrumSlaveAcManager.SlaveManager.View.UpdateSpectrumBandMetadata(curveGuid, spectrumBandMetadata);
        }

        /// <summary>
        /// Returns a clone so the setters edit a private copy; their changes reach the view through
        /// SaveSpectrumBandMetadata.
        /// </summary>
        ViewBandMetadata GetSpectrumBandMetadata()
        {
            ViewBandMetadata spectrumBandMetadata = spectrumSlaveAcManager.SlaveManager.View.GetSpectrumBandMetadata(curveGuid, BandNumber);
            if (spectrumBandMetadata == null)
                return null;

            return spectrumBandMetadata.Clone();
        }

        /// <summary>
        /// Curves that are not SpectrumSlaveCurve, including a null result, and missing band
        /// settings leave the zone untouched; otherwise MustEnableZoneInSlave maps the new show
        /// state to the zone's enabled flag.
        /// </summary>
        void SetDeltaZoneState(bool bShowBand)
        {
            var curve = spectrumSlaveAcManager.GetCurveWithId(curveGuid);
            if (curve is SpectrumSlaveCurve == false)
                return;

            var bandSettings = spectrumSlaveAcManager.SlaveManager.View.GetBandsAndEventsSettings();
            if (bandSettings == null)
                return;

            spectrumSlaveAcManager.SlaveManager.View.EnableColorZone(curveGuid, BandNumber, bandSettings.MustEnableZoneInSlave(bShowBand));
        }
    }
}
