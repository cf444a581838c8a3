/*
 * Minimum and maximum functions over doubles. The pairwise and N-argument forms combine the
 * current inputs of each sample. The running forms keep the extreme seen since the last reset;
 * they restart from double.MaxValue or double.MinValue when their optional second argument is true
 * or Reset is called, and expose the kept extreme as RetentiveValue.
 */
using System;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class Min2Function : ExpressionFunction
    {
        public Min2Function(FunctionInfo info)
            : base(info)
        {

        }

        protected override void OnSample()
        {
            // Math.Min returns NaN when either input is NaN, so a missing sample gives a NaN
            // output.
            double min = Math.Min(args[0].CurrentDouble, args[1].CurrentDouble);
            ins.Add(min);
        }
    }

    class MinNFunction : ExpressionFunction
    {
        public MinNFunction(FunctionInfo info)
            : base(info)
        {

        }

        protected override void OnSample()
        {
            double min = args[0].CurrentDouble;
            // Folds starting from the first argument, so at least one argument is required.
            for (int i = 1; i < args.Length; ++i)
                min = Math.Min(min, args[i].CurrentDouble);
            ins.Add(min);
        }
    }

    class Max2Function : ExpressionFunction
    {
        public Max2Function(FunctionInfo info)
            : base(info)
        {

        }

        protected override void OnSample()
        {
            double max = Math.Max(args[0].CurrentDouble, args[1].CurrentDouble);
            ins.Add(max);
        }
    }

    class MaxNFunction : ExpressionFunction
    {
        public MaxNFunction(FunctionInfo info)
            : base(info)
        {

        }

        protected override void OnSample()
        {
            double max = args[0].CurrentDouble;
            for (int i = 1; i < args.Length; ++i)
                max = Math.Max(max, args[i].CurrentDouble);
            ins.Add(max);
        }
    }

    class MinFunction : ExpressionFunction, IRetentiveFunction
    {
        /// <summary>
        /// Starts at the largest double so the first sample always replaces it.
        /// </summary>
        double min = double.MaxValue;

        public MinFunction(FunctionInfo info)
            : base(info)
        {

        }

        protected override void OnSample()
        {
            // The reset clears before the current sample is taken in, so a reset sample outputs
            // its own value.
            if (args.Length == 2 && args[1].CurrentBool == true)
                min = double.MaxValue;
            min = Math.Min(min, args[0].CurrentDouble);
            ins.Add(min);
        }

        public override void Reset()
        {
            min = double.MaxValue;
        }

        public double RetentiveValue { get => min; set => min = value; }
    }

    class MaxFunction : ExpressionFunction, IRetentiveFunction
    {
        double max = double.MinValue;

        public MaxFunction(FunctionInfo info)
            : base(info)
        {

        }

        protected override void OnSample()
        {
            // Same order as MinFunction, so a reset sample outputs its own value.
            if (args.Length == 2 && args[1].CurrentBool == true)
                max = double.MinValue;
            max = Math.Max(max, args[0].CurrentDouble);
            ins.Add(max);
        }

        public override void Reset()
        {
            max = double.MinValue;
        }

        public double RetentiveValue { get => max; set => max = value; }
    }
}
