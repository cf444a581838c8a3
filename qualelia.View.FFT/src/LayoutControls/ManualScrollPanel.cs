/*
 * Hosts the slaves' AllSlavesControl in a panel that adds a vertical scroll bar only when the
 * control needs more height than the panel has, and scrolls by setting the control's Top to minus
 * the bar's value. The constructor only creates a 500 ms pause timer, so Init must run before any
 * layout, scrolling or printing, since Init creates the bar and stores the AllSlavesManager. While
 * the user scrolls, the slaves are paused with the argument 8. They are unpaused on EndScroll, or
 * when the timer fires after half a second without scroll events. After CustomDispose both the
 * scroll handler and the tick handler return early.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.View;

namespace qualelia.View.FFT.LayoutControls
{
    public class ManualScrollPanel : CustomPrintControlChild, IPrintable
    {
        protected AllSlavesManager allSlavesManager;
        protected VScrollBar vScroll;
        protected System.Windows.Forms.Timer pauseTimer;

        public ManualScrollPanel(CustomPrintControlBase splitContainer) : base(splitContainer)
        {
            pauseTimer = new System.Windows.Forms.Timer();
            pauseTimer.Interval = 500;
            pauseTimer.Tick += pauseTimer_Tick;
        }

        /// <summary>
        /// The null check lets this run more than once; the null timer then also makes the scroll
        /// and tick handlers do nothing.
        /// </summary>
        public void CustomDispose()
        {
            if (pauseTimer != null)
            {
                pauseTimer.Stop();
                pauseTimer.Dispose();
                pauseTimer = null;
            }
        }

        public void Init(AllSlavesManager allSlavesManager)
        {
            this.allSlavesManager = allSlavesManager;

            vScroll = new VScrollBar();
            vScroll.Visible = false;
            vScroll.SmallChange = 1;
            vScroll.LargeChange = 20;
            vScroll.Scroll += HandleScrollEventHandler;

            Location = new Point(0, 0);
            Size = new Size(640, 300);
            this.AllowDrop = true;
            SetStyle(ControlStyles.Selectable, true);
            // The bar is added before AllSlavesControl, so it comes first in the collection and
            // stays in front of the child in z-order.
            this.Controls.AddRange(new Control[] { vScroll, allSlavesManager.AllSlavesControl });
        }

        public AllSlavesManager AllSlavesManager
        {
            get { return allSlavesManager; }
        }

        public bool VerticalScrollBarVisble
        {
            get { return vScroll.Visible; }
        }
        public int VerticalScrollBarWidth
        {
            get { return vScroll.Width; }
        }

        public void SubscribeEvents()
        {
            this.ParentChanged += ManualScrollPanel_ParentChanged;
        }

        void ManualScrollPanel_ParentChanged(object sender, EventArgs e)
        {
            // The handler removes itself, so after SubscribeEvents only the first parent change
            // lays out all layout managers again.
            this.ParentChanged -= ManualScrollPanel_ParentChanged;
            if (allSlavesManager != null)
                allSlavesManager.DoLayoutAllLayoutManagers();
        }

        /// <summary>
        /// Returns the width to reserve on the right: 0 when printing or when no slave is active;
        /// otherwise the collapse icon width, plus the scroll bar width when the slaves need more
        /// than availableHeight at the panel's current width.
        /// </summary>
        public int RightOffsetNeeded(int availableHeight, bool printing)
        {
            if (allSlavesManager.GetNumberOfActiveSlaves() == 0 || printing)
                return 0;

            Size size = allSlavesManager.GetRequiredSize(new Size(this.Width, availableHeight),out _);

            int offset = AllSlavesManager.CollapsIconSize.Width;

            if (size.Height <= availableHeight)
                return offset;

            return vScroll.Width + offset;
        }

        public void DoLayout()
        {
            DoLayout(false);
        }


        public void DoLayout(bool bPreventScrollbar)
        {
            Size totalSize = Size;

            // Nothing is laid out while the panel has no area, which also keeps LargeChange and
            // Maximum from being set from a zero height.
            if (totalSize.Width <= 0 || totalSize.Height <= 0)
                return;

            Size requiredSizeTotal = allSlavesManager.GetRequiredSize(totalSize,out int lmMinHeightInPixels);
            allSlavesManager.AllSlavesControl.Left = 0;
            // Example of the scroll case: a size of 640 by 300 and a required height of 800 give
            // Maximum 800, LargeChange 300 and a highest reachable value of 800 - 300 + 1 = 501; a
            // current value above 501 is pulled back to it. bPreventScrollbar forces the else
            // branch even when the content is taller than the panel.
            if (totalSize.Height < requiredSizeTotal.Height && !bPreventScrollbar)
            {
                // Aligns the child to the bottom at first; HandleScroll below sets Top to minus
                // the bar's value, so only X = 0 and the size set here remain.
                Point location = new Point(0, this.Height - requiredSizeTotal.Height);
                allSlavesManager.AllSlavesControl.Location = location;
                allSlavesManager.AllSlavesControl.Width = totalSize.Width - vScroll.Width;
                allSlavesManager.AllSlavesControl.Height = requiredSizeTotal.Height;

                vScroll.Height = totalSize.Height;
                vScroll.Left = totalSize.Width - vScroll.Width;
                vScroll.LargeChange = totalSize.Height;
                // Uses the reported minimum layout height when it is above 4 pixels; otherwise a
                // fifth of the height, but at least 5, which gives 60 for a height of 300.
                if (lmMinHeightInPixels > 4)
                    vScroll.SmallChange = lmMinHeightInPixels;
                else
                    vScroll.SmallChange = Math.Max(5, totalSize.Height / 5);
                vScroll.Maximum = requiredSizeTotal.Height;
                if (vScroll.Value > (vScroll.Maximum - vScroll.LargeChange + 1))
                    vScroll.Value = vScroll.Maximum - vScroll.LargeChange + 1;
                // Applies the possibly clamped value to the child right away, because setting
                // Value in code does not raise Scroll.
                HandleScroll(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, vScroll.Value, ScrollOrientation.VerticalScroll));
                vScroll.Visible = true;
            }
            else
            {
                allSlavesManager.AllSlavesControl.Width = totalSize.Width;
                allSlavesManager.AllSlavesControl.Height = totalSize.Height;
                vScroll.Visible = false;
                allSlavesManager.AllSlavesControl.Top = 0;
            }
        }

        /// <summary>
        /// EndScroll unpauses at once and cancels the timer. Any other event pauses and restarts
        /// the timer, so scrolling that never reports EndScroll still unpauses 500 ms after its
        /// last event.
        /// </summary>
        void HandleScrollEventHandler(object sender, ScrollEventArgs e)
        {
            if (pauseTimer == null)
                return;

            if (e.Type == ScrollEventType.EndScroll)
            {
                allSlavesManager.UnPause(8, true);
                pauseTimer.Stop();
            }
            else
            {
                allSlavesManager.Pause(8);
                pauseTimer.Stop();
                pauseTimer.Start();
            }

            HandleScroll(sender, e);
        }

        /// <summary>
        /// Moves the child opposite to the scroll value, so a value of 120 puts its Top at -120,
        /// and then lets the manager react through OnScroll.
        /// </summary>
        void HandleScroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
                allSlavesManager.AllSlavesControl.Left = -e.NewValue;
            else
                allSlavesManager.AllSlavesControl.Top = -e.NewValue;
            allSlavesManager.OnScroll();
        }


        public void ScrollToBottom()
        {
            if (vScroll.Visible)
            {
                // Uses the largest value the user can reach, Maximum - LargeChange + 1, so the last
                // page is shown.
                vScroll.Value = vScroll.Maximum - vScroll.LargeChange + 1;
                HandleScroll(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, vScroll.Value, ScrollOrientation.VerticalScroll));
            }
        }

        /// <summary>
        /// Treats control.Bounds as relative to AllSlavesControl, shifts them into panel
        /// coordinates and adds a 5-pixel margin on each side. With Value 100, a top of -30 scrolls
        /// to 70, and a bottom of 350 in a 300-pixel client area scrolls to 150. The result is
        /// clamped to 0..Maximum, and nothing happens while the bar is hidden.
        /// </summary>
        public void ScrollIntoView(Control control)
        {
            if (control == null)
                return;
            Rectangle rect = control.Bounds;
            rect.X += allSlavesManager.AllSlavesControl.Left;
            rect.Y += allSlavesManager.AllSlavesControl.Top;
            rect.Inflate(5, 5);

            if (vScroll.Visible)
            {
                int verticalOffset = vScroll.Value;
                if (rect.Top < 0)
                    // Need to scroll UP to see full top of rectangle in plane's client area.
                    verticalOffset = Math.Max(0, Math.Min(vScroll.Maximum, vScroll.Value + rect.Top));
                else if (rect.Bottom >= this.ClientSize.Height)
                    // Need to scroll DOWN to see full bottom of rectangle in plane's client area.
                    verticalOffset = Math.Max(0, Math.Min(vScroll.Maximum, vScroll.Value + rect.Bottom - this.ClientSize.Height));
                // Scroll vertically if necessary
                if (verticalOffset != vScroll.Value)
                {
                    vScroll.Value = verticalOffset;
                    HandleScroll(vScroll, new ScrollEventArgs(ScrollEventType.ThumbPosition, vScroll.Value, ScrollOrientation.VerticalScroll));
                }
            }
        }

        /// <summary>
        /// Drag events are passed to the view's manager as legend drags; a drop here passes no
        /// target axis.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            allSlavesManager.View.Manager.OnDragDropFromLegend(drgevent, null);
        }
        protected override void OnDragOver(DragEventArgs drgEvent)
        {
            base.OnDragOver(drgEvent);
            allSlavesManager.View.Manager.OnDragOverFromLegend(drgEvent);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            allSlavesManager.View.Manager.OnDragEnterFromLegend(drgevent);
        }

        public Size PixelSize
        {
            get { return ClientSize; }
        }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            PrintTo(printGfx, printRect, PrintCommand.NormalDraw, null);
        }

        protected override void PrintTo(Graphics printGfx, Rectangle printRect, PrintCommand printCommand, object[] printCommandInfo)
        {
            base.PrintTo(printGfx, printRect);
            // Any command other than NormalDraw lays out with the scroll bar suppressed, so the
            // child is sized to the whole panel for the print.
            DoLayout(printCommand != PrintCommand.NormalDraw);
            if (vScroll.Visible)
            {
                // Copies the bar's current look through DrawToBitmap and draws it at its bounds,
                // shifted by the panel's Location.
                Rectangle rectConv = vScroll.Bounds;
                rectConv.Offset(Location);
                using (Bitmap bm = new Bitmap(rectConv.Width, rectConv.Height))
                {
                    vScroll.DrawToBitmap(bm, new Rectangle(new Point(0, 0), rectConv.Size));
                    printGfx.DrawImage(bm, rectConv, new Rectangle(new Point(0, 0), rectConv.Size), GraphicsUnit.Pixel);

                }
            }
            // The child prints at the origin with the print rectangle's size; a print width of
            // zero or less skips it.
            Rectangle rect = printRect;
            rect.Location = new Point(0, 0);

            if (allSlavesManager.AllSlavesControl != null && printRect.Width > 0)
            {
                allSlavesManager.AllSlavesControl.Print(printGfx, rect, printCommand, printCommandInfo);
            }
        }

        private void pauseTimer_Tick(object sender, EventArgs e)
        {
            if (pauseTimer == null)
                return;

            pauseTimer.Stop();
            allSlavesManager.UnPause(8, true);
        }

        void IPrintable.Print(System.Drawing.Graphics printGfx, System.Drawing.Rectangle printRect)
        {
            base.Print(printGfx, printRect);
        }
    }
}
