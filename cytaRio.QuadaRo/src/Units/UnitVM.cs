/*
 * Wraps a Unit so the grid can read and write its fields per unit system and column type, routing
 * scaled-unit columns to the matching ScaledUnit. Test values entered for one system are converted
 * to every other system and recomputed whenever a scaling factor or offset changes. A snapshot of
 * the unit ids per system lets id renames be reported later as old and new pairs, and two small
 * event argument types carry those renames and selection counts.
 */
using cytaRio.Shared.Units;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.QuadaRo.Units
{
    /// <summary>
    /// Helper class to wrap Unit and ScaledUnits.
    /// Handles setting/getting test values and tracks changes of the unit ids.
    /// </summary>
    [System.Reflection.Obfuscation]
    internal class UnitVM
    {
        readonly Dictionary<UnitSystem, double> testValues; // test values for the different unit systems
        UnitSystem testValueUnitSystem;                     // the unit system of the last changed test value
        Dictionary<UnitSystem, string> savedUnitIds;        // the unit ids of the last saved state

        /// <summary>
        /// Both constructors start with no test values and an empty id snapshot, so
        /// GetChangedUnitIds reports nothing until SaveCurrentUnitIds runs.
        /// </summary>
        public UnitVM()
        {
            Unit = new Unit();
            testValues = new Dictionary<UnitSystem, double>();
            testValueUnitSystem = null;
            savedUnitIds = new Dictionary<UnitSystem, string>();
        }
        public UnitVM(Unit unit)
        {
            Unit = unit;
            testValues = new Dictionary<UnitSystem, double>();
            testValueUnitSystem = null;
            savedUnitIds = new Dictionary<UnitSystem, string>();
        }

        public Unit Unit { get; }
        public string Name
        {
            get { return Unit.Name; }
            set { Unit.Name = value; }
        }
        public string Abbreviation
        {
            get { return Unit.Abbreviation; }
            set { Unit.Abbreviation = value; }
        }
        public UnitCategory Category
        {
            get { return Unit.Category; }
            set { Unit.Category = value; }
        }
        public string Description
        {
            get { return Unit.Description; }
            set { Unit.Description = value; }
        }
        public bool Active
        {
            get { return Unit.Active; }
            set { Unit.Active = value; }
        }

        /// <summary>
        /// Test values come from the cache first. When none is cached, a non-primary system with a
        /// scaled unit shows its ScalingOffset, and anything else shows 0, the default left by
        /// TryGetValue. Other columns read from the system's scaled unit and give null when it has
        /// none or the column type is not one of the three handled.
        /// </summary>
        public object GetValue(UnitSystem unitSystem, ColumnType columnType)
        {
            if (columnType == ColumnType.Test)
            {
                if (testValues.TryGetValue(unitSystem, out double value))
                    return value;
                else if (!unitSystem.PrimaryUnitSystem)
                {
                    var scaledUnit = Unit.GetScaledUnit(unitSystem);
                    if (scaledUnit != null)
                        return scaledUnit.ScalingOffset;
                }
                return value;
            }

            var unit = Unit.GetScaledUnit(unitSystem);
            if (unit == null)
                return null;

            switch (columnType)
            {
                case ColumnType.Abbreviation:
                    return unit.Abbreviation;
                case ColumnType.ScalingFactor:
                    return unit.ScalingFactor;
                case ColumnType.ScalingOffset:
                    return unit.ScalingOffset;
                default:
                    return null;
            }
        }

        public void SetValue(UnitSystem unitSystem, ColumnType columnType, object value)
        {
            // Decimal input is converted to double so the double checks below accept it; other
            // non-double values for numeric columns are ignored.
            if (value is decimal)
            {
                var d = (decimal)value;
                value = decimal.ToDouble(d);
            }

            if (columnType == ColumnType.Test)
            {
                // Only double values become test values; anything else leaves the cache unchanged.
                if (value is double)
                {
                    var testValue = (double)value;
                    SetTestValues(unitSystem, testValue);
                }
                return;
            }

            var unit = Unit.GetScaledUnit(unitSystem);
            if (unit == null)
                return;

            switch (columnType)
            {
                case ColumnType.Abbreviation:
                    if (value is string)
                        unit.Abbreviation = (string)value;
                    break;
                case ColumnType.ScalingFactor:
                    if (value is double)
                    {
                        var scalingFactor = (double)value;
                        if (scalingFactor != 0.0) // prevent division by zero
                        {
                            unit.ScalingFactor = scalingFactor;
                            // Recomputes the other systems' test values from the last edited one,
                            // so that value stays fixed and the rest follow the new scaling.
                            UpdateTestValues();
                        }
                    }
                    break;
                case ColumnType.ScalingOffset:
                    if (value is double)
                    {
                        var scalingOffset = (double)value;
                        unit.ScalingOffset = scalingOffset;
                        UpdateTestValues();
                    }
                    break;
            }
        }
        private void SetTestValues(UnitSystem sourceUnitSystem, double value)
        {
            // A null source is ignored, leaving the cache and the last edited system unchanged.
            if (sourceUnitSystem == null)
                return;
            // remember the last updated unit system to be able to recalculate it's test value when the scaling factor/offset change in the grid
            testValueUnitSystem = sourceUnitSystem;

            // remember the source value
            testValues[sourceUnitSystem] = value;

            // calculate the test values for the other unit systems
            var unitSystems = Unit.GetScaledUnitSystems();
            // Adds the unit's own system so the base unit also receives a converted value; the
            // loop skips whichever entry is the source.
            unitSystems.Add(Unit.UnitSystem);
            foreach (var targetUnitSystem in unitSystems)
            {
                if (!sourceUnitSystem.IsSame(targetUnitSystem))
                {
                    //  getting factor and offset to transform a value from the source to the target unit system
                    Unit.CalculateFactorAndOffset(sourceUnitSystem, targetUnitSystem, out var factor, out var offset);
                    // For example, a factor of 2 and an offset of 3 turn a source value of 10 into
                    // 23 in the target system.
                    testValues[targetUnitSystem] = factor * value + offset;
                }
            }
        }

        /// <summary>
        /// Does nothing until a test value has been entered; after that it reruns the conversion
        /// from the last edited system with the current factors and offsets.
        /// </summary>
        private void UpdateTestValues()
        {
            if (testValueUnitSystem != null && testValues.TryGetValue(testValueUnitSystem, out double value))
            {
                SetTestValues(testValueUnitSystem, value);
            }
        }


        internal void SaveCurrentUnitIds()
        {
            savedUnitIds = GetUnitIds();
        }

        /// <summary>
        /// Collects the base unit id and one id per scaled unit, keyed by system; Dictionary.Add
        /// throws if two entries share a unit system.
        /// </summary>
        private Dictionary<UnitSystem, string> GetUnitIds()
        {
            var unitIds = new Dictionary<UnitSystem, string>();
            unitIds.Add(Unit.UnitSystem, Unit.UnitId);
            foreach(var scUnit in Unit.ScaledUnits)
                unitIds.Add(scUnit.UnitSystem, scUnit.UnitId);
            return unitIds;
        }

        /// <summary>
        /// Returns (old, new) pairs only for systems present in both the snapshot and the current
        /// unit whose ids differ; systems added or removed since the snapshot are not reported. For
        /// example, snapshot {A: "m"} against current {A: "meter", B: "ft"} gives the single pair
        /// ("m", "meter").
        /// </summary>
        internal List<KeyValuePair<string, string>> GetChangedUnitIds()
        {
            List<KeyValuePair<string, string>> changedUnitIds = new List<KeyValuePair<string, string>>();

            var currentUnitIds = GetUnitIds();
            foreach(var current in currentUnitIds)
            {
                if(savedUnitIds.TryGetValue(current.Key, out var oldId))
                {
                    if (current.Value != oldId)
                        changedUnitIds.Add(new KeyValuePair<string, string>(oldId, current.Value));
                }
            }
            return changedUnitIds;
        }

    }

    /// <summary>
    /// Carries one unit id rename as the value before and after, in the same order as the pairs
    /// built by GetChangedUnitIds.
    /// </summary>
    public class UnitIdChangedEventArgs 
    {
        public UnitIdChangedEventArgs(string oldValue, string newValue) 
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; }

        public string NewValue { get; }
    }

    /// <summary>
    /// Carries the number of units selected after a selection change.
    /// </summary>
    public class UnitSelectionChangedEventArgs
    {
        public UnitSelectionChangedEventArgs(int selectedUnitsCount)
        {
            SelectedUnitsCount = selectedUnitsCount;
        }

        public int SelectedUnitsCount { get; }
    }
}
