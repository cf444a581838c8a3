/*
 * Context menu and axis operations for an axis that shares its scale with a manager. The menu
 * offers zoom undo and clear (only for zoom axes), auto scale or restore manual scale, and,
 * outside the base axis, axis removal. Auto scale, pan and centered zoom are forwarded to the
 * manager's base-axis methods. The plain factor zoom acts only on the owning axis's own scale and
 * lays that axis out again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
	public class AxisBaseControl : AxisControl
	{
		private readonly Axis parent;

		/// <summary>
		/// The base constructor reads parent.Manager for the print control, so parent must already
		/// belong to a manager.
		/// </summary>
		public AxisBaseControl(Axis parent)
			: base(parent.Manager.GetPrintControl())
		{
			this.parent = parent;
		}

		internal override Axis Parent
		{
			get
			{
				return parent;
			}
		}

		internal override void PopulateMenu(ContextMenuStrip menu)
		{
			AbManager abManager = parent.Manager.AbManager;
			// Without an AbManager the axis counts as auto scaled, so the item below shows the
			// auto-scale caption rather than the restore caption.
			bool isManualScale = abManager != null && abManager.IsManualScale;
			AxisZoom axisZoom = parent as AxisZoom;
			// Undo and clear are both enabled only while the manager is unlocked and the axis is
			// currently zoomed.
			if (axisZoom != null)
			{
				ToolStripMenuItem item1 = new ToolStripMenuItem(Resources.ZoomUndo, ResourceSettings.ToolbarImages.Images[1], new EventHandler(OnZoomUndo));
				item1.Enabled = (!Parent.Manager.IsLocked() && axisZoom.IsZoomed());
				menu.Items.Add(item1);
				ToolStripMenuItem item2 = new ToolStripMenuItem(Resources.ZoomClear, ResourceSettings.ToolbarImages.Images[2], new EventHandler(OnZoomClear));
				item2.Enabled = (!Parent.Manager.IsLocked() && axisZoom.IsZoomed());
				menu.Items.Add(item2);
			}
			ToolStripMenuItem item = new ToolStripMenuItem(isManualScale ? Resources.RestoreManualScale : Resources.AutoScale, ResourceSettings.ToolbarImages.Images[5], new EventHandler(OnAutoScale));
			item.Enabled = !Parent.Manager.IsLocked();
			menu.Items.Add(item);
			// Removal is only offered on a concrete Manager and never for the AbManager's own base
			// axis; AllowChangeSignals decides whether it is enabled.
			if (parent.Manager is Manager && parent.Manager.AbManager.BaseAxis != Parent)
			{
				ToolStripSeparator separator = new ToolStripSeparator();
				menu.Items.Add(separator);
				ToolStripMenuItem item2 = new ToolStripMenuItem(Resources.RemoveAxis, ResourceSettings.ToolbarImages.Images[6], new EventHandler(OnRemoveAxis));
				item2.Enabled = Parent.Manager.AllowChangeSignals;
				menu.Items.Add(item2);
			}
		}

		private void OnZoomUndo(object sender, System.EventArgs e)
		{
			parent.Manager.ZoomUndo(true, false, false);
		}

		private void OnZoomClear(object sender, System.EventArgs e)
		{
			parent.Manager.ZoomClear(true, true, false, false);
		}

		private void OnAutoScale(object sender, EventArgs e)
		{
			DoAutoScale();
		}

		private void OnRemoveAxis(object sender, System.EventArgs e)
		{
			parent.Manager.RemoveAxisAb(parent);
		}

		/// <summary>
		/// Auto scale, pan and centered zoom go through the manager, and fullLayReq is passed by
		/// reference so the manager can request a full relayout.
		/// </summary>
		internal override bool AutoScale(Graphics gfx, ref bool fullLayReq)
		{
			return parent.Manager.AutoScaleAb(gfx, ref fullLayReq);
		}

		internal override bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
		{
			return parent.Manager.PanAb(pixFrom, pixTo, gfx, ref fullLayReq);
		}

		internal override bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq)
		{
			return parent.Manager.ZoomAb(fctZoomCenter, fctZoom, gfx, ref fullLayReq);
		}

		/// <summary>
		/// If the scale accepts the zoom, layReq becomes DoLayout's result (true when the axis
		/// width changed) and the control repaints; otherwise layReq is left unchanged.
		/// </summary>
		internal override bool Zoom(float fctZoom, Graphics gfx, ref bool layReq)
		{
			bool retval = parent.CurrentScale.Zoom(fctZoom);
			if (retval)
			{
				layReq = parent.Layout.DoLayout(gfx);
				Invalidate();
			}
			return retval;
		}
	}
}
