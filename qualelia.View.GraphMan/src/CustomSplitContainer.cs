/*
 * Stacks a top control that fills the area over a bottom control, with a splitter between them,
 * and adds vertical and horizontal zoom button strips that start hidden. A GraphManager set on it
 * is forwarded to both strips. Splitter drags raise BeginDrag and EndDrag once each. Printing
 * scales the printable children into a target rectangle. Function, plus/minus, arrow and page keys
 * become zoom, pan, autoscale and realtime commands on the manager's X axis. CustomSplitter draws
 * a one-pixel bottom border in an Office 2003 base color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Crownwood.DotNetMagic.Common;

using qualelia.Client.View;
using qualelia.View.Utility;


namespace qualelia.View.GraphMan
{
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class CustomSplitContainer : System.Windows.Forms.Control, IPrintable
	{
		private CustomSplitter splitter;
		private GraphManager m_manager = null;
		private Control m_topControl;
		private Control m_bottomControl;

		private bool bMoving = false;
		private bool bShowBottom = false;

		public XAxisZoomButtonsVertical VerticalButtons { get; set; }

		public XAxisZoomButtonsHorizontal HorizontalButtons { get; set; }

		/// <summary>
		/// Write-only. It needs both button strips, which the constructor always creates.
		/// </summary>
		public bool ShowPickerButtons
		{
			set
			{
				HorizontalButtons.btDateTimePicker.Visible = value;
				VerticalButtons.btDateTimePicker.Visible = value;
			}
		}

		/// <summary>
		/// The setter pushes the same manager into both button strips.
		/// </summary>
		public GraphManager Manager
		{
			get { return m_manager; }
			set 
			{
				m_manager = value;
				HorizontalButtons.Manager = value;
				VerticalButtons.Manager = value;
			}
		}

		/// <summary>
		/// WinForms docks children from the end of Controls backwards. So bottomControl takes the
		/// bottom edge first, then the splitter and the horizontal strip stack above it, the
		/// vertical strip takes the left, and topControl fills what remains.
		/// </summary>
		public CustomSplitContainer(Control topControl, Control bottomControl)
		{
			SetStyle(ControlStyles.ContainerControl, true);

			m_topControl = topControl;
			m_bottomControl = bottomControl;
			
			splitter = new CustomSplitter();
			splitter.Dock = DockStyle.Bottom;
			splitter.MinSize = 0;
			splitter.SplitterMoving += splitter_SplitterMoving;
			splitter.SplitterMoved += splitter_SplitterMoved;

            VerticalButtons = new XAxisZoomButtonsVertical();
            VerticalButtons.Size = new Size(22, topControl.Height);
            VerticalButtons.Dock = DockStyle.Left;

            HorizontalButtons = new XAxisZoomButtonsHorizontal();
            HorizontalButtons.Size = new Size(topControl.Width, 22);
            HorizontalButtons.Dock = DockStyle.Bottom;

            VerticalButtons.Visible = HorizontalButtons.Visible = false;

            // Width is the wider of the two controls, and height is both heights plus the
            // splitter. For example, 400x300 over 350x100 with splitter height h gives 400 x (400
            // + h).
            Size = new Size(Math.Max(topControl.Width, bottomControl.Width), topControl.Height + bottomControl.Height + splitter.Height);

			topControl.Dock = DockStyle.Fill;
			bottomControl.Dock = DockStyle.Bottom;
			Controls.AddRange(new Control[] { topControl, VerticalButtons, HorizontalButtons, splitter, bottomControl });
			bShowBottom = true;
		}

        /// <summary>
        /// SplitterMoving fires repeatedly during a drag. bMoving makes BeginDrag fire only on the
        /// first one.
        /// </summary>
        private void splitter_SplitterMoving(object sender, SplitterEventArgs e)
        {
            if (bMoving) return;
            bMoving = true;
            if (BeginDrag != null) BeginDrag(this, EventArgs.Empty);
        }

		/// <summary>
		/// Focus goes back to the top control on every move. EndDrag fires only if BeginDrag fired
		/// first.
		/// </summary>
		private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			m_topControl.Focus();
			if (!bMoving) return;
			bMoving = false;
			if (EndDrag != null) EndDrag(this, EventArgs.Empty);
		}

		/// <summary>
		/// Does nothing when the value is unchanged. An extra layout pass runs only when the X axis
		/// is an IZoomButtonAxis.
		/// </summary>
		public bool ShowBottom
		{
			get { return bShowBottom; }
			set
			{
				if(bShowBottom == value)
					return;
				bShowBottom = value;

				this.SuspendLayout();

				splitter.Visible = bShowBottom;
				m_bottomControl.Visible = bShowBottom;			

				this.ResumeLayout();
				if (m_manager != null && m_manager.XAxis is IZoomButtonAxis)
					this.PerformLayout();
			}
		}

		public Size PixelSize
		{
			get { return this.ClientSize; }
		}

		/// <summary>
		/// Maps each child's bounds to the print rectangle and skips targets that end up empty.
		/// When the bottom is hidden the loop stops after the first child, which is topControl.
		/// </summary>
		public void Print(Graphics printGfx, Rectangle printRect)
		{
			ProportionalPrintLayout layoutHelper = new ProportionalPrintLayout(ClientRectangle, printRect);
			foreach (Control ctrl in Controls)
			{
				IPrintable pCtrl = ctrl as IPrintable;
				if (pCtrl != null)
				{
					Rectangle printTo = layoutHelper.GetRectangle(ctrl.Bounds);
					if (printTo.Height <= 0 || printTo.Width <= 0) continue;
					pCtrl.Print(printGfx, printTo);
				}
				if (!ShowBottom)
					return;
			}
		}

		/// <summary>
		/// Without a manager, or when interaction is off, all keys get default handling. F3 to F6
		/// are always reported as handled.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (m_manager == null || !m_manager.AllowInteraction)
				return base.ProcessCmdKey(ref msg, keyData);

			switch (keyData)
			{
				case Keys.F3:
					m_manager.ZoomOutOneLevel();
					break;
				case Keys.F4:
					m_manager.ZoomOutAll();
					break;
				case Keys.F5:
					m_manager.AutoScaleAll();
					break;
				case Keys.F6:
					m_manager.OnRealtime(null, EventArgs.Empty);
					break;
				default:
					// Keys go to default handling while a date picker has focus or focus is inside
					// the bottom control.
					if (VerticalButtons?.DTPicker != null && VerticalButtons.DTPicker.Focused 
						|| HorizontalButtons?.DTPicker != null && HorizontalButtons.DTPicker.Focused
						|| m_bottomControl.ContainsFocus)
						return base.ProcessCmdKey(ref msg, keyData);

					// Zoom keys work only on a TimeAxis. They then fall through to the pan checks,
					// are not known pan keys, and end in base.ProcessCmdKey.
					TimeAxis axisT = m_manager.XAxis as TimeAxis;
					if (axisT != null)
					{
						// Add == zoom in
						// Min == zoom out
						switch (keyData)
						{
							case Keys.OemMinus:
							case Keys.Subtract:
								axisT.ButtonZoom(true);
								break;
							case Keys.Oemplus:
							case Keys.Add:
								axisT.ButtonZoom(false);
								break;
						}
					}
					// Panning is possible only outside realtime mode.
					if (!m_manager.Realtime && m_manager.XAxis != null)
					{
						bool bKnown = true;
						if (m_manager.IsLayoutHorizontal)
						{
							// On a TimeAxis, the page-key direction follows the layout. With
							// LeftToRight, PageUp calls ButtonPan(true, false).
							bool bLeftToRight = m_manager.LayoutType == LayoutType.LeftToRight;

							if (keyData == Keys.Left || keyData == Keys.NumPad4)
							{
								m_manager.XAxis.Pan(false, false);
							}
							else if (keyData == Keys.Right || keyData == Keys.NumPad6)
							{
								m_manager.XAxis.Pan(true, false);
							}
							else if (keyData == Keys.PageUp)
							{
								if (axisT == null)
									m_manager.XAxis.Pan(true, true);
								else
									axisT.ButtonPan(bLeftToRight, false);
							}
							else if (keyData == Keys.PageDown)
							{
								if (axisT == null)
									m_manager.XAxis.Pan(false, true);
								else
									axisT.ButtonPan(!bLeftToRight, false);
							}
							else
							{
								bKnown = false;
							}

						}
						else
						{
							// Mirrors the horizontal case on Up/Down. PageUp on a non-time axis
							// pans with (false, true), the reverse of the horizontal layout.
							bool bTopToBottom = m_manager.LayoutType == LayoutType.TopToBottom;
							if (keyData == Keys.Up || keyData == Keys.NumPad8)
							{
								m_manager.XAxis.Pan(false, false);
							}
							else if (keyData == Keys.Down || keyData == Keys.NumPad2)
							{
								m_manager.XAxis.Pan(true, false);
							}
							else if (keyData == Keys.PageUp)
							{
								if (axisT == null)
									m_manager.XAxis.Pan(false, true);
								else
									axisT.ButtonPan(!bTopToBottom, false);
							}
							else if (keyData == Keys.PageDown)
							{
								if (axisT == null)
									m_manager.XAxis.Pan(true, true);
								else
									axisT.ButtonPan(bTopToBottom, false);
							}
							else
							{
								bKnown = false;
							}
						}

						// Only keys recognised as pan keys are reported as handled.
						if (bKnown)
							return true;
					}

					return base.ProcessCmdKey(ref msg, keyData);
			}
			return true;
		}

		public event EventHandler BeginDrag;
		public event EventHandler EndDrag;
	}

	class CustomSplitter : Splitter
	{
		private Color borderColor;
		public CustomSplitter()
		{
			ColorDetails cd = new ColorDetails();
			cd.Style = VisualStyle.Office2003;
			borderColor = cd.DarkBaseColor;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// A pen of width 0 draws a one-pixel line along the bottom row.
			using (Pen borderPen = new Pen(borderColor, 0.0f))
				e.Graphics.DrawLine(borderPen, 0, Height - 1, Width - 1, Height - 1);
		}
	}
}
