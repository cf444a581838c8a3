/*
 * Draws a usage bar with a tick ruler along the top, an area filled in proportion to Position over
 * Max, and the current value in bold in a strip to the right. In unlimited mode UpdateMax picks
 * the scale by doubling or halving from a 2048 floor, and the end label is an infinity sign.
 * CreateBrush computes barRect and the green-yellow-red gradient. It reruns on resize, on Max
 * changes and when the value crosses Max, and OnPaint draws the ruler and fill inside barRect.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Common.Controls
{
    public class LicenseProgressBar : System.Windows.Forms.Control
    {
        protected int max;
        protected int val;
        protected bool unlimited;
        /// <summary>
        /// Stays null until the control has a size and a non-empty bar area; the area fill in
        /// OnPaint checks for this.
        /// </summary>
        protected LinearGradientBrush gradBrush;
        /// <summary>
        /// Left part of the client area: full width minus the value-label strip, and half the
        /// height. Only CreateBrush sets it.
        /// </summary>
        protected System.Drawing.Rectangle barRect;
        protected Font boldFont;
        protected Font infinityFont;

        /// <summary>
        /// Records that the last brush was sized for a value above Max, so UpdateMax rebuilds it
        /// once more after the value drops back.
        /// </summary>
        private bool bAboveMax = false;

        public LicenseProgressBar()
        {
            // Double-buffered user painting done entirely in WM_PAINT avoids flicker, and
            // ResizeRedraw repaints the whole control on every resize.
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);

            max = 128;
            val = 0;
            unlimited = false;
            boldFont = new Font(Font.FontFamily, 12, FontStyle.Bold);
            infinityFont = new Font("Times New Roman", 11, FontStyle.Regular);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (gradBrush != null)
                {
                    gradBrush.Dispose();
                }
                boldFont.Dispose();
                infinityFont.Dispose();
            }
            base.Dispose(disposing);
        }

        public int Max
        {
            get { return max; }
            set
            {
                // The brush is rebuilt because the width kept for the right-hand label depends on
                // the largest value shown.
                if (max != value)
                {
                    max = value;
                    CreateBrush();
                    Invalidate();
                }
            }
        }

        public bool Unlimited
        {
            get { return unlimited; }
            set
            {
                if (unlimited != value)
                {
                    unlimited = value;
                    UpdateMax();
                    Invalidate();
                }
            }
        }

        public int Position
        {
            get { return val; }
            set
            {
                if (val != value)
                {
                    val = value;
                    UpdateMax();
                    Invalidate();
                }
            }
        }

        private void UpdateMax()
        {
            if (unlimited)
            {
                // Example: Max 128 with value 5000 rises to 2048, then doubles to 4096 and 8192.
                // If the value later falls to 1000, halving gives 4096 and then 2048, where the
                // floor stops it. Away from the floor, this keeps the value between a quarter of
                // Max and Max.
                int oldMax = max;
                if (max < 2048) max = 2048;   //at least 2048
                while (val >= max)
                {
                    max *= 2;
                }
                while (val < (.25 * max) && max > 2048) //2048 min
                {
                    max /= 2;
                }
                if (oldMax != max)
                    CreateBrush();
            }
            else
            {
                // In limited mode the brush is rebuilt on every change while the value exceeds
                // Max, and once more on the first change after it returns to Max or below.
                if ((bAboveMax) || (val > max))
                {
                    CreateBrush();
                }
            }
        }

        protected void CreateBrush()
        {
            if (Width == 0 || Height == 0) return;
            if (gradBrush != null)
            {
                gradBrush.Dispose();
            }
            gradBrush = null;
            //Create gradient for limit
            Graphics g = CreateGraphics();
            bAboveMax = (val > max);
            int maxValue = bAboveMax ? val : max;
            // Measures ten times the largest value, one digit longer, so the strip has room to
            // spare; Max 128 measures "1280".
            SizeF size = g.MeasureString((maxValue * 10).ToString(), boldFont);
            g.Dispose();

            barRect = ClientRectangle;
            // The strip is the text width plus a 10-pixel gap, the same offset the centre label
            // uses.
            barRect.Width -= (int)size.Width + 10;
            barRect.Height /= 2;
            if (barRect.Width == 0 || barRect.Height == 0)
            {
                return;
            }
            gradBrush = new LinearGradientBrush(barRect, Color.Green, Color.Red, 0f);
            ColorBlend cb = new ColorBlend(3);

            cb.Colors[0] = Color.FromArgb(225, Color.Green);
            cb.Colors[1] = Color.FromArgb(225, Color.Yellow);
            cb.Colors[2] = Color.FromArgb(225, Color.Red);

            cb.Positions[0] = 0f;
            // The gradient spans the whole bar, so the fill turns yellow at 80 percent of Max and
            // reaches red at Max.
            cb.Positions[1] = .8f;
            cb.Positions[2] = 1f;

            gradBrush.InterpolationColors = cb;
        }

        protected override void OnResize(EventArgs e)
        {
            CreateBrush();
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            //Draw background
            e.Graphics.FillRectangle(SystemBrushes.Control, e.ClipRectangle);

            //No area - out of range
            if (barRect.Width == 0) return;

            Pen pen = Pens.Black;
            Brush brush = Brushes.Black;

            //Draw Ruler
            StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
            // Pixels kept clear at the right end for the end label; a tick label reaching into
            // them is skipped. In unlimited mode only half the infinity sign's width is kept.
            int lastLabelLengh;

            if (unlimited)
            {
                SizeF infinitySize = e.Graphics.MeasureString("∞", infinityFont);
                lastLabelLengh = (int)(Math.Ceiling(infinitySize.Width / 2));
            }
            else
            {
                lastLabelLengh = (int)(Math.Ceiling(e.Graphics.MeasureString(max.ToString(), Font).Width));
            }

            if (max != 0)
            {
                // Aims for about eight ticks. Max 128 gives 16 ticks with remainder 0. Max 100
                // gives 12 with remainder 4, and since 100 is not divisible by 13 but 4 exceeds 3,
                // ticks becomes 13.
                int ticks = Math.DivRem(max, 8, out var tickOffset);
                if (tickOffset != 0)
                {
                    if (max % (ticks + 1) == 0)
                    {
                        ticks++;
                    }
                    else if (tickOffset > 3)
                    {
                        ticks++;
                    }
                }

                int numlabelsInvisible;
                // Every numlabelsInvisible-th line is long and labelled, choosing 4, then 3, then
                // 2. With 16 ticks this gives 4 and numInTick 4; with 13 ticks it gives 1 and
                // numInTick 13.
                if (ticks % 4 == 0)
                {
                    numlabelsInvisible = 4;
                }
                else if (ticks % 3 == 0)
                {
                    numlabelsInvisible = 3;
                }
                else if (ticks % 2 == 0)
                {
                    numlabelsInvisible = 2;
                }
                else
                {
                    numlabelsInvisible = 1;
                }
                int numInTick = ticks / numlabelsInvisible;

                float h3 = ((float)Height) / 4f;
                float h2 = ((float)Height) / 2f;
                e.Graphics.DrawLine(pen, 0, 0, barRect.Width, 0);

                // number of lines to be drawn (Rounded Up)
                int numLines = (max + numInTick - 1) / numInTick;
                // Example: Max 128 with numInTick 4 gives 32 lines, and labels 0, 16, …, 112 on
                // every fourth line; 128 is drawn separately at the right edge.
                float lineSpace = (((float)barRect.Width) * numInTick) / ((float)max);
                for (int i = 0; i < numLines; i++)
                {
                    float xpos = i * lineSpace;
                    if (i % numlabelsInvisible == 0)
                    {
                        e.Graphics.DrawLine(pen, xpos, 0, xpos, h2);
                        format.LineAlignment = StringAlignment.Near;
                        string label = (i * numInTick).ToString();
                        SizeF labelSize = e.Graphics.MeasureString(label, Font);
                        float labelpos = xpos;
                        if (labelpos - labelSize.Width / 2 < 0)
                        {
                            format.Alignment = StringAlignment.Near;
                            labelpos = 0;
                        }
                        else if (labelpos + labelSize.Width / 2 > barRect.Width - lastLabelLengh)
                        {
                            // Only the label is skipped; its long tick is already drawn.
                            continue;
                        }
                        else
                        {
                            format.Alignment = StringAlignment.Center;
                        }
                        e.Graphics.DrawString(label, Font, brush, labelpos, h2 + 2, format);
                    }
                    else
                    {
                        e.Graphics.DrawLine(pen, xpos, 0, xpos, h3);
                    }
                }

                e.Graphics.DrawLine(pen, barRect.Width, 0, barRect.Width, h2);
                if (unlimited)
                {
                    format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString("∞", infinityFont, brush, barRect.Width, h2 + (Font.Height + 1) / 2, format);
                }
                else
                {
                    format.Alignment = StringAlignment.Far;
                    e.Graphics.DrawString(max.ToString(), Font, brush, barRect.Width, h2 + 2, format);
                }

                //Draw areas
                Brush areaBrush = unlimited ? Brushes.Green : gradBrush;
                if (areaBrush != null)
                {
                    // Clamped to the bar width, so values above Max fill the whole bar; a value of
                    // 32 with Max 128 on a 200-pixel bar fills 50 pixels.
                    float x1 = Math.Min(((float)val) / ((float)Max) * barRect.Width, barRect.Width);
                    e.Graphics.FillRectangle(areaBrush, 1, 2, x1 - 1, barRect.Height);   //value
                }
            }
            else // only 0
            {
                //Zero-value is green
                float h2 = ((float)Height) / 2f;
                // With Max 0 the ruler is just two end marks labelled 0, and any positive value
                // fills the whole bar with the gradient.
                e.Graphics.DrawLine(pen, 0, 0, barRect.Width, 0);

                e.Graphics.DrawLine(pen, 0, 0, 0, h2);
                format.LineAlignment = StringAlignment.Near;
                format.Alignment = StringAlignment.Near;
                e.Graphics.DrawString("0", Font, brush, 0, h2 + 2, format);

                e.Graphics.DrawLine(pen, barRect.Width, 0, barRect.Width, h2);
                format.Alignment = StringAlignment.Far;
                e.Graphics.DrawString("0", Font, brush, barRect.Width, h2 + 2, format);

                //Draw warning area
                if (val > max)
                {
                    e.Graphics.FillRectangle(gradBrush, 1, 2, barRect.Width - 1, barRect.Height);
                }
            }

            //Draw center label
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // The value is green up to Max and red above it, centred in the strip that starts 10
            // pixels past the bar.
            e.Graphics.DrawString(val.ToString(), boldFont, (val <= max ? Brushes.Green : Brushes.Red), new RectangleF(barRect.Width + 10, 0, Width - barRect.Width - 10, Height), format);
        }
    }
}
