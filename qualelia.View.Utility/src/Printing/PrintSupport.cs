using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// The colours a view prints with (instead of its screen colours).
    /// </summary>
    public class PrintColorSettings
    {
        public List<PrintColor> printColors = new List<PrintColor>();

        /// <summary>True while the values are the profile defaults, not a layout's.</summary>
        public bool defaults;

        public bool AllowTransparent;

        /// <summary>Whether the view can print with a transparent background.</summary>
        public virtual bool SupportTransparency => false;

        /// <summary>Keeps the colours as the defaults of new views.</summary>
        public virtual void SaveToRegistry() { }

        /// <summary>Copies these settings into target (each colour a copy of its own).</summary>
        protected void CloneHelp(PrintColorSettings target)
        {
            target.printColors = printColors.ConvertAll(c => new PrintColor(c.Description, c.Purpose, c.Color));
            target.defaults = defaults;
            target.AllowTransparent = AllowTransparent;
        }
    }

    /// <summary>
    /// Page of the print colours.
    /// </summary>
    public class PrintColorControl : UserControl, IViewPropertyControl
    {
        private readonly PrintColorSettings settings;
        private readonly List<ButtonColorEdit> buttons = new List<ButtonColorEdit>();
        private readonly CheckBox transparent;

        public PrintColorControl(PrintColorSettings settings)
        {
            this.settings = settings;
            int y = 8;
            foreach (var pc in settings?.printColors ?? new List<PrintColor>())
            {
                Controls.Add(new Label { Text = pc.Description, Location = new Point(8, y + 4), AutoSize = true });
                var b = new ButtonColorEdit { Location = new Point(160, y), Size = new Size(60, 23), AllowTransparant = settings.SupportTransparency };
                buttons.Add(b);
                Controls.Add(b);
                y += 28;
            }
            transparent = new CheckBox { Text = "Transparent", Location = new Point(8, y), AutoSize = true, Visible = settings?.SupportTransparency ?? false };
            Controls.Add(transparent);
        }

        public void LoadProperties()
        {
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].SelectedColor = settings.printColors[i].Color;
            transparent.Checked = settings.AllowTransparent;
        }

        public void SaveProperties()
        {
            for (int i = 0; i < buttons.Count; i++)
                settings.printColors[i].Color = buttons[i].SelectedColor;
            settings.AllowTransparent = transparent.Checked;
            // Profile values edited in the preferences are stored back as the defaults.
            if (settings.defaults)
                settings.SaveToRegistry();
        }

        public void CancelProperties() { }

        public void CloseProperties() { }
    }

    /// <summary>
    /// Tree node of the print colour page.
    /// </summary>
    public class PrintPropertiesNode : ViewPropertiesNode
    {
        public PrintPropertiesNode(PrintColorSettings settings)
            : this("Print", null, settings)
        {
        }

        public PrintPropertiesNode(string name, Image image, PrintColorSettings settings)
            : base(name, image, settings, string.Empty, false, () => new PrintColorControl(settings))
        {
        }
    }

    public static class PrintHelper
    {
        /// <summary>
        /// The colour, or its inverse when it would hardly be seen on the background.
        /// </summary>
        public static Color EnsureVisibility(Color color, Color background)
        {
            int diff = Math.Abs(color.R - background.R) + Math.Abs(color.G - background.G) + Math.Abs(color.B - background.B);
            if (diff >= 96)
                return color;
            return Color.FromArgb(color.A, 255 - color.R, 255 - color.G, 255 - color.B);
        }

        /// <summary>
        /// The colour halfway to white.
        /// </summary>
        public static Color Lighten(Color color)
        {
            return Color.FromArgb(color.A, (color.R + 255) / 2, (color.G + 255) / 2, (color.B + 255) / 2);
        }
    }

    /// <summary>
    /// Maps rectangles of a control's client area into a print rectangle, keeping the proportions.
    /// </summary>
    public class ProportionalPrintLayout
    {
        private readonly Rectangle source;
        private readonly Rectangle target;

        public ProportionalPrintLayout(Rectangle source, Rectangle target)
        {
            this.source = source;
            this.target = target;
        }

        private float ScaleX => source.Width == 0 ? 1f : target.Width / (float)source.Width;
        private float ScaleY => source.Height == 0 ? 1f : target.Height / (float)source.Height;

        public Rectangle GetRectangle(Rectangle r)
        {
            return new Rectangle(
                target.X + (int)Math.Round((r.X - source.X) * ScaleX),
                target.Y + (int)Math.Round((r.Y - source.Y) * ScaleY),
                (int)Math.Round(r.Width * ScaleX),
                (int)Math.Round(r.Height * ScaleY));
        }

        public int GetHeight(int height, bool vertical)
        {
            return (int)Math.Round(height * (vertical ? ScaleY : ScaleX));
        }
    }
}
