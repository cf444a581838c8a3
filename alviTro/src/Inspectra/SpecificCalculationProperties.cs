/*
 * Wraps its own copy of a SpectrumCalculationProperties and exposes its settings as read-only
 * properties, adding two derived values: the overlap in samples and the number of averages to use.
 * The constructor stores the Clone of its argument and Clone passes the held object back through
 * that constructor, so each instance keeps its own Clone result instead of sharing the caller's
 * object. Equality is delegated to the wrapped properties.
 */
using System;

namespace cytaRio.Shared.Inspectra 
{
    /// <summary>
    /// This class is the base class for all specific spectrum band types
    /// </summary>
    [Serializable]
    public class SpecificCalculationProperties 
    {
        #region Properties
        private readonly SpectrumCalculationProperties spectrumCalculationProperties;
        

        #endregion

        #region Constructors
        public SpecificCalculationProperties(SpectrumCalculationProperties spectrumCalculationProperties)
        {
            // A null argument throws NullReferenceException here, since Clone is called on it.
            this.spectrumCalculationProperties = spectrumCalculationProperties.Clone();
        }
        #endregion

        #region Clone
        public bool EqualsNotOverride(SpecificCalculationProperties other)
        {
            // Only the wrapped properties are compared, and other must not be null.
            return SpectrumCalculationProperties.EqualsNotOverride(other.SpectrumCalculationProperties);
        }

        public SpecificCalculationProperties Clone()
        {
            return new SpecificCalculationProperties(this.spectrumCalculationProperties);
        }

        #endregion

        #region Properties
        public SpectrumCalculationProperties SpectrumCalculationProperties
        {
            get { return spectrumCalculationProperties; }
        }

        public InspectraEvaluationAveragingType EvaluationAveragingType
        {
            get { return this.spectrumCalculationProperties.EvaluationAveragingType; }
        }

        public InspectraRMSMethod RMSMethod
        {
            get { return this.spectrumCalculationProperties.RMSMethod; }
        }

        public InspectraSensorType SensorType
        {
            get { return this.spectrumCalculationProperties.SensorType; }
        }

        public cytaRio.Shared.EnumOrString<InspectraUnit> SensorUnit
        {
            get { return this.spectrumCalculationProperties.SensorUnit; }
        }

        public InspectraSpectrumType SpectrumType
        {
            get { return this.spectrumCalculationProperties.SpectrumType; }
        }

        public cytaRio.Shared.EnumOrString<InspectraUnit> SpectrumUnit
        {
            get { return this.spectrumCalculationProperties.SpectrumUnit; }
        }

        public int NumberOfLines
        {
            get { return this.spectrumCalculationProperties.NumberOfLines; }
        }

        public int NumberOfSamples
        {
            get { return this.spectrumCalculationProperties.NumberOfSamples; }
        }

        public int NumberOfOverlappingSampling
        {
            // Overlap in whole samples, rounded down: 1024 samples at 50 percent give 512, and 100
            // samples at 12.5 percent give floor(12.5) = 12.
            get { return (int)Math.Floor(NumberOfSamples * (OverlapPercentage / 100.0)); }
        }

        public double OverlapPercentage
        {
            get { return this.spectrumCalculationProperties.OverlapPercentage; }
        }

        public double MultiplicationFactor
        {
            get { return this.spectrumCalculationProperties.MultiplicationFactor; }
        }

        public bool RemoveLinearTrend
        {
            get { return this.spectrumCalculationProperties.RemoveLinearTrend; }
        }

        public bool SuppressDC
        {
            get { return this.spectrumCalculationProperties.SuppressDC; }
        }

        public InspectraWindow WindowType
        {
            get { return this.spectrumCalculationProperties.WindowType; }
        }

        public InspectraSpectrumMethod SpectrumMethod
        {
            get { return this.spectrumCalculationProperties.SpectrumMethod; }
        }

        public bool Normalized
        {
            get { return this.spectrumCalculationProperties.Normalized; }
        }

        public InspectraAveragingType AveragingType
        {
            get { return this.spectrumCalculationProperties.AveragingType; }
        }

        public int NumberOfAveragesToUse
        {
            get
            {
                // AveragingType None or any count of 1 or less yields 1, so the result is never
                // below 1; e.g. NumberOfAverages 0 gives 1, and 8 with an averaging type other
                // than None gives 8.
                return this.AveragingType == InspectraAveragingType.None ||
                       this.spectrumCalculationProperties.NumberOfAverages <= 1
                           ? 1
                           : this.spectrumCalculationProperties.NumberOfAverages;
            }
        }

        public int ExpressionTimebase { get { return this.spectrumCalculationProperties.ExpressionTimebase; } }

        /// <summary>
        /// Reads through OrderCalculationProperties, which must be non-null.
        /// </summary>
        public bool OrderEnable { get { return spectrumCalculationProperties.OrderCalculationProperties.OrderEnable; } }

        #endregion
    }
}
