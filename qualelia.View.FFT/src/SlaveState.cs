/*
 * Plain records of a slave manager's active and collapsed state, with graph and table visibility
 * added in the derived type.
 */
#region Using Directives


#endregion

namespace qualelia.View.FFT
{
    public class SlaveStateBase
    {
        public SlaveManagerBase SlaveManager;
        public bool Active;
        public bool Collapsed;
    }

    public class SlaveState : SlaveStateBase
    {
        public bool GraphVisible;
        public bool TableVisible;
    }
}
