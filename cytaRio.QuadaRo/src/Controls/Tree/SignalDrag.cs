/*
 * Bundles one or more CSignal values with an optional name, so a single signal or an array can
 * travel as one object.
 */
using qualelia.IoConfiguration;

namespace cytaRio.QuadaRo.Controls.Tree
{
    public class SignalDrag
    {
        public CSignal[] Signals;

        public string Name = null;

        public SignalDrag(CSignal signal, string name = null)
        {
            this.Signals = new CSignal[] { signal };
            this.Name = name;
        }

        public SignalDrag(CSignal[] signals, string name = null)
        {
            // Keeps the caller's array reference rather than a copy, so later changes to that
            // array show through Signals.
            this.Signals = signals;
            this.Name = name;
        }
    }
}
