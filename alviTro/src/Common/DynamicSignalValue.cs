/*
 * Holds either a fixed value or a value tied to a signal. IsDynamic records which one, and Clone
 * and ToString both branch on it.
 */
using System;
using qualelia;

namespace cytaRio.Shared.Common
{
    [Serializable]
    public class DynamicSignalValue
    {
        public bool IsDynamic;

        public object Value;

        public SignalId Signal;

        public DynamicSignalValue(object value)
        {
            IsDynamic = false;

            Value = value;

            // A fixed value still carries a Signal, so id 0 fills that field.
            Signal = new SignalId(0);
        }

        public DynamicSignalValue(SignalId signal, object value)
        {
            IsDynamic = true;

            Value = value;

            Signal = signal;
        }

        /// <summary>
        /// The copy keeps the same mode and refers to the same Value object; it does not copy Value
        /// deeply.
        /// </summary>
        public DynamicSignalValue Clone()
        {
            if (!IsDynamic)
            {
                return new DynamicSignalValue(Value);
            }
            else
            {
                return new DynamicSignalValue(Signal, Value);
            }
        }

        public override string ToString()
        {
            if (!IsDynamic)
            {
                // A null fixed value prints as an empty string; a dynamic one prints its signal
                // rather than its value.
                return Value?.ToString() ?? "";
            }
            else
            {
                return Signal.ToString();
            }
        }
    }
}
