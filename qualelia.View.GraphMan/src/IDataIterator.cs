/*
 * Declares internal cursors over x/y samples. Each derived interface adds one per-sample field to
 * the positioning and IsEob members: a colour, then text or a width.
 */
namespace qualelia.View.GraphMan
{
    internal interface IXYDataIterator
    {
        void GotoX(double x);
        void Next();
        void Prev();
        bool IsEob();
        double CurrentX { get;}
        double CurrentY { get;}
    }

    internal interface IXYColorDataIterator : IXYDataIterator
    {
        int CurrentColor { get; }
    }

    internal interface IXTextDataIterator : IXYColorDataIterator 
    {
        string CurrentText { get; }
    }

    internal interface IXYStyledDataIterator : IXYColorDataIterator 
    {
        int CurrentWidth { get; }
    }
}
