using System;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Defines all basic calculations on spectrums. Used when calculating spectrum profiles.
    /// </summary>
    public static class EasyCalculations
    {
        /// <summary>
        /// Filled once by the static constructor; they are public fields, so any assignment
        /// elsewhere changes every later weighting, integration and differentiation result.
        /// </summary>
        public static double PI;
        public static double PIx2;
        public static double PIxPIx4;

        /// <summary>
        /// Squared corner frequencies and squared quality factors for the body weightings below;
        /// f2l is used squared once more in the numerator.
        /// </summary>
        private const double f1l = 0.16000000000000003;
        private const double f2l = 10000d;
        private const double f3l = 156.25;
        private const double f3d = 4d;
        private const double q4l = 0.39690000000000003;
        private const double f5l = 5.6169;
        private const double q5l = 0.8281000000000001;
        private const double f6l = 11.2225;
        private const double q6l = 0.8281000000000001;

        /// <summary>
        /// Counterparts for the hand-arm weighting, with q4h as its squared quality factor.
        /// </summary>
        private const double f1h = 39.81609999999999;
        private const double f2h = 1.5848292100000002e+06;
        private const double f3h = 253.28722499999998;
        private const double q4h = 0.4096;

        static EasyCalculations()
        {
            PI = Math.PI;
            PIx2 = PI * 2;
            // Equals (2*PI)^2, the divisor for a double integration at one frequency; for 1 Hz it
            // is about 39.48.
            PIxPIx4 = PIx2 * PIx2;
        }

        /// <summary>
        /// Calculates the average of an array.
        /// </summary>
        /// <param name="input">Input array.</param>
        /// <returns>The average.</returns>
        public static double GetAverage(double[] input)
        {
            // An empty array gives 0 instead of NaN from 0/0.
            if (input.Length == 0)
            {
                return 0;
            }

            double sum = 0;
            for (int i = 0; i < input.Length; i++)
            {
                sum += input[i];
            }

            return sum / input.Length;
        }

        /// <summary>
        /// Calculates the minimum of an array.
        /// </summary>
        /// <param name="input">Input array.</param>
        /// <returns>The minimum.</returns>
        public static double GetMinimum(double[] input)
        {
            // An empty array returns double.MaxValue, so callers must check the length before
            // using the result as a real minimum.
            double min = double.MaxValue;
            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] < min)
                {
                    min = input[i];
                }
            }

            return min;
        }

        /// <summary>
        /// Calculates the maximum of an array.
        /// </summary>
        /// <param name="input">Input array.</param>
        /// <returns>The maximum.</returns>
        public static double GetMaximum(double[] input)
        {
            // An empty array returns double.MinValue, so callers must check the length before
            // using the result as a real maximum.
            double max = double.MinValue;
            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] > max)
                {
                    max = input[i];
                }
            }

            return max;
        }

        /// <summary>
        /// Calculates the absolute maximum of an array.
        /// </summary>
        /// <param name="input">Input array.</param>
        /// <returns>The absolute maximum.</returns>
        public static double GetAbsoluteMaximum(double[] input)
        {
            return GetAbsoluteMaximum(input, 0, input.Length);
        }

        /// <summary>
        /// Calculates the absolute maximum of a section of an array.
        /// </summary>
        /// <param name="input">Input array.</param>
        /// <param name="startIndex">Start of the section over which a maximum should be calculated.</param>
        /// <param name="length">Number of samples to be included in the calculation.</param>
        /// <returns>The absolute maximum.</returns>
        public static double GetAbsoluteMaximum(double[] input, int startIndex, int length)
        {
            // An empty array or section returns double.MinValue, not 0.
            double max = double.MinValue;
            // The end is clamped to the array length, so a length running past the end is cut
            // short, but a negative startIndex is not checked and throws.
            for (int i = startIndex; i < Math.Min(startIndex + length, input.Length); i++)
            {
                if (Math.Abs(input[i]) > max)
                {
                    max = Math.Abs(input[i]);
                }
            }

            return max;
        }

        /// <summary>
        /// Calculates the crest value.
        /// </summary>
        /// <param name="absoluteMaximum">Absolute maximum of an array.</param>
        /// <param name="rms">RMS value of an array.</param>
        /// <returns>The crest value.</returns>
        public static double GetCrest(double absoluteMaximum, double rms)
        {
            // A zero RMS gives a crest of 0 instead of a division by zero.
            if (rms == 0)
            {
                return 0;
            }

            return absoluteMaximum / rms;
        }

        /// <summary>
        /// Calculates the crest value of an array.
        /// </summary>
        /// <param name="input">Input array.</param>
        /// <returns>The crest value.</returns>
        public static double GetCrest(double[] input)
        {
            double absoluteMaximum = GetAbsoluteMaximum(input);
            double rms = GetRMS(input);
            return GetCrest(absoluteMaximum, rms);
        }

        /// <summary>
        /// Calculates the RMS value of an array.
        /// </summary>
        /// <param name="input">Input array.</param>
        /// <returns>The RMS value.</returns>
        public static double GetRMS(double[] input)
        {
            // An empty array gives 0 instead of NaN.
            if (input.Length == 0)
            {
                return 0;
            }

            double rms = 0;
            for (int i = 0; i < input.Length; i++)
            {
                // Sums squares with no scaling, so very large values can overflow to infinity
                // before the square root.
                rms += input[i] * input[i];
            }

            return Math.Sqrt(rms / input.Length);
        }

        /// <summary>
        /// Gets a value on an array of Y-values between the entries in the array. This is possible because the array of Y-values
        /// is sampled at regular X-intervals. Depending on this X-interval and where this method is called, this method can return the same value as
        /// <see cref="GetYValue(double[],int,int,double,double)"/> is returning for the specified <paramref name="xValue"/>.
        /// </summary>
        /// <param name="yValues">Array of Y-values.</param>
        /// <param name="xValue">The X-value for which a Y-value should be retrieved. Linear interpolation is performed.</param>
        /// <param name="deltaX">The constant X-value between the entries of the <paramref name="yValues"/>.</param>
        /// <returns>The Y-value, or 0 when the array is empty.</returns>
        public static double GetRobustYValue(double[] yValues, double xValue, double deltaX)
        {
            if (yValues == null || yValues.Length == 0)
            {
                return 0;
            }
            // NaN or infinity becomes double.MinValue, which the negative clamp below turns into
            // 0, so such input reads the first entry.
            if (DoubleEx.IsNaNOrInfinity(xValue))
            {
                xValue = double.MinValue;
            }
            // A deltaX of exactly 0 passes this check and makes the division below yield NaN or
            // infinity.
            if (deltaX < 0)
            {
                deltaX = 1;
            }

            if (xValue < 0)
            {
                xValue = 0;
            }
            
            // Floor and ceiling give the two neighbouring samples; with deltaX 0.5 and xValue 1.2
            // the indices are 2 and 3, and for an exact grid point both are equal.
            int leftI = (int) Math.Floor(xValue / deltaX);
            int rightI = (int) Math.Ceiling(xValue / deltaX);
            
            if (leftI < 0)
            {
                leftI = 0;
            }

            if (rightI < 0)
            {
                rightI = 0;
            }

            // Beyond the last sample both indices end on the last entry, so the result holds at
            // the last value instead of extrapolating.
            if (leftI >= yValues.Length)
            {
                leftI = yValues.Length - 1;
            }

            if (rightI >= yValues.Length)
            {
                rightI = yValues.Length - 1;
            }

            return GetYValue(yValues, leftI, rightI, deltaX, xValue);
        }

        /// <summary>
        /// Retrieves the Y-value for the specified <paramref name="xValue"/>. When the <paramref name="xValue"/> does not exist because the
        /// array of Y-values contains to few elements, the last available Y-value is returned.
        /// </summary>
        /// <param name="yValues">List with Y-values.</param>
        /// <param name="xValue">The X-value for which a Y-value should be retrieved. Linear interpolation is performed.</param>
        /// <param name="deltaX">The constant X-value between the entries of the <paramref name="yValues"/>.</param>
        /// <returns>The Y-value.</returns>
        private static double GetYValue(double[] yValues, int leftIndex, int rightIndex, double deltaX, double xValue)
        {
            // Equal indices mean an exact grid point or a clamped end, and this also keeps the
            // slope below from dividing by zero.
            if (leftIndex == rightIndex)
            {
                return yValues[leftIndex];
            }

            double lowerBoundaryXValue = leftIndex * deltaX;
            double upperBoundaryXValue = rightIndex * deltaX;
            // Straight line between the two samples; for samples 2 and 4 at x 1 and 2, xValue 1.5
            // gives 3.
            return ((yValues[rightIndex] - yValues[leftIndex]) / (upperBoundaryXValue - lowerBoundaryXValue)) * (xValue - lowerBoundaryXValue) + yValues[leftIndex];
        }

        /// <summary>
        /// Retrieves the Y-value for the specified <paramref name="xValue"/>. When the <paramref name="xValue"/> does not exist because the
        /// array of Y-values contains to few elements, the last available Y-value is returned. If <paramref name="integrDiffFactor"/> is unequal
        /// to zero, integration/differentiation is performed on the Y-values in the X-range which defines the Y-value for the specified <paramref name="xValue"/>.
        /// </summary>
        /// <param name="yValues">List with Y-values.</param>
        /// <param name="xValue">The X-value for which a Y-value should be retrieved. Linear interpolation is performed.</param>
        /// <param name="deltaX">The constant X-value between the entries of the <paramref name="yValues"/>.</param>
        /// <param name="integrDiffFactor">Integration/differentiation factor. Positive values indicated differentiation,
        /// negative values indicate integration. The absolute value specifies the number of times to integrate/differentiate, thus
        /// when differentiating signals in the spectrum, this parameter specifies the power (0=None, 1=SecondDegree, 2=FourthDegree).</param>
        /// <returns>The Y-value.</returns>
        private static double GetYValue(double[] yValues, int leftIndex, int rightIndex, double deltaX, double xValue, int integrDiffFactor)
        {
            // Each endpoint is scaled at its own frequency before interpolating, so the result is
            // a line between scaled values, not a scaled interpolated value.
            double leftValue = DiffOrInt(yValues[leftIndex], leftIndex * deltaX, integrDiffFactor);
            double rightValue = DiffOrInt(yValues[rightIndex], rightIndex * deltaX, integrDiffFactor);

            if (leftIndex == rightIndex)
            {
                return leftValue;
            }

            double lowerBoundaryXValue = leftIndex * deltaX;
            double upperBoundaryXValue = rightIndex * deltaX;
            return ((rightValue - leftValue) / (upperBoundaryXValue - lowerBoundaryXValue)) * (xValue - lowerBoundaryXValue) + leftValue;
        }

        /// <summary>
        /// Retrieves the Y-value for the specified <paramref name="xValue"/>. When the <paramref name="xValue"/> does not exist because the
        /// array of Y-values contains to few elements, the last available Y-value is returned.
        /// </summary>
        /// <param name="yValues">List with Y-values.</param>
        /// <param name="xValue">The X-value for which a Y-value should be retrieved. Linear interpolation is performed.</param>
        /// <param name="deltaX">The constant X-value between the entries of the <paramref name="yValues"/>.</param>
        /// <returns>The Y-value.</returns>
        private static double GetYValue(double[] yValues, double xValue, double deltaX)
        {
            // No clamping here; callers must keep xValue inside 0 to deltaX times (length - 1) or
            // the array read throws.
            int leftIndex = (int)Math.Floor(xValue / deltaX);
            int rightIndex = (int)Math.Ceiling(xValue / deltaX);

            return GetYValue(yValues, leftIndex, rightIndex, deltaX, xValue);
        }

        /// <summary>
        /// Retrieves the Y-value for the specified <paramref name="xValue"/>. When the <paramref name="xValue"/> does not exist because the
        /// array of Y-values contains to few elements, the last available Y-value is returned.
        /// </summary>
        /// <param name="yValues">List with Y-values.</param>
        /// <param name="xValue">The X-value for which a Y-value should be retrieved. Linear interpolation is performed.</param>
        /// <param name="deltaX">The constant X-value between the entries of the <paramref name="yValues"/>.</param>
        /// <param name="integrDiffFactor">Integration/differentiation factor. Positive values indicated differentiation,
        /// negative values indicate integration. The absolute value specifies the number of times to integrate/differentiate, thus
        /// when differentiating signals in the spectrum, this parameter specifies the power (0=None, 1=SecondDegree, 2=FourthDegree).</param>
        /// <returns>The Y-value.</returns>
        private static double GetYValue(double[] yValues, double xValue, double deltaX, int integrDiffFactor)
        {
            int leftIndex = (int)Math.Floor(xValue / deltaX);
            int rightIndex = (int)Math.Ceiling(xValue / deltaX);

            return GetYValue(yValues, leftIndex, rightIndex, deltaX, xValue, integrDiffFactor);
        }

        /// <summary>
        /// Gets the peak value of a spectrum in a given frequency range. Integration/differentiation can be performed on the values.
        /// </summary>
        /// <param name="values">The list with the complex FFT-values, the peak value of these values is searched in the specified
        /// frequency range.</param>
        /// <param name="phaseValues">A list with the phase-values which corresponds with the <paramref name="values"/>.</param>
        /// <param name="lowFreq">Lower end of the frequency range.</param>
        /// <param name="highFreq">Higher end of the frequency range.</param>
        /// <param name="frequencyStep">Frequency resolution of the spectrum.</param>
        /// <param name="integrDiffFactor">Integration/differentiation factor. Positive values indicated differentiation,
        /// negative values indicate integration. The absolute value specifies the number of times to integrate/differentiate, thus
        /// when differentiating signals in the spectrum, this parameter specifies the power (0=None, 1=SecondDegree, 2=FourthDegree).
        /// </param>
        /// <param name="peakValue">Output: The peak value of the complex FFT values in the specified frequency range.</param>
        /// <param name="peakFrequency">Output: The corresponding frequency with the <paramref name="peakValue"/>.</param>
        /// <param name="peakPhase">Output: The corresponding phase of the <paramref name="peakFrequency"/>.</param>
        public static void GetPeak(double[] values, double[] phaseValues, double lowFreq, double highFreq, double frequencyStep, int integrDiffFactor, out double peakValue, out double peakFrequency, out double peakPhase)
        {
            // NaN or infinite bounds become double.MinValue, which the negative clamps below turn
            // into 0.
            if (double.IsNaN(lowFreq) || double.IsInfinity(lowFreq))
            {
                lowFreq = double.MinValue;
            }
            if (double.IsNaN(highFreq) || double.IsInfinity(highFreq))
            {
                highFreq = double.MinValue;
            }

            // double.MinValue is the marker for "no peak found"; the phase lookup at the end is
            // skipped while it stands.
            peakFrequency = double.MinValue;
            peakPhase = double.MinValue;

            // Only an exact zero step is replaced; a negative step passes through.
            if (frequencyStep == 0)
            {
                frequencyStep = 1;
            }

            if (lowFreq < 0)
            {
                lowFreq = 0;
            }

            if (highFreq < 0)
            {
                highFreq = 0;
            }

            // Both bounds are clamped to the last bin frequency, so the GetYValue calls below stay
            // inside the array.
            if (lowFreq > frequencyStep * (values.Length - 1))
            {
                lowFreq = frequencyStep * (values.Length - 1);
            }

            if (highFreq > frequencyStep * (values.Length - 1))
            {
                highFreq = frequencyStep * (values.Length - 1);
            }

            // An inverted range collapses to a single point at lowFreq.
            if (highFreq < lowFreq)
            {
                highFreq = lowFreq;
            }

            // Ceiling and floor keep only bins strictly inside the range; for step 2 and range 3
            // to 5 only index 2 at 4 Hz is used.
            int freqIndLow = (int)Math.Ceiling(lowFreq / frequencyStep);
            int freqIndHigh = (int)Math.Floor(highFreq / frequencyStep);

            if (integrDiffFactor == 0)
            {
                // No bin lies inside the range, for example step 2 and range 2.5 to 3.5, so the
                // two interpolated endpoints are compared instead.
                if (freqIndLow > freqIndHigh)
                {
                    // take max value of two endpoints
                    double valueAtLowFreq = GetYValue(values, lowFreq, frequencyStep);
                    double valueAtHighFreq = GetYValue(values, highFreq, frequencyStep);

                    if (valueAtLowFreq > valueAtHighFreq)
                    {
                        peakValue = valueAtLowFreq;
                        peakFrequency = lowFreq;
                    }
                    else
                    {
                        peakValue = valueAtHighFreq;
                        peakFrequency = highFreq;
                    }
                }
                else if (freqIndLow == freqIndHigh)
                {
                    peakValue = values[freqIndLow];
                    peakFrequency = freqIndLow * frequencyStep;
                }
                else
                {
                    peakValue = double.MinValue;

                    for (int i = freqIndLow; i <= freqIndHigh; i++)
                    {
                        // Less-or-equal lets later bins win ties, so equal peaks report the
                        // highest frequency.
                        if (peakValue <= values[i])
                        {
                            peakValue = values[i];
                            peakFrequency = i * frequencyStep;
                        }
                    }
                }
            }
            else
            {
                if (freqIndLow > freqIndHigh)
                {
                    // take max value of two endpoints
                    double valueAtLowFreq = GetYValue(values, lowFreq, frequencyStep, integrDiffFactor);
                    double valueAtHighFreq = GetYValue(values, highFreq, frequencyStep, integrDiffFactor);

                    if (valueAtLowFreq > valueAtHighFreq)
                    {
                        peakValue = valueAtLowFreq;
                        peakFrequency = lowFreq;
                    }
                    else
                    {
                        peakValue = valueAtHighFreq;
                        peakFrequency = highFreq;
                    }
                }
                else if (freqIndLow == freqIndHigh)
                {
                    peakFrequency = freqIndLow * frequencyStep;
                    // The frequency is set first because the scaling uses it.
                    peakValue = DiffOrInt(values[freqIndLow], peakFrequency, integrDiffFactor);
                }
                else
                {
                    peakValue = double.MinValue;

                    for (int i = freqIndLow; i <= freqIndHigh; i++)
                    {
                        double freq = i * frequencyStep;
                        double temp = DiffOrInt(values[i], freq, integrDiffFactor);

                        if (peakValue <= temp)
                        {
                            peakValue = temp;
                            peakFrequency = freq;
                        }
                    }
                }
            }

            // The phase is interpolated at the peak frequency, which can lie between bins when an
            // endpoint won.
            if (phaseValues != null && peakFrequency != double.MinValue)
            {
                peakPhase = GetYValue(phaseValues, peakFrequency, frequencyStep);
            }
        }

        /// <summary>
        /// Calculates the absolute maximum over the specified frequency range. Integration/differentiation can be performed on the values.
        /// </summary>
        /// <param name="values">The list with the complex FFT values, the peak value of these values is searched in the specified
        /// frequency range.</param>
        /// <param name="lowFreq">Lower end of the frequency range.</param>
        /// <param name="highFreq">Higher end of the frequency range.</param>
        /// <param name="frequencyStep">Frequency resolution of the spectrum.</param>
        /// <param name="integrDiffFactor">Integration/differentiation factor. Positive values indicated differentiation,
        /// negative values indicate integration. The absolute value specifies the number of times to integrate/differentiate, thus
        /// when differentiating signals in the spectrum, this parameter specifies the power (0=None, 1=SecondDegree, 2=FourthDegree).</param>
        /// <returns>The absolute peak value.</returns>
        public static double GetAbsoluteMaximum(double[] values, double lowFreq, double highFreq, double frequencyStep, int integrDiffFactor)
        {
            // Same range clamping as GetPeak; both methods must stay in step so that peaks and
            // maxima cover the same bins.
            if (double.IsNaN(lowFreq) || double.IsInfinity(lowFreq))
            {
                lowFreq = double.MinValue;
            }
            if (double.IsNaN(highFreq) || double.IsInfinity(highFreq))
            {
                highFreq = double.MinValue;
            }

            if (frequencyStep == 0)
            {
                frequencyStep = 1;
            }

            if (lowFreq < 0)
            {
                lowFreq = 0;
            }

            if (highFreq < 0)
            {
                highFreq = 0;
            }

            if (lowFreq > frequencyStep * (values.Length - 1))
            {
                lowFreq = frequencyStep * (values.Length - 1);
            }

            if (highFreq > frequencyStep * (values.Length - 1))
            {
                highFreq = frequencyStep * (values.Length - 1);
            }

            if (highFreq < lowFreq)
            {
                highFreq = lowFreq;
            }

            int freqIndLow = (int)Math.Ceiling(lowFreq / frequencyStep);
            int freqIndHigh = (int)Math.Floor(highFreq / frequencyStep);

            if (integrDiffFactor == 0)
            {
                if (freqIndLow > freqIndHigh)
                {
                    // take max value of two endpoints
                    double valueAtLowFreq = Math.Abs(GetYValue(values, lowFreq, frequencyStep));
                    double valueAtHighFreq = Math.Abs(GetYValue(values, highFreq, frequencyStep));

                    if (valueAtLowFreq > valueAtHighFreq)
                    {
                        return valueAtLowFreq;
                    }

                    return valueAtHighFreq;
                }

                if (freqIndLow == freqIndHigh)
                {
                    return Math.Abs(values[freqIndLow]);
                }

                // Passes a start and a count, not a start and an end index.
                return GetAbsoluteMaximum(values, freqIndLow, freqIndHigh - freqIndLow + 1);
            }

            if (freqIndLow > freqIndHigh)
            {
                // take max value of two endpoints
                double valueAtLowFreq = Math.Abs(GetYValue(values, lowFreq, frequencyStep, integrDiffFactor));
                double valueAtHighFreq = Math.Abs(GetYValue(values, highFreq, frequencyStep, integrDiffFactor));

                if (valueAtLowFreq > valueAtHighFreq)
                {
                    return valueAtLowFreq;
                }

                return valueAtHighFreq;
            }

            if (freqIndLow == freqIndHigh)
            {
                return Math.Abs(DiffOrInt(values[freqIndLow], (freqIndLow * frequencyStep), integrDiffFactor));
            }

            // Starting at 0 is enough because every candidate is an absolute value.
            double peakValue = 0;

            for (int i = freqIndLow; i <= freqIndHigh; i++)
            {
                double temp = Math.Abs(DiffOrInt(values[i], frequencyStep * i, integrDiffFactor));
                // if greater than peak, change peak to new value
                peakValue = Math.Max(peakValue, temp);
            }

            return peakValue;
        }

        /// <summary>
        /// Performs the integration or differentiation, depending on the specified <paramref name="integrDiffFactor"/>.
        /// </summary>
        /// <param name="value">The current amplitude value.</param>
        /// <param name="freq">The current frequency.</param>
        /// <param name="integrDiffFactor">Integration/differentiation factor. Positive values indicated differentiation, negative values indicate
        /// integration. The absolute value specifies the number of times to integrate/differentiate, thus when differentiating signals in the
        /// spectrum, this parameter specifies the power (0=None, 1=SecondDegree, 2=FourthDegree).</param>
        /// <returns>The input <paramref name="value"/> which is transformed by the specified integration/differentiation.</returns>
        private static double DiffOrInt(double value, double freq, int integrDiffFactor)
        {
            // integrDiffFactor 0 leaves the value unchanged.
            if (integrDiffFactor == 0)
            {
                return value;
            }

            if (integrDiffFactor > 0)
            {
                // A factor above 0 divides by the frequency, so 0 Hz returns 0 instead of
                // infinity.
                if (freq <= 0)
                {
                    return 0;
                }

                if (integrDiffFactor == 1)
                {
                    // For factor 1 at 10 Hz the value is divided by about 62.83.
                    return value / (PIx2 * freq);
                }

                if (integrDiffFactor == 2)
                {
                    return value / (PIxPIx4 * freq * freq);
                }

                // Factors 1 and 2 are written out above; other positive factors use the general
                // power.
                return value / Math.Pow(PIx2 * freq, integrDiffFactor);
            }

            // Negative factors multiply by the frequency, so 0 Hz gives 0 without a guard.
            if (integrDiffFactor == -1)
            {
                return value * PIx2 * freq;
            }

            if (integrDiffFactor == -2)
            {
                return value * PIxPIx4 * freq * freq;
            }

            // With a negative factor Math.Pow gives the reciprocal, so this divides rather than
            // multiplies; only -1 and -2 above multiply.
            return value * Math.Pow(PIx2 * freq, integrDiffFactor);
        }

        /// <summary>
        /// Gets the normalized equivalent noise bandwidth of the specified <paramref name="window"/>.
        /// </summary>
        /// <param name="window">This parameter specifies the spectrum profile which is most heavily influenced by the
        /// normalized equivalent noise bandwidth.</param>
        /// <returns>The normalized equivalent noise bandwidth.</returns>
        private static double GetWindowNBW(InspectraWindow window)
        {
            // Windows without a case keep a bandwidth of 1, the same as Rectangle.
            double nbw = 1;

            switch (window)
            {
                case InspectraWindow.Bartlett:
                    nbw = 1.33;
                    break;
                case InspectraWindow.Blackman:
                    nbw = 1.73;
                    break;
                case InspectraWindow.BlackmanHarris:
                    nbw = 2.0;
                    break;
                case InspectraWindow.Hamming:
                    nbw = 1.36;
                    break;
                case InspectraWindow.Hanning:
                    nbw = 1.50;
                    break;
                case InspectraWindow.Rectangle:
                    nbw = 1.0;
                    break;
                case InspectraWindow.Flattop:
                    nbw = 3.8194;
                    break;
            }

            return nbw;
        }

        /// <summary>
        /// Calculates the overall RMS from a spectrum.
        /// </summary>
        /// <param name="values">The input spectrum.</param>
        /// <param name="lowFreq">Lower bound over which the overall RMS should be calculated.</param>
        /// <param name="highFreq">Upper bound over which the overall RMS should be calculated.</param>
        /// <param name="frequencyStep">The frequency resolution of the input spectrum.</param>
        /// <param name="inputIsPower">If the input is an already time averaged power spectrum. The difference is in handling the
        /// dominant first line.</param>
        /// <param name="normalization">Defines if a normalisation is used on the raw FFT values.</param>
        /// <param name="normalizationDivider">Normalization divider. Should be equal to the factor 2 * FFTSize / WindowCoherentGain or
        /// 4 * FFTSize * FFTSize / ( WindowCoherentGain * WindowCoherentGain ) for power spectrum data.</param>
        /// <param name="window">This parameter specifies the spectrum profile which is most heavily influenced by the
        /// normalized equivalent noise bandwidth.</param>
        /// <param name="integrDiffFactor">Integration/differentiation factor. Positive values indicated differentiation, negative values indicate
        /// integration. The absolute value specifies the number of times to integrate/differentiate, thus when differentiating signals in the
        /// spectrum, this parameter specifies the power (0=None, 1=SecondDegree, 2=FourthDegree).</param>
        /// <param name="rms">The calculated overall RMS.</param>
        public static void GetRMSVibrationOverall(double[] values, double lowFreq, double highFreq, double frequencyStep, bool inputIsPower,
            bool normalization, double normalizationDivider, InspectraWindow window, int integrDiffFactor, out double rms)
        {
            // Unlike the array statistics, an empty spectrum throws here.
            if (values.Length == 0)
            {
                throw new Exception(@"Cannot calculate RMS from empty array.");
            }

            if (double.IsNaN(lowFreq) || double.IsInfinity(lowFreq))
            {
                lowFreq = double.MinValue;
            }

            if (double.IsNaN(highFreq) || double.IsInfinity(highFreq))
            {
                highFreq = double.MinValue;
            }

            // undo first divide with 2 in case of no windowing and no power spectrum
            if (normalization)
            {
                // A power bin is halved, while an amplitude bin is divided by sqrt 2 so that its
                // square is halved.
                if (inputIsPower)
                {
                    values[0] /= 2;
                }
                else
                {
                    values[0] /= Math.Sqrt(2);
                }
            }

            double equivalentNoiseWidth = GetWindowNBW(window);

            if (frequencyStep == 0)
            {
                frequencyStep = 1;
            }

            if (lowFreq < 0)
            {
                lowFreq = 0;
            }

            if (highFreq < 0)
            {
                highFreq = 0;
            }

            if (lowFreq > frequencyStep * (values.Length - 1))
            {
                lowFreq = frequencyStep * (values.Length - 1);
            }

            if (highFreq > frequencyStep * (values.Length - 1))
            {
                highFreq = frequencyStep * (values.Length - 1);
            }

            if (highFreq < lowFreq)
            {
                highFreq = lowFreq;
            }

            int freqIndLow = (int)Math.Ceiling(lowFreq / frequencyStep);
            int freqIndHigh = (int)Math.Floor(highFreq / frequencyStep);

            if (integrDiffFactor == 0)
            {
                if (freqIndLow > freqIndHigh)
                {
                    if (inputIsPower) // power input spectrum
                    {
                        // Power values are added directly, but amplitude values are squared first
                        // in the branch below.
                        rms = Math.Sqrt(1.0 / 2.0 / equivalentNoiseWidth * (GetYValue(values, lowFreq, frequencyStep) + GetYValue(values, highFreq, frequencyStep)));
                    }
                    else // amplitude input spectrum
                    {
                        rms = Math.Sqrt(1.0 / 2.0 / equivalentNoiseWidth * (Math.Pow(GetYValue(values, lowFreq, frequencyStep), 2) + Math.Pow(GetYValue(values, highFreq, frequencyStep), 2)));
                    }
                }
                else if (freqIndLow == freqIndHigh)
                {
                    // A single bin is used without squaring; a power bin gets its square root taken.
                    rms = inputIsPower ? Math.Sqrt(values[freqIndLow] / (2 * equivalentNoiseWidth)) : values[freqIndLow] / Math.Sqrt(2 * equivalentNoiseWidth);
                }
                else
                {
                    double summ = 0;

                    if (inputIsPower)
                    {
                        for (int i = freqIndLow; i <= freqIndHigh; i++)
                        {
                            summ += values[i];
                        }
                    }
                    else
                    {
                        for (int i = freqIndLow; i <= freqIndHigh; i++)
                        {
                            summ += values[i] * values[i];
                        }
                    }

                    // The sum of squares is divided by twice the noise bandwidth; with Hanning 1.5
                    // and a sum of 9 the result is sqrt(3), about 1.73.
                    rms = Math.Sqrt(summ / (2 * equivalentNoiseWidth));
                }
            }
            else
            {
                if (freqIndLow > freqIndHigh)
                {
                    if (inputIsPower) // power input spectrum
                    {
                        rms = Math.Sqrt(1.0 / 2.0 / equivalentNoiseWidth * (GetYValue(values, lowFreq, frequencyStep, integrDiffFactor) + GetYValue(values, highFreq, frequencyStep, integrDiffFactor)));
                    }
                    else // amplitude input spectrum
                    {
                        rms = Math.Sqrt(1.0 / 2.0 / equivalentNoiseWidth * (Math.Pow(GetYValue(values, lowFreq, frequencyStep, integrDiffFactor), 2) + Math.Pow(GetYValue(values, highFreq, frequencyStep, integrDiffFactor), 2)));
                    }
                }
                else if (freqIndLow == freqIndHigh)
                {
                    double value = DiffOrInt(values[freqIndLow], freqIndLow * frequencyStep, integrDiffFactor);
                    rms = inputIsPower ? Math.Sqrt(value / (2 * equivalentNoiseWidth)) : value / Math.Sqrt(2 * equivalentNoiseWidth);
                }
                else
                {
                    double summ = 0;

                    if (inputIsPower)
                    {
                        for (int i = freqIndLow; i <= freqIndHigh; i++)
                        {
                            // Power values are scaled by the first power of the factor here, while
                            // amplitudes below are scaled and then squared.
                            summ += DiffOrInt(values[i], i * frequencyStep, integrDiffFactor);
                        }
                    }
                    else
                    {
                        for (int i = freqIndLow; i <= freqIndHigh; i++)
                        {
                            double temp = DiffOrInt(values[i], i * frequencyStep, integrDiffFactor);
                            summ += temp * temp;
                        }
                    }

                    rms = Math.Sqrt(summ / (2 * equivalentNoiseWidth));
                }
            }

            // Multiplies by sqrt of the divider, so a divider of 4 doubles the result.
            rms *= Math.Sqrt(normalizationDivider);

            // reapply divide with 2 in case of no windowing and no power spectrum
            if (normalization)
            {
                if (inputIsPower)
                {
                    values[0] *= 2;
                }
                else
                {
                    values[0] *= Math.Sqrt(2);
                }
            }
        }

        /// <summary>
        /// Calculates the overall RMS in case of a dominant peak.
        /// </summary>
        /// <param name="peak">The dominant peak.</param>
        /// <param name="peakIsPower">If the dominant peak is a power value. Typically the case in case of a power spectrum.</param>
        /// <param name="normalizationDivider">Normalization divider. Should be equal to the factor 2 * FFTSize / WindowCoherentGain or
        /// 4 * FFTSize * FFTSize / ( WindowCoherentGain * WindowCoherentGain ) for power spectrum data.</param>
        /// <param name="result">Resulting RMS.</param>
        public static void GetRMSDominantPeak(double peak, bool peakIsPower, double normalizationDivider, out double result)
        {
            if (peakIsPower)
            {
                // A power peak is turned into an amplitude first, so both kinds go through the
                // same scaling.
                peak = Math.Sqrt(peak);
            }

            // Peak over sqrt 2; with peak 2 and divider 1 the result is about 1.41.
            result = peak * Math.Sqrt(normalizationDivider) / Math.Sqrt(2);
        }

        /// <summary>
        /// Calculates a common RMS.
        /// </summary>
        /// <param name="values">Input spectrum.</param>
        /// <param name="lowFreq">Lower limit of the RMS frequency interval.</param>
        /// <param name="highFreq">Upper limit of the RMS frequency interval.</param>
        /// <param name="frequencyStep">Spectrum resolution.</param>
        /// <param name="integrDiffFactor">Integration/differentiation factor. Positive values indicated differentiation, negative values indicate
        /// integration. The absolute value specifies the number of times to integrate/differentiate, thus when differentiating signals in the
        /// spectrum, this parameter specifies the power (0=None, 1=SecondDegree, 2=FourthDegree).</param>
        /// <param name="rms">The resulting RMS.</param>
        public static void GetRMS(double[] values, double lowFreq, double highFreq, double frequencyStep, int integrDiffFactor, out double rms)
        {
            if (values.Length == 0)
            {
                throw new Exception(@"Cannot calculate RMS from empty array.");
            }

            if (double.IsNaN(lowFreq) || double.IsInfinity(lowFreq))
            {
                lowFreq = double.MinValue;
            }

            if (double.IsNaN(highFreq) || double.IsInfinity(highFreq))
            {
                highFreq = double.MinValue;
            }

            if (frequencyStep == 0)
            {
                frequencyStep = 1;
            }

            if (lowFreq < 0)
            {
                lowFreq = 0;
            }

            if (highFreq < 0)
            {
                highFreq = 0;
            }

            if (lowFreq > frequencyStep * (values.Length - 1))
            {
                lowFreq = frequencyStep * (values.Length - 1);
            }

            if (highFreq > frequencyStep * (values.Length - 1))
            {
                highFreq = frequencyStep * (values.Length - 1);
            }

            if (highFreq < lowFreq)
            {
                highFreq = lowFreq;
            }

            int freqIndLow = (int)Math.Ceiling(lowFreq / frequencyStep);
            int freqIndHigh = (int)Math.Floor(highFreq / frequencyStep);

            if (integrDiffFactor == 0)
            {
                if (freqIndLow > freqIndHigh)
                {
                    // Root mean square of the two interpolated endpoints, used when no bin lies in
                    // the range.
                    rms = Math.Sqrt(0.5 * (Math.Pow(GetYValue(values, lowFreq, frequencyStep), 2) + Math.Pow(GetYValue(values, highFreq, frequencyStep), 2)));
                }
                else if (freqIndLow == freqIndHigh)
                {
                    // A single bin is returned as it is, so a negative value stays negative.
                    rms = values[freqIndLow];
                }
                else
                {
                    int norm = freqIndHigh - freqIndLow + 1;
                    double summ = 0;

                    for (int i = freqIndLow; i <= freqIndHigh; i++)
                    {
                        summ += values[i] * values[i];
                    }

                    // Divides by the bin count, so this is a plain mean square with no window
                    // bandwidth or normalization.
                    rms = Math.Sqrt(summ / norm);
                }
            }
            else
            {
                if (freqIndLow > freqIndHigh)
                {
                    rms = Math.Sqrt(0.5 * (Math.Pow(GetYValue(values, lowFreq, frequencyStep, integrDiffFactor), 2) + Math.Pow(GetYValue(values, highFreq, frequencyStep, integrDiffFactor), 2)));
                }
                else if (freqIndLow == freqIndHigh)
                {
                    rms = DiffOrInt(values[freqIndLow], freqIndLow * frequencyStep, integrDiffFactor);
                }
                else
                {
                    int norm = freqIndHigh - freqIndLow + 1;
                    double summ = 0;

                    for (int i = freqIndLow; i <= freqIndHigh; i++)
                    {
                        double temp = DiffOrInt(values[i], i * frequencyStep, integrDiffFactor);
                        summ += temp * temp;
                    }

                    rms = Math.Sqrt(summ / norm);
                }
            }
        }

        /// <summary>
        /// Average values in a two-dimensional jagged array by rows.
        /// </summary>
        /// <param name="values">The array with spectra for which you want to calculate the average of.</param>
        /// <param name="averagingType">The averaging type.</param>
        /// <returns>An array with the element wise calculated averages.</returns>
        public static double[] GetAverage(double[][] values, InspectraAveragingType averagingType)
        {
            int amountOfRows = values.Length;

            // An empty outer array throws; rows are assumed to have at least as many columns as
            // row 0, or the loops throw.
            if (amountOfRows < 1)
            {
                throw new Exception(@"Input is empty list.");
            }

            int amountOfColums = values[0].Length;
            double[] resultArray = new double[amountOfColums];

            switch (averagingType)
            {
                case InspectraAveragingType.None:
                    // None only passes a single spectrum through, and more than one row throws.
                    if (values.Length != 1)
                    {
                        throw new Exception(@"Cannot average with averaging type equal to InspectraAveragingType.None");
                    }
                    for (int i = 0; i < amountOfColums; i++)
                    {
                        resultArray[i] = values[0][i];
                    }
                    break;
                case InspectraAveragingType.Linear:
                    for (int rows = 0; rows < amountOfRows; rows++)
                    {
                        for (int colums = 0; colums < amountOfColums; colums++)
                        {
                            resultArray[colums] += values[rows][colums];
                        }
                    }
                    for (int x = 0; x < amountOfColums; x++)
                    {
                        resultArray[x] /= amountOfRows;
                    }

                    break;
                case InspectraAveragingType.Peak:
                    for (int colums = 0; colums < amountOfColums; colums++)
                    {
                        // Column-wise maximum of the rows, keeping the sign.
                        double peakOfColum = double.MinValue;
                        for (int rows = 0; rows < amountOfRows; rows++)
                        {
                            peakOfColum = values[rows][colums] > peakOfColum ? values[rows][colums] : peakOfColum;
                        }
                        resultArray[colums] = peakOfColum;
                    }
                    break;
                case InspectraAveragingType.Exponential:
                    // Weight 1/N on each newer row; with 4 rows the result is 0.75 times the
                    // previous value plus 0.25 times the row.
                    double oneThroughAmountOfRows = (1.0 / amountOfRows);
                    for (int x = 0; x < amountOfColums; x++)
                    {
                        resultArray[x] = values[0][x];
                    }

                    // Starts at row 1 because row 0 is the seed, so the first row is weighted more
                    // than the later ones.
                    for (int rows = 1; rows < amountOfRows; rows++)
                    {
                        for (int colums = 0; colums < amountOfColums; colums++)
                        {
                            resultArray[colums] = (1 - oneThroughAmountOfRows) * resultArray[colums] + oneThroughAmountOfRows * values[rows][colums];
                        }
                    }
                    break;
            }

            return resultArray;
        }

        /// <summary>
        /// Squares each element of the <paramref name="input"/> array.
        /// </summary>
        /// <param name="input">The array that is modified, each element is squared.</param>
        public static void Square(double[] input)
        {
            if (input == null)
            {
                throw new Exception(@"Input to square is null");
            }

            for (int i = 0; i < input.Length; i++)
            {
                input[i] *= input[i];
            }
        }

        /// <summary>
        /// Calculates the natural logarithm for each element in the <paramref name="input"/> array.
        /// </summary>
        /// <param name="input">The array that is modified, the natural logarithm is calculated for each element.</param>
        public static void Log(double[] input)
        {
            if (input == null)
            {
                throw new Exception(@"Input to log is null");
            }

            for (int i = 0; i < input.Length; i++)
            {
                // The absolute value keeps negative entries from giving NaN, but 0 still gives
                // negative infinity.
                input[i] = Math.Log(Math.Abs(input[i]));
            }
        }

        /// <summary>
        /// Differentiates the <paramref name="input"/> values.
        /// </summary>
        /// <param name="input">Input spectrum.</param>
        /// <param name="frequencyStep">The frequency resolution of the input spectrum.</param>
        /// <param name="numberOfTimesDifferentiate">Defines how often to differentiate the input.</param>
        /// <param name="factor">Factor used to multiply the input array.</param>
        public static void DifferentiateInSpectrum(FFTResultWithPhase input, double frequencyStep, int numberOfTimesDifferentiate, double factor)
        {
            if (input == null)
            {
                throw new Exception(@"Input to differentiate is null");
            }

            // Zero times only applies the factor, and leaves the DC bin and the phase as they are.
            if (numberOfTimesDifferentiate == 0)
            {
                if (factor != 1)
                {
                    for (int i = 0; i < input.FFTValues.Length; i++)
                    {
                        input.FFTValues[i] *= factor;
                    }
                }

                return;
            }

            double omega = 2 * PI * frequencyStep;
            // The DC bin is set to 0 because scaling by zero frequency would remove it anyway, and
            // factor is not applied to it.
            input.FFTValues[0] = 0;

            for (int i = 1; i < input.FFTValues.Length; i++)
            {
                // Bin i lies at i times the step, so at 5 Hz and one differentiation alpha is
                // about 31.4.
                double alpha = Math.Pow(omega * i, numberOfTimesDifferentiate);
                input.FFTValues[i] = input.FFTValues[i] * alpha * factor;
            }

            if (input.PhaseValues != null)
            {
                // Each differentiation shifts phase by -90 degrees; the result is not wrapped to
                // any range and bin 0 is skipped.
                int phaseAlpha = -90 * numberOfTimesDifferentiate;

                for (int i = 1; i < input.PhaseValues.Length; i++)
                {
                    input.PhaseValues[i] += phaseAlpha;
                }
            }
        }

        /// <summary>
        /// Integrates the input values.
        /// </summary>
        /// <param name="input">The input spectrum.</param>
        /// <param name="frequencyStep">The frequency resolution of the input spectrum.</param>
        /// <param name="numberOfTimesToIntegrate">Defines how often to integrate.</param>
        /// <param name="factor">Factor used to multiply the input array.</param>
        public static void IntegrateInSpectrum(FFTResultWithPhase input, double frequencyStep, int numberOfTimesToIntegrate, double factor)
        {
            if (input == null)
            {
                throw new Exception(@"Input to differentiate is null");
            }

            if (numberOfTimesToIntegrate == 0)
            {
                if (factor != 1)
                {
                    for (int i = 0; i < input.FFTValues.Length; i++)
                    {
                        input.FFTValues[i] *= factor;
                    }
                }

                return;
            }

            double omega = 2 * PI * frequencyStep;
            // The DC bin is zeroed because dividing by zero frequency would give infinity.
            input.FFTValues[0] = 0;

            for (int i = 1; i < input.FFTValues.Length; i++)
            {
                double alpha = Math.Pow(omega * i, numberOfTimesToIntegrate);
                input.FFTValues[i] = input.FFTValues[i] / alpha * factor;
            }

            if (input.PhaseValues != null)
            {
                // Each integration shifts phase by +90 degrees, the reverse of differentiation,
                // again without wrapping.
                int phaseAlpha = 90 * numberOfTimesToIntegrate;

                for (int i = 1; i < input.PhaseValues.Length; i++)
                {
                    input.PhaseValues[i] += phaseAlpha;
                }
            }
        }

        /// <summary>
        /// Applies a weighting on the input spectrum.
        /// </summary>
        /// <param name="input">The input spectrum.</param>
        /// <param name="frequencyStep">The resolution of the spectrum.</param>
        /// <param name="w">Defines the weighting function.</param>
        public static void ApplySpectrumWeights(double[] input, double frequencyStep, InspectraSpectrumWeighting w)
        {
            // Leaves the array unchanged for no weighting; any value without a case below also
            // leaves entries as they are.
            if (w == InspectraSpectrumWeighting.NoSpectrumWeighting)
            {
                return;
            }

            for (int i = 0; i < input.Length; i++)
            {
                double a = input[i];
                // Bin i lies at i times the step, so index 0 is 0 Hz, where the acoustic curves
                // give 0.
                double f = i * frequencyStep;

                switch(w)
                {
                    case InspectraSpectrumWeighting.AWeighting:
                        {
                            double f_pow2 = f * f;
                            double f_tmp = 12200.0 * f_pow2;
                            f_tmp *= f_tmp;
                            double resultAWeit = (f_pow2 + 424.36000000000007) * Math.Sqrt((f_pow2 + 11599.29) * (f_pow2 + 544496.4099999999)) * (f_pow2 + 1.4884e+08);
                            // The constant scales the A curve so its gain is close to 1 at 1 kHz;
                            // the input is a linear spectrum and this multiplies it, not adds
                            // decibels.
                            input[i] = 1.2589254117941673 * f_tmp * a / resultAWeit;
                        }
                            
                    break;

                    case InspectraSpectrumWeighting.BWeighting:
                        {
                            double f_pow2 = f * f;
                            double f_tmp = 1.4884e+08 * f_pow2 * f;
                            double resultBWeit = (f_pow2 + 424.36000000000007) * Math.Sqrt(f_pow2 + 25122.25) * (f_pow2 + 1.4884e+08);
                            input[i] = 1.019764760044717 * f_tmp * a / resultBWeit;
                        }

                        break;

                    case InspectraSpectrumWeighting.CWeighting:
                        {
                            double f_pow2 = f * f;
                            double f_tmp = 12200.0 * f;
                            f_tmp *= f_tmp;
                            double resultCWeit = (f_pow2 + 424.36000000000007) * (f_pow2 + 1.4884e+08);
                            input[i] = 1.0069316688518042 * f_tmp * a / resultCWeit;
                        }

                        break;

                    case InspectraSpectrumWeighting.DWeighting:
                        {
                            double f_pow2 = f * f;
                            double H_temp = (1037918.48 - f_pow2) * (1037918.48 - f_pow2) + 1080768.16 * f_pow2;
                            double dnum = 9837328.0 - f_pow2;
                            dnum *= dnum;
                            dnum += 11723776.0 * f_pow2;
                            double H = H_temp / dnum;

                            double D_temp = (f_pow2 + 79919.29) * (f_pow2 + 1345600.0);
                            // The divisor scales the D curve, and f as a factor makes 0 Hz give 0.
                            input[i] = (f * Math.Sqrt(H / D_temp)) * a / 0.000068966888496476;
                        }

                        break;

                    case InspectraSpectrumWeighting.BodyVertical:
                        {
                            double f2 = f * f;
                            double f4 = f2 * f2;

                            double denom = (f4 + 0.02560000000000001) * (f4 + 100000000.0) * f3l * (f4 * q4l + f2 * f3l * 0.20619999999999994 + 9689.94140625) * (f4 * 0.8281000000000001 + f2 * f6l * -0.6562000000000001 + 104.29464562562501);
                            double num = f4 * f2l * f2l * (f2 + f3l) * f3l * f3l * q4l * (f4 * 0.8281000000000001 + f2 * f5l * -0.6562000000000001 + 26.126195281641003);

                            // Multiplying and dividing by the same constant leaves only the
                            // square-root gain.
                            input[i] = a * 0.8281000000000001 / 0.8281000000000001 * Math.Sqrt(num / denom);
                        }
                        break;
                    case InspectraSpectrumWeighting.BodyHorizontal:
                        {
                            double f2 = f * f;
                            double f4 = f2 * f2;

                            // This form writes the corner values for horizontal directly as
                            // numbers instead of constants.
                            double denom = (f4 + 0.02560000000000001) * (f4 + 100000000.0) * 4.0 * (f4 * q4l + f2 * 4.0 * 0.20619999999999994 + 6.3504000000000005);
                            double num = f4 * f2l * f2l * (f2 + 4.0) * 4.0 * 4.0 * q4l;

                            input[i] = a * Math.Sqrt(num / denom);
                        }
                        break;
                    case InspectraSpectrumWeighting.HandArm:
                        {
                            double f2 = f * f;
                            double f4 = f2 * f2;

                            double denom = (f4 + 1585.3218192099994) * (f4 + 2.5116836248692246e+12) * f3h * (f4 * q4h + f2 * f3h * 0.18079999999999996 + 26277.64975542297);
                            double num = f4 * f2h * f2h * (f2 + f3h) * f3h * f3h * q4h;

                            input[i] = a * Math.Sqrt(num / denom);
                        }
                        break;
                }
                
            }
        }
    }
}
