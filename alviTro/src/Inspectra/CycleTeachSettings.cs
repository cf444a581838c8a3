/*
 * Extends expert cycle settings with teach event numbers, band count and delta calculation type,
 * all set by the constructor. Event mode and monitoring mode are looked up from EventNumber1
 * through the CycleTeachEventNumbers singleton, and the monitored function follows from that
 * monitoring mode. For a teach profile, the band functions also include the function that its
 * monitoring mode monitors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Shared.Inspectra
{
    public class CycleTeachSettings : CycleExpertSettings
    {
        #region Members

        public int EventNumber1;
        public int EventNumber2;
        public int NrBandsForSignals { get; }

        public InspectraTeachDeltaCalculationType DeltaCalculationType;
        #endregion
        /// <summary>
        /// Only EventNumber1 decides the mode; EventNumber2 is not used by these lookups.
        /// </summary>
        public InspectraEventMode EventMode => CycleTeachEventNumbers.Instance.GetEventMode(EventNumber1);

        public InspectraTeachMonitoringMode MonitoringMode => CycleTeachEventNumbers.Instance.GetTeachMonitoringMode(EventNumber1);

        public InspectraAnalogSignalFunction MonitoredFunction => MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(MonitoringMode, ProfileBaseType.CycleTeach);



        /// <summary>
        /// Constructor
        /// </summary>
        public CycleTeachSettings(InspectraCycleProfile profile, InspectraTeachDeltaCalculationType deltaCalculationType, int timebase, string unit, int vectorSize, int eventNumber1, int eventNumber2, int nrBandsForSignals)
            : base(profile, timebase, unit, vectorSize)
        {
            DeltaCalculationType = deltaCalculationType;
            EventNumber1 = eventNumber1;
            EventNumber2 = eventNumber2;
            this.NrBandsForSignals = nrBandsForSignals;
        }

        protected override List<InspectraAnalogSignalFunction> GetBandFunctions(InspectraCycleProfile profile)
        {
            List<InspectraAnalogSignalFunction> functions = profile.CalculationProperties.BandFunctions.ChosenFunctions;

            if (profile is InspectraCycleTeachProfile teachProfile)
            {
                // Takes the monitoring mode from the teach profile itself, not from EventNumber1.
                InspectraAnalogSignalFunction mf = MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(teachProfile.MonitoringMode, profile.ProfileType);
                if (!functions.Contains(mf))
                {
                    // Copies the list before adding, so the profile's chosen functions list stays
                    // unchanged; if the function is already present, the profile's own list is
                    // returned.
                    functions = new List<InspectraAnalogSignalFunction>(functions);
                    functions.Add(mf);
                }
            }

            return functions;
        }
    }
}
