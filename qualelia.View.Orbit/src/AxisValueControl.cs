/*
 * Connects a value axis to its control: auto-scale runs on the axis itself, while pan and zoom go
 * to the value-axis manager with this axis passed in. Remove is offered only while more than one
 * value axis exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    internal class AxisValueControl : AxisControl
    {
        private readonly AxisValue parent;

        public AxisValueControl(AxisValue parent)
            : base(parent.Manager.View)
        {
            this.parent = parent;
        }

        internal override Axis Parent => parent;

        internal override void PopulateMenu(ContextMenuStrip menu)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.AutoScale, Utility.Properties.Resources.autoscale_16, OnAutoScale);
            item.Enabled = Parent.Manager.View.AllowInteraction && (Parent.AllowMouseEvents());
            menu.Items.Add(item);
            if (parent.Manager.AcManager.ValueAxes.Count > 1)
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
            parent.Manager.AcManager.Remove(parent);
        }

        internal override bool AutoScale(Graphics gfx, ref bool layReq)
        {
            // The axis first resets its own range; only if the range changed is its layout redone
            // and the control repainted.
            bool scaleChg = parent.AutoScale();
            if (scaleChg)
            {
                // The layout's own result decides whether the caller must redo the full view
                // layout; with no range change layReq stays as the caller passed it.
                layReq = parent.Layout.DoLayout(gfx);
                Invalidate();
            }
            return scaleChg;
        }

        internal override bool Pan(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
        {
            return parent.Manager.AcManager.PanAc(parent, pixFrom, pixTo, gfx, ref fullLayReq);
        }

        internal override bool Zoom(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq)
        {
            return parent.Manager.AcManager.ZoomAc(parent, fctZoomCenter, fctZoom, gfx, ref fullLayReq);
        }
    }
}
