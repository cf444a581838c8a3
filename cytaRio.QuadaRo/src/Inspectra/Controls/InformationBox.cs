using System.Drawing;
using System.Windows.Forms;
using cytaRio.QuadaRo;

namespace cytaRio.Shared.Inspectra.Gui
{
    /// <summary>A system icon (error, warning, ...) in place of a designer placeholder control.</summary>
    public class InformationBox : Label
    {
        private SystemIconType icon = SystemIconType.Information;
        private int imageSize = 16;

        /// <summary>Puts a new box where the placeholder was (same parent, bounds, index) and removes the placeholder.</summary>
        public static InformationBox ReplaceWithInformationBox(Control placeholder)
        {
            var box = new InformationBox { Bounds = placeholder.Bounds, Anchor = placeholder.Anchor, Dock = placeholder.Dock, Text = placeholder.Text };
            Control parent = placeholder.Parent;
            if (parent != null)
            {
                int index = parent.Controls.GetChildIndex(placeholder);
                parent.Controls.Remove(placeholder);
                parent.Controls.Add(box);
                parent.Controls.SetChildIndex(box, index);
            }
            return box;
        }

        public SystemIconType Icon
        {
            get => icon;
            set { icon = value; UpdateImage(); }
        }

        public int ImageSize
        {
            get => imageSize;
            set { imageSize = value; UpdateImage(); }
        }

        public ContentAlignment Alignment
        {
            get => ImageAlign;
            set => ImageAlign = value;
        }

        private void UpdateImage()
        {
            Icon ico = icon == SystemIconType.Error ? SystemIcons.Error
                : icon == SystemIconType.Warning ? SystemIcons.Warning
                : icon == SystemIconType.Question ? SystemIcons.Question : SystemIcons.Information;
            Image = new Bitmap(ico.ToBitmap(), imageSize, imageSize);
        }
    }
}
