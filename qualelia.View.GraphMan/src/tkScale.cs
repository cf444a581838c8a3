namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Base type for x-scales, y-scales and multi y-scales
    /// </summary>
    public interface IXScale
    {
        /// <summary>
        /// Scaling of x is from 0 to LastPosition
        /// </summary>
        long LastPosition { get; }
    }

    /// <summary>
    /// Different types of scale, possible values are
    /// ScaleModeEnum.Manual, ScaleModeEnum.Auto, ScaleModeEnum.DynamicAuto, ScaleModeEnum.DynamicAutoIncrOnly, ScaleModeEnum.VisualRange
    /// </summary>
    public enum ScaleModeEnum
    {
        /// <summary>manual</summary>
        Manual,
        /// <summary>auto</summary>
        Auto,
        /// <summary>dynamic auto</summary>
        DynamicAuto,
        /// <summary>dynamic autoincrement</summary>
        DynamicAutoIncrOnly,
        /// <summary>visual range</summary>
        VisualRange // only for HD!
    };
}
