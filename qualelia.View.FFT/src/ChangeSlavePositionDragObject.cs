/*
 * Carries the state of a drag that moves a slave: the view control, the slave, and its old and
 * current positions, which both start at -1.
 */
namespace qualelia.View.FFT
{
    public class ChangeSlavePositionDragObject
    {
        public System.Windows.Forms.Control FFTView;
        public SlaveManagerBase SourceSlave;
        public int OldPostion;
        public int CurrentPostion;

        public ChangeSlavePositionDragObject()
        {
            OldPostion = -1;
            CurrentPostion = -1;
        }
    }
}
