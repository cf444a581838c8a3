/*
 * Declares internal painting contracts: a painter that is told when each channel begins and ends,
 * and x and y scalers that map data values to float pixels, the x scaler also holding segment
 * pixel bounds and a start shift.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using qualelia.Client;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    internal interface IChannelPainter : IPainter
    {
        // Called before a new channel is begun.
        void BeginChannel(ChannelRef channel, float digYvalLow, float digYvalHigh, float textPos, qualelia.View.GraphMan.IGraphPainterIterator iterator);
        // Called after extra data has been painted.
        void EndChannel(ChannelRef channel);
    }

    internal interface IChannelPainterXScaler
    {
        float ToPixel(double x);
        double StartShift { get; }
        int PixelRange { get; set; }
        int BeginSegmentPixel { get; set; }
        int EndSegmentPixel { get; set; }
    }

    internal interface IChannelPainterYScaler
    {
        float ToPixel(double y);
    }
}
