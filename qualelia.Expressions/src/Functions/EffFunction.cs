/*
 * Computes the RMS of the first argument over each period of the frequency in the second argument,
 * and holds the last result, 0 at first, until the next period ends. A constant frequency fixes
 * the period length in samples once. Otherwise the frequency is integrated per sample, and a
 * period ends whenever the integral reaches 1.
 */
using System;
using qualelia.Expressions.Util;
using qualelia.Expressions.Data;
using qualelia.Utility;
using static qualelia.Expressions.Data.ConstantAnalogDataBuffer;


namespace qualelia.Expressions.Functions
{
    class EffFunction : ExpressionFunction
    {
        private int sampleNr;
        private double sum;
        private double result;
        private double integratedFreq;
        private double integrationConst;
        private int constPeriod;

        public EffFunction(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            sampleNr = 0;
            sum = 0.0;
            result = 0.0;
            integratedFreq = 0.0;
            integrationConst = inserter.xBase / 10000000.0;

            if (arguments[1] is ConstantAnalogIterator)
            {
                double freq = GetFirstVal(1, arguments, xBegin);
                if (freq <= 0.0)
                    throw new ExpressionArgumentException(this.Info.type, 1);
                // Example: freq 50 and xBase 10000 give 1e7 / 500000 = 20 samples per period.
                constPeriod = (int)Math.Round(1e7 / (freq*inserter.xBase));
            }
            else
                constPeriod = -1;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            sum += args[0].CurrentDouble * args[0].CurrentDouble;
            sampleNr++;
            bool bResult = false;
            if (constPeriod == -1)
            {
                integratedFreq += integrationConst * args[1].CurrentDouble;
                // NaN, or two or more periods passing at once, collapses to a single period, and a
                // negative frequency cannot push the integral below zero.
                if (Double.IsNaN(integratedFreq) || integratedFreq >= 2.0)
                    integratedFreq = 1.0;
                else if (integratedFreq < 0.0)
                    integratedFreq = 0.0;
                if (integratedFreq >= 1.0)
                {
                    bResult = true;
                    // Subtracting one keeps the fractional remainder, so period boundaries do not
                    // drift.
                    integratedFreq--;
                }
            }
            else
                bResult = sampleNr >= constPeriod;

            if (bResult)
            {
                result = Math.Sqrt(sum / sampleNr);
                sum = 0.0;
                sampleNr = 0;
            }
            ins.Add(result);
        }
    }
}
