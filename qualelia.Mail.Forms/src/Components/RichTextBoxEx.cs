using System.Drawing;
using System.Windows.Forms;
using qualelia.Logging;

namespace qualelia.Mail.Forms.Components
{
    /// <summary>
    /// A status box: each message is a line, errors in red; an overwriting message replaces the last line.
    /// </summary>
    public class RichTextBoxEx : RichTextBox
    {
        private int lastLineStart;

        public void AddMessage(Level level, string message, bool overwrite)
        {
            if (overwrite && lastLineStart <= TextLength)
            {
                Select(lastLineStart, TextLength - lastLineStart);
                SelectedText = "";
            }
            lastLineStart = TextLength;
            Select(TextLength, 0);
            SelectionColor = level >= Level.Exception ? Color.Red : ForeColor;
            AppendText((lastLineStart > 0 ? "\n" : "") + message);
            ScrollToCaret();
        }

        public new void Clear()
        {
            base.Clear();
            lastLineStart = 0;
        }
    }
}
