namespace qualelia.Client.Data
{
    /// <summary>
    /// Dxm and qualeliaHD have different timebase. This interface converts between both of them.
    /// </summary>
    public interface ITimeSynchronizer
    {
        /// <summary>
        /// Converts a TimeRange in the system timebase (dxm) to the sample timebase (qualeliaHD).
        /// </summary>
        /// <returns></returns>
        TimeRange SystemToSample(TimeRange range);

        /// <summary>
        /// Converts a timestamp in the system timebase (dxm) to the sample timebase (qualeliaHD).
        /// </summary>
        /// <param name="stamp"></param>
        /// <returns></returns>
        long SystemToSample(long stamp);

        /// <summary>
        /// Converts a TimeRange in the sample timebase (qualeliaHD) to the system timebase (dxm).
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        TimeRange SampleToSystem(TimeRange range);

        /// <summary>
        /// Converts a timestamp in the sample timebase (qualeliaHD) to the system timebase (dxm).
        /// </summary>
        /// <param name="stamp"></param>
        /// <returns></returns>
        long SampleToSystem(long stamp);
    }
}
