using System;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// The picture shown at the mouse while dragging: a small window without border, following the cursor.
    /// </summary>
    public class DragImage : IDisposable
    {
        private readonly Form window;
        private readonly Timer follow;
        private Point hotspot;
        private static DragImage current;

        public DragImage(Bitmap image, Color transparentColor, Point hotspot)
        {
            this.hotspot = hotspot;
            current = this;
            window = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                TopMost = true,
                Opacity = 0.7,
                BackColor = transparentColor == Color.Transparent ? Color.Magenta : transparentColor,
                TransparencyKey = transparentColor == Color.Transparent ? Color.Magenta : transparentColor
            };
            SetNewImage(image);
            follow = new Timer { Interval = 30 };
            follow.Tick += (s, e) => Move();
            follow.Start();
            Move();
            window.Show();
        }

        public Bitmap CurrentImage { get; private set; }

        public void SetNewImage(Bitmap image)
        {
            CurrentImage = image;
            window.BackgroundImage = image;
            if (image != null)
                window.Size = image.Size;
        }

        public void SetNewImage(Bitmap image, int hotspotX, int hotspotY)
        {
            hotspot = new Point(hotspotX, hotspotY);
            SetNewImage(image);
        }

        /// <summary>Shows or hides the drag image in use, if any.</summary>
        public static void ShowImage(bool show)
        {
            if (current != null)
                current.window.Visible = show;
        }

        /// <summary>
        /// The hotspot is the pointer's place in the image. The window is kept off the pointer itself:
        /// a window under it would take the drop.
        /// </summary>
        private void Move()
        {
            var p = Cursor.Position;
            var at = new Point(p.X - hotspot.X, p.Y - hotspot.Y);
            window.Location = new Rectangle(at, window.Size).Contains(p) ? new Point(p.X + 3, p.Y + 3) : at;
        }

        public void Dispose()
        {
            if (current == this)
                current = null;
            follow.Dispose();
            window.Dispose();
        }
    }

    /// <summary>
    /// The cursors of the views.
    /// </summary>
    public static class QualeliaCursors
    {
        public static Cursor BlackCross { get; } = Cursors.Cross;
        public static Cursor DragAnalog { get; } = new Cursor(new System.IO.MemoryStream(Properties.Resources.drag_mx1_cursor_32));
        public static Cursor DragDigital { get; } = new Cursor(new System.IO.MemoryStream(Properties.Resources.drag_mx2_cursor_32));
        public static Cursor DragCopy { get; } = new Cursor(new System.IO.MemoryStream(Properties.Resources.drag_copy_cursor_32));
        public static Cursor DragAxisHorz { get; } = Cursors.SizeWE;
        public static Cursor DragAxisVert { get; } = Cursors.SizeNS;
        public static Cursor Axis { get; } = Cursors.Hand;
        public static Cursor AngleCursor { get; } = Cursors.SizeAll;
    }

    public static class DragDropHelper
    {
        /// <summary>
        /// DoDragDrop that reports an exception of a drop target instead of losing it.
        /// </summary>
        public static DragDropEffects DoDragDropWithExceptions(Control source, object data, DragDropEffects allowed)
        {
            try
            {
                return source.DoDragDrop(data, allowed);
            }
            catch (Exception ex)
            {
                MessageBox.Show(source.FindForm(), ex.Message, source.FindForm()?.Text ?? "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return DragDropEffects.None;
            }
        }
    }
}
