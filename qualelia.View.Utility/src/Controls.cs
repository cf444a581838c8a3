using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A button that repeats its Click while it is held down.
    /// </summary>
    public class RepeatButton : Button
    {
        private readonly Timer timer = new Timer();
        private bool first;

        public RepeatButton()
        {
            RepeatInterval = 100;
            timer.Tick += (s, e) =>
            {
                if (first)
                {
                    first = false;
                    timer.Interval = RepeatInterval;
                }
                OnClick(EventArgs.Empty);
            };
        }

        public int RepeatInterval { get; set; }

        public string ToolTip { get; set; }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            if (mevent.Button != MouseButtons.Left)
                return;
            first = true;
            timer.Interval = Math.Max(1, RepeatInterval * 4);
            timer.Start();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            timer.Stop();
            base.OnMouseUp(mevent);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Repeats a step handler while a key is held: after a pause the steps come faster and grow.
    /// In SimpleOperation (mouse wheel) each Increase calls the handler once with a growing step.
    /// </summary>
    public class AdvancedRatchetStep : IDisposable
    {
        public readonly Timer timer = new Timer();
        private Action<int> handler;
        private int staticStep;
        private int count;
        private int stepsToNormal = int.MaxValue;

        public AdvancedRatchetStep()
        {
            timer.Interval = 300;
            timer.Tick += (s, e) => Step();
        }

        public int Mode { get; set; }

        public bool SimpleOperation { get; set; }

        /// <summary>The largest step the growth reaches.</summary>
        public int MaxStep { get; set; } = int.MaxValue;

        private int StepSize => staticStep > 0 && count < stepsToNormal ? staticStep : Math.Min(MaxStep, 1 + count / 5);

        private void Step()
        {
            count++;
            timer.Interval = count < 3 ? 300 : 50;
            handler?.Invoke(StepSize);
        }

        public void ResetAndAddHandler(Action<int> handler, int staticStep = 0)
        {
            Reset();
            this.handler = handler;
            this.staticStep = staticStep;
            stepsToNormal = int.MaxValue;
            if (!SimpleOperation)
            {
                handler?.Invoke(StepSize);
                timer.Start();
            }
        }

        public void ChangeHandlerWithoutReset(Action<int> handler)
        {
            this.handler = handler;
        }

        /// <summary>
        /// Uses a fixed step for the next numberOfSteps steps; then the growth starts again.
        /// </summary>
        public void ChangeStaticStepSize(int step, int numberOfSteps)
        {
            staticStep = step;
            stepsToNormal = count + numberOfSteps;
        }

        public void Increase()
        {
            count++;
            handler?.Invoke(StepSize);
        }

        public void Reset()
        {
            timer.Stop();
            count = 0;
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// Marks the table controls shown under a view.
    /// </summary>
    public interface ITableControl
    {
    }

    /// <summary>
    /// Icon sizes of the toolbars and trees.
    /// </summary>
    public static class Consts
    {
        public const int Icon16 = 16;
        public const int Icon24 = 24;
    }

    public static class StringFormatHelper
    {
        /// <summary>
        /// The string format that places text at the given corner or edge.
        /// </summary>
        public static StringFormat ContentAlignToStringFormat(this ContentAlignment alignment, bool noWrap)
        {
            var f = new StringFormat();
            if (noWrap)
                f.FormatFlags |= StringFormatFlags.NoWrap;
            string name = alignment.ToString();
            f.LineAlignment = name.StartsWith("Top") ? StringAlignment.Near : name.StartsWith("Bottom") ? StringAlignment.Far : StringAlignment.Center;
            f.Alignment = name.EndsWith("Left") ? StringAlignment.Near : name.EndsWith("Right") ? StringAlignment.Far : StringAlignment.Center;
            return f;
        }
    }

    public static class GraphicsExtension
    {
        public enum PenStyleType
        {
            PS_SOLID = 0,
            PS_DASH = 1,
            PS_DOT = 2,
            PS_DASHDOT = 3,
            PS_DASHDOTDOT = 4,
            PS_NULL = 5
        }
    }

    /// <summary>
    /// Formats numbers with a fixed count of digits before and after the point.
    /// </summary>
    public class NumberFormatter
    {
        public int NrBeforePoint;
        public int NrAfterPoint = 2;
        /// <summary>Put before positive numbers (e.g. "+" or a blank that lines them up with negative ones).</summary>
        public string PositiveSign = "";

        public NumberFormatter()
        {
        }

        public NumberFormatter(NumberFormatter other)
        {
            if (other == null)
                return;
            NrBeforePoint = other.NrBeforePoint;
            NrAfterPoint = other.NrAfterPoint;
            PositiveSign = other.PositiveSign;
        }

        public string Format(double value)
        {
            string text = value.ToString(new string('0', Math.Max(1, NrBeforePoint)) + (NrAfterPoint > 0 ? "." + new string('0', NrAfterPoint) : ""), CultureInfo.CurrentCulture);
            return value > 0 ? PositiveSign + text : text;
        }
    }

    /// <summary>
    /// Edits a NumberFormatter.
    /// </summary>
    public class NumberFormatterControl : UserControl
    {
        private readonly NumericUpDown before = new NumericUpDown { Maximum = 15, Width = 50 };
        private readonly NumericUpDown after = new NumericUpDown { Maximum = 15, Width = 50, Left = 60 };
        private readonly CheckBox sign = new CheckBox { Text = "+", Left = 120, AutoSize = true };

        public NumberFormatterControl()
        {
            Height = 24;
            Controls.AddRange(new Control[] { before, after, sign });
        }

        public NumberFormatter Formatter
        {
            get => new NumberFormatter { NrBeforePoint = (int)before.Value, NrAfterPoint = (int)after.Value, PositiveSign = sign.Checked ? "+" : "" };
            set
            {
                var f = value ?? new NumberFormatter();
                before.Value = f.NrBeforePoint;
                after.Value = f.NrAfterPoint;
                sign.Checked = f.PositiveSign == "+";
            }
        }
    }

    /// <summary>
    /// A growable list of points.
    /// </summary>
    public class PointFList : List<PointF>
    {
        public PointFList()
        {
        }

        public PointFList(int capacity)
            : base(capacity)
        {
        }

        public int Length => Count;

        public void Add(params PointF[] points)
        {
            AddRange(points);
        }

        public void AddLast(PointF p) => Add(p);
    }

    public class ImageComboItem
    {
        public ImageComboItem(string text, int imageIndex)
        {
            Text = text;
            ImageIndex = imageIndex;
        }

        public ImageComboItem(string text, int imageIndex, object tag)
            : this(text, imageIndex)
        {
            Tag = tag;
        }

        public string Text { get; set; }
        public int ImageIndex { get; set; }
        public object Tag { get; set; }

        public override string ToString() => Text;
    }

    /// <summary>
    /// A combo box whose items show an image of ImageList before their text.
    /// </summary>
    public class ImageCombo : ComboBox
    {
        public ImageCombo()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public ImageList ImageList { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                var item = Items[e.Index];
                int x = e.Bounds.Left;
                if (item is ImageComboItem ici && ImageList != null && ici.ImageIndex >= 0 && ici.ImageIndex < ImageList.Images.Count)
                {
                    ImageList.Draw(e.Graphics, x, e.Bounds.Top, ici.ImageIndex);
                    x += ImageList.ImageSize.Width + 2;
                }
                TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, new Point(x, e.Bounds.Top), e.ForeColor);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    /// <summary>
    /// Edits a colour blend; shows it as a gradient bar.
    /// </summary>
    public class GradientEditControl : Control
    {
        private ColorBlend blend = new ColorBlend { Colors = new[] { Color.White, Color.Black }, Positions = new[] { 0f, 1f } };

        public GradientEditControl()
        {
            DoubleBuffered = true;
            Height = 24;
        }

        public ColorBlend Blend
        {
            get => blend;
            set { blend = value; Invalidate(); }
        }

        public event EventHandler ValueChanged;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Width <= 0 || Height <= 0 || blend?.Colors == null || blend.Colors.Length < 2)
                return;
            using (var b = new LinearGradientBrush(ClientRectangle, Color.White, Color.Black, LinearGradientMode.Horizontal) { InterpolationColors = blend })
                e.Graphics.FillRectangle(b, ClientRectangle);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int i = e.X < Width / 2 ? 0 : blend.Colors.Length - 1;
            using (var dlg = new ColorDialog { Color = blend.Colors[i] })
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    blend.Colors[i] = dlg.Color;
                    Invalidate();
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
        }
    }

    /// <summary>
    /// A date and time picker that steps the field under the caret with the mouse wheel.
    /// </summary>
    public class RippleDateTimePicker : DateTimePicker
    {
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            SendKeys.Send(e.Delta > 0 ? "{UP}" : "{DOWN}");
        }
    }

    /// <summary>
    /// A label that keeps its colour when disabled.
    /// </summary>
    public class LabelWithoutDisabledLook : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }

    /// <summary>
    /// A split button whose drop-down items can be ticked.
    /// </summary>
    public class CheckedToolStripSplitButton : ToolStripSplitButton
    {
        public CheckedToolStripSplitButton()
        {
        }

        public CheckedToolStripSplitButton(string text, Image image, EventHandler onButtonClick)
            : base(text, image, onButtonClick)
        {
        }

        public bool Checked { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Checked)
                e.Graphics.DrawRectangle(SystemPens.Highlight, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>
    /// Tool strip renderer without the rounded border of the system renderer.
    /// </summary>
    public class SpecialToolStripRenderer : ToolStripSystemRenderer
    {
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }

    /// <summary>
    /// A password field in the place of a placeholder.
    /// </summary>
    public class PasswordEdit
    {
        private PasswordEdit(TextBox box)
        {
            MainControl = box;
        }

        public TextBox MainControl { get; }

        public string Password
        {
            get => MainControl.Text;
            set => MainControl.Text = value;
        }

        public static PasswordEdit ReplaceControl(Control placeholder)
        {
            return new PasswordEdit(ReplaceUtil.ReplaceControl(placeholder, new TextBox { UseSystemPasswordChar = true }));
        }
    }

    public static class ImageHelper
    {
        public static Bitmap ScaleImage(Image image, Size size)
        {
            var bmp = new Bitmap(size.Width, size.Height);
            using (var g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, size.Width, size.Height);
            }
            return bmp;
        }

        public static Bitmap ScaleImage(Image image, int size)
        {
            var bmp = new Bitmap(size, size);
            using (var g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, size, size);
            }
            return bmp;
        }

        /// <summary>
        /// Gives every partly transparent pixel the alpha value given.
        /// </summary>
        public static Bitmap FillSemitransparentPixel(Bitmap image, int alpha)
        {
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    var c = image.GetPixel(x, y);
                    if (c.A > 0 && c.A < 255)
                        image.SetPixel(x, y, Color.FromArgb(alpha, c));
                }
            return image;
        }
    }

    /// <summary>
    /// Plain arrow images of the toolbars.
    /// </summary>
    public static class StandardImages
    {
        public static Bitmap ArrowUp(int size) => Arrow(size, 0);
        public static Bitmap ArrowRight(int size) => Arrow(size, 90);
        public static Bitmap ArrowDown(int size) => Arrow(size, 180);
        public static Bitmap ArrowLeft(int size) => Arrow(size, 270);

        public static Bitmap PDASignalTree(int size) => new Bitmap(size, size);

        private static Bitmap Arrow(int size, float angle)
        {
            var bmp = new Bitmap(size, size);
            using (var g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.TranslateTransform(size / 2f, size / 2f);
                g.RotateTransform(angle);
                float h = size * 0.35f;
                g.FillPolygon(Brushes.DimGray, new[] { new PointF(0, -h), new PointF(h, h / 2), new PointF(-h, h / 2) });
            }
            return bmp;
        }
    }
}
