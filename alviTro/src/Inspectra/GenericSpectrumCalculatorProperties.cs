/*
 * Bundles every setting of one generic spectrum calculator: calculation settings, enable settings,
 * band, marker and combination definitions, time-parameter flags and input information.
 * EqualsNotOverride and Clone walk the same members through each member's own EqualsNotOverride
 * and Clone, so a member added here must be added to both. MaxBandNumber reads the band list
 * directly.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public class GenericSpectrumCalculatorProperties
    {
        public SpecificCalculationProperties CalculationProperties;
        public CalculationsEnabledProperties CalculationsEnabledProperties;
        public List<BandDefinition> BandDefinitions;
        public List<MarkerDefinition> MarkerDefinitions;
        public List<CombinationDefinition> CombinationDefinitions;
        public TimeParameterProperties TimeParameterProperties;
        public InputInformation InputInformation;


        /// <summary>
        /// Every member and list on both sides is dereferenced without a check, so none may be
        /// null. Lists are compared position by position, so the same definitions in a different
        /// order count as unequal, and a count mismatch returns false before any element is
        /// compared.
        /// </summary>
        public bool EqualsNotOverride(GenericSpectrumCalculatorProperties other)
        {
            if (!this.CalculationProperties.EqualsNotOverride(other.CalculationProperties) ||
                  !this.CalculationsEnabledProperties.EqualsNotOverride(other.CalculationsEnabledProperties) ||
                  !this.TimeParameterProperties.EqualsNotOverride(other.TimeParameterProperties) ||
                  !this.InputInformation.EqualsNotOverride(this.InputInformation))
                    return false;
            if (this.BandDefinitions.Count != other.BandDefinitions.Count)
                return false;
            for (int i = 0; i < this.BandDefinitions.Count; i++)
            {
                if (!this.BandDefinitions[i].EqualsNotOverride(other.BandDefinitions[i]))
                    return false;
            }
            if (this.MarkerDefinitions.Count != other.MarkerDefinitions.Count)
                return false;
            for (int i = 0; i < this.MarkerDefinitions.Count; i++)
            {
                if (!this.MarkerDefinitions[i].EqualsNotOverride(other.MarkerDefinitions[i]))
                    return false;
            }
            if (this.CombinationDefinitions.Count != other.CombinationDefinitions.Count)
                return false;
            for (int i = 0; i < this.CombinationDefinitions.Count; i++)
            {
                if (!this.CombinationDefinitions[i].EqualsNotOverride(other.CombinationDefinitions[i]))
                    return false;
            }
            if (!this.CalculationsEnabledProperties.EqualsNotOverride(other.CalculationsEnabledProperties))
                return false;
            if (!this.TimeParameterProperties.EqualsNotOverride(other.TimeParameterProperties))
                return false;
            if (!this.InputInformation.EqualsNotOverride(other.InputInformation))
                return false;
            return true;
        }

        public GenericSpectrumCalculatorProperties Clone()
        {
            // Every list in the copy is new and each entry is the result of that entry's own
            // Clone, so adding or removing definitions on the copy leaves this instance's lists
            // unchanged.
            GenericSpectrumCalculatorProperties clone = new GenericSpectrumCalculatorProperties();
            clone.CalculationProperties = this.CalculationProperties.Clone();
            clone.CalculationsEnabledProperties = this.CalculationsEnabledProperties.Clone();
            clone.BandDefinitions = new List<BandDefinition>();
            clone.MarkerDefinitions = new List<MarkerDefinition>();
            clone.CombinationDefinitions = new List<CombinationDefinition>();
            for (int i = 0; i < this.BandDefinitions.Count; i++)
            {
                clone.BandDefinitions.Add(this.BandDefinitions[i].Clone());
            }
            for (int i = 0; i < this.MarkerDefinitions.Count; i++)
            {
                clone.MarkerDefinitions.Add(this.MarkerDefinitions[i].Clone());
            }
            for (int i = 0; i < this.CombinationDefinitions.Count; i++)
            {
                clone.CombinationDefinitions.Add(this.CombinationDefinitions[i].Clone());
            }
            clone.TimeParameterProperties = this.TimeParameterProperties.Clone();
            clone.InputInformation = this.InputInformation.Clone();
            return clone;
        }

        /// <summary>
        /// The largest band number for this spectrum calculator
        /// </summary>
        public int MaxBandNumber
        {
            // Reads the BandNumber of the last entry, so the result is the largest number only
            // while BandDefinitions is sorted ascending; for bands 0, 3, 7 it returns 7, and an
            // empty list gives -1.
            get { return this.BandDefinitions.Count > 0 ? this.BandDefinitions[this.BandDefinitions.Count - 1].BandNumber : -1; }
        }
    }
}
