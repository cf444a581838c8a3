/*
 * Shows a DevExpress grid with one row for each channel of the manager's graphs that supports
 * value lookup, listing x, y and time values at the two grid markers and the differences and
 * statistics between them, or, in realtime mode, values at one x-axis position. UpdateSignals
 * rebuilds the row list from the graphs and resizes the control. UpdateAllData, UpdateRealtimeData
 * and UpdateMarkerData fill the shared marker arrays and per-row strings, then repaint only the
 * affected columns. gridView_CustomColumnDisplayText turns each column's MarkerGridColType tag
 * into the matching cached string, and Print reuses it so printed text matches the screen. Column
 * layout is kept by one of two GridLayoutSerializer instances, picked by whether the first graph's
 * x axis is an HdLengthAxis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Properties;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// Columns carry a MarkerGridColType in their Tag, and all lookups of a column by role go
    /// through that tag. Sorting and filtering are turned off in InitializeComponent, so a row
    /// handle is also an index into rows, and several handlers rely on that.
    /// </summary>
    public class MarkerGrid : UserControl, IPrintable
    {
        /// <summary>
        /// Supplies the graphs, x axis, grid markers, realtime flag and colors, and receives
        /// selection changes and popup requests.
        /// </summary>
        private readonly GraphManager manager;
        /// <summary>
        /// Set from the first graph's x axis in UpdateSignals or from saved XML; it picks
        /// gridSerializer and is written back by SaveToXml.
        /// </summary>
        private bool bTimeColumnsVisible;

        /// <summary>
        /// The active serializer; it always refers to one of the two readonly instances below.
        /// </summary>
        private GridLayoutSerializer gridSerializer;
        private readonly GridLayoutSerializer gridWithoutTSerializer;
        private readonly GridLayoutSerializer gridWithTSerializer;

        /// <summary>
        /// Index 0 holds marker 1 and index 1 holds marker 2; timestamps and x stay at their last
        /// values until a marker is set again.
        /// </summary>
        private readonly long[] timestamps = new long[2];
        /// <summary>
        /// Shown in the T1 and T2 cells; FormatTValue gives an empty string for a zero timestamp.
        /// </summary>
        private readonly string[] tStr = {"-", "-"};
        private string DeltaTStr = "-";
        private readonly double[] x = new double[2];
        private readonly string[] xStr = {"-", "-"};
        private string DeltaXStr = "-";
        /// <summary>
        /// Bound as the grid's DataSource. UpdateSignals replaces the list with a new one and binds
        /// it again, so holding a reference to the old list gives stale rows.
        /// </summary>
        private List<MarkerGridRow> rows = new List<MarkerGridRow>();
        /// <summary>
        /// While true, gridView_FocusedRowChanged does nothing, so focus changes made in code never
        /// call manager.SetSelectedChannel.
        /// </summary>
        private bool bIgnoreRowChange;

        /// <summary>
        /// Upper limit used by SetDynamicHeight; OnSizeChanged replaces it with any height that did
        /// not come from SetDynamicHeight.
        /// </summary>
        private int maxHeight = 120;
        private const string GridName = "TrendGraphMarkerGrid";
        /// <summary>
        /// Raised only for the span of SetDynamicHeight's own Height assignment, so automatic
        /// sizing does not lower maxHeight.
        /// </summary>
        public bool ignoreSizeChangedEvent;

        /// <summary>
        /// Tags the columns, hides the optional and time columns, builds both layout serializers
        /// and loads the registry default into the one without time columns.
        /// </summary>
        public MarkerGrid(GraphManager manager)
        {
            this.manager = manager;

            InitializeComponent();

            gridLinePen = new Pen(manager.Config.MarkerGridColor);
            
            // These tags are the only link between a column and its value;
            // gridView_CustomColumnDisplayText casts the Tag, and InvalidateColumn searches for
            // it.
            colVisible.Tag = MarkerGridColType.Visible;
            colName.Caption = Resources.strName;
            colName.Tag = MarkerGridColType.Name;
            colX1.Tag = MarkerGridColType.X1;
            colX2.Tag = MarkerGridColType.X2;
            colX2X1.Tag = MarkerGridColType.DeltaX;
            colY1.Tag = MarkerGridColType.Y1;
            colY2.Tag = MarkerGridColType.Y2;
            colY2Y1.Tag = MarkerGridColType.DeltaY;
            colT1.Tag = MarkerGridColType.T1;
            colT2.Tag = MarkerGridColType.T2;
            colT2T1.Tag = MarkerGridColType.DeltaT;
            colDYDX.Tag = MarkerGridColType.DyDx;
            colMin.Tag = MarkerGridColType.Min;
            colMax.Tag = MarkerGridColType.Max;
            colAverage.Tag = MarkerGridColType.Average;
            colStdDev.Tag = MarkerGridColType.StdDev;
            colComment1.Tag = MarkerGridColType.Comment1;
            colComment2.Tag = MarkerGridColType.Comment2;
            // Binds the empty initial list; UpdateSignals binds a new list each time the channels
            // change.
            grid.DataSource = rows;
            grid.MouseUp += OnMouseUp;

            //invisible by default
            colMax.Visible = false;
            colMin.Visible = false;
            colDYDX.Visible = false;
            colAverage.Visible = false;
            colStdDev.Visible = false;
            colComment1.Visible = false;
            colComment2.Visible = false;

            //serializer for hdSequence: always show time columns
            this.gridWithTSerializer = new GridLayoutSerializer(gridView, 2, null);

            //serializer for other: never show time columns
            colT2T1.Visible = false;
            colT2.Visible = false;
            colT1.Visible = false;
            bTimeColumnsVisible = false;
            var toSerialize = new List<string>(new[] { colT1.FieldName, colT2.FieldName, colT2T1.FieldName });
            this.gridWithoutTSerializer = new GridLayoutSerializer(gridView, 2, toSerialize);

            // Starts without time columns to match bTimeColumnsVisible = false; UpdateSignals or
            // LoadFromXml switch when the axis needs them.
            gridSerializer = gridWithoutTSerializer;
            gridSerializer.LoadLayoutFromRegistry(GridName);
            // Values for hidden columns are not computed, so a column that becomes visible through
            // either serializer triggers a full refresh.
            gridWithTSerializer.ColumnVisibilityChanged += OnColumnVisibilityChanged;
            gridWithoutTSerializer.ColumnVisibilityChanged += OnColumnVisibilityChanged;
            SizeChanged += OnSizeChanged;
            repositoryItemCheckEdit1.ImageOptions.ImageChecked = Icons.Gui.Standard.Images.Visible(16);
            repositoryItemCheckEdit1.ImageOptions.ImageUnchecked = Icons.Gui.Standard.Images.Invisible(16);
            dynamicVisibilityCheckEdit.ImageOptions.ImageChecked = Icons.Gui.All.Images.EyeVisibleInactive(16);
            dynamicVisibilityCheckEdit.ImageOptions.ImageUnchecked = Icons.Gui.All.Images.EyeInvisibleInactive(16);
            // Picks the check-box editor for each row of the visibility column.
            gridView.CustomRowCellEdit += OnCustomRowCellEdit;
        }

        /// <summary>
        /// A height set by anything other than SetDynamicHeight becomes the new limit for later
        /// automatic sizing.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            if (ignoreSizeChangedEvent) return;
            maxHeight = Height;
        }

        /// <summary>
        /// Writes the config properties first, then a MarkerGridColumns element with the
        /// time-column flag and the active layout; LoadFromXml reads the same element names.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            // Properties
            XmlHelper.AddElement(xmlOut, "MarkerGridHeight", this.Height);
            XmlHelper.AddElement(xmlOut, "MarkerGridBackground", manager.Config.MarkerGridBackgroundColor);
            XmlHelper.AddElement(xmlOut, "MarkerGridHeaderTextColor", manager.Config.MarkerGridHeaderTextColor);
            XmlHelper.AddElement(xmlOut, "MarkerGridColor", manager.Config.MarkerGridColor);
            manager.Config.ScaledMarkerGridFont.SaveToXml("MarkerGridFont", xmlOut);
            XmlHelper.AddElement(xmlOut, "MarkerGridFocusedBackgroundColor", manager.Config.MarkerGridFocusedBackgroundColor);
            XmlHelper.AddElement(xmlOut, "MarkerGridFocusedTextColorMode", manager.Config.MarkerGridFocusedTextColorMode);
            XmlHelper.AddElement(xmlOut, "MarkerGridFocusedTextColor", manager.Config.MarkerGridFocusedTextColor);
            
            // Grid columns and their settings
            xmlOut.WriteStartElement("MarkerGridColumns");
            XmlHelper.AddElement(xmlOut, "TimeColumnsVisible", bTimeColumnsVisible);
            gridSerializer.SaveLayout(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Each element keeps its current value when missing, because the current value is passed
        /// as the default. UpdateConfig applies the pen color and font before the layout is loaded.
        /// </summary>
        public void LoadFromXml(XmlNode root)
        {
            //Properties
            this.Height = XmlHelper.LoadElementInt(root, "MarkerGridHeight", this.Height);
            manager.Config.MarkerGridBackgroundColor = XmlHelper.LoadElementColor(root, "MarkerGridBackground", manager.Config.MarkerGridBackgroundColor);
            manager.Config.MarkerGridHeaderTextColor = XmlHelper.LoadElementColor(root, "MarkerGridHeaderTextColor", manager.Config.MarkerGridHeaderTextColor);
            manager.Config.MarkerGridColor = XmlHelper.LoadElementColor(root, "MarkerGridColor", manager.Config.MarkerGridColor);
            manager.Config.ScaledMarkerGridFont.LoadFromXml("MarkerGridFont", root);
            manager.Config.MarkerGridFocusedBackgroundColor = XmlHelper.LoadElementColor(root, "MarkerGridFocusedBackgroundColor", manager.Config.MarkerGridFocusedBackgroundColor);
            manager.Config.MarkerGridFocusedTextColorMode = XmlHelper.LoadElementInt(root, "MarkerGridFocusedTextColorMode", manager.Config.MarkerGridFocusedTextColorMode);
            manager.Config.MarkerGridFocusedTextColor = XmlHelper.LoadElementColor(root, "MarkerGridFocusedTextColor", manager.Config.MarkerGridFocusedTextColor);
            UpdateConfig();

            //Grid columns and their settings
            var columnsNode = root["MarkerGridColumns"];
            // Without a MarkerGridColumns element the current layout and serializer stay
            // unchanged.
            if (columnsNode == null) return;
            bTimeColumnsVisible = XmlHelper.LoadElementBool(columnsNode, "TimeColumnsVisible", bTimeColumnsVisible);
            // The serializer must match the saved flag before LoadLayout runs, so the layout
            // reaches the instance that owns those columns.
            gridSerializer = bTimeColumnsVisible ? gridWithTSerializer : gridWithoutTSerializer;
            gridSerializer.LoadLayout(columnsNode);
        }

        /// <summary>
        /// Only the visibility check-box column is ever editable; all value columns are read-only.
        /// </summary>
        public void SetAllowInteraction(bool bAllowInteraction)
        {
            colVisible.OptionsColumn.AllowEdit = bAllowInteraction;
        }

        /// <summary>
        /// Rebuilds rows from every y axis of every graph and reuses existing row objects, so their
        /// computed strings stay. Focus goes back to selectedChannel when it is still present.
        /// </summary>
        public void UpdateSignals(ChannelRef selectedChannel)
        {
            // Time columns are needed only when there is at least one graph and the first graph's
            // x axis is an HdLengthAxis.
            bool bNeedHdSequenceTimeColumns = manager.Graphs.Count > 0 && manager.Graphs[0].xAxis is HdLengthAxis;
            if (bNeedHdSequenceTimeColumns != bTimeColumnsVisible)
            {
                bTimeColumnsVisible = bNeedHdSequenceTimeColumns;
                gridSerializer = bTimeColumnsVisible ? gridWithTSerializer : gridWithoutTSerializer;
                // Switching the mode resets the newly chosen layout.
                gridSerializer.Reset();
            }

            bool bNewData = false;
            List<MarkerGridRow> newRows = new List<MarkerGridRow>();
            int visibleCount = 0;
            // get all the channels for our grid
            foreach (var graph in manager.Graphs)
            {
                foreach (var yAxis in graph.yAxises)
                {
                    foreach (var channel in yAxis.channelRefs)
                    {
                        if (!channel.GetValueIsSupported) continue;

                        // is this channel already displayed in our observer ?
                        var oldRow = rows.Find(m => m.Channel == channel);
                        if (oldRow != null)
                        {
                            newRows.Add(oldRow);
                        }
                        else
                        {
                            //add new entry for observer
                            bNewData = true;
                            newRows.Add(new MarkerGridRow(channel));
                        }
                        // Counts every row added, whether the channel is visible or not, so the
                        // height fits all rows.
                        visibleCount++;
                    }
                }
            }
            SetDynamicHeight(visibleCount);
            // Read before rows is replaced, so the old index can be clamped below.
            int selectedRow = gridView.FocusedRowHandle;
            rows = newRows;
            // Only newly added rows lack values; if nothing is new, the existing strings are kept
            // and the recalculation is skipped.
            if( bNewData ) UpdateAllData(false);
            
            //update observer colors
            gridView.Appearance.Empty.BackColor = manager.Config.MarkerGridBackgroundColor;

            //force update 
            bIgnoreRowChange = true;
            grid.DataSource = rows;
            gridView.LayoutChanged();
            bIgnoreRowChange = false;

            // For example, with the old focus on index 5, a selected channel that is gone and 3
            // rows left, focus moves to index 2. With no rows the handle becomes -1.
            int index = rows.FindIndex(m => m.Channel == selectedChannel);
            if (index >= 0)
            {
                gridView.FocusedRowHandle = index;
            }
            else
            {
                gridView.FocusedRowHandle = Math.Min(gridView.DataRowCount-1, selectedRow);
            }
        }

        /// <summary>
        /// Height is one header line plus one line per signal, each font height + 6 pixels, plus 1.
        /// With a 13-pixel font and 3 signals: (13 + 6) * 4 + 1 = 77. With maxHeight 120 the cap is
        /// 122. No signals gives height 0.
        /// </summary>
        private void SetDynamicHeight(int signalCount)
        {
            int newHeight = 0;

            if (signalCount > 0)
            {
                newHeight = (manager.Config.ScaledMarkerGridFont.ActualFont.Height + 6) * (1 + signalCount) + 1;
            }

            if (newHeight > maxHeight + 2)  // +2 because the standard border style actually needs a bit more space
                newHeight = maxHeight + 2;

            // Skipping an unchanged height avoids raising SizeChanged when nothing changed.
            if (Height == newHeight) return;

            ignoreSizeChangedEvent = true;
            Height = newHeight;
            ignoreSizeChangedEvent = false;
        }

        /// <summary>
        /// Does nothing without an x axis. In realtime mode it uses the single realtime position;
        /// otherwise it recomputes every row from each set grid marker. With bUpdateVisibleColumn
        /// the layout is rebuilt and focus kept; otherwise the grid is only repainted.
        /// </summary>
        public void UpdateAllData(bool bUpdateVisibleColumn)
        {
            if (manager.XAxis == null)
                return;

            if (manager.Realtime)
            {
                UpdateRealtimeData();
            }
            else
            {
                // Null markers are skipped, so their previous values and strings stay in the
                // arrays.
                for (int i = 0; i < manager.gridMarkers.Length; ++i)
                {
                    Marker m = manager.gridMarkers[i];
                    if (m == null)
                        continue;
                    timestamps[i] = m.Timestamp;
                    x[i] = m.ScalePosition;
                    xStr[i] = FormatXValue(m.Timestamp, m.ScalePosition);
                    // Time strings are only formatted while the T1 column is shown.
                    if (colT1.Visible)
                        tStr[i] = FormatTValue(m.Timestamp, false);
                    // Also recomputes the delta strings and every row's y values and statistics
                    // for this marker.
                    UpdateMarkerData(i, m.Timestamp, m.ScalePosition);
                }
            }

            //update grid
            if (bUpdateVisibleColumn)
            {
                // LayoutChanged can move the focus, so the handle is saved and set back with
                // selection reporting suppressed.
                int selectedRow = gridView.FocusedRowHandle;
                bIgnoreRowChange = true;
                gridView.LayoutChanged();
                gridView.FocusedRowHandle = selectedRow;
                bIgnoreRowChange = false;
            }
            else
                gridView.Invalidate();
        }

        /// <summary>
        /// Fills marker 1 from the x-axis position that PixelToScalePosition gives for pixel -2. It
        /// sets marker 2 and every between-marker statistic to "-" and uses the whole x-axis value
        /// range as delta x.
        /// </summary>
        public void UpdateRealtimeData()
        {
            if (manager.XAxis == null)
                return;

            // x
            long t; double x;

            manager.XAxis.PixelToScalePosition(-2, out t, out x);
            timestamps[0] = t;
            this.x[0] = x;
            xStr[0] = FormatXValue(t, x);

            xStr[1] = "-";
            string dxstr = FormatXAxisRange(-1);
            // The delta column is repainted only when its text changes, while X1 and Y1 are
            // repainted on every call.
            if (DeltaXStr != dxstr)
            {
                DeltaXStr = dxstr;
                InvalidateColumn(MarkerGridColType.DeltaX);
            }

            // y
            foreach (MarkerGridRow row in rows)
            {
                // Hidden channels get NaN, which shows as "-". Text channels show GetText at that
                // position, or "-" when GetText returns null.
                double dy = row.Channel.IsVisible ? row.Channel.GetDouble(t, x, false) : double.NaN;
                row.Y[0] = dy;
                if (double.IsNaN(dy) || double.IsInfinity(dy))
                {
                    if (row.Channel.IsText)
                        row.YStr[0] = row.Channel.GetText(t, x, true) ?? "-";
                    else
                        row.YStr[0] = "-";
                }
                else
                    row.YStr[0] = row.Channel.FormatValue(dy, true);
                row.YStr[1] = "-";
                row.DeltaY = "-";
                row.YMin = "-";
                row.YMax = "-";
                row.Average = "-";
                row.StdDev = "-";
            }
            InvalidateColumn(MarkerGridColType.X1);
            InvalidateColumn(MarkerGridColType.Y1);

            //timestamps
            if (!colT1.Visible) return;

            // In realtime mode delta time is the length of the x-axis range, not a difference
            // between markers.
            dxstr = FormatTValue(manager.XAxis.Range.Range.Ticks, true);
            tStr[0] = FormatTValue(t, false);
            tStr[1] = "-";
            if (DeltaTStr != dxstr)
            {
                DeltaTStr = dxstr;
                InvalidateColumn(MarkerGridColType.DeltaT);
            }
            InvalidateColumn(MarkerGridColType.T1);
        }

        /// <summary>
        /// Stores one marker's position, then recomputes delta x, each row's y value, delta y, and
        /// the min, max, average and standard deviation between the markers, and repaints the
        /// affected columns. Indexes outside 0..1 or a missing x axis are ignored.
        /// </summary>
        public void UpdateMarkerData(int markerIndex, long timestamp, double scalePos)
        {
            if (manager.XAxis == null || markerIndex < 0 ||
                markerIndex >= timestamps.Length)
                return;

            timestamps[markerIndex] = timestamp;
            x[markerIndex] = scalePos;
            xStr[markerIndex] = FormatXValue(timestamp, scalePos);

            if (manager.Realtime)
                DeltaXStr = FormatXAxisRange(-1);
            else
            {
                // A time scale formats both the time and the scale difference (marker 2 minus
                // marker 1); any other scale formats only the scale difference.
                ITimeScale ts = manager.XAxis.ZoomedScale as ITimeScale;
                if (ts != null)
                    DeltaXStr = ts.FormatValue(manager, timestamps[1] - timestamps[0], x[1] - x[0], 2, true, -1);
                else
                    DeltaXStr = manager.XAxis.ZoomedScale.FormatValue(x[1] - x[0], 2, -1);

            }

            // Min, max, average and standard deviation read data over the whole span between the markers. The ranges
            // are therefore computed once for all rows, and only while one of those columns is
            // visible. With neither ranges nor isLengthBased set, min and max stay "-".
            List<TimeRange> minMaxRanges = null;
            // Set for PlrLengthAxis, whose statistics come from cached per-block data instead of
            // time ranges.
            bool isLengthBased = false;
            if (!manager.Realtime)
            {
                //if we have to calculate averages (which is expensive), it is better to do this once
                if (colMin.Visible || colMax.Visible || colAverage.Visible || colStdDev.Visible)
                {
                    if (manager.XAxis is PlrLengthAxis)
                        isLengthBased = true;
                    else
                    {
                        // A segmented axis gives one range per segment; any other axis gives its
                        // whole range as a single range.
                        var axis = manager.XAxis as ISegmentedAxis;
                        if (axis != null)
                            minMaxRanges = axis.GetRanges();
                        else
                            minMaxRanges = new List<TimeRange> {manager.XAxis.Range};

                        if (minMaxRanges != null)
                        {
                            // Each range is clipped to the span between the markers, whatever
                            // their order. For ranges [0,100] and [200,300] with markers at 250
                            // and 50, the span is [50,250], leaving [50,100] and [200,250].
                            var minMaxTimeRange = new TimeRange(Math.Min(timestamps[0], timestamps[1]),
                                Math.Max(timestamps[0], timestamps[1]));
                            // Walking backwards lets RemoveAt drop ranges that end up empty
                            // without skipping the next one.
                            for (int i = minMaxRanges.Count - 1; i >= 0; i--)
                            {
                                var range = minMaxRanges[i];
                                range.Intersect(minMaxTimeRange);
                                if (range.IsEmpty)
                                    minMaxRanges.RemoveAt(i);
                                else
                                    minMaxRanges[i] = range;
                            }
                        }
                    }
                }
            }
            // The same clipped ranges are used for every row, so the clipping above runs once per
            // call, not once per row.
            foreach (MarkerGridRow row in rows)
            {
                // y
                double dy = row.Channel.IsVisible ? row.Channel.GetDouble(timestamp, scalePos, !row.Channel.DrawSteps) : double.NaN;
                // Both markers' values stay in row.Y, so delta y can use the value from the other
                // marker's last update.
                row.Y[markerIndex] = dy;
                if( double.IsNaN(dy) || double.IsInfinity(dy))
                {
                    if (row.Channel.IsText)
                        row.YStr[markerIndex] = row.Channel.GetText(timestamp, scalePos, true) ?? "-";
                    else
                        row.YStr[markerIndex] = "-";
                }
                else
                    row.YStr[markerIndex] = row.Channel.FormatValue(dy, true);

                //Delta Y
                double dDeltaY = row.Y[1] - row.Y[0];
                if (double.IsNaN(dy) || double.IsInfinity(dy))
                    row.DeltaY = "-";
                else
                    row.DeltaY = row.Channel.FormatValue(dDeltaY, true);

                //Min, Max
                row.YMin = "-";
                row.YMax = "-";

                if (minMaxRanges != null)
                    SetMinMaxTimeBased(row, minMaxRanges);
                else if (isLengthBased)
                    SetMinMaxLengthBased(row);

                //Average
                if (isLengthBased)
                    SetAverageLengthBased(row);
                else
                    SetAverageTimeBased(row);

                //Standard Deviation
                if (isLengthBased)
                    SetStandardDeviationLengthBased(row);
                else
                    SetStandardDeviationTimeBased(row);
            }

            // Only this marker's X and Y columns change, but every delta and statistic column
            // depends on both markers.
            InvalidateColumn((markerIndex == 0) ? MarkerGridColType.X1 : MarkerGridColType.X2);
            InvalidateColumn((markerIndex == 0) ? MarkerGridColType.Y1 : MarkerGridColType.Y2);
            InvalidateColumn(MarkerGridColType.DeltaX);
            InvalidateColumn(MarkerGridColType.DeltaY);
            InvalidateColumn(MarkerGridColType.DyDx);
            InvalidateColumn(MarkerGridColType.Min);
            InvalidateColumn(MarkerGridColType.Max);
            InvalidateColumn(MarkerGridColType.Average);
            InvalidateColumn(MarkerGridColType.StdDev);

            //timestamps
            if (colT1.Visible || colT2.Visible || colT2T1.Visible)
            {
                tStr[markerIndex] = FormatTValue(timestamp, false);
                if (manager.Realtime)
                    DeltaTStr = FormatTValue(manager.XAxis.Range.Range.Ticks, true);
                else
                    DeltaTStr = FormatTValue(timestamps[1] - timestamps[0], true);
                InvalidateColumn((markerIndex == 0) ? MarkerGridColType.T1 : MarkerGridColType.T2);
                InvalidateColumn(MarkerGridColType.DeltaT);
            }
        }

        /// <summary>
        /// Takes the lowest minimum and highest maximum over all clipped ranges, skipping ranges
        /// where GetMinMaxNew reports not ok. If no range succeeds the sentinels stay and the cells
        /// keep "-".
        /// </summary>
        private void SetMinMaxTimeBased(MarkerGridRow row, List<TimeRange> minMaxRanges)
        {
            if (!colMin.Visible && !colMax.Visible) return;

            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (TimeRange range in minMaxRanges)
            {
                bool ok;
                double tmpMin, tmpMax;
                row.Channel.GetMinMaxNew(range, false, out ok, out tmpMin, out tmpMax);
                if (ok)
                {
                    if (tmpMin < min)
                    {
                        min = tmpMin;
                    }
                    if (tmpMax > max)
                    {
                        max = tmpMax;
                    }
                }
            }

            if (min != double.MaxValue)
                row.YMin = row.Channel.FormatValue(min, true);

            if (max != double.MinValue)
                row.YMax = row.Channel.FormatValue(max, true);
        }

        /// <summary>
        /// Gets the same sentinel-based result from the length-based block data; the sentinels mean
        /// no block overlapped.
        /// </summary>
        private void SetMinMaxLengthBased(MarkerGridRow row)
        {
            if (!colMin.Visible && !colMax.Visible) return;

            double min, max;
            GetLengthBasedMinMax(row.Channel, out min, out max);

            if (min != double.MaxValue)
                row.YMin = row.Channel.FormatValue(min, true);

            if (max != double.MinValue)
                row.YMax = row.Channel.FormatValue(max, true);
        }

        /// <summary>
        /// The average covers the span between the two marker timestamps; double.MaxValue from
        /// GetAverage means no result and shows "-".
        /// </summary>
        private void SetAverageTimeBased(MarkerGridRow row)
        {
            if (!colAverage.Visible) return;

            TimeRange range = new TimeRange(Math.Min(timestamps[0], timestamps[1]), Math.Max(timestamps[0], timestamps[1]));
            double average = row.Channel.GetAverage(range);
            if (average != double.MaxValue)
                row.Average = row.Channel.FormatValue(average, true);
            else
                row.Average = "-";
        }

        private void SetAverageLengthBased(MarkerGridRow row)
        {
            if (!colAverage.Visible) return;

            double average = GetLengthBasedAverage(row.Channel);
            if (average != double.MaxValue)
                row.Average = row.Channel.FormatValue(average, true);
            else
                row.Average = "-";
        }

        /// <summary>
        /// Averages the averages of the blocks that overlap the marker span, without weighting, so
        /// blocks averaging 2 and 4 give 3 whatever their lengths. Returns double.MaxValue when no
        /// data exists or no block gave a value.
        /// </summary>
        private double GetLengthBasedAverage(ChannelRef channel)
        {
            int beginIndex, endIndex;
            long begin, end;
            LinkedList<CachedXYData> data = PrepareLengthBasedData(channel, out beginIndex, out endIndex, out begin,
                out end);
            if (data == null)
                return double.MaxValue;

            double sum = 0;
            int count = 0;
            var lastOne = false;
            foreach (CachedXYData cxyd in data)
            {
                // A block covering the whole span marks the end of the walk; the loop stops after
                // processing the first overlapping block once this is set.
                if (begin >= cxyd.BeginTime && end <= cxyd.EndTime)
                {
                    lastOne = true;
                }
                // A block overlaps when it ends at or after begin and starts at or before end.
                if (cxyd.EndTime >= begin && cxyd.BeginTime <= end)
                {
                    // The block starting exactly at begin is limited from the begin marker's scale
                    // position; the others start at 0.
                    double beginScale = (cxyd.BeginTime == begin) ? x[beginIndex] : 0;
                    // The block whose BeginTime equals end gets the end marker's scale position as
                    // upper limit; the others use double.MaxValue, meaning no upper limit.
                    double endScale = (cxyd.BeginTime == end) ? x[endIndex] : double.MaxValue;
                    double value = cxyd.GetAverage(beginScale, endScale);
                    if (value != double.MaxValue)
                    {
                        sum += value;
                        count++;
                    }
                    if (lastOne)
                        break;
                }
            }

            if (count == 0)
                return double.MaxValue;

            return sum/count;
        }

        /// <summary>
        /// Uses the same walk and scale limits as GetLengthBasedAverage. min and max remain
        /// double.MaxValue and double.MinValue when there is no data or no overlapping block.
        /// </summary>
        protected void GetLengthBasedMinMax(ChannelRef channel, out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;

            int beginIndex, endIndex;
            long begin, end;
            LinkedList<CachedXYData> data = PrepareLengthBasedData(channel, out beginIndex, out endIndex, out begin,
                out end);
            if (data == null)
                return;

            bool lastOne = false;
            foreach (CachedXYData cxyd in data)
            {
                if (begin >= cxyd.BeginTime && end <= cxyd.EndTime)
                {
                    lastOne = true;
                }

                if (cxyd.EndTime >= begin && cxyd.BeginTime <= end)
                {
                    double beginScale = (cxyd.BeginTime == begin) ? x[beginIndex] : 0;
                    double endScale = (cxyd.BeginTime == end) ? x[endIndex] : double.MaxValue;

                    double tmpMin, tmpMax;
                    cxyd.GetMinMax(beginScale, endScale, out tmpMin, out tmpMax);
                    if (tmpMin < min)
                    {
                        min = tmpMin;
                    }
                    if (tmpMax > max)
                    {
                        max = tmpMax;
                    }
                    if (lastOne)
                        break;
                }
            }
        }

        /// <summary>
        /// Finds the channel's length-based blocks and orders the two markers. Returns null, with
        /// begin and end set to 0, for a non-PlrLengthAxis axis or no data.
        /// </summary>
        private LinkedList<CachedXYData> PrepareLengthBasedData(ChannelRef channel, out int beginIndex, out int endIndex, out long begin, out long end)
        {
            begin = 0;
            end = 0;
            beginIndex = 0;
            endIndex = 1;

            PlrLengthAxis axis = manager.XAxis as PlrLengthAxis;
            if (axis == null)
                return null;

            LinkedList<CachedXYData> data = axis.GetAllLengthBasedChannelData(channel);
            if (data == null || data.Count == 0)
                return null;

            // For timestamps 500 and 300 the indices swap, so begin = 300 and end = 500, and x[1]
            // gives the begin scale position.
            if (timestamps[0] > timestamps[1])
            {
                beginIndex = 1;
                endIndex = 0;
            }
            else if (timestamps[0] == timestamps[1])
            {
                // On equal timestamps the markers' scale positions decide the order; this reads
                // manager.gridMarkers directly, so both markers must exist here.
                if (manager.gridMarkers[0].ScalePosition > manager.gridMarkers[1].ScalePosition)
                {
                    beginIndex = 1;
                    endIndex = 0;
                }
            }

            begin = timestamps[beginIndex];
            end = timestamps[endIndex];
            return data;
        }

        /// <summary>
        /// Shows "-" when GetStandardDeviationLengthBased gives double.MaxValue.
        /// </summary>
        private void SetStandardDeviationLengthBased(MarkerGridRow row)
        {
            if (!colStdDev.Visible) return;

            double standardDeviation = GetStandardDeviationLengthBased(row.Channel);
            if (standardDeviation != double.MaxValue)
                row.StdDev = row.Channel.FormatValue(standardDeviation, true);
            else
                row.StdDev = "-";
        }

        /// <summary>
        /// Population standard deviation of the per-block averages around their unweighted mean.
        /// Block averages 2 and 4 give mean 3, squared differences 1 and 1, so sqrt(2/2) = 1.
        /// </summary>
        private double GetStandardDeviationLengthBased(ChannelRef channel)
        {
            int beginIndex, endIndex;
            long begin, end;
            LinkedList<CachedXYData> data = PrepareLengthBasedData(channel, out beginIndex, out endIndex, out begin,
                out end);
            if (data == null)
                return double.MaxValue;

            double sum = 0;
            int count = 0;
            // Calls GetLengthBasedAverage, which walks the same data again with the same limits,
            // so the mean and the differences cover the same blocks.
            var average = GetLengthBasedAverage(channel);
            var lastOne = false;
            foreach (CachedXYData cxyd in data)
            {
                if (begin >= cxyd.BeginTime && end <= cxyd.EndTime)
                {
                    lastOne = true;
                }
                if (cxyd.EndTime >= begin && cxyd.BeginTime <= end)
                {
                    double beginScale = (cxyd.BeginTime == begin) ? x[beginIndex] : 0;
                    double endScale = (cxyd.BeginTime == end) ? x[endIndex] : double.MaxValue;
                    double value = cxyd.GetAverage(beginScale, endScale);
                    if (value != double.MaxValue)
                    {
                        double diff = value - average;
                        sum += diff * diff;
                        count++;
                    }
                    if (lastOne)
                        break;
                }
            }

            if (count == 0)
                return double.MaxValue;

            return Math.Sqrt(sum / count);
        }

        /// <summary>
        /// Uses the same span as SetAverageTimeBased; double.MaxValue means no result.
        /// </summary>
        private void SetStandardDeviationTimeBased(MarkerGridRow row)
        {
            if (!colStdDev.Visible) return;

            TimeRange range = new TimeRange(Math.Min(timestamps[0], timestamps[1]), Math.Max(timestamps[0], timestamps[1]));
            double standardDeviation = row.Channel.GetStandardDeviation(range);
            if (standardDeviation != double.MaxValue)
                row.StdDev = row.Channel.FormatValue(standardDeviation, true);
            else
                row.StdDev = "-";
        }

        /// <summary>
        /// Focuses the first row whose channel matches, without reporting it back to the manager.
        /// With no match the handle is set to int.MinValue, so no row of this grid stays focused.
        /// </summary>
        public void SelectChannel(ChannelRef channel)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i].Channel == channel)
                {
                    bIgnoreRowChange = true;
                    gridView.FocusedRowHandle = i;
                    bIgnoreRowChange = false;
                    return;
                }
            }

            bIgnoreRowChange = true;
            gridView.FocusedRowHandle = int.MinValue;
            bIgnoreRowChange = false;
        }

        /// <summary>
        /// LayoutChanged makes gridView_RowStyle run again, and that is where the Config colors are
        /// read.
        /// </summary>
        public void UpdateColors()
        {
            gridView.LayoutChanged();
        }

        /// <summary>
        /// Gives NaN when either marker has no x text yet. On an HdLengthAxis the difference is
        /// divided by 1000: x values 2500 and 500 give 2.0. The result is the divisor for the DyDx
        /// column.
        /// </summary>
        private double GetDeltaX()
        {
            if (xStr[1] == "-" || xStr[0] == "-")
                return double.NaN;

            if (manager.XAxis is HdLengthAxis)
                return (x[1] - x[0]) / 1000.0;
            else
                return x[1] - x[0];
        }

        /// <summary>
        /// A zero timestamp means the marker is not set and gives "-". Time scales get both
        /// timestamp and scale position; other scales only the scale position.
        /// </summary>
        public string FormatXValue(long timestamp, double scalePos, bool asDelta=false, int precision = -1)
        {
            if (timestamp == 0)
                return "-";
            ITimeScale ts = manager.XAxis.ZoomedScale as ITimeScale;
            if (ts != null)
                return ts.FormatValue(manager, timestamp, scalePos, 2, asDelta, precision);
            return manager.XAxis.ZoomedScale.FormatValue(scalePos, 2, precision);
        }

        /// <summary>
        /// In realtime mode the arguments are ignored and the x-axis range length is formatted
        /// instead.
        /// </summary>
        public string FormatDeltaXValue(long t1, double scale1, long t2, double scale2, int precision = -1)
        {
            if (manager.Realtime)
            {
                var ts = manager.XAxis.ZoomedScale as ITimeScale;
                if (ts != null)
                    return ts.FormatValue(manager, manager.XAxis.Range.Range.Ticks, double.NaN, 2, true, precision);
                return manager.XAxis.ZoomedScale.FormatValue(manager.XAxis.Range.Range.TotalSeconds, 2, precision);
            }
            else
            {
                var ts = manager.XAxis.ZoomedScale as ITimeScale;
                if (ts != null)
                    return ts.FormatValue(manager, t2 - t1, scale2 - scale1, 2, true, precision);
                return manager.XAxis.ZoomedScale.FormatValue(scale2 - scale1, 2, precision);
            }
        }

        /// <summary>
        /// Returns the formatted delta value of the x axis ranges.
        /// </summary>
        public string FormatXAxisRange(int precision)
        {
            // Non-time scales receive ValueRange unchanged.
            ITimeScale ts = manager.XAxis.ZoomedScale as ITimeScale;
            if (ts != null)
                return ts.FormatValue(manager, (long)(manager.XAxis.ValueRange*10),		//ticks
                                        double.NaN, 2, true, precision);
            return manager.XAxis.ZoomedScale.FormatValue(manager.XAxis.ValueRange, 2, precision);
        }

        /// <summary>
        /// Empty for a zero timestamp or a non-time scale, so T cells are blank rather than "-" in
        /// those cases.
        /// </summary>
        private string FormatTValue(long timestamp, bool asDelta)
        {
            if (timestamp == 0)
                return string.Empty;

            ITimeScale ts = manager.XAxis.ZoomedScale as ITimeScale;
            if (ts != null)
                return ts.FormatTime(manager, timestamp, asDelta);
            return string.Empty;
        }

        /// <summary>
        /// Finds the column tagged colType and repaints that cell in each visible row, stepping
        /// from TopRowIndex with GetNextVisibleRow until it returns int.MinValue. Does nothing when
        /// that column is hidden or missing.
        /// </summary>
        private void InvalidateColumn(MarkerGridColType colType)
        {
            GridColumn col = null;
            foreach (GridColumn iCol in gridView.Columns)
            {
                var tag = iCol.Tag;
                if (tag is MarkerGridColType mco)
                {
                    if (mco == colType)
                    {
                        if (!iCol.Visible)
                            return;
                        col = iCol;
                        break;
                    }
                }
            }
            if (col == null)
                return;

            for (int iVisRow = gridView.TopRowIndex; iVisRow != int.MinValue; iVisRow = gridView.GetNextVisibleRow(iVisRow))
                gridView.InvalidateRowCell(gridView.GetVisibleRowHandle(iVisRow), col);
        }

        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Values for indexes past the current rows are left as the grid's own text.
            if (e.ListSourceRowIndex >= rows.Count)
                return;

            try
            {
                // Casting the Tag throws for a column without a MarkerGridColType; the catch below
                // absorbs that along with indexing errors.
                switch ((MarkerGridColType)e.Column.Tag)
                {
                    case MarkerGridColType.Visible:
                        // The visibility column shows "1" or "0" as text; the check-box editor
                        // draws its own icons.
                        e.DisplayText = rows[e.ListSourceRowIndex].IsVisible ? "1" : "0";
                        break;
                    case MarkerGridColType.Name:
                        e.DisplayText = rows[e.ListSourceRowIndex].Name;
                        break;
                    case MarkerGridColType.X1:
                        e.DisplayText = xStr[0];
                        break;
                    case MarkerGridColType.X2:
                        e.DisplayText = xStr[1];
                        break;
                    case MarkerGridColType.DeltaX:
                        e.DisplayText = DeltaXStr;
                        break;
                    case MarkerGridColType.Y1:
                        e.DisplayText = rows[e.ListSourceRowIndex].YStr[0];
                        break;
                    case MarkerGridColType.Y2:
                        e.DisplayText = rows[e.ListSourceRowIndex].YStr[1];
                        break;
                    case MarkerGridColType.DeltaY:
                        e.DisplayText = rows[e.ListSourceRowIndex].DeltaY;
                        break;
                    case MarkerGridColType.T1:
                        e.DisplayText = tStr[0];
                        break;
                    case MarkerGridColType.T2:
                        e.DisplayText = tStr[1];
                        break;
                    case MarkerGridColType.DeltaT:
                        e.DisplayText = DeltaTStr;
                        break;
                    case MarkerGridColType.DyDx:
                        // DyDx is computed on every paint from the row's values and GetDeltaX, not
                        // stored in the row.
                        e.DisplayText = rows[e.ListSourceRowIndex].GetDyDx(GetDeltaX());
                        break;
                    case MarkerGridColType.Min:
                        e.DisplayText = rows[e.ListSourceRowIndex].YMin;
                        break;
                    case MarkerGridColType.Max:
                        e.DisplayText = rows[e.ListSourceRowIndex].YMax;
                        break;
                    case MarkerGridColType.Average:
                        e.DisplayText = rows[e.ListSourceRowIndex].Average;
                        break;
                    case MarkerGridColType.Comment1:
                        e.DisplayText = rows[e.ListSourceRowIndex].Comment1;
                        break;
                    case MarkerGridColType.Comment2:
                        e.DisplayText = rows[e.ListSourceRowIndex].Comment2;
                        break;
                    case MarkerGridColType.StdDev:
                        e.DisplayText = rows[e.ListSourceRowIndex].StdDev;
                        break;
                }
            }
            catch (Exception)
            {
                // it is possible that the rows list is already cleared, but the grid may try to get some data again
            }
        }

        /// <summary>
        /// Rows whose channel uses dynamic visibility get the read-only check box with eye icons;
        /// the others get the editable one. Skipped while the control is hidden.
        /// </summary>
        private void OnCustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (!Visible) return;
            if (e.Column != colVisible) return;
            e.RepositoryItem = rows[e.RowHandle].Channel.IsUsingDynamicVisibility ? dynamicVisibilityCheckEdit : repositoryItemCheckEdit1;
        }

        /// <summary>
        /// Marking the editor modified and closing it commits the new check state to the row at
        /// once, without waiting for focus to leave the cell.
        /// </summary>
        private void repositoryItemCheckEdit1_EditValueChanged(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.CheckEdit c = sender as DevExpress.XtraEditors.CheckEdit;
            if (c == null) return;
            c.IsModified = true;
            gridView.CloseEditor();
        }

        /// <summary>
        /// Applies the configured grid line color to the shared pen and the scaled font to every
        /// appearance of the view.
        /// </summary>
        public void UpdateConfig()
        {
            if (gridLinePen.Color != manager.Config.MarkerGridColor)
                gridLinePen.Color = manager.Config.MarkerGridColor;

            foreach (AppearanceObject appObj in gridView.Appearance)
            {
                appObj.Font = manager.Config.ScaledMarkerGridFont.ActualFont;
            }
        }

        /// <summary>
        /// Draws the indicator's right border in the configured grid color and marks the event
        /// handled, so the default indicator is not drawn. Any indicator icon is drawn from the
        /// horizontal middle, a third of the way down.
        /// </summary>
        private void GridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            //paint right vertical border
            e.Graphics.DrawLine(gridLinePen, e.Bounds.X + e.Bounds.Width - 1, e.Bounds.Y, e.Bounds.X + e.Bounds.Width - 1, e.Bounds.Y + e.Bounds.Height);
            e.Handled = true;

            //paint icon
            if (e.Info.ImageIndex < 0)
                return;
            var imageList = e.Info.ImageCollection as ImageList;
            if (imageList == null) return;

            Image icon = imageList.Images[e.Info.ImageIndex];
            e.Graphics.DrawImage(icon, 
                new Point(e.Bounds.X + e.Bounds.Width / 2,
                            e.Bounds.Y + e.Bounds.Height / 3));
        }

        private void GridView_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
        {
            e.Appearance.ForeColor = manager.Config.MarkerGridHeaderTextColor;

            //paint borders
            e.Graphics.DrawRectangle(gridLinePen, e.Bounds.X - 1, e.Bounds.Y - 1, e.Bounds.Width, e.Bounds.Height);
            
            //paint text
            e.Appearance.DrawString(e.Cache, e.Info.Caption, e.Info.CaptionRect);
            e.Handled = true;
        }

        /// <summary>
        /// Selected rows use the focused background; their text uses the channel's signal color
        /// when MarkerGridFocusedTextColorMode is 0 and the fixed focused text color otherwise.
        /// Other rows always use the signal color.
        /// </summary>
        private void gridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            var row = this.gridView.GetRow(e.RowHandle) as MarkerGridRow;
            if( row?.Channel == null)
                return;

            if (e.State.HasFlag(GridRowCellState.Selected))
            {
                e.Appearance.BackColor = manager.Config.MarkerGridFocusedBackgroundColor;
                e.Appearance.ForeColor = (manager.Config.MarkerGridFocusedTextColorMode == 0)
                    ? manager.Config.SignalColors[row.Channel.ColorIndex]
                    : manager.Config.MarkerGridFocusedTextColor;
            }
            else
            {
                e.Appearance.BackColor = manager.Config.MarkerGridBackgroundColor;
                e.Appearance.ForeColor = manager.Config.SignalColors[row.Channel.ColorIndex];
            }
            // The grid line colors are set again on every row paint, so a changed MarkerGridColor
            // shows without any extra call.
            gridView.Appearance.VertLine.BackColor = manager.Config.MarkerGridColor;
            gridView.Appearance.HorzLine.BackColor = manager.Config.MarkerGridColor;
        }

        /// <summary>
        /// Reports user focus changes to the manager; handles outside rows, such as negative ones,
        /// are ignored.
        /// </summary>
        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (bIgnoreRowChange) return;
            if (e.FocusedRowHandle >= 0 && e.FocusedRowHandle < rows.Count)
            {
                manager.SetSelectedChannel(rows[e.FocusedRowHandle].Channel, this);
            }
        }
        /// <summary>
        /// Shows the manager's popup at the click position converted to screen coordinates.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                manager.OnShowPopup(this, this.PointToScreen(new Point(e.X,e.Y)));
        }

        #region IPrintable implementation

        public Size PixelSize => ClientSize;

        /// <summary>
        /// Redraws the grid's current view info scaled into printRect, using print colors that
        /// PrintHelper keeps visible against the background. Only rows present in viewInfo.RowsInfo
        /// are printed, and the text comes from gridView_CustomColumnDisplayText.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect)
        {
            if (printRect.Width <= 0 || printRect.Height <= 0)
                return;

            var layout = new ProportionalPrintLayout(ClientRectangle, printRect);
            Color bkColor = PrintHelper.EnsureVisibility(SystemColors.Control, manager.PrintConfig.BackColor);
            Color fgColor = PrintHelper.EnsureVisibility(Color.Black, bkColor);
            SolidBrush backgroundBrush = new SolidBrush(bkColor);
            SolidBrush brush = new SolidBrush(fgColor);
            Pen gridPen = new Pen(manager.PrintConfig.GridLinesColor, 1f);
            StringFormat strFormatLeft = new StringFormat();
            strFormatLeft.Alignment = StringAlignment.Near;
            strFormatLeft.LineAlignment = StringAlignment.Center;
            StringFormat strFormatCenter = new StringFormat();
            strFormatCenter.Alignment = StringAlignment.Center;
            strFormatCenter.LineAlignment = StringAlignment.Center;

            //fill background
            GridViewInfo viewInfo = gridView.GetViewInfo() as GridViewInfo;
            Rectangle rHeader = viewInfo.ViewRects.ColumnPanel;
            Rectangle rHeaderTrans = layout.GetRectangle(rHeader);
            // Covers the header and the whole rows area; the column rectangles are stretched to
            // this height so their outlines form the vertical grid lines.
            int headerHeight = layout.GetHeight(rHeader.Height + viewInfo.ViewRects.Rows.Height, true);
            printGfx.FillRectangle(backgroundBrush, rHeaderTrans);

            //draw headers
            var rColumns = new List<Rectangle>();
            for (int i = 0; i < viewInfo.ColumnsInfo.Count; i++)
            {
                GridColumnInfoArgs info = viewInfo.ColumnsInfo[i];
                Rectangle rCur = layout.GetRectangle(info.Bounds);
                if (!string.IsNullOrEmpty(info.Caption))
                {
                    // Column index 1 is the name column and is left aligned; all others are
                    // centered.
                    printGfx.DrawString(info.Caption, info.Appearance.Font, brush, rCur, (i == 1) ? strFormatLeft : strFormatCenter);
                }
                rColumns.Add(rCur);
            }

            // Clears the first column over the full height, and the cell loop starts at index 1,
            // so the visibility column prints empty.
            printGfx.FillRectangle(backgroundBrush, new Rectangle(rHeaderTrans.X, rHeaderTrans.Y, rColumns[0].Width, headerHeight));

            //draw cells
            Font rowFont = gridView.Appearance.Row.Font;
            foreach (GridRowInfo rowInfo in viewInfo.RowsInfo)
            {
                Rectangle rRowTrans = layout.GetRectangle(rowInfo.Bounds);
                Rectangle rCur = new Rectangle(0, rRowTrans.Top, 0, rRowTrans.Height);
                for(int i=1; i<rColumns.Count; i++)
                {
                    GridColumn col = viewInfo.ColumnsInfo[i].Column;
                    if (col == null)
                        continue; //MarkerRow in front
                    CustomColumnDisplayTextEventArgs arg = new CustomColumnDisplayTextEventArgs(rowInfo.RowHandle, col, null);
                    gridView_CustomColumnDisplayText(gridView, arg);
                    rCur.X = rColumns[i].X;
                    rCur.Width = rColumns[i].Width;
                    System.Drawing.Brush textBrush = Brushes.Black;
                    if (arg.ListSourceRowIndex < rows.Count)
                    {
                        ChannelRef channel = rows[arg.ListSourceRowIndex].Channel;
                        if (channel != null)
                            textBrush = manager.Gdi.brushChannel[channel.ColorIndex];
                    }
                    printGfx.DrawString(arg.DisplayText, rowFont, textBrush, rCur, (i == 1) ? strFormatLeft : strFormatCenter);
                }
                printGfx.DrawRectangle(gridPen, rRowTrans);
            }

            //draw vertical lines
            for (int i = 0; i < rColumns.Count; i++)
            {
                Rectangle r = rColumns[i];
                r.Height = headerHeight;
                printGfx.DrawRectangle(gridPen, r);
            }

            Rectangle rAll = rHeaderTrans;
            rAll.Height = headerHeight;
            printGfx.DrawRectangle(gridPen, rAll);

            gridPen.Dispose();
            backgroundBrush.Dispose();
            brush.Dispose();
        }
        #endregion

        /// <summary>
        /// Shared by the header and indicator drawing; UpdateConfig changes its color and Dispose
        /// releases it.
        /// </summary>
        private readonly Pen gridLinePen;
        Point toolTipPoint;

        /// <summary>
        /// Shows the row comment as a tooltip only over name cells and hides it elsewhere. When the
        /// mouse has moved but the text is the same, it returns without touching the tooltip.
        /// </summary>
        private void gridView_MouseMove(object sender, MouseEventArgs e)
        {
            string tt = null;
            Point pt = new Point(e.X, e.Y);
            var hi = gridView.CalcHitInfo(pt);
            if (hi.InRowCell && hi.Column == colName)
            {
                var row = this.gridView.GetRow(hi.RowHandle) as MarkerGridRow;
                if (row != null)
                    tt = row.Comment;
            }
            if (toolTipPoint != pt && toolTip.GetToolTip(grid) == tt)
                return;

            toolTipPoint = pt;
            if (string.IsNullOrEmpty(tt))
                toolTip.Hide(grid);
            else
                toolTip.SetToolTip(grid, tt);
        }

        /// <summary>
        /// Adds a separator only when the menu already has items, then takes the serializer's
        /// submenu and relabels its item tagged "reset". "Set as default" goes in at that item's
        /// index, so it sits just before it, or at the end when none was found. "Clear default"
        /// always goes last.
        /// </summary>
        public void AddCommandsToContextMenu(ContextMenuStrip contextMenu)
        {
            if (contextMenu.Items.Count > 0)
                contextMenu.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem parent = gridSerializer.AddCommandsToContextMenu(contextMenu);
            // Fix reset text
            int i;
            for (i = parent.DropDownItems.Count - 1; i >= 0; i--)
            {
                ToolStripItem item = parent.DropDownItems[i];
                if (item.Tag?.ToString() == "reset")
                {
                    item.Text = Resources.MenuResetToDefault;
                    break;
                }
            }

            // Add items for saving and clearing layout
            var saveAsDefault = new ToolStripMenuItem(Resources.MenuSetAsDefault, null, OnSaveColumnsToRegistry);
            saveAsDefault.Tag = "reset";
            // For example, if the reset item was found at index 3, the new item takes index 3 and
            // moves reset to 4.
            parent.DropDownItems.Insert(i >= 0 ? i : parent.DropDownItems.Count, saveAsDefault);

            var clearDefault = new ToolStripMenuItem(Resources.MenuClearDefault, null, OnClearColumnsFromRegistry);
            clearDefault.Tag = "reset";
            parent.DropDownItems.Add(clearDefault);
        }

        private void OnColumnVisibilityChanged(object sender, EventArgs e)
        {
            // Only a column becoming visible triggers a refresh; hiding one needs no
            // recalculation.
            if (sender is GridColumn col && col.Visible)
                UpdateAllData(false);
        }

        /// <summary>
        /// Both serializers are closed on every call, even when not disposing; components and the
        /// pen are released only when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            gridWithoutTSerializer.Close();
            gridWithTSerializer.Close();
            if (disposing)
            {
                components?.Dispose();
                gridLinePen?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnSaveColumnsToRegistry(object sender, EventArgs e)
        {
            // Stores the active layout under GridName, which the constructor loads on the next
            // start.
            gridSerializer.SaveLayoutToRegistry(GridName);
        }

        private void OnClearColumnsFromRegistry(object sender, EventArgs e)
        {
            gridSerializer.RemoveLayoutFromRegistry(GridName);
        }

        #region Component Designer generated code

        private IContainer components;
        protected RepositoryItemTextEdit repositoryItemTextEdit1;
        private GridColumn colVisible;
        private GridColumn colName;
        private GridColumn colX1;
        private GridColumn colX2;
        private GridColumn colX2X1;
        private GridColumn colY1;
        private GridColumn colY2;
        private GridColumn colY2Y1;
        private GridView gridView;
        private GridControl grid;
        private System.Windows.Forms.ToolTip toolTip;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private GridColumn colT1;
        private GridColumn colT2;
        private GridColumn colT2T1;
        private GridColumn colDYDX;
        private GridColumn colMin;
        private GridColumn colMax;
        private GridColumn colAverage;
        private RepositoryItemCheckEdit dynamicVisibilityCheckEdit;
        private GridColumn colComment1;
        private GridColumn colComment2;
        private GridColumn colStdDev;

        /// <summary>
        /// Builds the grid and columns and wires the view events. Sorting, filtering, column menus
        /// and grouping are turned off, which keeps row handles equal to indexes into rows.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MarkerGrid));
            grid = new GridControl();
            gridView = new GridView();
            colVisible = new GridColumn();
            repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            colName = new GridColumn();
            repositoryItemTextEdit1 = new RepositoryItemTextEdit();
            colX1 = new GridColumn();
            colX2 = new GridColumn();
            colX2X1 = new GridColumn();
            colT1 = new GridColumn();
            colT2 = new GridColumn();
            colT2T1 = new GridColumn();
            colY1 = new GridColumn();
            colY2 = new GridColumn();
            colY2Y1 = new GridColumn();
            colDYDX = new GridColumn();
            colMin = new GridColumn();
            colMax = new GridColumn();
            colAverage = new GridColumn();
            colStdDev = new GridColumn();
            colComment1 = new GridColumn();
            colComment2 = new GridColumn();
            dynamicVisibilityCheckEdit = new RepositoryItemCheckEdit();
            toolTip = new System.Windows.Forms.ToolTip(components);
            ((ISupportInitialize)grid).BeginInit();
            ((ISupportInitialize)gridView).BeginInit();
            ((ISupportInitialize)repositoryItemCheckEdit1).BeginInit();
            ((ISupportInitialize)repositoryItemTextEdit1).BeginInit();
            ((ISupportInitialize)dynamicVisibilityCheckEdit).BeginInit();
            SuspendLayout();

            // grid
            resources.ApplyResources(grid, "grid");
            grid.MainView = gridView;
            grid.Name = "grid";
            grid.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemTextEdit1, repositoryItemCheckEdit1, dynamicVisibilityCheckEdit });
            grid.ViewCollection.AddRange(new BaseView[] { gridView });

            // gridView
            gridView.Appearance.FocusedRow.BackColor = Color.FromArgb(225, 225, 225);
            gridView.Appearance.FocusedRow.Options.UseBackColor = true;
            gridView.Appearance.HeaderPanel.Options.UseBorderColor = true;
            gridView.Appearance.HeaderPanel.Options.UseFont = true;
            gridView.Appearance.HeaderPanel.Options.UseForeColor = true;
            gridView.BorderStyle = BorderStyles.NoBorder;
            gridView.Columns.AddRange(new GridColumn[]
            {
                colVisible, colName, colX1, colX2, colX2X1, colT1, colT2, colT2T1, colY1, colY2, colY2Y1,
                colDYDX, colMin, colMax, colAverage, colStdDev, colComment1, colComment2
            });
            gridView.FocusRectStyle = DrawFocusRectStyle.None;
            gridView.GridControl = grid;
            resources.ApplyResources(gridView, "gridView");
            gridView.IndicatorWidth = 7;
            gridView.Name = "gridView";
            gridView.OptionsBehavior.AutoPopulateColumns = false;
            gridView.OptionsBehavior.AutoUpdateTotalSummary = false;
            gridView.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsCustomization.AllowSort = false;
            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsMenu.EnableFooterMenu = false;
            gridView.OptionsMenu.EnableGroupPanelMenu = false;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            gridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
            gridView.OptionsView.RowAutoHeight = true;
            gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.CustomDrawColumnHeader += GridView_CustomDrawColumnHeader;
            gridView.CustomDrawRowIndicator += GridView_CustomDrawRowIndicator;
            gridView.RowStyle += gridView_RowStyle;
            gridView.FocusedRowChanged += gridView_FocusedRowChanged;
            gridView.CustomColumnDisplayText += gridView_CustomColumnDisplayText;
            gridView.MouseMove += gridView_MouseMove;

            // colVisible
            colVisible.ColumnEdit = repositoryItemCheckEdit1;
            colVisible.FieldName = "IsVisible";
            colVisible.Name = "colVisible";
            colVisible.OptionsColumn.AllowMove = false;
            colVisible.OptionsColumn.FixedWidth = true;
            colVisible.OptionsColumn.ShowCaption = false;
            resources.ApplyResources(colVisible, "colVisible");

            // repositoryItemCheckEdit1
            resources.ApplyResources(repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            repositoryItemCheckEdit1.CheckBoxOptions.Style = CheckBoxStyle.Custom;
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            repositoryItemCheckEdit1.EditValueChanged += repositoryItemCheckEdit1_EditValueChanged;

            // colName
            resources.ApplyResources(colName, "colName");
            colName.ColumnEdit = repositoryItemTextEdit1;
            colName.FieldName = "colName";
            colName.Name = "colName";
            colName.OptionsColumn.AllowEdit = false;
            colName.OptionsColumn.ReadOnly = true;
            colName.UnboundType = DevExpress.Data.UnboundColumnType.String;

            // repositoryItemTextEdit1
            resources.ApplyResources(repositoryItemTextEdit1, "repositoryItemTextEdit1");
            repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            repositoryItemTextEdit1.ReadOnly = true;

            // value columns
            InitializeValueColumn(resources, colX1, "colX1", true);
            InitializeValueColumn(resources, colX2, "colX2", true);
            InitializeValueColumn(resources, colX2X1, "colX2X1", true);
            InitializeValueColumn(resources, colT1, "colT1", true);
            InitializeValueColumn(resources, colT2, "colT2", true);
            InitializeValueColumn(resources, colT2T1, "colT2T1", true);
            InitializeValueColumn(resources, colY1, "colY1", true);
            InitializeValueColumn(resources, colY2, "colY2", true);
            InitializeValueColumn(resources, colY2Y1, "colY2Y1", true);
            InitializeValueColumn(resources, colDYDX, "colDYDX", true);
            InitializeValueColumn(resources, colMin, "colMin", true);
            InitializeValueColumn(resources, colMax, "colMax", true);
            InitializeValueColumn(resources, colAverage, "colAverage", true);
            InitializeValueColumn(resources, colStdDev, "colStdDev", true);
            InitializeValueColumn(resources, colComment1, "colComment1", false);
            InitializeValueColumn(resources, colComment2, "colComment2", false);

            // dynamicVisibilityCheckEdit
            resources.ApplyResources(dynamicVisibilityCheckEdit, "dynamicVisibilityCheckEdit");
            dynamicVisibilityCheckEdit.CheckBoxOptions.Style = CheckBoxStyle.Custom;
            dynamicVisibilityCheckEdit.Name = "dynamicVisibilityCheckEdit";
            dynamicVisibilityCheckEdit.ReadOnly = true;

            // toolTip
            toolTip.AutoPopDelay = 0;
            toolTip.InitialDelay = 0;
            toolTip.ReshowDelay = 100;
            toolTip.UseAnimation = false;
            toolTip.UseFading = false;

            // MarkerGrid
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(grid);
            Name = "MarkerGrid";
            ((ISupportInitialize)grid).EndInit();
            ((ISupportInitialize)gridView).EndInit();
            ((ISupportInitialize)repositoryItemCheckEdit1).EndInit();
            ((ISupportInitialize)repositoryItemTextEdit1).EndInit();
            ((ISupportInitialize)dynamicVisibilityCheckEdit).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Makes a read-only, non-editable value column whose FieldName and Name both equal the
        /// resource name. Centered columns align both cell and header text to the center; the two
        /// comment columns keep default alignment.
        /// </summary>
        private static void InitializeValueColumn(ComponentResourceManager resources, GridColumn column, string name, bool centered)
        {
            if (centered)
            {
                column.AppearanceCell.Options.UseTextOptions = true;
                column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
                column.AppearanceHeader.Options.UseTextOptions = true;
                column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            }
            resources.ApplyResources(column, name);
            column.FieldName = name;
            column.Name = name;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsColumn.ReadOnly = true;
        }

        #endregion
    }
}
