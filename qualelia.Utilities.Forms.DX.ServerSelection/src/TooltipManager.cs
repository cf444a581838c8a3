/*
 * Adds info icons and hover tooltips to a DevExpress grid of server items. The constructor hooks
 * the grid's cell drawing, mouse move and mouse leave events. CustomDrawCell paints an info icon
 * at the right edge of "Version" and "Alias" cells whenever ShowInfoIcon allows it. MouseMove
 * checks whether the pointer is over that icon area; if so, it rebuilds toolTipData through
 * BuildTooltip for a newly hovered row and shows the tooltip. For the version column the tooltip
 * is owner-drawn from toolTipData, with one status icon per line. toolTipRow and toolTipData are
 * shared between these handlers.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Icons.Gui.Standard;
using qualelia.Utilities.Forms.DX.Properties;
using AllImages = qualelia.Icons.Gui.All.Images;

namespace qualelia.Utilities.Forms.DX.ServerSelection;

internal class TooltipManager
{
    private GridView gridView;
    /// <summary>
    /// Row handle whose tooltip is currently shown, or -1 when none is shown; MouseMove compares
    /// only this row handle, not the column, before rebuilding.
    /// </summary>
    private int toolTipRow;
    /// <summary>
    /// Key is the line's icon code: -1 no icon, 0 error, 1 warning, 2 checkmark. Value is the line
    /// text, and lines are drawn in list order.
    /// </summary>
    private List<KeyValuePair<int, string>> toolTipData;
    private const int tooltipImageSize = 12;

    private ToolTip toolTip;
    private Image infoImage;
    private Image checkmarkImageSmall;
    private Image errorImageSmall;
    private Image warningImageSmall;

    public TooltipManager(GridView gridView)
    {
        this.gridView = gridView;
        gridView.MouseMove += gridView_MouseMove;
        gridView.CustomDrawCell += gridView_CustomDrawCell;
        gridView.GridControl.MouseLeave += gridControl_MouseLeave;

        toolTipRow = -1;
        toolTipData = new List<KeyValuePair<int, string>>();
        // The 16 px info icon is drawn in cells, while the 12 px status icons are used inside the
        // tooltip.
        infoImage = Images.Info(16);
        errorImageSmall = Images.Error(tooltipImageSize, MiraToScalingModes.Dpi);
        checkmarkImageSmall = AllImages.CheckmarkGreen(tooltipImageSize, MiraToScalingModes.Dpi);
        warningImageSmall = Images.Warning(tooltipImageSize, MiraToScalingModes.Dpi);

        toolTip = new ToolTip();
        toolTip.AutoPopDelay = 0;
        toolTip.InitialDelay = 500;
        toolTip.ReshowDelay = 0;
        toolTip.UseAnimation = false;
        toolTip.UseFading = false;
        // This handler runs only while OwnerDraw is true, which MouseMove sets for the version
        // column alone.
        toolTip.Draw += toolTip_Draw_VersionColumn;
        toolTip.BackColor = Color.White;
    }
    public void Dispose()
    {
        infoImage?.Dispose();
        checkmarkImageSmall?.Dispose();
        errorImageSmall?.Dispose();
        warningImageSmall?.Dispose();
        toolTip?.Dispose();
    }

    /// <summary>
    /// Rows may be server items directly or view objects wrapping one; any other row yields null,
    /// and callers then skip it.
    /// </summary>
    private ServerItemBase GetItem(int rowHandle)
    {
        object row = gridView.GetRow(rowHandle);
        if (row is ServerItemBase i)
            return i;
        if (row is IServerItemViewObject o)
            return o.Item;
        return null;
    }

    /// <summary>
    /// Builds the tooltip data: for the version column, the required features compared with the server's features;
    /// for the alias column, the server's location and description. For the other columns, does nothing.
    /// </summary>
    private void BuildTooltip(GridColumn col, ServerItemBase item)
    {
        if (col.FieldName == "Version")
        {
            var serverDiscovery = item as ServerItemDiscovery;
            if (serverDiscovery != null)
            {
                // The required features come from the column's Tag; without a List<Feature> there,
                // no lines are added.
                var features = col.Tag as List<Feature>;
                if (features != null)
                {
                    foreach (var checkFeature in features)
                    {
                        var hdFeature = serverDiscovery.Features.Find(f => f.Tag == checkFeature.Tag);
                        // Example: a required feature with tag T and version 2 gives 2 (checkmark)
                        // if the server has T at version 2, 1 (warning) if the server has T at
                        // another version, and 0 (error) if the server lacks T.
                        int comparison = hdFeature == null ? 0 : (hdFeature.Version != checkFeature.Version ? 1 : 2);
                        toolTipData.Add(new KeyValuePair<int, string>(comparison, checkFeature.Text));
                    }
                }
            }
        }
        else if (col.FieldName == "Alias")
        {
            var sb = new System.Text.StringBuilder();

            if (!string.IsNullOrEmpty(item.Location))
                sb.AppendLine($"{Resources.Location}: {item.Location}");
            if (!string.IsNullOrEmpty(item.Description))
            {
                const int maxLineWidth = 80;
                // The description is wrapped to 80 characters per line so the tooltip stays
                // narrow.
                string wrappedDescription = TextWrapper.WrapText(item.Description, maxLineWidth);
                sb.AppendLine($"{Resources.Description}: {wrappedDescription}");
            }
            // Location and description go into one entry with key -1, so no icon is drawn beside
            // it. If both are empty, nothing is added and no tooltip appears.
            if (sb.Length > 0)
                toolTipData.Add(new KeyValuePair<int, string>(-1, sb.ToString()));
        }
    }

    private bool ShowInfoIcon(GridColumn col, ServerItemBase item)
    {
        if (col.FieldName == "Version")
        {
            var features = col.Tag as List<Feature>;
            if (features != null)
            {
                var serverDiscovery = item as ServerItemDiscovery;
                // The icon is shown only when both the required feature list and the server's
                // feature list are non-empty.
                if (serverDiscovery != null)
                    return features.Count > 0 && serverDiscovery.Features.Count > 0;
            }
        }
        else if (col.FieldName == "Alias")
            return item.HasMetadata;

        return false;
    }

    private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
    {
        if (gridView.IsDataRow(e.RowHandle))  // draw icon only for rows
        {
            var item = GetItem(e.RowHandle);
            if (item == null)
                return;

            if (ShowInfoIcon(e.Column, item))
            {
                // The icon is square and right-aligned, and its height is capped at the cell
                // height. Example: with a 20 px cell and a 16 px image, h is 16 and y is Top + 2.
                // With a 12 px cell, h is 12 and y is Top - 2, because centering uses the full
                // image height.
                int h = System.Math.Min(e.Bounds.Height, infoImage.Height);
                int w = h;
                int x = e.Bounds.Right - w;
                int y = e.Bounds.Top + (e.Bounds.Height - infoImage.Height) / 2;
                Rectangle r = new Rectangle(x, y, w, h);
                e.Graphics.DrawImage(infoImage, r);
            }
        }
    }
    private void gridView_MouseMove(object sender, MouseEventArgs e)
    {
        bool bHide = true;
        var hi = gridView.CalcHitInfo(e.Location);
        if (hi.InDataRow)
        {
            var item = GetItem(hi.RowHandle);
            if (item != null)
            {
                if (ShowInfoIcon(hi.Column, item))
                {
                    var viewInfo = (GridViewInfo)gridView.GetViewInfo();
                    var cellInfo = viewInfo.GetGridCellInfo(hi.RowHandle, hi.Column);
                    // The hot zone is the last image width plus 2 px of the cell, which is 18 px
                    // for the 16 px icon.
                    if (e.Location.X >= System.Math.Max(0, cellInfo.Bounds.Right - infoImage.Width - 2))
                    {
                        bHide = false;
                        // Moving within the same row keeps the current tooltip rather than
                        // rebuilding it.
                        if (hi.RowHandle != toolTipRow)
                        {
                            toolTipRow = hi.RowHandle;
                            toolTipData.Clear();
                            BuildTooltip(hi.Column, item);
                            if (toolTipData.Count > 0)
                            {
                                bool bVersionColumn = hi.Column.FieldName == "Version";
                                var sb = new System.Text.StringBuilder();
                                foreach (var s in toolTipData)
                                {
                                    // The text passed to Show sets the tooltip's size. For the
                                    // version column, the owner draw paints toolTipData itself,
                                    // and the "____" prefix widens each line to leave room for its
                                    // icon.
                                    sb.AppendLine((bVersionColumn ? "____" : string.Empty) + s.Value);
                                }
                                var text = sb.ToString();

                                Point pt = gridView.GridControl.PointToClient(System.Windows.Forms.Cursor.Position);
                                toolTip.OwnerDraw = bVersionColumn;
                                // The tooltip is placed 40 px left of the cursor and 2 px below
                                // the hovered cell.
                                toolTip.Show(text, gridView.GridControl, pt.X - 40, cellInfo.Bounds.Bottom + 2);
                            }
                        }
                    }
                }
            }
        }
        // Resetting toolTipRow lets the same row show its tooltip again when the pointer comes
        // back.
        if (bHide && toolTipRow >= 0)
        {
            toolTip.Hide(gridView.GridControl);
            hi.Column = null;
            toolTipRow = -1;
        }
    }
    private void gridControl_MouseLeave(object sender, System.EventArgs e)
    {
        toolTipRow = -1;
        toolTip.Hide(gridView.GridControl);
    }

    // Workaround to support right-to-left strings in a MULTI-LINE tooltip containing icons at the left side of each line.
    // Default Tooltips can't change the alignment because no Font (e.g. Arial) can display both indivudual icons (e.g. Wingdings) and Text (Arab script).
    private void toolTip_Draw_VersionColumn(object sender, DrawToolTipEventArgs e)
    {
        // This guard also prevents dividing by zero below.
        if (toolTipData.Count == 0)
            return;

        e.DrawBackground();
        e.DrawBorder();

        float y = e.Bounds.Y;
        int x = e.Bounds.X + 2;

        // Each line gets an equal share of the height; the integer division happens before
        // conversion to float. Example: a 60 px height with 3 lines gives 20 px per line.
        float dy = e.Bounds.Height / toolTipData.Count;

        using (var textBrush = new SolidBrush(SystemColors.InfoText))
        {
            for (int i = 0; i < toolTipData.Count; i++)  // Draw multiple lines
            {
                Image image;
                if (toolTipData[i].Key < 0)
                    image = null;
                else if (toolTipData[i].Key == 0)
                    image = errorImageSmall;
                else if (toolTipData[i].Key == 1)
                    image = warningImageSmall;
                else
                    image = checkmarkImageSmall;

                // The text is shifted right by the image width plus a 6 px gap whenever an icon is
                // drawn.
                int dx = image != null ? image.Width + 6 : 0;

                e.Graphics.DrawString(toolTipData[i].Value, e.Font, textBrush, x + dx, y);
                if (image != null)
                {
                    // This aligns the icon with the text line. Example: a font height of 15 and a
                    // 12 px image give an offset of 1.98, which truncates to 1 px below y.
                    float dyFont = (e.Font.Height - image.Height) * 0.66f;
                    e.Graphics.DrawImageUnscaled(image, x, (int)(y + dyFont));
                }
                y += dy;
            }
        }
    }
}
