using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A button that shows a colour and lets the user pick another one.
    /// </summary>
    public class ButtonColorEdit : Button
    {
        private Color selectedColor = Color.Black;
        private bool differentColors;

        public ButtonColorEdit()
        {
            Text = "";
        }

        /// <summary>Dialog to use; null means a new standard colour dialog.</summary>
        public ColorDialog ColorDialog { get; set; }

        /// <summary>Offers "transparent" in addition to the colours.</summary>
        public bool AllowTransparant { get; set; }

        /// <summary>
        /// Set when the edited items have different colours; the button then shows no colour until one is picked.
        /// </summary>
        public bool DifferentColors
        {
            get => differentColors;
            set { differentColors = value; Invalidate(); }
        }

        public Color SelectedColor
        {
            get => selectedColor;
            set
            {
                if (selectedColor == value && !differentColors)
                    return;
                selectedColor = value;
                differentColors = false;
                Invalidate();
                ColorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ColorChanged;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (AllowTransparant && ModifierKeys == Keys.Control)
            {
                SelectedColor = Color.Transparent;
                return;
            }
            var dlg = ColorDialog ?? new ColorDialog { FullOpen = true };
            dlg.Color = selectedColor;
            try
            {
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                    SelectedColor = dlg.Color;
            }
            finally
            {
                if (ColorDialog == null)
                    dlg.Dispose();
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            var r = ClientRectangle;
            r.Inflate(-5, -5);
            if (r.Width <= 0 || r.Height <= 0)
                return;
            if (differentColors)
            {
                TextRenderer.DrawText(pevent.Graphics, "?", Font, r, ForeColor);
                return;
            }
            if (selectedColor.A < 255)
                pevent.Graphics.DrawLine(Pens.Red, r.Left, r.Bottom, r.Right, r.Top);
            using (var b = new SolidBrush(selectedColor))
                pevent.Graphics.FillRectangle(b, r);
            pevent.Graphics.DrawRectangle(Pens.Black, r);
        }
    }
}
