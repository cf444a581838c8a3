/*
 * Averages a channel's stored data over a time window by sampling it at ten evenly spaced points.
 */
using qualelia.Client.Data;

namespace qualelia.View.FFT
{
    public class OfflineDataRetriever : IDataRetriever
    {
        readonly IChannelInfo info;
        const int NrSamples = 10;

        public OfflineDataRetriever (IChannelInfo i)
        {
            info = i;
        }

        public double GetAverage (long low, long high, out bool ok)
        {
            // Fails with ok set to false and a result of 0 when there is no data or the window
            // reaches outside the available range; high must lie strictly below its end.
            if (info.Data == null || low < info.Data.AvailableTimeRange.Begin || high >= info.Data.AvailableTimeRange.End)
            {
                ok = false;
                return 0;
            }

            double av = 0;

            // Integer step, so for low 0 and high 95 the step is 9 and samples are taken at 0, 9,
            // ..., 81, never at high itself.
            long nr = (high - low) / NrSamples;
            for (int i = 0; i < NrSamples; i++)
            {
                av += info.Data.GetDouble (low + nr * i);
            }

            ok = true;
            return av / NrSamples;
        }
    }
}
