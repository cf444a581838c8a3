namespace qualelia.View.FFT
{
    /// <summary>
    /// The z-level of an overlay window (qualelia.Utility's CreateOverlayWindow): a higher level lies on top; the
    /// zoom rubber band uses 2.
    /// </summary>
    public enum OverlayPriority
    {
        Low = 0,
        Medium = 1,
        High = 3
    }

    /// <summary>
    /// Reasons to pause the updates of a slave (bit values, several can hold at once): 1 while the
    /// zoom rubber band is shown, 8 while the slaves are scrolled.
    /// </summary>
    public enum PauseReason
    {
        ZOOM = 1,
        BAND = 2,
        SCROLL = 8
    }

    /// <summary>
    /// Checks before an offline drop that the signals fit into the memory allowed per signal.
    /// </summary>
    public static class DropMemoryTesterAnalyzer
    {
        /// <summary>
        /// True when count signals of megabytesPerSignal each still fit beside the memory in use:
        /// 1.5 GB for a 32-bit process, 64 GB for a 64-bit one.
        /// </summary>
        public static bool TestDrop(int megabytesPerSignal, int count)
        {
            long needed = (long)megabytesPerSignal * count * 1024 * 1024;
            long limit = System.Environment.Is64BitProcess ? 64L << 30 : 3L << 29;
            return System.GC.GetTotalMemory(false) + needed <= limit;
        }
    }
}
