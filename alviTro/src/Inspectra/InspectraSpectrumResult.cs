/*
 * Spectrum result types. The abstract base adds a start position, signal name and help-signal
 * data; the dummy variant adds an error flag. The normal variant carries input data for each
 * average, a result array and feature results. It turns its combination results into named values
 * for those combinations found in the given spectrum info, and reads analog signal statistics from
 * its last input entry.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    [Serializable, System.Reflection.Obfuscation]
    public abstract class InspectraSpectrumResult : InspectraResult, IResultWithStart, IResultWithHelpSignals
    {
        protected InspectraSpectrumResult(int numberOfAverages)
        {
        }

        public InspectraSpectrumResult ShallowCopy()
        {
            // MemberwiseClone copies only the fields, so arrays such as HelpSignalData are shared
            // with the original.
            return MemberwiseClone() as InspectraSpectrumResult;
        }

        public MonitoredSignalData[] HelpSignalData { get; set; }

        public bool NoResultAndNotHoldingValues { get; set; }

        public bool CalculationsDisabled { get; set; }
        
        public long XStart { get; set; }
        public string Signal { get; set; }
    }

    [Serializable, System.Reflection.Obfuscation]
    public class InspectraDummySpectrumResult : InspectraSpectrumResult
    {

        public InspectraDummySpectrumResult(int numberOfAverages)
            : base(numberOfAverages)
        {
        }

        public bool Error { get; set; }
    }

    [Serializable, System.Reflection.Obfuscation]
    public class InspectraNormalSpectrumResult : InspectraSpectrumResult, IResultWithFeatures, IResultWithInput, IResultWithArray, IResultEnableCalculations
    {
        public InspectraNormalSpectrumResult(int numberOfAverages)
            : base(numberOfAverages)
        {
            // A count of 0 still yields one slot: 0 gives length 1, 4 gives length 4.
            InputData = new CInputWithTimeParameters[numberOfAverages == 0 ? 1 : numberOfAverages];
            FeatureResults = new FeatureResults();
        }

        public double SpeedValue { get; set; }
        public double[] ResultArray { get; set; }
        public FeatureResults FeatureResults { get; set; }

        /// <summary>
        /// band number -> marker number -> value
        /// </summary>
        public Dictionary<int, Dictionary<int, MarkerResult>> LinkedMarkers { get; set; }

        public CInputWithTimeParameters[] InputData { get; set; }

        public bool IsABringDownResult { get; set; }

        public CInputWithTimeParameters FirstInputData
        {
            // Null when the array is null or empty; with a single entry, first and last are the
            // same element.
            get { return (this.InputData?.Length ?? 0) == 0 ? null : this.InputData[0]; }
        }


        public CInputWithTimeParameters LastInputData
        {
            get { return (this.InputData?.Length ?? 0) == 0 ? null : this.InputData[this.InputData.Length - 1]; }
        }

        public override List<DoubleValueWithMetadata> GetValues(InspectraResultValueInfo info, bool bLocalized)
        {
            List<DoubleValueWithMetadata> res = new List<DoubleValueWithMetadata>();
            InspectraResultValueSpectrumInfo i = info as InspectraResultValueSpectrumInfo;
            // Only the spectrum-specific info carries combinations; any other info yields an empty
            // list.
            if (i == null)
            {
                return res;
            }

            foreach (CombinationResult cr in FeatureResults.CombinationResults)
            {
                // Combination results with no matching combination in the info are skipped, so the
                // output follows the profile's current combinations.
                CInspectraCombination combination = i.Combinations.Find(x => x.CombinationNumber == cr.CombinationNumber);
                if (combination == null)
                {
                    continue;
                }

                // The key is number and Name joined by an underscore, for example number 3 with
                // Name "A" gives "3_A". The display text uses CombinationName.
                res.Add(new DoubleValueWithMetadata(combination.CombinationNumber + "_" + combination.Name, combination.CombinationName, cr.Value, string.Empty));
                foreach (EventResult er in cr.EventResults)
                {
                    // Each event adds a value whose key and display text end in "_" plus the event
                    // number, for example "3_A_2". True becomes 1 and false becomes 0.
                    res.Add(new DoubleValueWithMetadata(combination.CombinationNumber + "_" + combination.Name + "_" + er.EventNumber.ToString(), combination.CombinationName + "_" + er.EventNumber.ToString(), (er.Value) ? 1 : 0, string.Empty));
                }
            }
            return res;
        }


       /// <summary>
       /// Every function reads only the last input entry. A statistic whose Active flag is false
       /// reads as 0, as do an empty array and an unknown function.
       /// </summary>
       public override double GetValue(InspectraAnalogSignalFunction f)
        {
            if (InputData.Length == 0)
            {
                return 0;
            }
            switch (f)
            {
                case InspectraAnalogSignalFunction.Minimum:
                    return InputData[InputData.Length - 1].InputSignalMinimumActive ? InputData[InputData.Length - 1].InputSignalMinimum : 0;
                case InspectraAnalogSignalFunction.Maximum:
                    return InputData[InputData.Length - 1].InputSignalMaximumActive ? InputData[InputData.Length - 1].InputSignalMaximum : 0;
                case InspectraAnalogSignalFunction.Average:
                    return InputData[InputData.Length - 1].InputSignalAverageActive ? InputData[InputData.Length - 1].InputSignalAverage : 0;
                case InspectraAnalogSignalFunction.RMSTime:
                    return InputData[InputData.Length - 1].InputSignalRMSActive ? InputData[InputData.Length - 1].InputSignalRMS : 0;
                case InspectraAnalogSignalFunction.Crest:
                    return InputData[InputData.Length - 1].InputSignalCrestActive ? InputData[InputData.Length - 1].InputSignalCrest : 0;
                case InspectraAnalogSignalFunction.PeakToPeak:
                    return InputData[InputData.Length - 1].InputSignalPeakToPeakActive ? InputData[InputData.Length - 1].InputSignalPeakToPeak : 0;
                case InspectraAnalogSignalFunction.Speed:
                    return InputData[InputData.Length - 1].SpeedSignalAverageActive ? InputData[InputData.Length - 1].SpeedSignalAverage : 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Copies the profile's band, marker and combination lists into new lists, so later changes
        /// to the profile's lists don't alter this info. A null profile leaves all three null.
        /// </summary>
        public class InspectraResultValueSpectrumInfo : InspectraResultValueInfo
        {
            public List<CInspectraBand> Bands;
            public List<CInspectraMarker> Markers;
            public List<CInspectraCombination> Combinations;
            public InspectraResultValueSpectrumInfo(InspectraSpectrumProfile p)
                :base()
            {
                if ( p != null )
                {
                    Bands = new List<CInspectraBand>( p.ProfileBands );
                    Markers = new List<CInspectraMarker>( p.ProfileMarkers );
                    Combinations = new List<CInspectraCombination>(p.ProfileCombinations );

                }
            }
        }
    }
}
