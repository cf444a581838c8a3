/*
 * Keeps a ring of up to MaxCount equal-length spectra and maintains one running average over them:
 * a linear mean, a per-bin peak, or an exponentially weighted mean. Add writes each new row into
 * the slot at addIndex and updates the average incrementally where it can; otherwise it
 * recalculates from the stored rows. Update resizes the ring and keeps the rows in
 * oldest-to-newest order. Clear restarts the average without freeing any rows. addIndex and
 * rowsFull describe the ring: before wrapping, rows 0..addIndex-1 are filled oldest first; after
 * wrapping, every slot is filled and the oldest row sits at addIndex.
 */
using System;
using System.Linq;

namespace qualelia.FFT.Managed
{
    class AverageCalculator
    {
        public const int MaxCount = 30;
        private int addIndex;
        private double[][] data;
        private double[] average;
        private bool rowsFull;
        private AveragingType type;

        public AverageCalculator(int sampleCount, int averagingCount, AveragingType type)
        {
            // Counts outside 1..MaxCount are clamped, so 0 gives one row and 50 gives 30. Row
            // arrays stay null until Add fills them.
            averagingCount = Math.Max(1, Math.Min(MaxCount, averagingCount));
            addIndex = 0;
            rowsFull = false;
            this.type = type;

            average = new double[sampleCount];
            data = new double[averagingCount][];
        }

        public int AveragingCount { get { return data.Length; } }
        public AveragingType Type { get { return type; } }
        public int SampleCount { get { return average.Length; } }
        /// <summary>
        /// Returns a copy, so a caller holding it never sees the average change under later Add
        /// calls.
        /// </summary>
        public double[] AverageClone { get { return (double[])average.Clone(); } }

        /// <summary>
        /// Update the number of averages in the object. If necessary, move the existing averages.
        /// </summary>
        public void Update(int count, AveragingType type)
        {
            bool recalcNeeded = false;
            count = Math.Max(1, Math.Min(MaxCount, count));
            if (count != this.AveragingCount)
            {
                double[][] newData = new double[count][];

                // Shrinking a wrapped ring keeps the newest rows. With 4 rows, addIndex 1 and a
                // new count of 2, the indices (4+1-2+i)%4 pick row 3 and then row 0, oldest first.
                // The next Add then overwrites slot 0, the oldest row kept.
                if (rowsFull)
                {
                    if (newData.Length < data.Length)
                    {
                        for (int i = 0; i < newData.Length; i++)
                            newData[i] = data[(data.Length + addIndex - newData.Length + i) % data.Length];
                        addIndex = 0;
                        rowsFull = true;
                    }
                    else
                    {
                        // Growing a wrapped ring unwraps it oldest first into the low slots and
                        // continues filling from the old length, so the ring counts as not full
                        // again.
                        for (int i = 0; i < data.Length; i++)
                            newData[i] = data[(addIndex + i) % data.Length];
                        addIndex = data.Length;
                        rowsFull = false;
                    }
                }
                else
                {
                    // Before wrapping, if the new count is no more than the rows already filled,
                    // the first rows are kept and the ring counts as full. Otherwise all filled
                    // rows are kept and filling continues at addIndex.
                    if (newData.Length <= addIndex)
                    {
                        for (int i = 0; i < newData.Length; i++)
                            newData[i] = data[i];
                        addIndex = 0;
                        rowsFull = true;
                    }
                    else
                    {
                        for (int i = 0; i < addIndex; i++)
                            newData[i] = data[i];
                        rowsFull = false;
                    }
                }
                data = newData;
                recalcNeeded = true;
            }
            if (this.type != type)
            {
                this.type = type;
                recalcNeeded = true;
            }
            // A resized ring or a new type invalidates the incremental average, so it is rebuilt
            // from the stored rows.
            if (recalcNeeded) RecalcAverage();
        }

