using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A text box with an image and a drop-down button; derived controls give the drop-down content.
    /// ValueChanged tells the old and the new text when the user changed the value.
    /// </summary>
    public class CustomCombo : UserControl
    {
        public class EventArgsValueChanged : EventArgs
        {
            public EventArgsValueChanged(string oldValue, string newValue)
            {
                OldValue = oldValue;
                NewValue = newValue;
            }

            public string OldValue { get; }

            public string NewValue { get; }
        }

        protected readonly TextBox m_editbox;
        protected readonly Button m_button;
        protected Image displayImage;
        private readonly ToolStripDropDown popup = new ToolStripDropDown { Padding = Padding.Empty };

        public CustomCombo()
        {
            m_button = new Button { Dock = DockStyle.Right, Width = 18, Text = "▾", TabStop = false, FlatStyle = FlatStyle.System };
            m_editbox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            Controls.Add(m_editbox);
            Controls.Add(m_button);
            Height = m_editbox.PreferredHeight;
            m_button.Click += (s, e) => DroppedDown = !DroppedDown;
            popup.Closed += (s, e) => Invalidate();
        }

        public event EventHandler<EventArgsValueChanged> ValueChanged;

        protected void OnValueChanged(string oldValue, string newValue)
        {
            ValueChanged?.Invoke(this, new EventArgsValueChanged(oldValue, newValue));
        }

        /// <summary>The text shown.</summary>
        public string Value
        {
            get => m_editbox.Text;
            set => m_editbox.Text = value ?? "";
        }

        public override string Text
        {
            get => m_editbox.Text;
            set => m_editbox.Text = value ?? "";
        }

        public bool ReadOnly
        {
            get => m_editbox.ReadOnly;
            set => m_editbox.ReadOnly = value;
        }

        /// <summary>The control shown in the drop-down; null: no drop-down.</summary>
        protected virtual Control DropDownControl => null;

        public bool IsPopupOpen => popup.Visible;

        public bool DroppedDown
        {
            get => popup.Visible;
            set
            {
                if (!value)
                {
                    popup.Close();
                    return;
                }
                var c = DropDownControl;
                if (c == null || popup.Visible)
                    return;
                if (popup.Items.Count == 0)
                {
                    // The popup takes the control's own size: Mono draws nothing of a control whose host sets another.
                    c.Size = new Size(Math.Max(Width, 250), 300);
                    popup.Items.Add(new ToolStripControlHost(c) { Margin = Padding.Empty, Padding = Padding.Empty });
                }
                popup.Show(this, new Point(0, Height));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (displayImage != null)
                e.Graphics.DrawImage(displayImage, 0, Math.Max(0, (Height - 16) / 2), 16, 16);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // room for the image on the left
            Padding = new Padding(displayImage != null ? 18 : 0, 0, 0, 0);
            base.OnLayout(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                popup.Dispose();
            base.Dispose(disposing);
        }
    }
}
