namespace cytaRio.Shared.Inspectra
{
    public class CycleBandValues
    {
        public double Value { get; set; }
        public double Limit1 { get; set; }
        public double Limit2 { get; set; }
        public TeachReferenceValues ReferenceValues;

        /// <summary>
        /// Get the Limit for Lower limit band events and even event numbers
        /// Higher limit for uneven event number and higher limit band events.
        /// </summary>
        public double GetLimit(int eventNumber)
        {
            // Even event numbers use Limit1 and odd ones Limit2, whatever the event type.
            if (eventNumber % 2 == 0)
                return Limit1;

            return Limit2;
        }
        /// <summary>
        /// Returns true if value of band is outside the limits for event with eventNumber.
        /// </summary>
        public bool GetEventValue(int eventNumber)
        {
            double limit = GetLimit(eventNumber);
            // LOW events fire below the limit, all others above it.
            bool bLower = CycleTeachEventNumbers.Instance.GetEventType(eventNumber) == BandEventType.LOW;

            double value = GetValidatedValue(eventNumber, bLower);
            if (bLower)
                return value < limit;

            return value > limit;
        }

        /// <summary>
        /// A NaN value is mapped so that the event always fires: MinValue for a low event, MaxValue
        /// for a high one.
        /// </summary>
        private double GetValidatedValue(int eventNumber, bool bLower)
        {
            if (!double.IsNaN(Value))
                return Value;

            // NaN is invalid so behave as if the value is either above upper limit or lower than low limit
            if (bLower)
                return double.MinValue;

            return double.MaxValue;
        }

        /// <summary>
        /// Returns the percentual difference between value and limit.
        /// </summary>
        public double GetPercentualDifference(int eventNumber)
        {
            // Returns 0 when the limit is not exceeded.
            if (!GetEventValue(eventNumber))
                return 0;

            double limit = eventNumber % 2 == 0 ? Limit1 : Limit2;
            double value;

            if (CycleTeachEventNumbers.Instance.GetEventType(eventNumber) == BandEventType.LOW)
            {
                value = limit - GetValidatedValue(eventNumber, true);
            }
            else
            {
                value = GetValidatedValue(eventNumber, false) - limit;
            }

            // A zero limit would divide by zero, so no percentage is reported.
            if (limit == 0)
                return 0;

            // For a high event with limit 50 and value 60 this gives 10 * 100 / 50 = 20. With a
            // negative limit the sign flips.
            return value * 100d / limit;
        }

    }
}
