/*
 * Provides the grip strip beside a graph inside its manager: a close button and two grooved lines.
 * Left-pressing the strip selects its graph, and moving more than 5 pixels while held starts a
 * move drag. DoLayout must run after the strip is sized, since OnPaint only reads the line
 * rectangles DoLayout computes. Both layout and painting switch on the manager's
 * IsLayoutHorizontal flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    public class Gripper : CustomPrintControlChild
    {
        public Graph graph;
        readonly private Button closeButton;

        private Rectangle rectLine1;
        private Rectangle rectLine2;
        const int lineWidth = 3;

        public Gripper(Graph graph)
            : base(graph.manager)
        {
            this.graph = graph;
            // ResizeRedraw repaints on resize, but the groove rectangles change only when DoLayout
            // is called.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            closeButton = new Button();
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Image = GdiResources.close.Images[0];
            closeButton.ImageAlign = ContentAlignment.BottomRight;
            var headerSize = graph.manager.HeaderSize;
            // Two pixels smaller than the header, so placed at (1,1) it leaves a one-pixel margin.
            closeButton.Size = new Size(headerSize - 2, headerSize - 2);
            closeButton.Click += closeButton_Click;

            Parent = graph.manager;
            Controls.Add(closeButton);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After this the graph is null, so Selected, OnPaint and the mouse handlers must
                // not run on a disposed strip.
                Parent = null;
                graph = null;
            }
            base.Dispose(disposing);
        }

        public bool Selected
        {
            get => graph.Selected;
        }

        public void DoLayout()
        {
            DoLayout(this.closeButton.Size);
        }
        /// <summary>
        /// Horizontal: button top-left, two vertical grooves centred under it. For a 20-pixel
        /// header the button is 18x18, so rectLine1.X = 1+9-1-3 = 6, Y = 1+18+4 = 23 and height =
        /// Height-25; rectLine2.X = 6+3+2 = 11. Otherwise the button sits top-right, with two
        /// horizontal grooves to its left, 3 pixels apart.
        /// </summary>
        protected void DoLayout(Size buttonSize)
        {
            if (graph.manager.IsLayoutHorizontal)
            {
                closeButton.Location = new Point(1, 1);
                rectLine1 = new Rectangle(closeButton.Left + buttonSize.Width / 2 - 1 - lineWidth, closeButton.Top + buttonSize.Height + 4, lineWidth, Height - (closeButton.Top + buttonSize.Height) - 6);
                rectLine2 = new Rectangle(rectLine1.Right + 2, rectLine1.Top, lineWidth, rectLine1.Height);
            }
            else
            {
                closeButton.Location = new Point(Width - 1 - buttonSize.Width, 1);

                // Reads closeButton.Left just set above, so the button must be placed first; the
                // width stops 4 pixels before the button.
                rectLine1 = new Rectangle(2, closeButton.Top + buttonSize.Height / 2 - 1 - lineWidth, closeButton.Left - 6, lineWidth);
                rectLine2 = new Rectangle(rectLine1.Left, rectLine1.Bottom + 3, rectLine1.Width, lineWidth);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var gdi = graph.gdi;
            e.Graphics.FillRectangle(gdi.brushBackground, e.ClipRectangle);
            Brush dark = gdi.GripperDarkDark;
            Brush light = gdi.GripperLightLight;
            // Selected shows solid dark bars one pixel thinner than the groove; unselected shows a
            // hollow light/dark outline.
            if (Selected)
            {
                if (graph.manager.IsLayoutHorizontal)
                {
                    e.Graphics.FillRectangle(dark, rectLine1.X + 1, rectLine1.Y, lineWidth - 1, rectLine1.Height);
                    e.Graphics.FillRectangle(dark, rectLine2.X + 1, rectLine2.Y, lineWidth - 1, rectLine2.Height);
                }
                else
                {
                    e.Graphics.FillRectangle(dark, rectLine1.X, rectLine1.Y + 1, rectLine1.Width, lineWidth - 1);
                    // Width comes from rectLine1, which equals rectLine2's width as DoLayout sets
                    // them.
                    e.Graphics.FillRectangle(dark, rectLine2.X, rectLine2.Y + 1, rectLine1.Width, lineWidth - 1);
                }
            }
            else
            {
                Draw3dRect(e.Graphics, rectLine1.X, rectLine1.Y, rectLine1.Width, rectLine1.Height, light, dark);
                Draw3dRect(e.Graphics, rectLine2.X, rectLine2.Y, rectLine2.Width, rectLine2.Height, light, dark);
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// The light top and left edges stop one pixel short, so the dark right and bottom edges
        /// own the far corners and give a sunken look.
        /// </summary>
        static void Draw3dRect(Graphics g, int x, int y, int width, int height, Brush topLeft, Brush bottomRight)
        {
            g.FillRectangle(topLeft, x, y, width - 1, 1);
            g.FillRectangle(topLeft, x, y, 1, height - 1);
            g.FillRectangle(bottomRight, x + width - 1, y, 1, height);
            g.FillRectangle(bottomRight, x, y + height - 1, width, 1);
        }

        #region Events

        private void closeButton_Click(object sender, System.EventArgs e)
        {
            GraphManager man = graph.manager;

            // When the manager forbids signal changes, the button click has no effect.
            if (!man.AllowChangeSignals)
                return;

            // Real-time updates stay suspended while the graph is removed and the layout is
            // redone.
            man.SuspendRealTime();
            man.RemoveGraph(graph, true);
            man.DoLayout();
            man.ResumeRealTime();
        }

        protected bool bMouseDown = false;
        protected Point mouseDownPoint = new Point(0, 0);

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;

            bMouseDown = true;
            mouseDownPoint = new Point(e.X, e.Y);
            graph.manager.SelectGraph(graph);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            /* elemtype_grip drag and drop */
            if (graph.manager.AllowChangeSignals && bMouseDown)   // left mouse pressed
            {
                // Dragging starts only after more than 5 pixels of travel on either axis, so a
                // plain click only selects.
                if (Math.Abs(e.X - mouseDownPoint.X) > 5 || Math.Abs(e.Y - mouseDownPoint.Y) > 5)
                {
                    GraphManager man = graph.manager;
                    man.OnBeginDrag();

                    graph.ShowFrame = true;

                    GraphManDragObject theDragObj = new GraphManDragObject(graph, man.ViewHost);

                    // Returns only after the drop has finished, so the cleanup below runs after
                    // it.
                    DoDragDrop(theDragObj, DragDropEffects.Move);

                    // Cleared so later moves start no new drag without a fresh left press.
                    bMouseDown = false;
                    man.OnEndDrag();

                    //check if graph was dropped somewhere else - make empty graph visible
                    if (man != theDragObj.CurrentGraphManager)
                    {
                        man.DoLayout();
                    }
                }
            }
            else
            {
                // With no drag pending, the cursor is reset to the arrow.
                if (Cursor != Cursors.Arrow)
                {
                    Cursor = Cursors.Arrow;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            bMouseDown = false;
        }
        #endregion
    }
}
