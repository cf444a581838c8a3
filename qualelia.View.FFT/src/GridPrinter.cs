using System;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Drawing;
using qualelia.Logging;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Prints a DevExpress grid view by drawing its header, bands, cells, group rows and grid lines
    /// directly onto a print Graphics, scaled from the control's client area to the print
    /// rectangle.
    /// </summary>
    public class GridPrinter
    {
        private readonly GridView gridView;
        private readonly Control containingControl;

        public GridPrinter(GridView gridView, View.Utility.CustomPrintUserControlChild containingControl)
        {
            this.containingControl = containingControl;
            this.gridView = gridView;
        }

        public void PrintHelp(Graphics printGfx, Rectangle printRect, SlaveManagerBase slaveManager)
        {
            // An empty print rectangle would give a degenerate layout scale, so nothing is drawn.
            if (printRect.Width <= 0 || printRect.Height <= 0)
            {
                return;
            }
            // The caller's clip is restored in finally, even when drawing throws.
            Region oldClip = printGfx.Clip;
            try
            {
                Region newClip = oldClip.Clone();
                newClip.Intersect(printRect);
                printGfx.Clip = newClip;

                // Forces the grid to rebuild its view info so the bounds read below match the
                // current layout.
                gridView.LayoutChanged();
                gridView.GridControl.Invalidate();
                gridView.GridControl.Update();

                //Settings
                Color gridColor = Color.FromArgb(192, 192, 192);
                Color bkColor = Color.White;
                View.Utility.ProportionalPrintLayout ppl = new View.Utility.ProportionalPrintLayout(containingControl.ClientRectangle, printRect);
                
                //Fonts and Colors of grid
                Color headerBackColorInstance = View.Utility.PrintHelper.EnsureVisibility(System.Drawing.SystemColors.Control, bkColor);
                // The header text colour is derived from the header background so the text stays
                // readable on it.
                Color headerColorInstance = View.Utility.PrintHelper.EnsureVisibility(System.Drawing.Color.Black, headerBackColorInstance);
                Brush headerBackGroundBrush = new SolidBrush(headerBackColorInstance);
                Brush headerForeGroundBrush = new SolidBrush(headerColorInstance);
                
                //other settings
                Pen gridPen = new Pen(gridColor, 1);
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Center;

                //viewinfo
                var info = gridView.GetViewInfo() as GridViewInfo;                
                var bandedViewInfo = info as BandedGridViewInfo;                

                //Minimize render operations by using cached values
                //Header
                Rectangle headerRect = info.ViewRects.ColumnPanel;
                Rectangle headerBounds;
                if (bandedViewInfo != null)
                {
                    // Need to add the height of the band on top of the header.
                    headerBounds = new Rectangle(bandedViewInfo.Bounds.Location, new Size(bandedViewInfo.Bounds.Width, bandedViewInfo.BandRowHeight));
                }
                else
                    headerBounds = Rectangle.Empty;
                // Every screen rectangle goes through ppl so it lands in print coordinates; the
                // non-banded header band rect is empty.
                Rectangle headerBoundsP = ppl.GetRectangle(headerRect);
                Rectangle headerBoundsPB = ppl.GetRectangle(headerBounds);

                // Calcualte the total height of grid's header + rows. (totalHeight) This is used for the width of the top-left header.
                int bandRowHeight = bandedViewInfo != null ? bandedViewInfo.BandRowHeight : 0;
                var totalHearderRowHeight = bandRowHeight + headerRect.Height;
                // We have to add the height of every visible row in order to draw the left-most header completely as we have only one header.
                int totalHeight = totalHearderRowHeight + info.ViewRects.Rows.Height - info.ViewRects.EmptyRows.Height;
                //Coordinates
                ppl.GetHeight(totalHeight, true);

                //Actual printing
                //Paint background of header
                Rectangle topleftheader = headerBoundsPB;
                
                // Draw the top left header of the DevExpress grid view. This is the header which spans from the caption to the (left-most)header(of the devexpress inner header).
                printGfx.FillRectangle(headerBackGroundBrush, topleftheader);
                // This is used to draw the header of the (Configuration table view). In this table the column captions are printed in a special way.
                printGfx.FillRectangle(headerBackGroundBrush, headerBoundsP);
                //Paint bands
                List<Rectangle> bandBounds = new List<Rectangle>();
                List<GridBand> drawnBands = new List<GridBand>();
                if (bandedViewInfo != null)
                {
                    var bandedGridView = gridView as BandedGridView;
                    if (bandedGridView != null)
                        foreach (GridBand band in bandedGridView.Bands)
                        {
                            GridBandInfoArgs item = bandedViewInfo.BandsInfo[band];
                            if (item != null)
                            {
                                //Bounds
                                Rectangle bandRect = ppl.GetRectangle(item.Bounds);
                                drawnBands.Add(band);

                                bandBounds.Add(ppl.GetRectangle(bandedViewInfo.BandsInfo[band].Bounds));
                                if (!string.IsNullOrEmpty(item.Caption))
                                    printGfx.DrawString(item.Caption, item.Appearance.Font, headerForeGroundBrush, bandRect, sf);
                            }
                        }
                }

                //Paint columns
                List<Rectangle> columnRects = new List<Rectangle>();
                List<GridColumn> printedColumns = new List<GridColumn>();
                // Index 0 of columnRects is the row indicator column, which is why printedColumns
                // can hold a null column there.
                for (int col = 0; col < info.ColumnsInfo.Count; col++)
                {
                    GridColumnInfoArgs columnInfo = info.ColumnsInfo[col];
                    if (columnInfo.Column == null && columnInfo.Type != GridColumnInfoType.Indicator)
                        continue; // we don't draw the group columns, thus we don't draw the sparkline column.

                    Rectangle cr = ppl.GetRectangle(columnInfo.Bounds);
                    if (!string.IsNullOrEmpty(columnInfo.Caption))
                        printGfx.DrawString(columnInfo.Caption, columnInfo.Appearance.Font, headerForeGroundBrush, cr, sf);

                    columnRects.Add(cr);
                    printedColumns.Add(columnInfo.Column);
                }

                if (columnRects.Count > 0 && info.RowsInfo.Count > 0)
                {
                    Rectangle lastVisibleRow = ppl.GetRectangle(info.RowsInfo[info.RowsInfo.Count - 1].Bounds);
                    // Height from the header top to the bottom of the last visible row, for
                    // example 300 - 100 = 200 pixels to fill under the first column.
                    int rem = lastVisibleRow.Bottom - headerBoundsP.Top;

                    if (rem > 0)
                    {
                        //this is an empty space under the header of the first column... if we don't paint this, it will be white
                        printGfx.FillRectangle(headerBackGroundBrush, new Rectangle(headerBoundsP.X, headerBoundsP.Y, columnRects[0].Width, rem));
                    }
                }

                /////////////////////////////////////////////////
                // BEGIN rows
                /////////////////////////////////////////////////

                // Get the clip again because print clip which is used in the first line of this method will be overwritten in the following calls.
                Region clip = printGfx.Clip.Clone();

                Rectangle rowArea = ppl.GetRectangle(info.Bounds);
                
                foreach (GridRowInfo rowInfo in info.RowsInfo)
                {
                    if (!gridView.IsGroupRow(rowInfo.RowHandle))
                    {
                        // Starts at 1 to skip the indicator column, which has no cell text.
                        for (int col = 1; col < columnRects.Count; col++)
                        {
                            GridColumn c = printedColumns[col];
                            string rowString = gridView.GetRowCellDisplayText(rowInfo.RowHandle, c);
                            if (rowString == null) rowString = string.Empty;
                            PrintDisplayTextAndBackground(rowString, c, rowInfo, columnRects[col], slaveManager, printGfx, ppl);
                        }
                    }
                    Rectangle rowRect = ppl.GetRectangle(rowInfo.Bounds);
                    printGfx.DrawLine(gridPen, new Point(rowRect.Left, rowRect.Bottom), new Point(rowRect.Right, rowRect.Bottom));
                    // Moves the clip top just below the row's bottom line, so later rows cannot
                    // paint over lines already drawn.
                    rowArea.Location = new Point ( rowArea.Left, rowRect.Bottom + 1 );      // field with is 1 pixel large
                    printGfx.SetClip ( rowArea, System.Drawing.Drawing2D.CombineMode.Intersect );
                }
                // Recover the clip that was saved before the rows were painted, as the loop above narrowed it for every row.
                printGfx.Clip = clip;

            /////////////////////////////////////////////////
            // END rows
            /////////////////////////////////////////////////

                //grid lines
                for (int li = 0; li < columnRects.Count; li++)
                {
                    Rectangle cr = columnRects[li];
                    int top = headerBoundsP.Top;
                    int bottom = headerBoundsP.Bottom;

                    printGfx.DrawLine(gridPen, new Point(cr.Right, top), new Point(cr.Right, bottom));
                    if (li == 0)
                        printGfx.DrawLine(gridPen, new Point(cr.Left, top), new Point(cr.Left, bottom));

                    foreach (GridRowInfo rowInfo in info.RowsInfo)
                    {
                        bool isGroupRow = gridView.IsGroupRow(rowInfo.RowHandle);
                        Rectangle rr = ppl.GetRectangle(rowInfo.Bounds);
                        top = rr.Top;
                        bottom = rr.Bottom;

                        // Group rows span the full width, so only the outer lines are drawn
                        // through them.
                        if (!isGroupRow || li == columnRects.Count - 1 || li == 0)
                            printGfx.DrawLine(gridPen, new Point(cr.Right, top), new Point(cr.Right, bottom));

                        if (li == 0)
                            printGfx.DrawLine(gridPen, new Point(cr.Left, top), new Point(cr.Left, bottom));
                    }
                }

                for (int bb = 0; bb < bandBounds.Count; bb++)
                {
                    Rectangle cr = bandBounds[bb];
                    //If the paint space is cut with a band, the right or left bottom corner of the band has to be connected with the columns.
                    //----BandBoundsRectangle
                    //|                     |
                    //|__________________BandBoundsRectangle (As can be see here has to be a line drawn from here to the below left column and same for the right).
                    //|   Column 1  | Column 2 | etc.,
                    if (bb == bandBounds.Count-1 && columnRects.Count > 0)
                    {
                        // This paints the right bottom corner of the band.
                        Rectangle lastCol = columnRects[columnRects.Count - 1];
                        printGfx.DrawLine(gridPen, new Point(lastCol.Right, cr.Top), new Point(lastCol.Right, cr.Bottom));                        
                    }
                    else
                        printGfx.DrawLine(gridPen, new Point(cr.Right, cr.Top), new Point(cr.Right, cr.Bottom));

                    if (bb == 0)
                    {
                        // This is the left bottom corner of the band.
                        printGfx.DrawLine(gridPen, new Point(cr.Left - 1, cr.Top), new Point(cr.Left - 1, cr.Bottom));
                    }
                }

                // This paints the connection of the (top)header and the band
                if (columnRects.Count > 0 && bandBounds.Count > 0) {
                    int xAxisBottomLeft = columnRects[0].Left;
                    int xAxisBottomRight = bandBounds[0].Left;
                    int top = headerBoundsPB.Top;
                    int bottom = bandBounds[0].Bottom;
                    // In the normal case xAxisBottomLeft will be greater than xAxisBottom right as the band starts right in the middle. However sometime this is the quite contrary.
                    printGfx.DrawLine(gridPen, new Point(xAxisBottomLeft, top), new Point(xAxisBottomRight, top));
                    printGfx.DrawLine(gridPen, new Point(xAxisBottomLeft, bottom), new Point(xAxisBottomLeft, top));
                }

                //paint borders of header
                printGfx.DrawLine(gridPen, new Point(headerBoundsP.Left, headerBoundsP.Top), new Point(headerBoundsP.Right, headerBoundsP.Top));
                printGfx.DrawLine(gridPen, new Point(headerBoundsP.Left, headerBoundsP.Bottom), new Point(headerBoundsP.Right, headerBoundsP.Bottom));

                //paint borders of top left column
                if (bandBounds.Count > 0)
                {
                    printGfx.DrawLine(gridPen, new Point(bandBounds[0].Left, headerBoundsPB.Top), new Point(headerBoundsPB.Right, headerBoundsPB.Top));
                }

                //paint group rows (description of devexpress : paint buttons on it, bug?
                foreach (GridRowInfo rowInfo in info.RowsInfo)
                {
                    // Every grid has a 'Chart' column and 'Curves' column and all the other columns, in the fft we only have a 'Selected curves', we use a seperate tableViewControl SpectrumBandsTableViewControl.
                    // In this table the 'Chart' and 'Curves' are actually merged. Thus a only one column left (a spark line).
                    // SpectrumBandsTableViewControl draws the sparklines in the customDrawCell event of the control (SpectrumBandsTableViewControl.TableView_CustomDrawCell).
                    // This event is called in the InteractivePrint method of the SpectrumBandsTableViewControl.

                    // The sparkline located is the group row in the table. Thus we also have to draw the group rows.

                    // First check if it is actually a group row
                    if (gridView.IsGroupRow(rowInfo.RowHandle))
                    {
                        // callable controls are Configuration table ( DevExpress.GridView ) and the SpectrumBandsTableManager ( not a devexpress grid but a manual implementation )
                        // We only want to draw the group rows in the SpectrumBandsTableManager table, in the Configuration table there are no group rows.
                        Tables.SpectrumBandsTableControl specTable;
                        // Only the spectrum bands table draws its group rows (sparklines); for
                        // other controls group rows are skipped.
                        if ((specTable = containingControl as Tables.SpectrumBandsTableControl) != null)
                        {
                            // retrieve the coordinates of the group row.
                            Rectangle rowRect = ppl.GetRectangle(rowInfo.Bounds); // coordinates of the (grouprow)box
                            GridGroupRowInfo groupRowInfo = rowInfo as GridGroupRowInfo;
                            // The cast succeeds here because IsGroupRow was true for this row.
                            Rectangle dataBounds = ppl.GetRectangle(groupRowInfo.DataBounds); // upperleft coordinate of the sparkline.
                            Rectangle buttonBounds = ppl.GetRectangle(groupRowInfo.ButtonBounds);
                            // we want the sparkline to be drawn so draw the background is set to false.
                            bool drawingDefaultBackground = false;
                            // Draw the group row
                            specTable.CustomDrawGroupRowHelp(printGfx, rowInfo as GridGroupRowInfo, rowInfo.Appearance,
                                            rowInfo.RowHandle, rowRect, buttonBounds, dataBounds, null, true, ref drawingDefaultBackground);
                        }
                    }
                }

                // Skipped if an exception is thrown above; the exception is only logged, and the
                // print keeps whatever was drawn up to that point.
                gridPen.Dispose();
                headerBackGroundBrush.Dispose();
                headerForeGroundBrush.Dispose();
                
            }
            catch (Exception e)
            {
                garroVik.DebugFormat("Exception during printing of grid in fft view.");
                garroVik.Log(e);
            }
            finally
            {
                printGfx.Clip = oldClip;
            }
        }

        /// <summary>
        /// Fills a cell's background and draws its text; the spectrum bands table may draw the cell
        /// itself and report that through textPrinted.
        /// </summary>
        private void PrintDisplayTextAndBackground(
            string displayText,
            GridColumn col,
            GridRowInfo rowInfo,
            Rectangle colRect,
            SlaveManagerBase slaveManager,
            Graphics printGfx,
            View.Utility.ProportionalPrintLayout ppl)
        {
            //Color
            Color bkColorWhite = Color.White;
            Color textColorBlack = Color.Black;

            //Font
            StringFormat rowStringFormat = new StringFormat();
            rowStringFormat.Alignment = StringAlignment.Center;
            rowStringFormat.LineAlignment = StringAlignment.Center;
            Font rowFont = gridView.Appearance.Row.Font;

            //Appearance
            AppearanceObject rowAppearance = new AppearanceObject();

            AppearanceObject columnRowAppearance = col.AppearanceCell.Clone() as AppearanceObject;

            //Coordinates of cell
            Rectangle rowBoundsP = ppl.GetRectangle(rowInfo.Bounds);
            // Y and height come from the row, X and width from the column rectangle, because in a
            // banded view the row bounds do not give the column position.
            Rectangle cellRectP = new Rectangle(0, rowBoundsP.Top, 0, rowBoundsP.Height);
            //separate X, W due to banded gridview        
            cellRectP.X = colRect.X;
            cellRectP.Width = colRect.Width;


            bool textPrinted = false;

            Tables.SpectrumBandsTableControl spex = containingControl as Tables.SpectrumBandsTableControl;
            if (spex != null)
            {
                //Background color of cell
                rowAppearance.BackColor = bkColorWhite;
                rowAppearance.ForeColor = textColorBlack;
                spex.RowCellStyleHelp(rowAppearance, rowInfo.RowHandle, col);

                // Takes the row style's fore colour so custom cell drawing and the fallback text
                // use the same colour.
                textColorBlack = rowAppearance.ForeColor;
                printGfx.FillRectangle(slaveManager.ResourceManager.ManagedBrush(rowAppearance.BackColor, false), cellRectP);

                Rectangle indentRec = ppl.GetRectangle(rowInfo.IndentRect);
                // The CustomCellDrawHelp method in the SpectrumBandsTableControl can use these items aswell for drawing the symbols.
                columnRowAppearance.ForeColor = textColorBlack;
                spex.CustomDrawCellHelp(printGfx, rowInfo.Cache, rowInfo.RowHandle, col, cellRectP, indentRec, columnRowAppearance, rowInfo, ref displayText, ref textPrinted);
            }

            if (!textPrinted) // we are not dealing with the custom cell drawing, current row is not where we want to draw the sparkline.
            {
                //Printing
                Color textColor = GetTextColor(col, rowInfo, slaveManager, columnRowAppearance);
                Brush textBrush = slaveManager.ResourceManager.ManagedBrush( textColor, false );
                printGfx.DrawString(displayText, rowFont, textBrush, cellRectP, rowStringFormat);
            }
        }
        
        /// <summary>
        /// Time and configuration tables print text in the colour of the curve the row or column
        /// belongs to; other controls keep the cell appearance colour.
        /// </summary>
        private Color GetTextColor(GridColumn col, GridRowInfo rowInfo, SlaveManagerBase slaveManager, AppearanceObject appearanceCell)
        {
            Color textColor = appearanceCell.ForeColor;

            if (containingControl is Tables.TimeTableControl)
            {
                Tables.TimeValuesForTable timeRow = gridView.GetRow(rowInfo.RowHandle) as Tables.TimeValuesForTable;
                if (timeRow != null)
                {
                    Guid curveGuid = timeRow.CurveGuid;
                    var slaveCurve = ((SlaveGraphManager)slaveManager).AcManager.GetCurveWithId(curveGuid);
                    if (slaveCurve != null)
                        textColor = slaveManager.ResourceSettings.colorPool[slaveCurve.ColorIndex];
                }
            }
            else if (containingControl is Tables.ConfigDisplayTableControl)
            {
                Tables.ConfigDisplayViewElement visElement = gridView.GetRow(rowInfo.RowHandle) as Tables.ConfigDisplayViewElement;
                if (visElement != null)
                {
                    if (col.Tag is Guid)
                    {
                        var curveProperties = visElement.Properties.Find(x => x.CurveId == (Guid)col.Tag);
                        if (curveProperties != null)
                        {
                            int colorIndex = curveProperties.ColorIndex;
                            // Index checked against the pool; out-of-range indices keep the
                            // appearance colour.
                            if (colorIndex >= 0 && colorIndex < slaveManager.ResourceSettings.colorPool.Length)
                                textColor = slaveManager.ResourceSettings.colorPool[colorIndex];
                        }
                    }
                }
            }
            return textColor;
        }
    }
}
