/*
 * Designs a digital filter from a FilterConfiguration and then filters samples one at a time.
 * Initialize must run before Calculate or Reset. It reads the configuration and designs either an
 * IIR or an FIR filter, then packs the result into calcCoefs with a zeroed delay line M. The IIR
 * path builds an analog prototype of the chosen approximation, scales it to the requested
 * low-pass, high-pass, band-pass or band-stop edges, then applies a bilinear transform. The FIR
 * path builds a windowed ideal impulse response. The public fields order, gain, aCoefs and bCoefs
 * are rewritten step by step during design, so each step depends on the layout the previous one
 * left behind.
 */
using System;

namespace cytaRio.Shared.Preprocessing
{
    public class Filter
    {
        #region Constructor

        /// <summary>
        /// Only stores the configuration; no coefficients or delay line exist until Initialize is
        /// called.
        /// </summary>
        public Filter(FilterConfiguration config)
        {
            Configuration = config;   
        }
        #endregion

        #region Nested types

        /// <summary>
        /// Minimal complex number used by the band-pass and band-stop transforms to find and map
        /// quadratic roots; as a struct it is passed to the c* helpers by value.
        /// </summary>
        private struct ccomplex
        {
            public double re, im;

            public ccomplex(double r, double i)
            {
                re = r;
                im = i;
            }
        }

        #endregion

        #region Public fields
        /// <summary>
        /// Overall scale factor. In the IIR path it collects the leading-coefficient ratios
        /// stripped from each section during design and is applied to the input sample. In the FIR
        /// path it stays 1 and multiplies the output.
        /// </summary>
        public double gain;
        /// <summary>
        /// IIR numerator coefficients, three per section in the order [s^2, s, 1], which becomes
        /// [1, z^-1, z^-2] after the bilinear transform; a first-order section has a zero first
        /// entry. In the FIR design they end up as the windowed taps, one per tap.
        /// </summary>
        public double[] aCoefs;
        /// <summary>
        /// IIR denominator coefficients in the same three-per-section layout as aCoefs; in the FIR
        /// design they hold the unwindowed ideal impulse response.
        /// </summary>
        public double[] bCoefs;
        /// <summary>
        /// Set by Initialize from the configuration and selects which branch Calculate runs.
        /// </summary>
        public bool bIIR;
        /// <summary>
        /// IIR: analog prototype order, doubled by the band-pass and band-stop transforms. FIR:
        /// number of taps. A configured value of zero means it is derived from the pass and stop
        /// points.
        /// </summary>
        public int order;
        /// <summary>
        /// Message of every exception thrown when a specification yields an unusable order or
        /// unusable elliptic parameters.
        /// </summary>
        public static string FilterCannotBeRealizedString = "Filter can't be realized";
        #endregion

        #region Private fields

        /// <summary>
        /// Count of second-order sections, (order + 1)/2, so a lone first-order section still
        /// occupies a full slot.
        /// </summary>
        private int numb_quads;
        /// <summary>
        /// Flattened coefficients read sequentially by Calculate; Initialize builds a different
        /// layout for IIR and for FIR.
        /// </summary>
        private double[] calcCoefs;
        /// <summary>
        /// Delay line. For IIR, the first numb_quads entries hold each section's latest internal
        /// state and the second half the one before it. For FIR, it holds the last order input
        /// samples, with the oldest at index 0.
        /// </summary>
        private double[] M;

        private const double _2PI = 2*Math.PI;

        /// <summary>
        /// Iteration cap for the elliptic and Bessel series loops; it also sizes their scratch
        /// arrays.
        /// </summary>
        private const int MAX_TERMS = 100;
        /// <summary>
        /// Convergence threshold for those loops.
        /// </summary>
        private const double ERR_SMALL = 1e-15;

        #endregion

        #region Public properties

        public FilterConfiguration Configuration { get; set; }

