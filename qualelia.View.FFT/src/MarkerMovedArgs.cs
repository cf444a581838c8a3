/*
 * Event arguments for a moved marker: record number, frequency in hertz, and an order flag with
 * its value.
 */
using System;

namespace qualelia.View.FFT
{
    public class MarkerMovedArgs : EventArgs
    {        
        public MarkerMovedArgs()
        {
        }
        
        public int RecordNumber;
        public double ValueHz;
        public bool Order;
        public double ValueOrder;
    }
}
