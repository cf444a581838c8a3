/*
 * Integrates or differentiates a spectrum in place by dividing or multiplying bin i by
 * (2π·frequencyStep·i) raised to the given count, then applies a common factor.
 */
using System;

namespace qualelia.FFT.Managed
{
    class EasyCalculations
    {
        /// <summary>
        /// Precomputed constants filled once by the static constructor; PIxPIx4 is (2π)².
        /// </summary>
        public static double PI;
        public static double PIx2;
        public static double PIxPIx4;

        static EasyCalculations()
        {
            PI = Math.PI;
            PIx2 = PI * 2.0;
            PIxPIx4 = PIx2 * PIx2;
        }

        public static void IntegrateInSpectrum(
            double[] fftValues,
            double frequencyStep,
            int numberOfTimesToIntegrate,
            double factor
            )
        {
            // Null input throws before any bin is touched.
            if (fftValues == null) throw new Exception("Input to differentiate is null");

            // A count of zero only applies the factor and leaves bin 0 untouched.
            if (numberOfTimesToIntegrate == 0)
            {
                if (factor != 1.0)
                {
                    for (int i = 0; i < fftValues.Length; i++)
                    {
                        fftValues[i] = fftValues[i] * factor;
                    }
                }
                return;
            }

            // 0 frequency should be zero anyway, remove if there is something.. but i don't want to get as simple as: i=1
            fftValues[0] = 0.0;

            // Bin 0 has frequency zero and would divide by zero, which is why it was set to 0
            // above. For example, frequencyStep 1 and count 1 divide bin 1 by 2π ≈ 6.28 and bin 2
            // by 4π.
            double frequencyValue = 2.0 * PI * frequencyStep;
            double denom;
            int xDiff;

            for (int i = 1; i < fftValues.Length; i++)
            {
                xDiff = i;
                denom = Math.Pow(frequencyValue * xDiff, numberOfTimesToIntegrate);
                fftValues[i] = fftValues[i] / denom * factor;
            }
        }

        //------------------------------------------------------------

        /// <summary>
        /// Differantiate in spectrum
        /// </summary>
        public static void DifferentiateInSpectrum(
                        double[] fftValues,
                        double frequencyStep,
                        int numberOfTimesDifferentiate,
                        double factor
                        )
        {
            if (fftValues == null) throw new Exception("Input to differentiate is null");

            // As with integration, a count of zero only scales by the factor.
            if (numberOfTimesDifferentiate == 0)
            {
                if (factor != 1.0)
                {
                    for (int i = 0; i < fftValues.Length; i++)
                    {
                        fftValues[i] = fftValues[i] * factor;
                    }
                }
                return;
            }

            // 0 frequency should be zero anyway, remove if there is something.. but i don't want to get as simple as: i=1
            fftValues[0] = 0.0;

            double frequencyValue = 2.0 * PI * frequencyStep;
            double mult;
            int xDiff;

            for (int i = 1; i < fftValues.Length; i++)
            {
                xDiff = i;
                // Mirror of integration: with count 2 and frequencyStep 1, bin 3 is multiplied by
                // (6π)² ≈ 355.3.
                mult = Math.Pow(frequencyValue * xDiff, numberOfTimesDifferentiate);
                fftValues[i] = fftValues[i] * mult * factor;
            }
        }
    }
}
