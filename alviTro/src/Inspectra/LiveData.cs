/*
 * LiveData holds sample values and their x positions in two parallel lists. LiveDataIterator walks
 * these lists to find the last sample whose x is not beyond a requested x. Goto moves that
 * position, and CurrentValue and CurrentX read it.
 */
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    public class LiveData
    {
        public List<double> Values = new List<double>();
        public List<long> XValues = new List<long>();
    }

    public class LiveDataIterator
    {
        private LiveData liveData;

        private long currentX;
        private int currentIndex;

        public LiveDataIterator(LiveData d)
        {
            liveData = d;
            currentIndex = -1;
            currentX = -1;
        }

        public void Goto(long x)
        {
            if (currentX == x)
                return;

            int startIndex;
            // Moving forward resumes after the current index, while moving backward or starting
            // fresh rescans from index 0.
            if (x > currentX && currentIndex >= 0)
            {
                startIndex = currentIndex + 1;
            }
            else
            {
                startIndex = 0;
                currentIndex = -1;
            }

            for (int i = startIndex; i < liveData.Values.Count; i++)
            {
                double valX = liveData.XValues[i];
                // Relies on ascending XValues: with XValues 10, 20, 30 and x = 25, the scan stops
                // at 30 and leaves the index at 1.
                if (x < valX)
                    break;

                currentIndex = i;
            }

            currentX = x;
        }

        public double CurrentValue
        {
            get
            {
                if (currentIndex >= 0 && currentIndex < liveData.Values.Count)
                    return liveData.Values[currentIndex];

                // Returns 0 when no sample lies at or before the requested x.
                return 0;
            }
        }

        public long CurrentX
        {
            get { return currentX; }
        }
    }
}
