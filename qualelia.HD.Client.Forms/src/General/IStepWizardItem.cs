using System;
using System.Windows.Forms;

namespace qualelia.HD.Client.Forms.General
{
    /// <summary>
    /// A page of a step wizard: the wizard shows Ctrl under Caption, raises BeforeNext and asks
    /// TryNext before it goes on, and calls OnClosed when it closes.
    /// </summary>
    public interface IStepWizardItem
    {
        event Action BeforeNext;

        Control Ctrl { get; }

        string Caption { get; }

        bool AllowNext { get; }

        bool TryNext();

        void OnClosed();
    }
}
