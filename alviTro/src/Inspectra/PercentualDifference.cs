using System.Runtime.ConstrainedExecution;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Computes how much a value exceeds lower/upper thresholds in percent.
    /// </summary>
    public static class PercentualDifference
    {
        /// <summary>
        /// Computes the factor (value - limit) / limit * 100
        /// </summary>
        public static double GetPercentualDifference(double v, double l)
        {
            double res;
            if (l == 0)
                res = 0;
            else
                res = (v - l) / l * 100;
            return res;
        }

        /// <summary>
        /// For ALERT or ALARM (variant 1)
        /// </summary>
        public static double GetPercentualDifferenceAlertAlarm(double value, double limit)
        {
            double d = GetPercentualDifference(value, limit);
            if (d > 0)
            {
                return d;
            }
            return 0;
        }

        /// <summary>
        /// For LOWER_UPPER (variant 2)
        /// </summary>
        public static double GetBiggestPercentualDifferenceLowerUpper(double value, double limit1, double limit2)
        {
            // attention: for the lower limit, the difference is negative

            double p1 = GetPercentualDifference(value, limit1);
            // Only falling below limit1 is kept, as a value of 0 or less, and only rising above
            // limit2 is kept, as a value of 0 or more. The larger magnitude wins, and a tie
            // returns p2.
            if (p1 > 0)
                p1 = 0;
            double p2 = GetPercentualDifference(value, limit2);
            if (p2 < 0)
                p2 = 0;
            if (-p1 > p2)
                return p1;
            return p2;
        }
    }

    /// <summary>
    /// Computes how much a value exceeds lower/upper thresholds.
    /// </summary>
    public static class AbsoluteDifference
    {
        /// <summary>
        /// For ALERT or ALARM (variant 1)
        /// </summary>
        public static double GetAbsoluteDifferenceAlertAlarm(double value, double limit)
        {
            double d = value - limit;
            if (d > 0)
            {
                return d;
            }
            return 0;
        }

        /// <summary>
        /// For LOWER_UPPER (variant 2)
        /// </summary>
        public static double GetBiggestAbsoluteDifferenceLowerUpper(double value, double limit1, double limit2)
        {
            // attention: for the lower limit, the difference is negative

            double p1 = value - limit1;
            // For example, limits 10 and 20 with value 5 give -5, with value 25 give 5, and with a
            // value between them give 0.
            if (p1 > 0)
                p1 = 0;
            double p2 = value - limit2;
            if (p2 < 0)
                p2 = 0;
            if (-p1 > p2)
                return p1;
            return p2;
        }
    }
}