        /// <summary>
        /// False before any design has run, since order starts at zero.
        /// </summary>
        public bool ValidOrder
        {
            get { return order > 0; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Zeroes the delay line so the next sample starts from rest while keeping the designed
        /// coefficients; M only exists after Initialize.
        /// </summary>
        public void Reset()
        {
            Array.Clear(M, 0, M.Length);
        }

        /// <summary>
        /// Designs coefficients for the configured implementation and rebuilds calcCoefs and M,
        /// discarding any previous filter state. Example for IIR with order 5: numb_quads = 3,
        /// calcCoefs holds gain plus 4 values per section (13 entries), and M has 6 entries.
        /// </summary>
        public void Initialize(long timebase)
        {
            bIIR = Configuration.Implementation == FilterImplementation.IIR;
            if (bIIR)
            {
                // calculate the digital filter coefs.
                ComputeCoefsIIR(timebase);

                // calc the number of quads.
                numb_quads = (order + 1)/2;

                // length of calcCoefs is 2*filterOrder + 1 for gain
                calcCoefs = new double[numb_quads*4 + 1];

                // length of delay line is 2*filterOrder for IIR filters.
                M = new double[numb_quads*2];

                // put the coefs in the calc_coefs array.
                int a_index = 0;
                // Gain comes first so Calculate can scale the input before the sections. Each
                // section then contributes b1 and b2 from the denominator, used as feedback, and
                // a1 and a2 from the numerator. The leading 1 of each normalized section is
                // implicit and skipped.
                calcCoefs[a_index++] = gain;

                for (int i = 0; i < numb_quads; i++)
                {
                    // j is the start of section i's triple in aCoefs and bCoefs.
                    int j = i*3;
                    calcCoefs[a_index++] = bCoefs[j + 1];
                    calcCoefs[a_index++] = bCoefs[j + 2];
                    calcCoefs[a_index++] = aCoefs[j + 1];
                    calcCoefs[a_index++] = aCoefs[j + 2];
                }
            }
            else
            {
                // calculate the FIR filter coefs.
                ComputeCoefsFIR(timebase);

                // coefs length is order + 1
                calcCoefs = new double[order + 1];
                // delay line length is order
                M = new double[order];

                // put the coefs in calc_coefs array.
                int i = 0;
                // Taps are stored reversed so that calcCoefs[0] pairs with the oldest sample at
                // M[0]; gain is appended after the taps and multiplied in once after the sum.
                for (int j = order - 1; j >= 0; --j)
                {
                    calcCoefs[i++] = aCoefs[j];
                }
                calcCoefs[i++] = gain;

            }
        }

        /// <summary>
        /// Processes one input sample and returns one output sample, advancing the stored state;
        /// Initialize must have run first.
        /// </summary>
        public double Calculate(double input)
        // Calculate the next sample of the filter
        {
            if(bIIR)
            {
                // Update the Direct-Form II transposed delay line and save the input.
                int k = 0;
                int n = 0;
                int outIndex = numb_quads;
                // Each section's output becomes the next section's input, forming a cascade.
                double ins = input*calcCoefs[k++];
                double out1;
                double out2;
                double w;
                // Per section, with states w1 = M[n] and w2 = M[outIndex]: w = x - b1*w1 - b2*w2
                // and y = w + a1*w1 + a2*w2, relying on the normalized leading coefficients being
                // 1.
                for (int i = 0; i < numb_quads; ++i)
                {
                    out1 = M[n];
                    out2 = M[outIndex];
                    w = ins - out1*calcCoefs[k++];
                    w-= out2*calcCoefs[k++];
                    ins = w + out1*calcCoefs[k++];
                    ins += out2*calcCoefs[k++];

                    // Shift the state: the old w1 becomes w2 and the new w becomes w1 for the next
                    // sample.
                    M[outIndex++] = out1;
                    M[n++] = w;
                }
                return ins;
            }
// ReSharper disable once RedundantIfElseBlock
            else
            {
                // turn FIR filter into IIR filter for faster computation
                // by setting new input at end of circular array
                M[order - 1] = input;
                int a_index = 0;
                int m_index = 0;
                int m_index2 = 0;
                // With order 3, M holds [x(n-2), x(n-1), x(n)] and calcCoefs holds [a2, a1, a0,
                // gain], so the sum is a0*x(n) + a1*x(n-1) + a2*x(n-2).
                double y = M[m_index++]*calcCoefs[a_index++];
                // calculate filter output by multiplying coefficient with the appropriate delayline value
                // and adding up all these products
                for (int i = 1; i < order; i++)
                {
                    // Each value is copied one slot toward the front while it is used. After the
                    // loop, M[0..order-2] already holds the history for the next call, and
                    // M[order-1] is free for the next input.
                    M[m_index2++] = M[m_index];
                    y += M[m_index++]*calcCoefs[a_index++];
                }
                // a_index now points at the gain stored after the taps.
                y *= calcCoefs[a_index];
                return y;
            }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Full IIR design pipeline: prewarp the edges, choose or compute the order, build the
        /// normalized analog prototype, move it to the requested band, then map it to z. Each later
        /// step relies on the coefficient layout the previous step wrote.
        /// </summary>
        private void ComputeCoefsIIR(long samplingTime)
        // Calculates the filter coefficients for designed filter
        {
            gain = 1;

            // Sampling freqency
            double sampling_freq = 1e7/samplingTime;

            // Import points for the filter design (Hz)
            FilterPoint pass1 = Configuration.Pass1;
            FilterPoint stop1 = Configuration.Stop1;
            FilterPoint pass2 = Configuration.Pass2;
            FilterPoint stop2 = Configuration.Stop2;

            // Converts the edge frequencies from Hz to rad/s.
            pass1.Freq *= _2PI;
            stop1.Freq *= _2PI;
            pass2.Freq *= _2PI;
            stop2.Freq *= _2PI;

            // Prewarp the critical frequencies after
            // the bilinear transformation
            double wp1= 2*sampling_freq*Math.Tan(pass1.Freq/(2*sampling_freq));
            // Bilinear prewarp w' = 2fs*tan(w/(2fs)), so the edges land at the right digital
            // frequencies after DoBilinearTransform. Example: timebase 10000 gives fs = 1e7/10000
            // = 1000 Hz. A 100 Hz edge is 628.3 rad/s, and tan(0.314) = 0.325 gives 649.8 rad/s.
            double ws1 = 2*sampling_freq*Math.Tan(stop1.Freq/(2*sampling_freq));
            double wp2 = 2*sampling_freq*Math.Tan(pass2.Freq/(2*sampling_freq));
            double ws2 = 2*sampling_freq*Math.Tan(stop2.Freq/(2*sampling_freq));

            // A configured order of zero means the smallest order that meets the pass and stop
            // gains is derived instead.
            order = Configuration.Order;
            if (order == 0)
            {
                // DETERMINE FILTER ORDER!!!
                order = DetermineOrderIIR(pass1, stop1, wp1, ws1, wp2, ws2);
            }
        
            // Find the coefficients of the normalized filter transfer function,
            // i.e. a low-pass filter with critical frequency = 1 rad/s
            int length = 3*((order + 1)/2);
            // Three entries per section, so order 5 gives 3 sections and 9 entries.
            aCoefs = new double[length];
            bCoefs = new double[length];
            // Fills aCoefs, bCoefs and gain with a prototype whose band edge is 1 rad/s. Inverse
            // Chebyshev is normalized to the stop edge and the others to the pass edge, matching
            // the edge picked below.
            switch (Configuration.Approximation)
            {
                case FilterApproximation.Butterworth:
                    CalcButterworthCoef(pass1.Gain);
                    break;
                case FilterApproximation.Chebyshev:
                    CalcChebyshevCoef(pass1.Gain);
                    break;
                case FilterApproximation.InvChebyshev:
                    CalcInvChebyshevCoef(stop1.Gain);
                    break;
                case FilterApproximation.Elliptic:
                    CalcEllipticCoef(pass1.Gain, stop1.Gain, wp1, ws1, wp2, ws2);
                    break;
            }

            // Unnormalize filter coefficients to fit the desired transfer function
            double freq, BW, Wo;
            freq = BW = Wo = 0;

            // freq is the lower edge used for scaling, Wo the geometric centre of the band and BW
            // its width, as used by the band transforms.
            switch (Configuration.Approximation)
            {
                case FilterApproximation.Butterworth:
                case FilterApproximation.Chebyshev:
                case FilterApproximation.Elliptic:
                    freq = wp1;
                    Wo = Math.Sqrt(wp1*wp2);
                    BW = wp2 - wp1;
                    break;
                case FilterApproximation.InvChebyshev:
                    freq = ws1;
                    Wo = Math.Sqrt(ws1*ws2);
                    BW = ws2 - ws1;
                    break;
            }
            // The band-pass and band-stop transforms double order and resize both arrays, which
            // the bilinear transform and Initialize then read.
            switch (Configuration.Selectivity)
            {
                case FilterSelectivity.LowPass:
                    UnNormalizeLowPassCoef(freq);
                    break;
                case FilterSelectivity.HighPass:
                    UnNormalizeHighPassCoef(freq);
                    break;
                case FilterSelectivity.BandPass:
                    UnNormalizeBandPassCoef(freq, BW, Wo);
                    break;
                case FilterSelectivity.BandStop:
                    UnNormalizeBandStopCoef(freq, BW, Wo);
                    break;
            }

            // Do bilinear transform
            DoBilinearTransform(sampling_freq);
        }

        /// <summary>
        /// Returns the smallest integer order meeting the specification, from the selectivity ratio
        /// k and the discrimination of the two attenuations. Example, Butterworth low-pass with
        /// pass gain -3.0103, stop gain -40 and k = 2: discrimination is 9999/1, and
        /// log10(9999)/(2*log10 2) = 6.64 rounds up to order 7.
        /// </summary>
        private int DetermineOrderIIR(FilterPoint pass1, FilterPoint stop1, 
            double wp1, double ws1, double wp2, double ws2)
        {
            // Calculate minimum filter order needed for given filter design
            double k = 0;
            // Calculate frequency ratio
            switch (Configuration.Selectivity)
            {
                // For low-pass the ratio is stop edge over pass edge and for high-pass the
                // inverse, so a realizable specification gives k > 1.
                case FilterSelectivity.LowPass:
                    k =  ws1/wp1;
                    break;
                case FilterSelectivity.HighPass:
                    k = wp1/ws1;
                    break;
                case FilterSelectivity.BandPass:
                    // Makes the band geometrically symmetric about sqrt(wp1*wp2) by moving
                    // whichever stop edge gives the narrower stop gap. These are local copies, so
                    // the caller's edges are unchanged.
                    if (ws1 > wp1*wp2/ws2)
                    {
                        ws2 = wp1*wp2/ws1;
                    }
                    else
                    {
                        ws1 = wp1*wp2/ws2;
                    }
                    k = (ws2 - ws1)/(wp2 - wp1);
                    break;
                case FilterSelectivity.BandStop:
                    // Same symmetrization for band-stop, adjusting a pass edge so that wp1*wp2 =
                    // ws1*ws2.
                    if (wp1 > ws1*ws2/wp2)
                    {
                        wp2 = ws1*ws2/wp1;
                    }
                    else
                    {
                        wp1 = ws1*ws2/wp2;
                    }
                    k  = (wp2 - wp1)/(ws2 - ws1);
                    break;
            }

            // Calculate discrimination factor
            double discrin = (Math.Pow(10, -0.1*stop1.Gain) - 1)
                /(Math.Pow(10, -0.1*pass1.Gain) - 1);

            // Find target order
            double ordr = 0;

            // Butterworth order is log of the discrimination over log k. The Chebyshev types use
            // acosh, which gives NaN for arguments below 1 and is caught below. Elliptic order
            // uses a ratio of complete elliptic integrals.
            switch (Configuration.Approximation)
            {
                case FilterApproximation.Butterworth:
                    ordr = Math.Log10(discrin)/(2*Math.Log10(k));
                    break;
                case FilterApproximation.Chebyshev:
                case FilterApproximation.InvChebyshev:
                    ordr = ACosh(Math.Sqrt(discrin))/ACosh(k);
                    break;
                case FilterApproximation.Elliptic:
                    // Rejects q above 0.9999 and a near-zero sn before the elliptic integrals are
                    // evaluated.
                    double q = 1/k;
                    if (q > 0.9999)
                    {
                        throw new Exception(FilterCannotBeRealizedString);
                    }

                    double sn = 1/Math.Sqrt(discrin);
                    if (sn < 2e-8)
                    {
                        throw new Exception(FilterCannotBeRealizedString);
                    }

                    double q1 = Ellip_Integral(q);
                    double q0 = Ellip_Integral(Math.Sqrt(1 - q*q));
                    double s1 = Ellip_Integral(sn);
                    double so = Ellip_Integral(Math.Sqrt(1 - sn*sn));

                    // Order = K(q)K(sqrt(1-sn^2)) / (K(sqrt(1-q^2))K(sn)), with K from
                    // Ellip_Integral.
                    ordr = q1*so/(q0*s1);
                    break;
            }

            // NaN from an invalid acosh or log argument is rejected, as are negative values and
            // values above 200, so only orders from 0 to 200 are returned after rounding up.
            if (double.IsNaN(ordr) || ordr > 200 || ordr < 0)
            {
                throw new Exception(FilterCannotBeRealizedString);
            }

            return (int)Math.Ceiling(ordr);
        }
        
        /// <summary>
        /// Butterworth prototype with poles on a circle of radius alpha = (10^(-0.1*G) -
        /// 1)^(-1/(2n)), so the response is G dB at 1 rad/s. Each numerator is a constant equal to
        /// its denominator's last term, giving unity DC gain. Example, n = 3 and G = -3.0103: alpha
        /// = 1, the real pole gives s + 1 and theta = 2pi/3 gives s^2 + s + 1.
        /// </summary>
        private void CalcButterworthCoef(double pass1Gain)
        {
            double alpha = Math.Pow(Math.Sqrt(Math.Pow(10, -0.1*pass1Gain) - 1), -1.0/order);

            gain = 1;
        
            int aIndex, bIndex;
            aIndex = bIndex = 0;

            // An odd order puts its real pole in the first triple with a zero s^2 term; every
            // later step checks order % 2 to find it there.
            if ((order % 2) != 0)
            {
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = alpha;

                bCoefs[bIndex++] = 0;
                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = alpha;
            }

            // theta runs over left-half-plane angles; a = alpha*cos(theta) is the negative real
            // part, so -2a is the positive s coefficient.
            for (int i = 0; i < order/2; ++i)
            {
                double theta = Math.PI*(2*i + order + 1)/(2*order);
                double a = alpha*Math.Cos(theta);
                double b = alpha*Math.Sin(theta);
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = a*a + b*b;

                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = -2*a;
                bCoefs[bIndex++] = a*a + b*b;
            }
        }

        private void CalcChebyshevCoef(double pass1Gain)
        {
            double epsilon = Math.Sqrt(Math.Pow(10, -0.1*pass1Gain) - 1);
            double beta = ASinh(1/epsilon)/order;

            int aIndex, bIndex;
            aIndex = bIndex = 0;
        
            if ((order % 2) != 0)
            {
                gain = 1;

                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = Math.Sinh(beta);

                bCoefs[bIndex++] = 0;
                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = Math.Sinh(beta);
            }
            else
            {
                // Sections each have unity DC gain, so even orders are scaled to put DC at the
                // ripple floor 10^(G/20); for example, G = -1 gives 0.891.
                gain = Math.Pow(10, 0.05*pass1Gain);
            }

            for (int i = 0; i < order/2; ++i)
            {
                double theta = Math.PI*(2*i + 1)/(2*order);
                double a = -1*Math.Sinh(beta)*Math.Sin(theta);
                double b = Math.Cosh(beta)*Math.Cos(theta);
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = a*a + b*b;

                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = -2*a;
                bCoefs[bIndex++] = a*a + b*b;
            }
        }

        /// <summary>
        /// Inverse Chebyshev prototype normalized to the stop edge: the poles are reciprocals of
        /// Chebyshev poles, and each pair has zeros at ±j/cos(theta).
        /// </summary>
        private void CalcInvChebyshevCoef(double stop1Gain)
        {
            double epsilon = 1/Math.Sqrt(Math.Pow(10, -0.1*stop1Gain) - 1);
            double beta = ASinh(1/epsilon)/order;

            gain = 1;

            int aIndex, bIndex;
            aIndex = bIndex = 0;
        
            if ((order % 2) != 0)
            {
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = 1/Math.Sinh(beta);

                bCoefs[bIndex++] = 0;
                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = 1/Math.Sinh(beta);
            }

            for (int i = 0; i < order/2; ++i)
            {
                double theta = Math.PI*(2*i + 1)/(2*order);
                double a = -1*Math.Sinh(beta)*Math.Sin(theta);
                double b = Math.Cosh(beta)*Math.Cos(theta);
                // c is |p|^2. Dividing by it, with the imaginary part's sign flipped, gives the
                // reciprocal pole, and c is then recomputed for the new pole.
                double c = b*b + a*a;
                b = -1*b/c;
                a = a/c;
                double d = 1/Math.Cos(theta);
                c = b*b + a*a;
                aCoefs[aIndex++] = 1;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = d*d;

                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = -2*a;
                bCoefs[bIndex++] = c;

                // The numerator is s^2 + d^2 and the denominator ends in c, so multiplying by
                // c/d^2 gives each section a DC gain of 1.
                gain *= c/(d*d);
            }
        }

        /// <summary>
        /// Elliptic prototype: the poles come from Jacobi functions of the pass ripple and
        /// selectivity, and the zeros lie on the imaginary axis at 1/(S*sn).
        /// </summary>
        private void CalcEllipticCoef(double pass1Gain, double stop1Gain,
            double wp1, double ws1, double wp2, double ws2)
        {
            double d = Math.Sqrt(Math.Pow(10, -0.1*pass1Gain) - 1);
            double lambda = 0.0;
            switch (Configuration.Selectivity)
            {
                case FilterSelectivity.LowPass:
                    lambda = ws1/wp1;
                    break;
                case FilterSelectivity.HighPass:
                    lambda = wp1/ws1;
                    break;
                case FilterSelectivity.BandPass:
                    lambda = (ws2 - ws1)/(wp2 - wp1);
                    break;
                case FilterSelectivity.BandStop:
                    lambda = (wp2 - wp1)/(ws2 - ws1);
                    break;
            }

            double delta = (Math.Pow(10, -0.1*stop1Gain) - 1)/(Math.Pow(10, -0.1*pass1Gain) - 1);

            // S is the inverse selectivity and DD the inverse square root of the discrimination;
            // their complete integrals set rho.
            double S = 1/lambda;
            double DD = 1/Math.Sqrt(delta);

            double Tnum = Ellip_Integral(S);
            double Tden = Ellip_Integral(DD);

            double rho = Tnum/(Tden*order);
            // SN, CN and DN, evaluated at rho*p with the complementary modulus sqrt(1 - S^2), feed
            // every pole below.
            double p = arcsc(1/d, DD);

            double SN, CN, DN;
            Ellip_Funcs(rho*p, Math.Sqrt(1 - S*S), out SN, out CN, out DN);

            // aIndex and bIndex are used to check array boundaries
            int aIndex, bIndex;
            aIndex = bIndex = 0;

            int orderIsOdd = order % 2;
            if (orderIsOdd != 0)
            {
                gain = 1;

                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = SN*CN/(1 - SN*SN);


                bCoefs[bIndex++] = 0;
                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = SN*CN/(1 - SN*SN);
            }
            else
            {
                // As in Chebyshev type I, even orders are scaled to the passband ripple floor
                // 10^(G/20).
                gain = Math.Pow(10, 0.05*pass1Gain);
            }

            for (int i = 0; i < order/2; ++i)
            {
                double sn, cn, dn;
                // The argument is Tnum*(2i+1)/n for even orders and Tnum*(2i+2)/n for odd ones,
                // skipping the slot used by the real pole.
                Ellip_Funcs(Tnum*(2*i + 1 + orderIsOdd)/order, S, out sn, out cn, out dn);

                double a = -1*cn*dn*SN*CN/(1 - dn*dn*SN*SN);
                double b = sn*DN/(1 - dn*dn*SN*SN);
                double c = 1/(S*sn);
                aCoefs[aIndex++] = 1;
                aCoefs[aIndex++] = 0;
                aCoefs[aIndex++] = c*c;

                bCoefs[bIndex++] = 1;
                bCoefs[bIndex++] = -2*a;
                bCoefs[bIndex++] = a*a + b*b;

                // The numerator is s^2 + c^2 and the denominator constant is a^2 + b^2, so this
                // factor gives each section unity DC gain.
                gain *= (a*a + b*b)/(c*c);
            }
        }

        /// <summary>
        /// Low-pass scaling s -&gt; s/freq after clearing denominators: the s term is multiplied by
        /// freq and the constant by freq^2, or by freq only for a first-order section. Example: s^2
        /// + s + 1 at freq = 100 becomes s^2 + 100s + 10000.
        /// </summary>
        private void UnNormalizeLowPassCoef(double freq)
        {
            int index = 0;

            // For odd orders
            if ((order % 2) != 0)
            {
                aCoefs[2] *= freq;
                bCoefs[2] *= freq;
                index = 1;
            }

            // For even and adding of odd orders
            for (int i = index; i < (order + 1)/2; ++i)
            {
                int j = i*3;

                aCoefs[j + 1] *= freq;
                aCoefs[j + 2] *= freq*freq;

                bCoefs[j + 1] *= freq;
                bCoefs[j + 2] *= freq*freq;
            }
        }

        /// <summary>
        /// High-pass mapping s -&gt; freq/s. A section a0 s^2 + a1 s + a2 becomes a2 s^2 + a1 freq
        /// s + a0 freq^2, then is divided by a2 to make the leading coefficient 1. The ratio of the
        /// numerator and denominator divisors goes into gain.
        /// </summary>
        private void UnNormalizeHighPassCoef(double freq)
        {
            int index = 0;

            // For odd orders
            if ((order % 2) != 0)
            {
                // First-order a1 s + a2 becomes s + a1 freq/a2; the denominator's s coefficient is
                // taken as 1, which is how every prototype writes it.
                gain *= aCoefs[2]/bCoefs[2];
                aCoefs[2] = freq*aCoefs[1]/aCoefs[2];
                aCoefs[1] = 1;
                bCoefs[2] = freq/bCoefs[2];
                index = 1;
            }

            // For even and adding of odd orders
            for (int i = index; i < (order + 1)/2; ++i)
            {
                int j = i*3;

                gain *= aCoefs[j + 2]/bCoefs[j + 2];
                aCoefs[j + 1] *= freq/aCoefs[j + 2];
                aCoefs[j + 2] = freq*freq*aCoefs[j]/aCoefs[j + 2];
                aCoefs[j] = 1;

                bCoefs[j + 1] *= freq/bCoefs[j + 2];
                bCoefs[j + 2] = freq*freq*bCoefs[j]/bCoefs[j + 2];
                bCoefs[j] = 1;
            }
        }

        /// <summary>
        /// Band-pass mapping s -&gt; (s^2 + Wo^2)/(BW s). Each prototype root r yields the roots of
        /// s^2 - r BW s + Wo^2, so every section doubles in degree. The order becomes 2k, and the
        /// arrays hold 3k entries, which is k sections.
        /// </summary>
        private void UnNormalizeBandPassCoef(double freq, double BW, double Wo)
        {
            // If order is odd add one order more	
            int k = order;
            int N = (k + 1)/2;
            // order is doubled here, but N comes from the prototype order k, so the loops below
            // still walk the prototype sections.
            order = k*2;

            ccomplex r1, r2, r3, r4;

            double[] tmpA = new double[aCoefs.Length];
            // The prototype is copied out first because the resized arrays are rewritten in place
            // with a different section layout.
            aCoefs.CopyTo(tmpA, 0);
            double[] tmpB = new double[bCoefs.Length];
            bCoefs.CopyTo(tmpB, 0);

            int newLength = 3 * k;
            Array.Resize(ref aCoefs, newLength);
            Array.Resize(ref bCoefs, newLength);
            int index;
            // For odd orders first
            if (k%2 != 0)
            {
                // The first-order section a1 s + a2 becomes a1 s^2 + a2 BW s + a1 Wo^2, one
                // second-order section.
                aCoefs[0] = tmpA[1];
                aCoefs[1] = BW * tmpA[2];
                aCoefs[2] = tmpA[1] * Wo * Wo;
                bCoefs[0] = tmpB[1];
                bCoefs[1] = BW * tmpB[2];
                bCoefs[2] = tmpB[1] * Wo * Wo;

                index = 1;
            }
            else
            {
                index = 0;
            }

            // For even and adding till 2.order
            for (int i = index; i < N; ++i)
            {
                int jj = i*3;
                // j is the output offset. Each prototype section produces two output sections (6
                // entries), shifted back by 3 when an odd first section produced only one.
                // Example, k = 3: section 1 writes entries 3 to 8.
                int j  = i*6 - index*3;
            
                // First transformationstheps
                if (tmpA[jj] == 0)
                {
                    // A1 = A3  = 0
                    aCoefs[j]   = 0;
                    // A constant numerator c maps to c(BW s)^2 over the new denominators, split as
                    // sqrt(c)*BW*s in each of the two new sections.
                    aCoefs[j+1] = Math.Sqrt(tmpA[jj+2])*BW;
                    aCoefs[j+2] = 0;
                
                    aCoefs[j+3] = 0;
                    aCoefs[j+4] = Math.Sqrt(tmpA[jj+2])*BW;
                    aCoefs[j+5] = 0;
                }
                else
                {
                    r1 = new ccomplex(tmpA[jj], 0);
                    r2 = new ccomplex(tmpA[jj+1], 0);
                    r3 = new ccomplex(tmpA[jj+2], 0);
            
                    // Finds the roots of the prototype quadratic; ccomplex is passed by value, so
                    // the same variables can receive the results.
                    cQuadratic(r1, r2, r3, out r2, out r3);
                
                    r4 = new ccomplex(1, 0);
                    // Only the first root is mapped; its conjugate partner would give the
                    // conjugates of the two new roots. Each new section is built from one root and
                    // its conjugate as s^2 - 2Re(r)s + |r|^2.
                    r2 = cmul(cneg(r2), new ccomplex(BW, 0));
                    r3 = new ccomplex(Wo*Wo, 0);
                
                    cQuadratic(r4, r2, r3, out r2, out r3);
                
                    aCoefs[j]   = 1;
                    aCoefs[j+1] = -2*r2.re;
                    aCoefs[j+2] = cmul(r2, cconj(r2)).re;
                    aCoefs[j+3] = 1;
                    aCoefs[j+4] = -2*r3.re;
                    aCoefs[j+5] = cmul(r3, cconj(r3)).re;
                }
            
                // Denominator sections here always have a leading 1 from the prototypes, so they
                // always go through the root mapping.
                r1 = new ccomplex(tmpB[jj], 0);
                r2 = new ccomplex(tmpB[jj+1], 0);
                r3 = new ccomplex(tmpB[jj+2], 0);
            
                cQuadratic(r1, r2, r3, out r2, out r3);
            
                r4 = new ccomplex(1, 0);
                r2 = cmul(cneg(r2), new ccomplex(BW, 0));
                r3 = new ccomplex(Wo*Wo, 0);
            
                cQuadratic(r4, r2, r3, out r2, out r3);
            
                bCoefs[j]   = 1;
                bCoefs[j+1] = -2*r2.re;
                bCoefs[j+2] = cmul(r2, cconj(r2)).re;
                bCoefs[j+3] = 1;
                bCoefs[j+4] = -2*r3.re;
                bCoefs[j+5] = cmul(r3, cconj(r3)).re;
            }
        }

        /// <summary>
        /// Band-stop mapping s -&gt; BW s/(s^2 + Wo^2): a root r yields the roots of s^2 - (BW/r)s
        /// + Wo^2. The layout and order doubling match UnNormalizeBandPassCoef.
        /// </summary>
        private void UnNormalizeBandStopCoef(double freq, double BW, double Wo)
        {
            // If order is odd add one order more	
            int k = order;
            int N = (k + 1)/2;
            order = k*2;

            ccomplex r1, r2, r3, r4;

            double[] tmpA = new double[aCoefs.Length];
            aCoefs.CopyTo(tmpA, 0);
            double[] tmpB = new double[bCoefs.Length];
            bCoefs.CopyTo(tmpB, 0);

            int newLength = 3*k;
            Array.Resize(ref aCoefs, newLength);
            Array.Resize(ref bCoefs, newLength);

            int index;
            // For odd orders first
            if (k%2 != 0)
            {
                // First-order a1 s + a2 becomes a2 s^2 + a1 BW s + a2 Wo^2. Dividing by a2 gives a
                // leading 1, and the ratio a2/b2 moves into gain.
                gain *= tmpA[2]/tmpB[2];
                aCoefs[0] = 1;
                aCoefs[1] = BW*tmpA[1]/tmpA[2];
                aCoefs[2] = Wo*Wo;
            
                bCoefs[0] = 1;
                bCoefs[1] = BW*tmpB[1]/tmpB[2];
                bCoefs[2] = Wo*Wo;

                index = 1;
            }
            else
            {
                index = 0;
            }

            // For even and adding till 2.order
            for (int i = index; i < N; ++i)
            {
                int jj = i*3;
                int j  = i*6 - index*3;
            
                // Each section's constant-term ratio moves into gain because both mapped
                // quadratics end up with a leading coefficient of 1.
                gain *= tmpA[jj+2]/tmpB[jj+2];
            
                // First transformationsteps
                if (tmpA[jj] == 0)
                {
                    // A1 = A3  = 0
                    aCoefs[j]   = 1;
                    // A constant numerator becomes a multiple of (s^2 + Wo^2)^2, giving two
                    // identical notch sections at Wo.
                    aCoefs[j+1] = 0;
                    aCoefs[j+2] = Wo*Wo;
                
                    aCoefs[j+3] = 1;
                    aCoefs[j+4] = 0;
                    aCoefs[j+5] = Wo*Wo;
                }
                else
                {
                    r1 = new ccomplex(tmpA[jj], 0);
                    r2 = new ccomplex(tmpA[jj+1], 0);
                    r3 = new ccomplex(tmpA[jj+2], 0);
            
                    cQuadratic(r1, r2, r3, out r2, out r3);
                
                    r4 = new ccomplex(1, 0);
                    // 1/r replaces r here, where the band-pass path uses r directly.
                    r2 = cmul(cneg(cdiv(new ccomplex(1, 0), r2)), new ccomplex(BW, 0));
                    r3 = new ccomplex(Wo*Wo, 0);
                
                    cQuadratic(r4, r2, r3, out r2, out r3);
                
                    aCoefs[j]   = 1;
                    aCoefs[j+1] = -2*r2.re;
                    aCoefs[j+2] = cmul(r2, cconj(r2)).re;
                    aCoefs[j+3] = 1;
                    aCoefs[j+4] = -2*r3.re;
                    aCoefs[j+5] = cmul(r3, cconj(r3)).re;
                }
            
                r1 = new ccomplex(tmpB[jj], 0);
                r2 = new ccomplex(tmpB[jj+1], 0);
                r3 = new ccomplex(tmpB[jj+2], 0);
            
                cQuadratic(r1, r2, r3, out r2, out r3);
            
                r4 = new ccomplex(1, 0);
                r2 = cmul(cneg(cdiv(new ccomplex(1, 0), r2)), new ccomplex(BW, 0));
                r3 = new ccomplex(Wo*Wo, 0);
            
                cQuadratic(r4, r2, r3, out r2, out r3);

                bCoefs[j]   = 1;
                bCoefs[j+1] = -2*r2.re;
                bCoefs[j+2] = cmul(r2, cconj(r2)).re;
                bCoefs[j+3] = 1;
                bCoefs[j+4] = -2*r3.re;
                bCoefs[j+5] = cmul(r3, cconj(r3)).re;
            }
        }

        /// <summary>
        /// Maps each analog section to z with s = k(1 - z^-1)/(1 + z^-1) and k = 2fs; the edges
        /// were already prewarped. Each numerator and denominator is divided by its z^0 term,
        /// leaving [1, c1, c2], and the ratio of those divisors goes into gain.
        /// </summary>
        private void DoBilinearTransform(double samplingFreq)
        {
            int index;
            int N = (order + 1)/2;

            double k = 2.0 * samplingFreq;
            double k2 = k*k;
	
            double denom, numer, denom2;
            int n = 0;
            if ((order % 2) != 0)
            {
                // First order a1 s + a2 gives (a2 + a1 k) + (a2 - a1 k)z^-1. The shared (1 + z^-1)
                // cancels between numerator and denominator, so the section keeps one coefficient
                // and a zero z^-2 term.
                denom = aCoefs[2] + aCoefs[1]*k;
                numer = aCoefs[2] - aCoefs[1]*k;
                denom2 = bCoefs[2] + bCoefs[1]*k;
                double numer2 = bCoefs[2] - bCoefs[1]*k;
                aCoefs[0] = 1;
                aCoefs[1] = numer/denom;
                aCoefs[2] = 0;
                bCoefs[0] = 1;
                bCoefs[1] = numer2/denom2;
                bCoefs[2] = 0;

                gain *= denom/denom2;

                n = 1;
            }

            for (int i = n; i < N; ++i)
            {
                index = 3 * i;
                // Second order a0 s^2 + a1 s + a2 gives (a0k^2 + a1k + a2) + 2(a2 - a0k^2)z^-1 +
                // (a0k^2 - a1k + a2)z^-2.
                denom = aCoefs[index] * k2 + aCoefs[index + 1] * k + aCoefs[index + 2];
                numer = 2 * (aCoefs[index + 2] - aCoefs[index] * k2);
                double numer3 = aCoefs[index] * k2 - aCoefs[index + 1] * k + aCoefs[index + 2];
                denom2 = bCoefs[index] * k2 + bCoefs[index + 1] * k + bCoefs[index + 2];
                double numer2 = 2*(bCoefs[index + 2] - bCoefs[index]*k2);
                double numer4 = bCoefs[index]*k2 - bCoefs[index + 1]*k + bCoefs[index + 2];
                aCoefs[index]=1;
                aCoefs[index + 1]= numer/denom;
                aCoefs[index + 2]= numer3/denom;
                bCoefs[index] = 1;
                bCoefs[index + 1] = numer2/denom2;
                bCoefs[index + 2] = numer4/denom2;

                gain *= denom/denom2;
            }
        }


        /// <summary>
        /// Windowed-sinc FIR design: an ideal response centred on tap (order-1)/2, with cutoffs
        /// midway between the pass and stop edges, multiplied by the chosen window.
        /// </summary>
        private void ComputeCoefsFIR(long samplingTime)
        // Calculates the filter coefficients
        {
            gain = 1;
            // Sampling freqency
            double sampling_freq = 1e7/samplingTime;
            // Import limits for the filter design (rad/s)
            FilterPoint pass1 = Configuration.Pass1;
            FilterPoint stop1 = Configuration.Stop1;
            FilterPoint pass2 = Configuration.Pass2;
            FilterPoint stop2 = Configuration.Stop2;

            pass1.Freq *= _2PI;
            stop1.Freq *= _2PI;
            pass2.Freq *= _2PI;
            stop2.Freq *= _2PI;

            order = Configuration.Order;
            // beta is only computed when the order is derived. A configured order with the Kaiser
            // window therefore uses beta = 0, whose window is all ones since Io(0)/Io(0) = 1.
            double beta = 0; // Needed for kaiser window
            if (order == 0)
            {
                // Transition width in rad/s; band filters use the narrower of their two
                // transitions, and the result is then divided by fs to give rad/sample.
                double fd = Math.Abs(stop1.Freq - pass1.Freq); // for lowpass, highpass
                if (Configuration.Selectivity == FilterSelectivity.BandPass ||
                    Configuration.Selectivity == FilterSelectivity.BandStop)
                {
                    // for bandpass, bandstop
                    fd = Math.Min(
                        fd,
                        Math.Abs(pass2.Freq - stop2.Freq));
                }
                fd /= sampling_freq; // Normalization

                order = DetermineOrderFIR(pass1, stop1, fd, out beta);
            }
       

            // Initialize coefs.
            aCoefs = new double[order];
            bCoefs = new double[order];

            // For an odd order, midpoints is an integer and the i == midpoints branch supplies the
            // sinc limit. For an even order it ends in .5 and never matches, so j is never zero.
            double midpoints = (order - 1)/2.0;
            // Cutoff in rad/sample, halfway between the edges. Example: fs = 1000 Hz, pass 100 Hz
            // and stop 200 Hz give (628.3 + 1256.6)/2000 = 0.942.
            double freq1 = (stop1.Freq + pass1.Freq)/(2*sampling_freq); // Normalization
            double freq2 = (stop2.Freq + pass2.Freq)/(2*sampling_freq); // Normalization
		
            switch (Configuration.Selectivity)
            {
                case FilterSelectivity.LowPass:
                    for (int i = 0; i < order; ++i)
                    {
                        // Ideal low-pass taps are sin(wc j)/(pi j), with the limit wc/pi at the
                        // centre.
                        if (i == midpoints)
                        {
                            bCoefs[i] = freq1/Math.PI;
                        }
                        else
                        {
                            double j = i - midpoints;
                            bCoefs[i] = Math.Sin(freq1*j)/(Math.PI*j);
                        }
                    }
                    break;
                case FilterSelectivity.HighPass:
                    for (int i = 0; i < order; ++i)
                    {
                        // High-pass is all-pass minus low-pass: sin(pi j)/(pi j) is 1 at the
                        // centre and 0 at other integer offsets.
                        if (i == midpoints)
                        {
                            bCoefs[i] = (Math.PI - freq1)/Math.PI;
                        }
                        else
                        {
                            double j = i - midpoints;
                            bCoefs[i] = (Math.Sin(Math.PI*j) - Math.Sin(freq1*j))/(Math.PI*j);
                        }
                    }
                    break;
                case FilterSelectivity.BandPass:
                    // Band-pass is the difference of two low-pass responses, at freq2 and freq1.
                    for (int i = 0; i < order; ++i)
                    {
                        if (i == midpoints)
                        {
                            bCoefs[i] = (freq2 - freq1)/Math.PI;
                        }
                        else
                        {
                            double j = i - midpoints;
                            bCoefs[i] = (Math.Sin(freq2*j) - Math.Sin(freq1*j))/(Math.PI*j);
                        }
                    }
                    break;
                case FilterSelectivity.BandStop:
                    // Band-stop adds the all-pass term to the low-pass at freq1 and subtracts the
                    // low-pass at freq2.
                    for (int i = 0; i < order; ++i)
                    {
                        if (i == midpoints)
                        {
                            bCoefs[i] = (Math.PI + freq1 - freq2)/Math.PI;
                        }
                        else
                        {
                            double j = i - midpoints;
                            bCoefs[i] = (Math.Sin(Math.PI*j) - Math.Sin(freq2*j) + Math.Sin(freq1*j))/(Math.PI*j);
                        }
                    }
                    break;
            }
            // Every window is symmetric, so each loop fills both ends and (order+1)/2 passes reach
            // the centre tap. Example: Bartlett with order 5 gives 0, 0.5, 1, 0.5, 0.
            switch (Configuration.Window)
            {
                case FilterWindow.Rectangular:
                    for (int i = 0; i < order; ++i)
                    {
                        aCoefs[i] = 1;
                    }
                    break;
                case FilterWindow.Bartlett:
                    for (int i = 0; i < (order+1)/2; ++i)
                    {
                        aCoefs[i] = aCoefs[order-1-i] = 2.0*i/(order-1);
                    }
                    break;
                case FilterWindow.Blackman:
                    for (int i = 0; i < (order+1)/2; ++i)
                    {
                        aCoefs[i] = aCoefs[order-1-i] = 0.42 - 0.5*Math.Cos(_2PI*i/(order-1)) + 0.08*Math.Cos(2*_2PI*i/(order-1));
                    }
                    break;
                case FilterWindow.Hamming:
                    for (int i = 0; i < (order+1)/2; ++i)
                    {
                        aCoefs[i] = aCoefs[order-1-i] = 0.54 - 0.46*Math.Cos(_2PI*i/(order-1));
                    }
                    break;
                case FilterWindow.Hanning:
                    for (int i = 0; i < (order+1)/2; ++i)
                    {
                        aCoefs[i] = aCoefs[order-1-i] = 0.5 - 0.5*Math.Cos(_2PI*i/(order-1));
                    }
                    break;
                case FilterWindow.Kaiser:
                    for (int i = 0; i < (order+1)/2; ++i)
                    {
                        // Kaiser window I0(beta*sqrt(1 - (2i/(order-1) - 1)^2))/I0(beta), with the
                        // square root rewritten as 2*sqrt(i(order-1-i))/(order-1).
                        aCoefs[i] = aCoefs[order-1-i] = Io(2*beta*Math.Sqrt((double)i*(order-i-1))/(order-1))/Io(beta);
                    }
                    break;
                case FilterWindow.BlackmanHarris:
                    for (int i = 0; i < (order+1)/2; ++i)
                    {
                        aCoefs[i] = aCoefs[order-1-i] = 0.35875 - 0.48829*Math.Cos(_2PI*i/(order-1)) + 
                            0.14128*Math.Cos(2*_2PI*i/(order-1)) - 0.01168*Math.Cos(3*_2PI*i/(order-1));
                    }
                    break;
                case FilterWindow.Flattop:
                    for (int i = 0; i < (order+1)/2; ++i)
                    {
                        aCoefs[i] = aCoefs[order-1-i] = 0.21557895 - 0.41663158*Math.Cos(_2PI*i/(order-1)) + 
                            0.277263158*Math.Cos(2*_2PI*i/(order-1)) - 0.083578947*Math.Cos(3*_2PI*i/(order-1)) + 
                            0.006947368*Math.Cos(4*_2PI*i/(order-1));
                    }
                    break;
            }
            // calculate the coefs
            for (int i = 0; i < order; ++i)
            {
                // The final taps are window times ideal response, left in aCoefs for Initialize.
                aCoefs[i] *= bCoefs[i];
            }
        }
        /// <summary>
        /// Kaiser's estimate: the tighter of the stop amplitude R1 and the pass deviation R2 sets
        /// the attenuation A in dB, which gives beta and the tap count. Example: A = 60 dB and
        /// width 0.628 rad/sample give beta = 0.1102*51.3 = 5.65 and (60 - 7.95)/(2.285*0.628) + 1
        /// = 37.3, rounded up to 38 and bumped to 39.
        /// </summary>
        private static int DetermineOrderFIR(FilterPoint pass1, FilterPoint stop1, double freqDelta, out double beta)
        {
            // Calculate filter order for FIR filters
            double R1 = Math.Pow(10,0.05*stop1.Gain);
            double R2 = 1 - Math.Pow(10, 0.05*pass1.Gain);
            beta = 0; // Needed for kaiser window
            double deltaR_dB = -20*Math.Log10(Math.Min(R1,R2)); //Calculate attenuation(db)
            // Needed for kaiser window
            if (deltaR_dB > 50)
            {
                beta = 0.1102*(deltaR_dB-8.7);
            }
            else if (deltaR_dB > 21)
            {
                beta = 0.5842*Math.Pow(deltaR_dB - 21, 0.4) + 0.07886*(deltaR_dB - 21);
            }
		
            // Calculate order
            int N;
            // At or below 21 dB, beta stays 0 and the count is 5.794/width + 1.
            if (deltaR_dB > 21)
            {
                N = (int)Math.Ceiling((deltaR_dB-7.95)/(2.285*freqDelta)+1);
            }
            else
            {
                N = (int)Math.Ceiling(5.794/freqDelta + 1 );
            }

            // An odd tap count keeps an integer centre tap in ComputeCoefsFIR.
            if ((N%2) == 0)
            {
                // For even numbers get next odd number
                ++N;
            }

            // Fail if N is too big
            if (N < 1 || N > 200)
            {
                throw new Exception(FilterCannotBeRealizedString);
            }

            return N;
        }
        /// <summary>
        /// Inverse hyperbolic sine in its log form.
        /// </summary>
        private static double ASinh(double x)
        {
            return Math.Log(x + Math.Sqrt(x*x + 1));
        }

        /// <summary>
        /// Inverse hyperbolic cosine; for x below 1 the square root is NaN, which DetermineOrderIIR
        /// turns into the can't-be-realized exception.
        /// </summary>
        private static double ACosh(double x)
        {
            return Math.Log(x + Math.Sqrt(x*x - 1));
        }

        /// <summary>
        /// Quadratic formula over complex numbers, (-b ± sqrt(b^2 - 4ac))/(2a). With real
        /// coefficients, a &gt; 0 and a negative discriminant, x1 has a positive imaginary part and
        /// x2 is its conjugate.
        /// </summary>
        private static void cQuadratic(ccomplex a, ccomplex b, ccomplex c, out ccomplex x1, out ccomplex x2)
        {
            ccomplex denom = cmul(a, new ccomplex(2, 0));
            ccomplex root = cmul(a, c);
            root = cmul(root, new ccomplex(4, 0));
            root = csub(cmul(b, b), root);
            root = csqr(root);

            x1 = cdiv(cadd(cneg(b), root), denom);
            x2 = cdiv(csub(cneg(b), root), denom);
        }

        private static ccomplex cmul(ccomplex a, ccomplex b)
        {
            ccomplex c;
            c.re = a.re*b.re - a.im*b.im;
            c.im = a.re*b.im + a.im*b.re;
            return c;
        }

        /// <summary>
        /// Principal square root in polar form, taking the root of the magnitude and half the
        /// angle. Example: -4 has magnitude 4 and angle pi, giving about 0 + 2i.
        /// </summary>
        private static ccomplex csqr(ccomplex a)
        {
            ccomplex c;
            c.re = Math.Sqrt(cmag(a))*Math.Cos(cang(a)/2.0);
            c.im = Math.Sqrt(cmag(a))*Math.Sin(cang(a)/2.0);
            return c;
        }

        private static ccomplex csub(ccomplex a, ccomplex b)
        {
            ccomplex c;
            c.re = a.re - b.re;
            c.im = a.im - b.im;
            return c;
        }

        private static double cmag(ccomplex a)
        {
            return Math.Sqrt(a.re*a.re + a.im*a.im);
        }

        private static double cang(ccomplex a)
        {
            return Math.Atan2(a.im, a.re);
        }

        /// <summary>
        /// Multiplies by the conjugate of b and divides by |b|^2.
        /// </summary>
        private static ccomplex cdiv(ccomplex a, ccomplex b)
        {
            ccomplex c;
            double mag_b_squared = b.re*b.re + b.im*b.im;
            c.re = (a.re*b.re + a.im*b.im)/mag_b_squared;
            c.im = (a.im*b.re - a.re*b.im)/mag_b_squared;
            return c;
        }

        private static ccomplex cadd(ccomplex a, ccomplex b)
        {
            ccomplex c;
            c.re = a.re + b.re;
            c.im = a.im + b.im;
            return c;
        }

        private static ccomplex cneg(ccomplex a)
        {
            ccomplex c;
            c.re = -a.re;
            c.im = -a.im;
            return c;
        }

        private static ccomplex cconj(ccomplex a)
        {
            ccomplex c;
            c.re = a.re;
            c.im = -a.im;
            return c;
        }
        /// <summary>
        /// Jacobi sn, cn and dn of u for modulus k by the arithmetic-geometric mean. A forward pass
        /// builds a, c (the geometric means) and b (half differences) until b falls below
        /// ERR_SMALL. phi is then recursed back from 2^n a_n u, and sn and cn come from phi[0].
        /// </summary>
        private static void Ellip_Funcs(double u, double k, out double sn, out double cn, out double dn)
        {
            var a = new double[MAX_TERMS];
            var c = new double[MAX_TERMS];
            var b = new double[MAX_TERMS];
            var phi = new double[MAX_TERMS];

            // square k
            k *= k;

            a[0] = 1;
            c[0] = Math.Sqrt(1 - k);
            b[0] = Math.Sqrt(k);

            int i = 1;
            for (; i < MAX_TERMS; ++i)
            {
                a[i] = (a[i - 1] + c[i - 1])/2;
                c[i] = Math.Sqrt(a[i - 1]*c[i - 1]);
                b[i] = (a[i - 1] - c[i - 1])/2;
                if (b[i] < ERR_SMALL)
                {
                    break;
                }
            }
            int n;
            // If the loop never broke, i equals MAX_TERMS, one past the last filled entry, so the
            // last filled index is used instead.
            if (i == MAX_TERMS)
            {
                n = i - 1;
            }
            else
            {
                n = i; 
            }

            phi[n] = Math.Pow(2, n)*a[n]*u;

            i = n;
            // Backward recursion
            while (i > 0)
            {
                // Each step halves the angle: phi[i-1] = (asin(b_i sin(phi_i)/a_i) + phi_i)/2.
                phi[i - 1] = (Math.Asin(b[i]*Math.Sin(phi[i])/a[i]) + phi[i])/2;
                --i;
            }

            sn = Math.Sin(phi[0]);
            cn = Math.Cos(phi[0]);
            // k is already squared, so this is sqrt(1 - k^2 sn^2) for the original modulus.
            dn = Math.Sqrt(1 - k*sn*sn);
        }

        /// <summary>
        /// Complete elliptic integral of the first kind, K(k) = pi/(2*AGM(1, sqrt(1 - k^2))).
        /// Example: k = 0 stops after one step with a = 1 and returns pi/2.
        /// </summary>
        private static double Ellip_Integral(double k)
        {
            k *= k;

            var a = new double[MAX_TERMS];
            var c = new double[MAX_TERMS];
            var b = new double[MAX_TERMS];

            a[0] = 1;
            c[0] = Math.Sqrt(1 - k);
            b[0] = Math.Sqrt(k);

            int i = 1;
            for (; i < MAX_TERMS; ++i)
            {
                a[i] = (a[i - 1] + c[i - 1])/2;
                c[i] = Math.Sqrt(a[i - 1]*c[i - 1]);
                b[i] = (a[i - 1] - c[i - 1])/2;

                if (b[i] < ERR_SMALL)
                {
                    break;
                }
            }
            return Math.PI/(2*a[i]);
        }

        /// <summary>
        /// Inverse Jacobi sc by a descending iteration on a, b and z. f counts half-turns each time
        /// z goes negative, so the final atan(a/z) is moved onto the continued branch, and the
        /// result is scaled by the converged a.
        /// </summary>
        private static double arcsc(double u, double k)
        {
            double a = 1;
            double b = k;

            double c;
            double z = 1/u;

            // Default. Not declared in Matlab code.
            int f = 0;

            for (int i = 0; i < MAX_TERMS; ++i)
            {
                c = a*b;
                a = a + b;
                b = 2*Math.Sqrt(c);
                z = z - c/z;
                if (z == 0)
                {
                    z = Math.Sqrt(c)*ERR_SMALL;
                }
                if (Math.Abs(a - b) < a*ERR_SMALL)
                {
                    break;
                }
                f = 2*f;
                if (z < 0)
                {
                    ++f;
                }
            }
            if (z < 0)
            {
                ++f;
            }
            return (Math.Atan(a/z) + Math.PI*f)/a;
        }

        /// <summary>
        /// Series sum of ((x/2)^j / j!)^2, where b holds (x/2)^j / j! and d the running sum. It
        /// stops when a term adds less than ERR_SMALL and returns 0 if that never happens within
        /// MAX_TERMS - 1 terms. Io(0) stops on the first term and returns 1.
        /// </summary>
        private static double Io(double value)
        {
            // This calculates zero-order Bessel function of the first kind
            int converged = 0;

            double a = 1;
            double b = 1;
            double c = value/2;
            double d = 0;

            for (int j = 1; j < MAX_TERMS; ++j)
            {
                b = b*c/j;
                d = a + b*b;
                if ((d - a) < ERR_SMALL)
                {
                    converged = 1;
                    break;
                }

                a = d;
            }
            return converged == 0 ? 0 : d;
        }

        #endregion
    }
}
