using System.Windows.Forms;

using qualelia.HD.Client.Interfaces;

namespace qualelia.HD.Client.Forms.HdSignalTree
{
    /// <summary>
    /// HD signal tree as a WinForms control.
    /// </summary>
    public interface IHdSignalTreeWF : IHdSignalTree
    {
        Control Control { get; }
    }
}
