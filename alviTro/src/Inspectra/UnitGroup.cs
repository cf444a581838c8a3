/*
 * Groups measurement units for conversion. A UnitGroup holds several MiniUnitGroups, each matched
 * to one scale factor at the same index in a parallel list, and each MiniUnitGroup gives its units
 * an integration/differentiation level. Converting between units divides the output group's factor
 * by the input group's, and a group can also be found from a factor after rounding. Within a mini
 * group, a unit's level plus a step finds the unit that integration or differentiation leads to.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Shared.Inspectra
{
    public class UnitGroup
    {
        public MiniUnitGroup ReferenceUnitGroup { get; }
        public List<MiniUnitGroup> MiniUnitGroups { get; }
        /// <summary>
        /// factors[i] belongs to MiniUnitGroups[i], so the two lists must keep the same length and
        /// order.
        /// </summary>
        private readonly List<double> factors;

        private readonly Dictionary<InspectraUnit, MiniUnitGroup> unitToMiniGroup = new Dictionary<InspectraUnit, MiniUnitGroup>();

        public UnitGroup(List<MiniUnitGroup> miniUnitGroups, List<double> factors, MiniUnitGroup referenceMiniUnitGroup)
        {
            this.factors = factors;
            this.MiniUnitGroups = miniUnitGroups;
            ReferenceUnitGroup = referenceMiniUnitGroup;

            foreach (var miniGroup in miniUnitGroups)
            {
                foreach (var unit in miniGroup.Units)
                {
                    // Dictionary.Add throws ArgumentException when one unit appears in two mini
                    // groups, so each unit maps to exactly one group.
                    unitToMiniGroup.Add(unit, miniGroup);
                }
            }
        }

        public MiniUnitGroup GetMiniUnitGroup(InspectraUnit unit)
        {
            if (unitToMiniGroup.TryGetValue(unit, out var miniUnitGroup))
            {
                return miniUnitGroup;
            }
            return null;
        }

        /// <summary>
        /// For an unknown unit, GetMiniUnitGroup returns null, IndexOf gives -1 and factors[-1]
        /// throws ArgumentOutOfRangeException. Example: an input group factor of 1 and an output
        /// group factor of 1000 give 1000 / 1 = 1000.
        /// </summary>
        public double GetMultiplicationFactor(InspectraUnit input, InspectraUnit output)
        {
            MiniUnitGroup miniUnitGroupInput = GetMiniUnitGroup(input);
            int indexInput = MiniUnitGroups.IndexOf(miniUnitGroupInput);
            double factorInput = factors[indexInput];

            MiniUnitGroup miniUnitGroupOutput = GetMiniUnitGroup(output);
            int indexOutput = MiniUnitGroups.IndexOf(miniUnitGroupOutput);
            return factors[indexOutput] / factorInput;
        }

        public double GetFactor(MiniUnitGroup miniUnitGroup)
        {
            int index = MiniUnitGroups.IndexOf(miniUnitGroup);
            return factors[index];
        }

        public MiniUnitGroup GetMiniUnitGroupWithFactor(double factor, int nbDecimals)
        {
            // Math.Round accepts only 0 to 15 decimals, which is why nbDecimals is clamped.
            // Example: factor 0.0010004 with 3 decimals rounds to 0.001 and matches the first
            // group whose factor also rounds to 0.001; the result is null if no group matches.
            nbDecimals = Math.Max(0, Math.Min(15, nbDecimals));
            factor = Math.Round(factor, nbDecimals);
            for (int i = 0; i < factors.Count; i++)
            {
                if (Math.Round(factors[i], nbDecimals) == factor)
                {
                    return MiniUnitGroups[i];
                }
            }
            return null;
        }
    }

    public class MiniUnitGroup
    {
        public List<InspectraUnit> Units { get; }
        private readonly Dictionary<InspectraUnit, int> integrationDifferentiationLevels;

        /// <summary>
        /// Levels are paired with units by index, so the levels list needs at least as many entries
        /// as there are units; a repeated unit throws on Add.
        /// </summary>
        public MiniUnitGroup(List<InspectraUnit> units, List<int> integrationDifferentiationLevels)
        {
            this.Units = units;
            this.integrationDifferentiationLevels = new Dictionary<InspectraUnit, int>();
            for (int i = 0; i < units.Count; i++)
            {
                var unit = units[i];
                var level = integrationDifferentiationLevels[i];
                this.integrationDifferentiationLevels.Add(unit, level);
            }
        }

        public int GetIntegrationDifferentiationLevel(InspectraUnit unit)
        {
            if (integrationDifferentiationLevels.TryGetValue(unit, out var level))
            {
                return level;
            }
            // An unknown unit returns int.MinValue + 1 as a marker instead of throwing.
            return int.MinValue + 1;
        }

        public bool GetUnitWithDiffOrIntLevel(int diffOrIntLevel, out InspectraUnit result)
        {
            // Returns the first unit found with that level; when no unit has it, the method gives
            // Custom and false.
            foreach(var kv in integrationDifferentiationLevels)
            {
                if (kv.Value == diffOrIntLevel)
                {
                    result = kv.Key;
                    return true;
                }
            }

            result = InspectraUnit.Custom;
            return false;
        }

        public bool GetUnitAfterDiffOrIntLevel(InspectraUnit unit, int diffOrIntLevel, out InspectraUnit result)
        {
            // The unit must belong to this mini group, or the indexer throws KeyNotFoundException.
            // Example: a unit at level 0 with diffOrIntLevel -1 looks for the unit at level -1. If
            // none exists, result is g and the method returns false.
            int targetLevel = integrationDifferentiationLevels[unit] + diffOrIntLevel;
            result = InspectraUnit.g;
            foreach(var otherUnit in integrationDifferentiationLevels.Keys)
            {
                if (integrationDifferentiationLevels[otherUnit] == targetLevel)
                {
                    result = otherUnit;
                    return true;
                }
            }
            return false;
        }
    }
}
