/*
 * Shows a 16x16 animated wait spinner. A timer steps through frames loaded from a resource strip
 * and repaints each one. Start and Stop calls are reference-counted, and a forced call overrides
 * the count.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
	public class WaitIndicator : UserControl
	{
		private IContainer components;
		private Timer m_timer;
		private ImageList m_imageList;
		private int m_imageIndex;
		private int refCounter;

		public WaitIndicator()
		{
			InitializeComponent();
			m_imageList.Images.AddStrip(Properties.Resources.WaitIndicator);
			m_imageIndex = 0;
			Visible = false;
			m_timer.Enabled = false;
			refCounter = 0;
		}

		private void m_timer_Tick(object sender, EventArgs e)
		{
			m_imageIndex++;
			// Eight frames are cycled, with indexes 0 through 7.
			if (m_imageIndex >= 8)
				m_imageIndex = 0;
			Invalidate();
		}

		private void WaitIndicator_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawImage(m_imageList.Images[m_imageIndex], 0, 0);
		}

		public void Start()
		{
			Start(false);
		}

		public void Start(bool force)
		{
			// The first or a forced Start shows the spinner and resets the count to 1; nested
			// Starts only increment it.
			if (force || refCounter == 0)
			{
				Visible = true;
				m_timer.Enabled = true;
				refCounter = 1;
			}
			else
				refCounter++;
		}

		public void Stop()
		{
			Stop(false);
		}

		public void Stop(bool force)
		{
			// After two Starts, one Stop leaves the count at 1 and the spinner visible, and the
			// second Stop hides it; extra Stops clamp the count at 0.
			refCounter--;
			if (force || refCounter <= 0)
			{
				Visible = false;
				m_timer.Enabled = false;
				refCounter = 0;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			m_timer = new System.Windows.Forms.Timer(components);
			m_imageList = new System.Windows.Forms.ImageList(components);
			this.SuspendLayout();
			// 
			// m_timer
			// 
			m_timer.Tick += new System.EventHandler(m_timer_Tick);
			// 
			// m_imageList
			// 
			m_imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			m_imageList.ImageSize = new System.Drawing.Size(16, 16);
			m_imageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// WaitIndicator
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.DoubleBuffered = true;
			this.Name = "WaitIndicator";
			this.Size = new System.Drawing.Size(16, 16);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.WaitIndicator_Paint);
			this.ResumeLayout(false);
		}
	}
}
