using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Lists the static markers whose harmonics fall between the outer sidebands of the sideband
    /// marker: name, harmonic and frequency of each.
    /// </summary>
    public class MarkersInSidebandsForm : Form
    {
        readonly MarkerManager markerManager;
        readonly ListView list = new ListView();
        readonly Label lblRange = new Label();

        public MarkersInSidebandsForm(MarkerManager markerManager)
        {
            this.markerManager = markerManager;
            Text = Resources.MarkersInSidebands;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(420, 320);
            list.View = System.Windows.Forms.View.Details;
            list.FullRowSelect = true;
            list.Dock = DockStyle.Fill;
            list.Columns.Add(Resources.Marker, 180);
            list.Columns.Add("x", 50);
            list.Columns.Add("", 140);
            lblRange.Dock = DockStyle.Top;
            lblRange.AutoSize = false;
            lblRange.Height = 22;
            Controls.Add(list);
            Controls.Add(lblRange);
        }

        /// <summary>
        /// Shows the markers found between lower and upper (in the tick unit of the chart).
        /// </summary>
        public void Fill(MarkerSettings settings, List<MarkersInSidebandsResult> results, string unit, double lower, double upper)
        {
            lblRange.Text = SpectrumSlaveChart.FormatDouble(lower, false) + " .. " + SpectrumSlaveChart.FormatDouble(upper, false) + " " + unit;
            list.Items.Clear();
            foreach (MarkersInSidebandsResult r in results)
            {
                var item = new ListViewItem(r.MarkerDefinition.Name);
                item.SubItems.Add(r.HarmonicFactor.ToString());
                item.SubItems.Add(SpectrumSlaveChart.FormatDouble(r.SpecificMarkerValue, false) + " " + unit);
                list.Items.Add(item);
            }
        }
    }
}
