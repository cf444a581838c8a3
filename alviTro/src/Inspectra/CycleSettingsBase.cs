/*
 * Holds cycle evaluation settings taken from a cycle profile: vector size, sample counts per cycle
 * and sub-cycle, and a map from each used band number to the functions computed for it. The
 * constructor fixes the counts, and InitDict fills the map when called.
 */
#region Using directives
using System.Collections.Generic;

#endregion Using directives

namespace cytaRio.Shared.Inspectra
{
    public abstract class CycleSettingsBase : RepetitiveSettings
    {
        public int MaxBandNumber = 0;
        public int VectorSize = 0;
        public int NumberOfSubCyclesPerCycle = 0;

        public Dictionary<int, List<InspectraAnalogSignalFunction>> Dict = new Dictionary<int, List<InspectraAnalogSignalFunction>>();

        protected CycleSettingsBase(InspectraCycleProfile profile, int timebase, string unit, int vectorSize) : base(profile, timebase, unit)
        {
            VectorSize = vectorSize;

            // Without sub-cycles a cycle counts as one sub-cycle. For example, 128 samples per
            // sub-cycle and 4 sub-cycles give 512 per cycle, and NumberOfSamplesPerSubCycle
            // divides back to 128.
            NumberOfSubCyclesPerCycle = profile.UseSubCycles ? profile.NrSubCycles : 1;
            NrCyclesPerCalculation = profile.NrCyclesPerCalculation;

            NumberOfSamplesPerCycle = profile.NrSamplesPerSubCycle * NumberOfSubCyclesPerCycle;
            AveragingType = profile.AveragingType;
        }

        public int NumberOfSamplesPerSubCycle
        {
            get { return NumberOfSamplesPerCycle / NumberOfSubCyclesPerCycle; }
        }

        public InspectraCycleProfile Profile
        {
            get { return profile as InspectraCycleProfile; }
        }

        public InspectraCycleAIProfile AIProfile
        {
            get { return profile as InspectraCycleAIProfile; }
        }

        /// <summary>
        /// The highest band number comes from the custom band list, from the vector size when
        /// vector mode uses it, or from the fixed count. Each used band gets its own copy of the
        /// function list.
        /// </summary>
        protected virtual void InitDict()
        {
            if (Profile.CalculationProperties.BandConfigurationType != IncycleBandConfigurationType.None)
            {
                List<InspectraAnalogSignalFunction> chosenFunctions = GetBandFunctions(Profile);

                if (Profile.BandConfigurationType == IncycleBandConfigurationType.Custom)
                {
                    MaxBandNumber = Profile.ProfileBands.Count - 1;
                }
                else if (Profile.CycleMode == InCycleMode.Vector && Profile.UseVectorSizeForNumberOfBands && VectorSize > 0)
                {
                    MaxBandNumber = VectorSize - 1;
                }
                else
                {
                    MaxBandNumber = Profile.CalculationProperties.FixedNumberOfBands - 1;
                }

                Dict.Clear();
                for (int i = 0; i <= MaxBandNumber; i++)
                {
                    if (IsBandUsed(i))
                    {
                        Dict[i] = new List<InspectraAnalogSignalFunction>(chosenFunctions);
                    }
                }
            }
        }

        protected virtual List<InspectraAnalogSignalFunction> GetBandFunctions(InspectraCycleProfile profile)
        {
            return profile.CalculationProperties.BandFunctions.ChosenFunctions;
        }

        /// <summary>
        /// Returns false when the profile is not a cycle profile; a known vector size is passed on
        /// to the profile's check.
        /// </summary>
        public bool IsBandUsed(int bandNr)
        {
            if (!(profile is InspectraCycleProfile inspectraCycleProfile))
                return false;

            if (VectorSize > 0)
                return inspectraCycleProfile.IsBandUsed(bandNr, VectorSize);

            return inspectraCycleProfile.IsBandUsed(bandNr);
        }
    }
}
