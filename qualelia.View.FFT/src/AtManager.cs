/*
 * Manages the time axis of an FFT view. It creates an AxisTime, puts its control into the view,
 * and sends settings, scaling and layout changes to it or to the waterfall axis manager. It also
 * maps a clicked point on the axis to a record and makes that record the selected one.
 */
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Align = System.Windows.Forms.Orientation;

namespace qualelia.View.FFT
{
    public class Atmanager
    {
        public Atmanager(Manager manager)
        {
            Manager = manager;
            // The axis control is added to the view at once, so constructing this object changes
            // the view's control collection.
            Axis = new AxisTime(this, 0);
            Manager.View.Controls.Add(Axis.Control);
        }

        public Manager Manager { get; }
        public AxisTime Axis { get; }

        public double ManualTimeRangeMs => Axis.ManualTimeRangeMs;
        public ScaleType ScaleType => Axis.CurrentScaleType;

        public AtSettings CreateSettings()
        {
            return new AtSettings(Manager.View.Mode) { AxisTimeSettings = Axis.CreateSettings() };
        }

        public void ApplySettings(AtSettings settings, SettingsActions actions)
        {
            Axis.ApplySettings(settings.AxisTimeSettings, actions, false);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("AtManager");
            // The nesting is AtManager, then AtSettings, then the axis settings, matching what
            // LoadFromXml reads back.
            CreateSettings().SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }
        public static AtSettings LoadFromXml(FFTView.ViewMode mode, XmlNode xmlIn)
        {
            AtSettings atSettings = new AtSettings(mode);
            // If the AtManager element is missing, the mode's default settings are returned.
            xmlIn = xmlIn["AtManager"];
            if (xmlIn != null)
            {
                atSettings = AtSettings.LoadFromXml(mode, xmlIn);
            }
            return atSettings;
        }

        public void UpdatePosition()
        {
            Axis.Layout.Position = Manager.LayoutManager.GetValuePos(Axis.PrefPos);
        }

        public void OnPlanecountChanged()
        {
            // Reapplies the axis's own current settings so that it rebuilds itself for the new
            // plane count.
            Axis.ApplySettings(Axis.CreateSettings(), new SettingsActions(false, false), false);
        }

        public void OnLayoutModeChanged()
        {
            // The time axis is shown only in contour layout, and only while the chart is visible.
            // In other layouts the waterfall manager scales manually unless the axis uses dynamic
            // autoscale.
            bool show = Manager.LayoutManager.LayoutMode == LayoutMode.Contour;
            if (show || Axis.DynamicAutoscale)
                Axis.AutoScale();
            else
                Manager.WaterfallAxisManager.ManualScale();
            Axis.Control.Visible = show && Manager.Chart.Visible;
        }

        /// <summary>
        /// Returns whether the scale changed. Contour scales the time axis, waterfall scales the
        /// planes, and any other layout returns false.
        /// </summary>
        public bool AutoScale()
        {
            if (Manager.LayoutManager.LayoutMode == LayoutMode.Contour)
            {
                return Axis.AutoScale();
            }

            if (Manager.LayoutManager.LayoutMode == LayoutMode.Waterfall)
            {
                return Manager.WaterfallAxisManager.AutoScalePlanes();
            }

            return false;
        }

        /// <summary>
        /// gets the CenterTime of the actual signal value
        /// </summary>
        /// <returns></returns>
        public long GetFrontCenterTimestamp()
        {
            // -1 means no synchronization curve or no front data is available.
            Curve curve = Manager.AcManager.GetSynchronizationCurve();
            if (curve == null)
                return -1;
            CurveData curveData = curve.GetFrontCurveData();
            if (curveData == null)
                return -1;

            return curveData.CenterTime;
        }


        public void UpdateSelectedPlane(Point p)
        {
            int value;
            // The pixel coordinate is taken along the axis direction: X for a horizontal axis, Y
            // otherwise.
            if(Axis.Layout.Align == Align.Horizontal)
            {
                value = p.X;
            }
            else
            {
                value = p.Y;
            }
            double v = Axis.CurrentScale.TransformToScale(value);

            var record = GetRecordByAxisValue(v);
            // A negative record means no record matched, so the selection and the display are left
            // unchanged.
            if (record >= 0)
            {
                Manager.AcManager.ChangeSelectedRecord(record);

                Manager.Invalidate();
            }
        }

        public int GetRecordByAxisValue(double val)
        {
            int record = -1;

            if (Axis.CurrentAxisTimeType == AxisTimeType.RecordNumbers)
            {
                // In record-number mode the axis value is truncated to an int before the layout
                // maps it. Example: 12.8 becomes 12.
                record = (int)Manager.LayoutManager.GetRecordNumber((int)val);
            }
            else if (Axis.CurrentAxisTimeType == AxisTimeType.TimeStamps)
            {
                // The timestamp and sort-signal modes need a ContourPainter on the synchronization
                // curve. Without one the result stays -1, and the painter's value is rounded to
                // the nearest record.
                if (Manager.AcManager.GetSynchronizationCurve()?.painter is ContourPainter painter)
                {
                    record = (int)Math.Round(painter.GetRecordByAxisTime(val));
                }
            }
            else if (Axis.CurrentAxisTimeType == AxisTimeType.SortSignal)
            {
                if (Manager.AcManager.GetSynchronizationCurve()?.painter is ContourPainter sortPainter)
                {
                    record = (int)Math.Round(sortPainter.GetRecordBySignalValue(val));
                }
            }
            return record;
        }

    }

}
