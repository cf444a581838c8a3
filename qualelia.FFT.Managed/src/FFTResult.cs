/*
 * Carries one averaged spectrum together with its per-block time statistics, the counters from the
 * conversion data, the block offset, and the first and last sample stamps. The largest spectrum
 * value is found once, at construction.
 */
namespace qualelia.FFT.Managed
{
    public class FFTResult
    {
        private double[] fftData;
        private TimeInformation[] timeInformations;
        private double max;
        private int lostCount, clearCount;
        private int resSkipped;
        private int beginindex;
        private long lowTimeStamp, highTimeStamp;
        /// <summary>
        /// False only for results built with the two-argument constructor, whose stamps are zero.
        /// </summary>
        private bool validTimeTimeStamps;

        public int Beginindex => beginindex;

        private FFTResult()
        {
        }

        public FFTResult(double[] fftData, TimeInformation[] timeInformations, int lostCount, int clearCount,
            int resSkipped, int beginindex, long lowTimeStamp, long highTimeStamp) : this()
        {
            this.fftData = fftData;
            this.timeInformations = timeInformations;
            this.lostCount = lostCount;
            this.clearCount = clearCount;
            this.resSkipped = resSkipped;
            this.beginindex = beginindex;
            this.lowTimeStamp = lowTimeStamp;
            this.highTimeStamp = highTimeStamp;
            this.validTimeTimeStamps = true;
            InitMax();
        }

        /// <summary>
        /// Chains to the full constructor with zeros, then marks the stamps invalid after that
        /// constructor has set them valid.
        /// </summary>
        public FFTResult(double[] fftData, TimeInformation[] timeInformation) : this(fftData, timeInformation,0,0,0,0,0,0)
        {
            validTimeTimeStamps = false;
        }

        /// <summary>
        /// Counters and begin index are zero, but the given stamps stay valid.
        /// </summary>
        public FFTResult(double[] fftData, TimeInformation[] timeInformation, long lowTimeStamp, long highTimeStamp) :
            this(fftData, timeInformation, 0, 0, 0 , 0, lowTimeStamp, highTimeStamp)
        {
        }

        public bool TimeStampsValid => validTimeTimeStamps;
        public long LowTimeStamp => lowTimeStamp;
        public long HighTimeStamp => highTimeStamp;

        /// <summary>
        /// Max is double.MaxValue when no data is given; otherwise it is the largest bin, so {1, 4,
        /// 2} gives 4.
        /// </summary>
        private void InitMax()
        {
            if (fftData == null)
            {
                max = double.MaxValue;
                return;
            }

            max = fftData[0];
            for (int i= 1; i< fftData.Length;i++)
            {
                if (max < fftData[i]) max = fftData[i];
            }
        }

        public double[] Data => fftData;
        public double Max => max;
        public int LostCount => lostCount;
        public int ClearCount => clearCount;
        public int ResSkipped => resSkipped;

        /// <summary>
        /// The only member that can be replaced after construction.
        /// </summary>
        public TimeInformation[] TimeInformations
        {
            get { return timeInformations; }
            set { timeInformations = value; }
        }
    }
}
