/*
 * Draws a header strip for one slave graph with a close button and two grip lines. Pressing the
 * left button selects the graph, and dragging more than 5 pixels runs a drag-and-drop move of the
 * slave while an overlay is shown. The close button re-lays out the graph before asking the
 * manager to close it. Grip lines are painted as solid bars when the graph is selected and as 3D
 * bars otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;


namespace qualelia.View.FFT
{
	public class SlaveGripper : Control
	{
		public SlaveManagerBase slaveManager;
		readonly Button closeButton;
		Rectangle rectLine1, rectLine2;

		const int lineWidth = 3;

		protected bool bMouseDown;
		protected Point mouseDownPoint = new Point(0, 0);

		public SlaveGripper(SlaveManagerBase slaveManager)
		{
			this.slaveManager = slaveManager;

			// Double-buffered user painting with redraw on resize keeps the grip lines from
			// flickering when repainted.
			this.SetStyle(ControlStyles.UserPaint |
				   ControlStyles.ResizeRedraw |
				   ControlStyles.AllPaintingInWmPaint |
				   ControlStyles.DoubleBuffer, true);

			closeButton = new Button();
			closeButton.UseVisualStyleBackColor = true;
			closeButton.Image = Utility.Properties.Resources.close_7x5;
			closeButton.ImageAlign = ContentAlignment.BottomRight;
			int defaultSize = slaveManager.AllSlavesManager.HeaderSize;
			// Two pixels smaller than the header, so the button fits at (1,1) with one pixel to
			// spare.
			closeButton.Size = new Size(defaultSize - 2, defaultSize - 2);

			closeButton.Click += new EventHandler(closeButton_Click);

			this.Controls.Add(closeButton);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Parent = null;
				this.slaveManager = null;
			}
			base.Dispose(disposing);
		}

		public bool Selected
		{
			get
			{
				return slaveManager.IsSelected();
			}
		}

		public void DoLayout()
		{
			this.DoLayout(closeButton.Size);
		}

		protected void DoLayout(Size buttonSize)
		{
			Rectangle bounds = slaveManager.GripperBounds;

			// Hidden first, so an empty GripperBounds leaves the gripper hidden.
			slaveManager.SlaveGripper.Visible = false;
			if (bounds.IsEmpty)
				return;

			slaveManager.SlaveGripper.Bounds = bounds;
			slaveManager.SlaveGripper.Visible = true;
			slaveManager.SlaveGripper.Invalidate();

			closeButton.Location = new Point(1, 1);

			rectLine1 = new Rectangle(closeButton.Left + buttonSize.Width / 2 - 1 - lineWidth, closeButton.Top + buttonSize.Height + 4,
				lineWidth, (this.Height - (closeButton.Top + buttonSize.Height)) - 6);

			rectLine2 = new Rectangle(rectLine1.Right + 2, rectLine1.Top, lineWidth, rectLine1.Height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(slaveManager.ResourceManager.ManagedBrush(slaveManager.BackColor, false), e.ClipRectangle);

			Color clr = SystemColors.ControlDarkDark;
			if (this.Selected)
			{
				Brush br = slaveManager.ResourceManager.ManagedBrush(clr, false);
				// Selected lines are solid 2-pixel bars inset one pixel inside each 3-pixel line
				// rectangle.
				e.Graphics.FillRectangle(br, rectLine1.X + 1, rectLine1.Y, 2, rectLine1.Height);
				e.Graphics.FillRectangle(br, rectLine2.X + 1, rectLine2.Y, 2, rectLine2.Height);
			}
			else
			{
				Draw3dRect(e.Graphics, rectLine1.X, rectLine1.Y, rectLine1.Width, rectLine1.Height, SystemColors.ControlLightLight, clr);
				Draw3dRect(e.Graphics, rectLine2.X, rectLine2.Y, rectLine2.Width, rectLine2.Height, SystemColors.ControlLightLight, clr);
			}

			base.OnPaint(e);
		}

		/// <summary>
		/// Top and left edges stop one pixel short, so the bottom-right color owns the top-right,
		/// bottom-left and bottom-right corners.
		/// </summary>
		private void Draw3dRect(Graphics g, int x, int y, int width, int height, Color clrTopLeft, Color clrBottomRight)
		{
			Brush brushTopLeft = slaveManager.ResourceManager.ManagedBrush(clrTopLeft, false);
			Brush brushBottomRight = slaveManager.ResourceManager.ManagedBrush(clrBottomRight, false);
			g.FillRectangle(brushTopLeft, x, y, width - 1, 1);
			g.FillRectangle(brushTopLeft, x, y, 1, height - 1);
			g.FillRectangle(brushBottomRight, x + width - 1, y, 1, height);
			g.FillRectangle(brushBottomRight, x, y + height - 1, width, 1);
		}

		void closeButton_Click(object sender, EventArgs e)
		{
			// Ignored while the view is locked; the set collects other managers re-laid out by
			// DoLayout so they are invalidated too before the slave is closed.
			if (slaveManager.View.IsLocked())
				return;

			HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
			slaveManager.DoLayout(iManagersAlsoHavingNewLayout);
			slaveManager.AllSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
			slaveManager.AllSlavesManager.CloseSlave(slaveManager);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button != MouseButtons.Left)
				return;

			bMouseDown = true;
			mouseDownPoint = new Point(e.X, e.Y);

            slaveManager.View.SetSelectedGraph(slaveManager);
		}


		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if (!slaveManager.View.IsLocked() && bMouseDown)
			{
				int dx = Math.Abs(e.X - mouseDownPoint.X);
				int dy = Math.Abs(e.Y - mouseDownPoint.Y);

                // Movement of more than 5 pixels on either axis starts the drag; DoDragDrop blocks
                // until the drop finishes, so EndDrag and hiding the overlay run after the move.
                if (dx > 5 || dy > 5)
				{
                    if (slaveManager == null)
                        return;
                    slaveManager.AllSlavesManager.BeginDrag();

					qualelia.Utility.OverlayWindow overlay = slaveManager.AllSlavesManager.OverlayWindow;
					overlay.Visible = true;
					slaveManager.SetShowFrame(true);

                    ChangeSlavePositionDragObject dragObj = new ChangeSlavePositionDragObject();
                    dragObj.SourceSlave = slaveManager;
                    dragObj.OldPostion = slaveManager.GetSlavePosition();
                    dragObj.FFTView = slaveManager.View;

                    this.DoDragDrop(dragObj, DragDropEffects.Move);

					// Cleared so further mouse moves don't start a second drag before the button
					// is released.
					bMouseDown = false;

					slaveManager.AllSlavesManager.EndDrag();
                    if (overlay != null)
						overlay.Visible = false;
				}
			}
			else
				Cursor = Cursors.Arrow;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			bMouseDown = false;
		}
	}
}
