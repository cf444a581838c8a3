/*
 * Shares InternalOrderCalculator instances between several users, one calculator per start X held
 * in startToInternalCalculators. RegisterOrderStart creates the calculator for a start on first
 * use and adds the caller's key to its wrapper; UnregisterOrderStart removes the key and drops the
 * calculator once no key is left. The query and calculation methods route by startOfCalculation
 * and return an empty result when no calculator is registered for it, while CalculateSamplePoints
 * advances every calculator to the same last X and EndOfCurrentRange records that X.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using qualelia.Logging;

namespace cytaRio.Shared.Inspectra
{
    public class ReusableOrderCalculator
    {
        protected OrderCalculationProperties properties;
        protected InspectraSpeedType speedType;
        protected InspectraUnit speedSignalUnit;
        protected int numberOfSamples, nbSamplesOverlap;
        protected IOrderSpeedIterator orderSignalIterator;
        /// <summary>
        /// Keyed by the start X of a calculation; each wrapper counts the keys that registered for
        /// it.
        /// </summary>
        internal Dictionary<long, InternalOrderCalculatorWrapper> startToInternalCalculators;

        public double OrderResolution { get; set; }

        /// <summary>
        /// Up to which x is the range already calculated
        /// </summary>
        protected long EndOfCurrentRange;

        public ReusableOrderCalculator(OrderCalculationProperties properties, InspectraSpeedType speedType,
                                       InspectraUnit speedSignalUnit, IOrderSpeedIterator orderSignalIterator, int numberOfSamples,
                                       int nbSamplesOverlap)
        {
            this.properties = properties;
            this.speedType = speedType;
            this.speedSignalUnit = speedSignalUnit;
            this.numberOfSamples = numberOfSamples;
            this.nbSamplesOverlap = nbSamplesOverlap;
            this.orderSignalIterator = orderSignalIterator;
            this.startToInternalCalculators = new Dictionary<long, InternalOrderCalculatorWrapper>();
            EndOfCurrentRange = -1;
            // Copied once here; because each calculator receives the value as a double when built
            // in RegisterOrderStart, changing OrderResolution later affects only calculators
            // created afterwards.
            this.OrderResolution = properties.OrderResolution;

            
        }

        public void Reset()
        {
            EndOfCurrentRange = -1;
            // Drops every calculator even if users are still registered; their keys go with the
            // wrappers, so later unregister calls for them do nothing.
            this.startToInternalCalculators.Clear();
        }

        public void RegisterOrderStart(object key, long start, long endOfCurrentCycle)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            InternalOrderCalculatorWrapper wrappedCalculator;
            // A second registration for the same start reuses the existing calculator and only
            // adds another key, so the work for one start is shared by all its users.
            if(!this.startToInternalCalculators.TryGetValue(start, out wrappedCalculator))
            {
                wrappedCalculator =
                    new InternalOrderCalculatorWrapper(new InternalOrderCalculator(start, properties, speedType,
                                                                                   speedSignalUnit, numberOfSamples,
                                                                                   nbSamplesOverlap, orderSignalIterator, this.OrderResolution));
                this.startToInternalCalculators[start] = wrappedCalculator;
            }
            wrappedCalculator.AddUser(key);

            // A negative endOfCurrentCycle skips the calculation, e.g. -1 only registers;
            // otherwise only this start's calculator is advanced, yet EndOfCurrentRange is set for
            // the whole object.
            if(endOfCurrentCycle >=0)
            {
                wrappedCalculator.InternalCalculator.CalculateSamplePoints(endOfCurrentCycle);
                EndOfCurrentRange = endOfCurrentCycle;
            }

            stopwatch.Stop();
            garroVik.DebugFormat("CalculateSamplePoints: " + stopwatch.Elapsed.TotalMilliseconds + " ms");
        }

        public void UnregisterOrderStart(object key, long start)
        {
            InternalOrderCalculatorWrapper wrappedCalculator;
            if (this.startToInternalCalculators.TryGetValue(start, out wrappedCalculator))
            {
                // The count is checked only when this key was present; the calculator for start is
                // removed once its last key is gone.
                if (wrappedCalculator.RemoveUser(key))
                {
                    if (wrappedCalculator.NrUsers <= 0)
                        this.startToInternalCalculators.Remove(start);
                }
            }
        }

        public void UnregisterOrderStart(object key)
        {
            // Starts are collected first and removed after the loop, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException.
            List<long> starsToRemove = new List<long>();
            foreach(var pair in this.startToInternalCalculators)
            {
                var wrappedCalculator = pair.Value;
                if(wrappedCalculator.RemoveUser(key))
                {
                    if(wrappedCalculator.NrUsers <= 0)
                    {
                        starsToRemove.Add(pair.Key);
                    }
                }
            }
            foreach (var startToRemove in starsToRemove)
                this.startToInternalCalculators.Remove(startToRemove);
        }

        private InternalOrderCalculatorWrapper GetInternalCalculatorWrapper(long startOfCalculation)
        {
            InternalOrderCalculatorWrapper wrappedCalculator;
            if(this.startToInternalCalculators.TryGetValue(startOfCalculation, out wrappedCalculator))
            {
                return wrappedCalculator;
            }
            return null;
        }

        private InternalOrderCalculator GetInternalCalculator(long startOfCalculation)
        {
            var wrappedCalculator = GetInternalCalculatorWrapper(startOfCalculation);
            if (wrappedCalculator != null)
                return wrappedCalculator.InternalCalculator;

            return null;
        }
        public List<SyncrTimestampStart> GetRequiredStartXValues(long startOfCalculation, long start, long end)
        {
            var calc = GetInternalCalculator(startOfCalculation);
            if (calc != null)
                return calc.GetRequiredStartXValues(start, end);

            return new List<SyncrTimestampStart>();
        }

        public List<SynchrTimestamp> GetRequiredEndXValues(long startOfCalculation)
        {
            var calc = GetInternalCalculator(startOfCalculation);
            if (calc != null)
                return calc.GetRequiredEndXValues();

            return new List<SynchrTimestamp>();
        }

        public long GetOldestX()
        {
            // Negative values from a calculator are skipped; e.g. 120, -1 and 80 yield 80, and if
            // no calculator reports a value of 0 or more the result is -1.
            var minimumOfXValues = Int64.MaxValue;
            foreach (var calc in startToInternalCalculators.Values)
            {
                var temp = calc.InternalCalculator.GetOldestX();
                if (temp >= 0)
                    minimumOfXValues = Math.Min(minimumOfXValues, temp);
            }
            if (minimumOfXValues != Int64.MaxValue)
                return minimumOfXValues;

            return -1;
        }

        public void CalculateSamplePoints(long lastX)
        {
            EndOfCurrentRange = lastX;
            foreach(var calc in this.startToInternalCalculators.Values)
            {
                calc.InternalCalculator.CalculateSamplePoints(lastX);
            }
        }

        public double[] ApplyOrderCalculations(long startOfCalculation, long end, IOrderVibrationIterator orderInputIterator, ref long sampleCounterOfFirstValue)
        {
            var calc = GetInternalCalculator(startOfCalculation);
            // With no calculator for startOfCalculation the result is an empty array and
            // sampleCounterOfFirstValue is left unchanged.
            if (calc != null)
                return calc.ApplyOrderCalculations(orderInputIterator, end, ref sampleCounterOfFirstValue);

            return new double[0];
        }

        public List<InspectraAverageRange> GetCurrentRanges(long startOfCalculation, long cycleStart, long cycleEnd)
        {
            var calc = GetInternalCalculator(startOfCalculation);
            if (calc != null)
                return calc.GetCurrentRanges(cycleStart, cycleEnd);
            return new List<InspectraAverageRange>();
        }
    }
}
