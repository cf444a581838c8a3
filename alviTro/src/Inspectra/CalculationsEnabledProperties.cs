using System;
using System.Reflection;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// All properties that can control if a calculator is enabled
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CalculationsEnabledProperties
    {
        public CalculationsEnabled CalculationsEnabled;
        public string Id;
        public bool HoldValuesWhenDisabled;
        /// <summary>
        /// Equality without the comparison with the parent class
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool EqualsNotOverride(CalculationsEnabledProperties other)
        {
            // Null compares unequal instead of throwing.
            if (other == null)
                return false;
            // String == compares the Id values ordinally, and two null Ids compare equal.
            return this.CalculationsEnabled == other.CalculationsEnabled && this.Id == other.Id && this.HoldValuesWhenDisabled == other.HoldValuesWhenDisabled;
        }
        /// <summary>
        /// Depth Copy
        /// </summary>
        /// <returns></returns>
        public CalculationsEnabledProperties Clone()
        {
            return new CalculationsEnabledProperties() { Id = this.Id, HoldValuesWhenDisabled = this.HoldValuesWhenDisabled, CalculationsEnabled = this.CalculationsEnabled};
        }
    }
}
