namespace qualelia.View.GraphMan
{
    /// <summary>
    /// A boxed pixel parser pixel-by-pixel determines what data-point needs to be drawn and passes it to the painter device
    /// </summary>
    public interface IPixelParser
    {
        /// <summary>reset the pixelparser to start a new pixel</summary>
        void Reset();
        /// <summary>Add a point to the pixel (values are x in pixels and y in something that can relatively compared to lowY and highY)</summary>
        void Add(float x, float y);
        /// <summary>Check weather there are any data-points in this pixel</summary>
        /// <returns>True if there are data-points in this pixel</returns>
        bool HasData();
        /// <summary>Tells the pixelparser that the channelref has been exhausted and the current pixel is the last pixel (this will draw stair-steps)</summary>
        void FlushToLine();
    }
}