        public void Add(double[] newData)
        {
            // Every row must have SampleCount columns because column indices are shared across all
            // rows. The array is stored by reference, not copied.
            if (newData.Length != SampleCount) throw new NotSupportedException("AverageCalculator only allows arrays of correct size to be added");

            // The outgoing row is read before it is replaced, because the linear and peak updates
            // need the value that leaves the window.
            double[] replacedRow = data[addIndex];
            data[addIndex] = newData;
            switch (type)
            {
                case AveragingType.Linear:
                    //if true we are already averaging. Update average quickly.
                    if (rowsFull)
                    {
                        // With a full ring, swapping one row changes the mean by (new -
                        // old)/count. For example, with count 4, old 2 and new 6, the mean rises
                        // by 1.
                        for (int col = 0; col < SampleCount; col++)
                            average[col] += (newData[col] - replacedRow[col]) / (AveragingCount);
                    }
                    else if (addIndex == 0)
                    {
                        // The full recalculation takes its row count from addIndex, so for the
                        // first row addIndex is raised to 1 while it runs and then restored.
                        this.addIndex++;
                        CalcLinAvg();
                        this.addIndex--;
                    }
                    else
                    {
                        // Running mean over the addIndex earlier rows: a mean of 2 over 2 rows
                        // plus a new 5 gives (2*2+5)/3 = 3.
                        for (int col = 0; col < SampleCount; col++)
                            average[col] = (average[col] * addIndex + newData[col]) / (addIndex + 1);
                    }
                    break;

                case AveragingType.Peak:
                    if (rowsFull)
                    {
                        for (int col = 0; col < SampleCount; col++)
                        {
                            // A higher value becomes the peak at once. If the row leaving the
                            // window held the current peak, that column is rescanned, and the
                            // rescan already includes the new row.
                            if (newData[col] > average[col]) average[col] = newData[col];
                            else if (average[col] == replacedRow[col])
                                CalcPeakAvg(col);
                        }
                    }
                    else if (addIndex == 0)
                    {
                        this.addIndex++;
                        CalcPeakAvg();
                        this.addIndex--;
                    }
                    else
                    {
                        for (int col = 0; col < SampleCount; col++)
                            if (newData[col] > average[col]) average[col] = newData[col];
                    }
                    break;
                default: //Exponential
                    //if true we are already averaging. Update average quickly.
                    if (rowsFull)
                    {
                        // Once the ring has wrapped, each new spectrum weighs half and the
                        // previous average weighs half.
                        for (int col = 0; col < SampleCount; col++)
                            average[col] = (newData[col] / 2 + average[col] / 2);
                    }
                    else
                    {
                        // Before wrapping, the weighted sum is rebuilt from all rows, with
                        // addIndex raised so the row just written is counted.
                        this.addIndex++;
                        CalcExpAvg();
                        this.addIndex--;
                    }
                    break;
            }

            // The slot advances only after averaging, because the branches above read addIndex as
            // the number of rows before the new one.
            addIndex++;
            if (addIndex == AveragingCount)
            {
                addIndex = 0;
                rowsFull = true;
            }
        }

        public void Clear()
        {
            // Rows are kept but no longer counted. The next Add lands at slot 0 and starts the
            // average afresh from that row.
            addIndex = 0;
            rowsFull = false;
            average = new double[SampleCount];
        }

        public void RecalcAverage()
        {
            switch (type)
            {
                case AveragingType.Linear:
                    CalcLinAvg();
                    break;
                case AveragingType.Peak:
                    CalcPeakAvg();
                    break;
                case AveragingType.Exponential:
                    CalcExpAvg();
                    break;
            }
        }

        private void CalcLinAvg()
        {
            int rows = (rowsFull ? AveragingCount : addIndex);
            for (int col = 0; col < SampleCount; col++)
            {
                average[col] = 0;
                for (int row = 0; row < rows; row++) average[col] += data[row][col];
                average[col] /= rows;
            }            
        }

        private void CalcPeakAvg()
        {
            int rows = (rowsFull ? AveragingCount : addIndex);
            for (int col = 0; col < SampleCount; col++ )
            {
                // double.MinValue is the most negative double, so any stored value replaces it.
                // With no rows, the column keeps that value.
                average[col] = double.MinValue;
                for (int row = 0; row < rows; row++)
                {
                    if (data[row][col] > average[col]) average[col] = data[row][col];
                }
            }
        }

        private void CalcPeakAvg(int col)
        {
            average[col] = double.MinValue;
            int rows = (rowsFull ? AveragingCount : addIndex);
            for (int row = 0; row < rows; row++)
            {
                if (data[row][col] > average[col]) average[col] = data[row][col];
            }
        }

        private void CalcExpAvg()
        {
            double value;
            double sum;
            int rows = rowsFull ? AveragingCount : addIndex;
            // Once the ring has wrapped, the oldest row sits at addIndex.
            int start = rowsFull ? addIndex : 0;
            // Weights halve going back in time: the newest row weighs 1, the previous 1/2, then
            // 1/4, and sum holds their total. For 3 rows, sum is 1.75 and the result is (oldest/4
            // + middle/2 + newest)/1.75. With no rows, sum is 1 to avoid dividing by zero, which
            // gives an average of 0.
            sum = (rows == 0) ? 1 : 0;
            for (int row = 0; row < rows; row++) sum += (1d / (1 << row));
            for (int col = 0; col < SampleCount; col++)
            {
                value = 0;
                for (int row = 0; row < rows; row++)
                {
                    value += data[(start + row) % data.Length][col] / (1 << (rows - 1 - row));
                }
                average[col] = value / sum;
            }
        }
    }
}
