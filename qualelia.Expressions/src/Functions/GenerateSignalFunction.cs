/*
 * Generates a test waveform chosen by the first argument, clamped to 0..4: sine, cosine, triangle,
 * square or noise. Optional arguments give the amplitude a (default 10), the first phase length t1
 * (default 1) and the second phase length t2 (default 1). A phase position x advances by one
 * sample period per sample and wraps at the waveform's total period. InitializeSteps derives each
 * waveform's slopes from the parameters and reruns whenever a parameter changes. Parameters are
 * re-read every sample only when an amplitude or time argument is not a constant.
 */
using System;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class GenerateSignalFunction : ExpressionFunction
    {
        int type;
        double a;
        double t1;
        double t2;
        bool bDynamic;
        double x;
        double xBase;

        double totalTime;

        double step1;
        double step2;

        Random rand;
        /// <summary>
        /// Used only to seed each instance's own generator.
        /// </summary>
        static Random globalRand;

        public GenerateSignalFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            type = Math.Max(0, Math.Min(4, (int)GetFirstVal(0, arguments, xBegin)));

            a = 10.0;
            t1 = 1.0;
            t2 = 1.0;
            bDynamic = false;

            if (arguments.Length > 1)
            {
                // Any non-constant parameter argument makes OnSample re-read all parameters on
                // every sample.
                if (!(arguments[1] is ConstantAnalogDataBuffer.ConstantAnalogIterator))
                    bDynamic = true;
                a = GetFirstVal(1, arguments, xBegin);
                if (arguments.Length > 2)
                {
                    if (!(arguments[2] is ConstantAnalogDataBuffer.ConstantAnalogIterator))
                        bDynamic = true;
                    // t1 is kept at or above 0.000001 so the slope divisions stay finite and
                    // totalTime stays positive, which lets the wrap loops end.
                    t1 = Math.Max(0.000001, GetFirstVal(2, arguments, xBegin));
                    if (arguments.Length > 3)
                    {
                        if (!(arguments[3] is ConstantAnalogDataBuffer.ConstantAnalogIterator))
                            bDynamic = true;
                        t2 = Math.Max(0, GetFirstVal(3, arguments, xBegin));
                    }
                }
            }

            x = 0.0;
            xBase = inserter.xBase / 10000000.0;

            if (globalRand == null)
                globalRand = new Random();
            // Each instance owns its generator, and its seed is drawn from the shared one.
            rand = new Random(globalRand.Next(1000000000));

            InitializeSteps();
        }

        /// <summary>
        /// Recomputes the period and slopes for the current type, then wraps x into the new period
        /// so that a shortened period keeps the phase position in range.
        /// </summary>
        protected void InitializeSteps()
        {
            switch (type)
            {
                case 0:
                case 1: //SINE,  COSINE
                    totalTime = t1;
                    // Spreads one full cycle across t1. For example, t1 = 2 gives step1 = π, so x
                    // = 1 lands at half a cycle.
                    step1 = 2.0 * Math.PI / t1;
                    while (x >= totalTime)
                        x -= totalTime;
                    break;
                case 2:   //TRIANGLE
                    totalTime = t1 + t2;
                    // Rises from -a to +a over t1 and falls back over t2. For example, a = 10 and
                    // t1 = 1 give a slope of 20, so x = 0.5 outputs 0.
                    step1 = 2.0 * a / t1;
                    step2 = -2.0 * a / t2;
                    while (x >= totalTime)
                        x -= totalTime;
                    break;
                case 3://SQUARE WAVE
                    totalTime = t1 + t2;
                    while (x >= totalTime)
                        x -= totalTime;
                    break;
                case 4: // NOISE
                    totalTime = t1;
                    // Maps rand.Next(10000), which returns 0..9999, onto [-a, a). For example, a =
                    // 10 gives a step of 0.002 and outputs from -10 up to 9.998.
                    step1 = 2.0 * a / 10000;
                    while (x >= totalTime)
                        x -= totalTime;
                    break;
            }
        }

        protected override void OnSample()
        {
            if (bDynamic)
            {
                bool bStepsChanged = false;
                int newType = Math.Max(0, Math.Min(4, (int)args[0].CurrentDouble));
                if (newType != type)
                {
                    bStepsChanged = true;
                    type = newType;
                }
                if (args.Length > 1)
                {
                    if (a != args[1].CurrentDouble)
                    {
                        bStepsChanged = true;
                        a = args[1].CurrentDouble;
                    }
                    if (args.Length > 2)
                    {
                        var new_t1 = Math.Max(0.000001, args[2].CurrentDouble);
                        if (t1 != new_t1)
                        {
                            bStepsChanged = true;
                            t1 = new_t1;
                        }

                        if (args.Length > 3)
                        {
                            var new_t2 = Math.Max(0.0, args[3].CurrentDouble);
                            if (t2 != new_t2)
                            {
                                bStepsChanged = true;
                                t2 = new_t2;
                            }
                        }
                    }
                }
                if (bStepsChanged)
                {
                    InitializeSteps();
                }
            }

            switch (type)
            {
                case 0:
                    ins.Add(Math.Sin(x * step1) * a);
                    break;
                case 1:
                    ins.Add(Math.Cos(x * step1) * a);
                    break;
                case 2:
                    if (x < t1)
                        ins.Add(-a + x * step1);
                    else
                        ins.Add(a + (x - t1) * step2);
                    break;
                case 3:
                    if (x < t1)
                        ins.Add(a);
                    else
                        ins.Add(-a);
                    break;
                case 4:
                    ins.Add(rand.Next(10000) * step1 - a);
                    break;
            }
            // Advances by one sample period and wraps, which keeps x within [0, totalTime).
            x += xBase;
            while (x >= totalTime)
                x -= totalTime;
        }
    }
}
