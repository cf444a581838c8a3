/*
 * Data classes for a learned envelope: per-band limit values and per-signal learning statistics,
 * gathered in an InspectraEnvelope together with its learning progress and where it was generated.
 * Each class has Clone and EqualsNotOverride. EqualsNotOverride compares field by field with exact
 * equality, and lists element by element in order. InspectraEnvelope.Clone clones each band and
 * signal entry rather than sharing them. ChangeNrValues resizes the band list while keeping
 * existing bands.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Limit and statistics values for one band; the band position is held as two strings.
    /// </summary>
    public class EnvelopeBand
    {
        public double LowerValue;
        public double UpperValue;
        public double AverageValue;
        public double StdValue;

        public string CenterOrBegin = "";
        public string DeltaOrEnd = "";

        public EnvelopeBand()
        {
        }

        public EnvelopeBand Clone()
        {
            return new EnvelopeBand
            {
                CenterOrBegin = CenterOrBegin,
                DeltaOrEnd = DeltaOrEnd,
                LowerValue = LowerValue,
                UpperValue = UpperValue,
                AverageValue = AverageValue,
                StdValue = StdValue
            };
        }

        /// <summary>
        /// Strings are compared ordinally and doubles exactly, so a NaN in any value field makes
        /// two bands unequal, even a band compared with itself; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public bool EqualsNotOverride(EnvelopeBand other)
        {
            if (CenterOrBegin != other.CenterOrBegin) return false;
            if (DeltaOrEnd != other.DeltaOrEnd) return false;
            if (LowerValue != other.LowerValue) return false;
            if (UpperValue != other.UpperValue) return false;
            if (AverageValue != other.AverageValue) return false;
            if (StdValue != other.StdValue) return false;
            return true;
        }
    }

    public class EnvelopeHelpSignalData
    {
        public string Name = string.Empty;
        public string Unit = string.Empty;
        public double Max;
        public double Min;
        public double Avg;
        public double Std;
        public long Count;

        public EnvelopeHelpSignalData Clone()
        {
            return new EnvelopeHelpSignalData
            {
                Name = Name,
                Unit = Unit,
                Count = Count,
                Max = Max,
                Min = Min,
                Avg = Avg,
                Std = Std
            };
        }

        /// <summary>
        /// Exact comparison of all seven fields; a null argument throws NullReferenceException.
        /// </summary>
        public bool EqualsNotOverride(EnvelopeHelpSignalData other)
        {
            if (other.Name != this.Name) return false;
            if (other.Unit != this.Unit) return false;
            if (other.Count != this.Count) return false;
            if (other.Max != this.Max) return false;
            if (other.Min != this.Min) return false;
            if (other.Avg != this.Avg) return false;
            if (other.Std != this.Std) return false;
            return true;
        }
    }

    public class InspectraEnvelope
    {
        /// <summary>
        /// Read from resources once when the type is initialized; every new envelope's Name starts
        /// with this value.
        /// </summary>
        public static string DefaultName = Properties.Resources.Envelope;

        public InspectraEnvelope(bool bBeginEndBands, EnvelopeSource source)
        {
            BeginEndBands = bBeginEndBands;
            this.source = source;
        }

        /// <summary>
        /// Leaves BeginEndBands false and source at its default enum value.
        /// </summary>
        public InspectraEnvelope()
        {
        }

        public bool BeginEndBands { get; set; }

        public EnvelopeSource source;

        public EnvelopeSource Source
        {
            get
            {
                return source;
            }
            set
            {
                this.source = value;
            }
        }

        public string Name = DefaultName;

        public int ConditionNumber = -1;

        public int NrAveragesLearned = 0;

        /// <summary>
        /// Defaults to 5, the same value as FixedNrAveragesDefault in the teach properties.
        /// </summary>
        public int NrAveragesToLearnGoal = 5;

        public int GenerationModuleNumber = 0;

        public string GenerationModuleName = string.Empty;

        public int GenerationInputTimebase = 0;

        public string ProfileName = "";

        public string ProfileHash = "";

        public double RMSOverall;

        public string LastLearningTime = "";

        /// <summary>
        /// Whether 'exponential learning mode with fine or coarse averaging' should be used
        /// </summary>
        public bool ExponentialLearningAveraging = false;

        /// <summary>
        /// The percentage for the custom exponential averaging
        /// </summary>
        public double ExponentialLearningAveragingPercentage = 10.0f;

        public List<EnvelopeHelpSignalData> LearningInfoDataList = new List<EnvelopeHelpSignalData>();


        public List<EnvelopeBand> Values = new List<EnvelopeBand>();

        public InspectraEnvelope Clone()
        {
            // Scalar fields are copied directly, and each band and signal entry is cloned, so
            // editing the copy's entries leaves this envelope unchanged.
            InspectraEnvelope env = new InspectraEnvelope(BeginEndBands, source);
            env.source = source;
            env.BeginEndBands = BeginEndBands;
            env.Name = Name;
            env.ConditionNumber = ConditionNumber;
            env.NrAveragesLearned = NrAveragesLearned;
            env.NrAveragesToLearnGoal = NrAveragesToLearnGoal;
            env.Values.Clear();
            foreach (EnvelopeBand band in Values)
            {
                env.Values.Add(band.Clone());
            }
            env.GenerationModuleNumber = GenerationModuleNumber;
            env.GenerationModuleName = GenerationModuleName;
            env.GenerationInputTimebase = GenerationInputTimebase;
            env.ProfileName = ProfileName;
            env.ProfileHash = ProfileHash;
            env.LastLearningTime = LastLearningTime;
            env.ExponentialLearningAveraging = ExponentialLearningAveraging;
            env.ExponentialLearningAveragingPercentage = ExponentialLearningAveragingPercentage;
            env.RMSOverall = RMSOverall;
            foreach (EnvelopeHelpSignalData data in LearningInfoDataList)
            {
                env.LearningInfoDataList.Add(data.Clone());
            }

            return env;
        }

        public void ChangeNrValues(int nrValues)
        {
            // Existing bands keep their values and only the tail changes. For example, 8 bands
            // resized to 5 drops the last three, while resized to 10 appends two empty bands. A
            // negative count throws from RemoveRange.
            if (nrValues == Values.Count) return;

            if (nrValues < Values.Count)
            {
                Values.RemoveRange(nrValues, Values.Count - nrValues);
                return;
            }
            else //nrvalues > values.count
            {
                for (int i = Values.Count; i < nrValues; i++)
                {
                    Values.Add(new EnvelopeBand());
                }
            }
        }

        public bool EqualsNotOverride(InspectraEnvelope other)
        {
            // Null gives false; otherwise all scalar fields are compared before either list.
            if (other == null) return false;

            if (BeginEndBands != other.BeginEndBands) return false;
            if (Name != other.Name) return false;
            if (ConditionNumber != other.ConditionNumber) return false;
            if (NrAveragesLearned != other.NrAveragesLearned) return false;
            if (NrAveragesToLearnGoal != other.NrAveragesToLearnGoal) return false;
            if (GenerationModuleNumber != other.GenerationModuleNumber) return false;
            if (GenerationModuleName != other.GenerationModuleName) return false;
            if (GenerationInputTimebase != other.GenerationInputTimebase) return false;
            if (ProfileName != other.ProfileName) return false;
            if (ProfileHash != other.ProfileHash) return false;
            if (RMSOverall != other.RMSOverall) return false;
            if (LastLearningTime != other.LastLearningTime) return false;
            if (ExponentialLearningAveraging != other.ExponentialLearningAveraging) return false;
            if (ExponentialLearningAveragingPercentage != other.ExponentialLearningAveragingPercentage) return false;

            // Lists must have the same length and equal entries at each index; the same entries in
            // a different order compare unequal.
            if (Values.Count != other.Values.Count) return false;
            for (int i = 0; i < Values.Count; i++)
            {
                if (!Values[i].EqualsNotOverride(other.Values[i])) return false;
            }

            if (LearningInfoDataList.Count != other.LearningInfoDataList.Count) return false;
            for (int i = 0; i < LearningInfoDataList.Count; i++)
            {
                if (!LearningInfoDataList[i].EqualsNotOverride(other.LearningInfoDataList[i])) return false;
            }

            return true;
        }
    }
}
