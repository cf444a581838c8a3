using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Mail.Forms.Components
{
    /// <summary>
    /// A rich text box that shows a grey hint (the cue) while it is empty and not focused.
    /// </summary>
    public class RichTextBoxWithCue : RichTextBox
    {
        private const int WM_PAINT = 0xF;
        private string cue;

        public string Cue
        {
            get { return cue; }
            set { cue = value; Invalidate(); }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && TextLength == 0 && !Focused && !string.IsNullOrEmpty(cue))
            {
                using (Graphics g = CreateGraphics())
                    TextRenderer.DrawText(g, cue, Font, ClientRectangle, SystemColors.GrayText,
                        TextFormatFlags.WordBreak | TextFormatFlags.Left | TextFormatFlags.Top);
            }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
    }
}
