/*
 * Detects crossings of a level by the first argument and outputs true on the sample where a
 * crossing is confirmed, false otherwise. A negative edge type looks for falling edges and a
 * positive one for rising edges. Edge type 0 looks for both, alternating the expected direction
 * after each edge. A crossing must first be armed by a value on the far side of the level. With a
 * dead time, the value must then stay past the level for that many further samples.
 */
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    internal class TriggerEdgeFunction : ExpressionFunction
    {
        private double level;
        private double edgeType;
        private int deadNrSamples;
        private int nrSamples;
        private bool bArmed;
        private bool bCheckRising;
        private bool bStartCounting;

        public TriggerEdgeFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // Bit channels use 0.5 as the level and ignore the level argument.
            level = arguments[0].NativeDataType == DataType.Bit ? 0.5 : GetFirstVal(1, arguments, xBegin);
            edgeType = GetFirstVal(2, arguments, xBegin);
            double deadTime = GetFirstVal(3, arguments, xBegin);
            if (deadTime < 0)
                throw new ExpressionArgumentException(Info.type, 3);

            deadNrSamples = (int)(TimeSpanEx.FromSeconds(deadTime).Ticks / inserter.xBase);
            nrSamples = 0;
            bArmed = false;
            bStartCounting = false;

            if (edgeType < 0d)
                bCheckRising = false;
            else if (edgeType > 0d)
                bCheckRising = true;
            else
            {
                arguments[0].GotoX(xBegin);
                // For both edges, the first direction depends on the start value: below the level,
                // a rising edge is expected first.
                bCheckRising = arguments[0].CurrentDouble < level;
            }

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            double value = args[0].CurrentDouble;
            if (double.IsNaN(value))
            {
                ins.Add(false);
                return;
            }
            // valueDiff is positive past the level in the expected direction and negative on the
            // side that arms the trigger.
            double valueDiff = bCheckRising ? value - level : level - value;

            if (bStartCounting)
            {
                if (valueDiff > 0)
                {
                    // The crossing sample itself sets nrSamples to 0, so with deadNrSamples 2 the
                    // true comes on the second later sample past the level.
                    if (++nrSamples >= deadNrSamples)
                    {
                        ins.Add(true);

                        nrSamples = 0;
                        bStartCounting = false;
                        bArmed = false;

                        if (edgeType == 0)
                            bCheckRising = !bCheckRising;
                        return;
                    }
                }
                else if (valueDiff == 0)
                {
                    // A sample exactly at the level restarts the count at -1, so deadNrSamples + 1
                    // more samples past the level are then needed.
                    nrSamples = -1;
                }
                else
                {
                    //wrong edge detected -  stop counting
                    bArmed = true;
                    bStartCounting = false;
                    nrSamples = 0;

                    // For both edges, a return across the level counts as the start of the
                    // opposite edge, so counting carries on in the flipped direction.
                    if (edgeType == 0)
                    {
                        bCheckRising = !bCheckRising;
                        bStartCounting = true;
                    }

                }
            }
            else if (bArmed)
            {
                if (valueDiff > 0)
                {
                    // Without a dead time the crossing fires at once. For both edges the trigger
                    // stays armed for the opposite direction, since the value is already on that
                    // direction's arming side.
                    if (deadNrSamples == 0)
                    {
                        ins.Add(true);
                        bArmed = false;

                        if (edgeType == 0)
                        {
                            bCheckRising = !bCheckRising;
                            bArmed = true;
                        }
                        return;
                    }
                    else
                    {
                        nrSamples = 0;
                        bStartCounting = true;
                    }
                }
            }
            else if (valueDiff < 0)
            {
                // Arming needs a value strictly on the far side; a value equal to the level does
                // not arm.
                bArmed = true;
            }

            ins.Add(false);
        }
    }
}
