/*
 * Connects a base axis to its control: it adds the base-axis menu items and passes auto-scale, pan
 * and zoom to the manager's base-axis manager without naming this axis. Remove is offered only
 * while more than one base axis exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    internal class AxisBaseControl : AxisControl
    {
        private readonly Axis parent;

        public AxisBaseControl(Axis parent)
            : base(parent.Manager.View)
        {
            this.parent = parent;
        }

        internal override Axis Parent => parent;

        internal override void PopulateMenu(ContextMenuStrip menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.AutoScale, Utility.Properties.Resources.autoscale_16, OnAutoScale);
            // Auto-scale is enabled only when the view allows interaction and the axis accepts
            // mouse input.
            item.Enabled = Parent.Manager.View.AllowInteraction && (Parent.AllowMouseEvents());
            menu.Items.Add(item);
            if (parent.Manager.AbManager.Axes.Count > 1)
            {
                item = new ToolStripMenuItem(Properties.Resources.RemoveAxis, Icons.Gui.Standard.Images.Delete(16), OnRemoveAxis);
                item.Enabled = !Parent.Manager.View.Locked;
                menu.Items.Add(item);
            }
        }

        private void OnAutoScale(object sender, EventArgs e)
        {
            DoAutoScale();
        }

        private void OnRemoveAxis(object sender, EventArgs e)
        {
            // The axis is handed over as AxisBase because the base-axis manager removes that type.
            parent.Manager.AbManager.Remove(parent as AxisBase);
        }

        internal override bool AutoScale(Graphics gfx, ref bool fullLayReq)
        {
            return parent.Manager.AbManager.AutoScale(gfx, ref fullLayReq);
        }

        internal override bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
        {
            return parent.Manager.AbManager.Pan(pixFrom, pixTo, gfx, ref fullLayReq);
        }

        internal override bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq)
        {
            return parent.Manager.AbManager.Zoom(fctZoomCenter, fctZoom, gfx, ref fullLayReq);
        }
    }
}
