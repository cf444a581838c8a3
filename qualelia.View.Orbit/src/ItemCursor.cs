/*
 * Draws a chart cursor made of an optional top cap, an optional bottom cap and a connecting line,
 * placed at axis positions supplied by two DynValue objects registered with the view's provider.
 * AdvanceTime feeds each new x to both DynValues and invalidates the chart. Paint then turns their
 * current values into pixels on the configured X axis, swapping coordinates when the layout is not
 * horizontal. ApplySettings compares the old and new settings so that only changed bitmaps,
 * positions, brush and pens are rebuilt. SaveToXml stores the cap images as PNG backups keyed by a
 * SHA-1 hash.
 */
using DevExpress.Services;
using DevExpress.XtraEditors.Repository;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;
using cytaRio.Shared;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace qualelia.View.Orbit
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;

    internal class ItemCursor : IItem, IDisposable
    {

        /// <summary>
        /// Public, static and not readonly; it is read from the resources once, when the type is
        /// initialized.
        /// </summary>
        public static string InitialName = Resources.Marker;

        private readonly Manager manager;
        private ItemCursorSettings settings;

        /// <summary>
        /// Sources of the top and bottom cursor positions. Painting converts their CurrentValue to
        /// pixels, and GetChannels reports their ChannelId.
        /// </summary>
        private readonly DynValue topCursorDynPos;
        private readonly DynValue botCursorDynPos;

        /// <summary>
        /// Loaded from the settings' bitmap paths or taken from the settings' default bitmaps; they
        /// are drawn only when the matching style is Bitmap.
        /// </summary>
        private Image topImage;
        private Image bottomImage;

        /// <summary>
        /// Both pens are built from brush, so they are rebuilt whenever the brush is.
        /// </summary>
        private Pen cursorPen;    //solid/dashed line
        private Pen dashedPen;    //dashed basic line for Cursor Connectionline 
        private SolidBrush brush; //paints the bitmaps/triangles

        private Point triangleLeft; //positions of both must be clockwise
        private Point triangleRight;
        private Point triangleBottom;
        private Point triangleTop;


        private Point rectangleTopLeft;
        private Point rectangleTopRight;
        private Point rectangleBottomLeft;
        private Point rectangleBottomRight;

        /// <summary>
        /// Endpoints that DrawConnectionLine sets and PaintConnectionLine reads.
        /// </summary>
        private Point top;
        private Point bottom;

        /// <summary>
        /// The last polygon filled for each cap; it is rebuilt on every paint.
        /// </summary>
        private Point[] topCap;
        private Point[] bottomCap;

        /// <summary>
        /// Pixel position along the X axis of the cap being drawn. It is set at the start of
        /// DrawTopCursor and DrawBottomCursor.
        /// </summary>
        private int xPos = 0;


        /// <summary>
        /// The settings instance is kept as passed, while ApplySettings stores a clone. Both flags
        /// are passed to UpdateBrushesAndPens so the brush exists before the pens that are built
        /// from it.
        /// </summary>
        public ItemCursor(Manager manager, ItemCursorSettings settings)
        {
            this.manager = manager;
            this.settings = settings;

            UpdateBitmaps(true, true);

            topCursorDynPos = new DynValue();
            botCursorDynPos = new DynValue();

            // Binds each DynValue to its position configuration on the view's provider; Dispose
            // removes these bindings again.
            topCursorDynPos.ApplyConfiguration(settings.TopCursorPosition, manager.View.Provider);
            botCursorDynPos.ApplyConfiguration(settings.BotCursorPosition, manager.View.Provider);

            UpdateBrushesAndPens(true, true);
        }

        /// <summary>
        /// Reloads only the sides whose flag is set. An empty path, a missing file or a load error
        /// leaves that side at the settings' default bitmap.
        /// </summary>
        private void UpdateBitmaps(bool bUpdateTop, bool bUpdateBottom)
        {
            if (bUpdateTop)
            {
                topImage = null;
                if (!string.IsNullOrEmpty(settings.TopCursorBitmapPath) && File.Exists(settings.TopCursorBitmapPath))
                {
                    try
                    {
                        // Image.FromFile keeps the file open for as long as the image lives;
                        // Dispose releases it.
                        topImage = Image.FromFile(settings.TopCursorBitmapPath);
                    }
                    catch (Exception)
                    {
                    } //if this fails, use a default bitmap depending on the cursor style
                }

                if (topImage == null)
                    topImage = settings.DefaultTopBitmap;
            }

            if (bUpdateBottom)
            {
                bottomImage = null;
                if (!string.IsNullOrEmpty(settings.BotCursorBitmapPath) && File.Exists(settings.BotCursorBitmapPath))
                {
                    try
                    {
                        bottomImage = Image.FromFile(settings.BotCursorBitmapPath);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (bottomImage == null)
                    bottomImage = settings.DefaultBottomBitmap;
            }
        }

        /// <summary>
        /// The brush comes first because the pens take their color from it. A color change
        /// therefore rebuilds both pens even when the width is unchanged, while a width-only change
        /// reuses the existing brush.
        /// </summary>
        private void UpdateBrushesAndPens(bool bColorChange, bool bPenWidthChange)
        {
            if (bColorChange)
            {
                // Old GDI objects are disposed before they are replaced so their handles are
                // released.
                brush?.Dispose();
                brush = new SolidBrush(settings.Color);
            }

            if (bColorChange || bPenWidthChange)
            {
                cursorPen?.Dispose();
                dashedPen?.Dispose();
                cursorPen = new Pen(brush, settings.PenWidth);
                dashedPen = new Pen(brush, settings.PenWidth);
            }
        }

        /// <summary>
        /// Compares the previous settings with the new ones so that only the affected resources are
        /// rebuilt, and requests a repaint through actions.invalidateChart when any compared value
        /// changed. Bitmaps reload only when a path string changes, so a file replaced under the
        /// same path keeps showing the old image.
        /// </summary>
        public void ApplySettings(ItemCursorSettings newSettings, SettingsActions actions)
        {
            ItemCursorSettings old = settings;
            // A clone is stored, and CreateSettings likewise hands out a clone.
            settings = (ItemCursorSettings)newSettings.Clone();

            bool bTopImageFileChanged = old.TopCursorBitmapPath != newSettings.TopCursorBitmapPath;
            bool bBotImageFileChanged = old.BotCursorBitmapPath != newSettings.BotCursorBitmapPath;
            UpdateBitmaps(bTopImageFileChanged, bBotImageFileChanged);

            // EqualsNotOverride decides whether a DynValue must be bound again; an unchanged
            // configuration leaves that DynValue alone.
            var bTopCursorPositionChange = !old.TopCursorPosition.EqualsNotOverride(settings.TopCursorPosition);
            var bBotCursorPositionChange = !old.BotCursorPosition.EqualsNotOverride(settings.BotCursorPosition);

            if (bTopCursorPositionChange)
                topCursorDynPos.ApplyConfiguration(settings.TopCursorPosition, manager.View.Provider);
            if (bBotCursorPositionChange)
                botCursorDynPos.ApplyConfiguration(settings.BotCursorPosition, manager.View.Provider);

            bool bColorChange = old.Color != settings.Color;
            bool bPenWidthChange = old.PenWidth != settings.PenWidth;

            UpdateBrushesAndPens(bColorChange, bPenWidthChange);

            // invalidateChart is only ever set to true here and never cleared, so a request made
            // by another item sharing the same actions object survives.
            if (bTopImageFileChanged || bBotImageFileChanged ||
                bTopCursorPositionChange || bBotCursorPositionChange ||
                bColorChange || bPenWidthChange)
                actions.invalidateChart = true;
        }

        public ItemCursorSettings CreateSettings()
        {
            return (ItemCursorSettings)settings.Clone();
        }

        #region IItem Member

        public Manager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Fixed at 0; assigned values are discarded.
        /// </summary>
        public int ColorIndex
        {
            get { return 0; }
            set { }
        }

        public int DrawPosition
        {
            get { return settings.DrawPosition; }
        }

        public string Name
        {
            get { return settings.Name; }
        }

        public int XAxis
        {
            // The setters write straight into settings, so CreateSettings and SaveToXml see the
            // new axis index.
            get { return settings.XAxis; }
            set { settings.XAxis = value; }
        }

        public int YAxis
        {
            get { return settings.YAxis; }
            set { settings.YAxis = value; }
        }

        public bool LicenseRequired
        {
            get { return false; }
        }

        public Bitmap Bitmap
        {
            get { return qualelia.View.Utility.Properties.Resources.cursor_16; }
        }

        public ProfileBaseType ProfileType { get { return ProfileBaseType.CursorData; } }

        public bool IsActive()
        {
            return true;
        }

        /// <summary>
        /// Paints only for the last plane and above. For example, with PlaneCount 3 the calls with
        /// zIndex 0 and 1 return, and zIndex 2 draws.
        /// </summary>
        public void Paint(Graphics gfx, int zIndex)
        {
            if (zIndex < manager.LayoutManager.PlaneCount - 1)
                return;
            DoPaint(gfx);
        }

        public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Cursor");

            ILayoutFileBackupSaving backupSaving = viewHost.GetService(typeof(ILayoutFileBackupSaving)) as ILayoutFileBackupSaving;
            ILayoutFileBackupStorage backupStorage = viewHost.GetService(typeof(ILayoutFileBackupStorage)) as ILayoutFileBackupStorage;
            // The image elements are written only when the host offers ILayoutFileBackupStorage;
            // without it, the Cursor element holds just the settings.
            if (backupStorage != null)
            {
                if (topImage != null)
                {
                    // The element value is the backup key rather than a file path, and equal image
                    // bytes give equal keys.
                    string imageId = SaveImage(backupSaving, backupStorage, topImage);
                    XmlHelper.AddElement(xmlOut, "TopImagePath", imageId);
                }

                if (bottomImage != null)
                {
                    string imageId = SaveImage(backupSaving, backupStorage, bottomImage);
                    XmlHelper.AddElement(xmlOut, "BottomImagePath", imageId);
                }
            }

            // The settings follow the image elements inside the same Cursor element.
            settings.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Encodes the image as PNG, hashes the buffer with SHA-1 and uses BitConverter's
        /// hyphen-separated hex text as the key. For example, a hash starting with bytes 0x1A 0x2B
        /// gives a key starting "1A-2B-". The bytes are stored under that key, and the key is
        /// registered for saving.
        /// </summary>
        private string SaveImage(ILayoutFileBackupSaving backupSaving, ILayoutFileBackupStorage backupStorage, Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                //calculate id of backup (hash over data)
                byte[] contents = ms.GetBuffer();
                string key = BitConverter.ToString(SHA1.Create().ComputeHash(contents));

                backupStorage.AddBackup(key, contents);
                backupSaving.BackupFile(key);

                return key;
            }
        }

        /// <summary>
        /// Pushes the new x into both position sources before requesting a repaint, so the next
        /// Paint uses the updated CurrentValue of each.
        /// </summary>
        public void AdvanceTime(long x)
        {
            topCursorDynPos.UpdateValue(x);
            botCursorDynPos.UpdateValue(x);

            manager.Chart.Invalidate();
        }

        /// <summary>
        /// Appends without checking for duplicates, so a channel used by both cursors is added
        /// twice; an empty id means that cursor has no channel.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (!string.IsNullOrEmpty(topCursorDynPos.ChannelId))
                channels.Add(topCursorDynPos.ChannelId);
            if (!string.IsNullOrEmpty(botCursorDynPos.ChannelId))
                channels.Add(botCursorDynPos.ChannelId);
        }

        public void ThrowAwayUnnecessaryData(int nrPlanes)
        {
        }

        /// <summary>
        /// Unregisters both DynValues from the provider before releasing the images, brush and
        /// pens; the item can't be painted after this.
        /// </summary>
        public void Dispose()
        {
            topCursorDynPos.Remove(manager.View.Provider);
            botCursorDynPos.Remove(manager.View.Provider);

            topImage?.Dispose();
            bottomImage?.Dispose();
            brush?.Dispose();
            cursorPen?.Dispose();
            dashedPen?.Dispose();
        }

        #endregion

        #region drawing methods

        /// <summary>
        /// The connection line is drawn before the caps so that the caps are painted over it.
        /// </summary>
        private void DoPaint(Graphics gfx)
        {
            if (!IsActive())
                return;

            if (settings.ConnectCursor)
            {
                if (settings.EnableBotCursor || settings.EnableTopCursor) //at least one cursor enabled
                {
                    DrawConnectionLine(gfx);
                }
            }

            if (settings.EnableTopCursor)
            {
                DrawTopCursor(gfx);
            }


            if (settings.EnableBotCursor)
            {
                DrawBottomCursor(gfx);
            }
        }

        /// <summary>
        /// Converts the top position to a pixel on the configured X axis and draws the cap at the
        /// top edge in horizontal layout, or at the left edge otherwise. Shape caps start at the
        /// offset and reach inward by the cap size.
        /// </summary>
        private void DrawTopCursor(Graphics gfx)
        {
            xPos = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(topCursorDynPos.CurrentValue);

            if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal) //if normal, draws top cursor on topAxis
            {
                //triangle
                if (settings.TopCursorStyle == CursorStyle.Triangle)
                {
                    // Example: xPos 100, size 10 and offset 5 give (95,5), (105,5) and tip
                    // (100,15), a triangle pointing into the plot. Odd sizes round down, so size
                    // 11 is still 10 pixels wide.
                    triangleLeft = new Point(xPos - settings.ScaledTopCursorSize.ActualValue / 2, settings.ScaledTopCursorOffset.ActualValue);
                    triangleRight = new Point(xPos + settings.ScaledTopCursorSize.ActualValue / 2, settings.ScaledTopCursorOffset.ActualValue);
                    triangleBottom = new Point(xPos, settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue);

                    topCap = new Point[] { triangleLeft, triangleRight, triangleBottom };

                    gfx.FillPolygon(brush, topCap);
                }

                //rectangle
                else if (settings.TopCursorStyle == CursorStyle.Rectangle)
                {
                    // Square of side size whose top edge lies at the offset; the points are listed
                    // clockwise for FillPolygon.
                    rectangleTopLeft = new Point(xPos - settings.ScaledTopCursorSize.ActualValue / 2, settings.ScaledTopCursorOffset.ActualValue);
                    rectangleTopRight = new Point(xPos + settings.ScaledTopCursorSize.ActualValue / 2, settings.ScaledTopCursorOffset.ActualValue);
                    rectangleBottomLeft = new Point(xPos - settings.ScaledTopCursorSize.ActualValue / 2, settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue);
                    rectangleBottomRight = new Point(xPos + settings.ScaledTopCursorSize.ActualValue / 2, settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue);

                    topCap = new Point[] { rectangleTopLeft, rectangleTopRight, rectangleBottomRight, rectangleBottomLeft };

                    gfx.FillPolygon(brush, topCap);
                }

                //bitmap
                else if (settings.TopCursorStyle == CursorStyle.Bitmap && topImage != null)
                {
                    //paints bitmap from top to bottom (no resizing), e.g. bitmap has 20x50 -> paints from y=x+0 to y=x+50

                    rectangleTopLeft = new Point(xPos - topImage.Width / 2, settings.ScaledTopCursorOffset.ActualValue);

                    // Centered on xPos by half the image width, with its top edge at the offset.
                    gfx.DrawImage(topImage, rectangleTopLeft);
                }

            }
            else //draws cursor on the right axis
            {
                //triangle
                if (settings.TopCursorStyle == CursorStyle.Triangle)
                {
                    // Same shapes with x and y swapped: the offset is measured from the left edge
                    // and xPos runs vertically, so the triangle points right.
                    triangleLeft = new Point(settings.ScaledTopCursorOffset.ActualValue, xPos - settings.ScaledTopCursorSize.ActualValue / 2);
                    triangleRight = new Point(settings.ScaledTopCursorOffset.ActualValue, xPos + settings.ScaledTopCursorSize.ActualValue / 2);
                    triangleBottom = new Point(settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue, xPos);

                    topCap = new Point[] { triangleLeft, triangleRight, triangleBottom };

                    gfx.FillPolygon(brush, topCap);
                }

                //rectangle
                else if (settings.TopCursorStyle == CursorStyle.Rectangle)
                {
                    rectangleTopLeft = new Point(settings.ScaledTopCursorOffset.ActualValue, xPos - settings.ScaledTopCursorSize.ActualValue / 2);
                    rectangleTopRight = new Point(settings.ScaledTopCursorOffset.ActualValue, xPos + settings.ScaledTopCursorSize.ActualValue / 2);
                    rectangleBottomLeft = new Point(settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue, xPos - settings.ScaledTopCursorSize.ActualValue / 2);
                    rectangleBottomRight = new Point(settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue, xPos + settings.ScaledTopCursorSize.ActualValue / 2);

                    topCap = new Point[] { rectangleTopLeft, rectangleTopRight, rectangleBottomRight, rectangleBottomLeft };

                    gfx.FillPolygon(brush, topCap);
                }

                //bitmap
                else if (settings.TopCursorStyle == CursorStyle.Bitmap && topImage != null)
                {
                    //paints bitmap from top to bottom (no resizing), e.g. bitmap has 20x50 -> paints from y=x+0 to y=x+50

                    rectangleTopLeft = new Point(settings.ScaledTopCursorOffset.ActualValue, xPos - topImage.Width / 2);

                    // The left edge sits at the offset, and the image is shifted up from xPos by
                    // half the image width.
                    gfx.DrawImage(topImage, rectangleTopLeft);
                }
            }
        }


        /// <summary>
        /// Mirrors DrawTopCursor against the far edge. Offsets are measured up from the bottom of
        /// the clip bounds in horizontal layout, or left from the right edge otherwise, and the
        /// caps point back into the plot.
        /// </summary>
        private void DrawBottomCursor(Graphics gfx)
        {
            xPos = manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(botCursorDynPos.CurrentValue);

            if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal) //normal -> bottom
            {
                // The far edge comes from gfx.ClipBounds, so positions follow the current clip
                // region rather than a fixed control size.
                var height = (int)gfx.ClipBounds.Height;
                //triangle
                if (settings.BotCursorStyle == CursorStyle.Triangle)
                {
                    // Example: height 200, offset 5, size 10 and xPos 100 give a base at (95,195)
                    // and (105,195) and a tip at (100,185).
                    triangleLeft = new Point(xPos - settings.ScaledBotCursorSize.ActualValue / 2, height - settings.ScaledBotCursorOffset.ActualValue);
                    triangleRight = new Point(xPos + settings.ScaledBotCursorSize.ActualValue / 2, height - settings.ScaledBotCursorOffset.ActualValue);
                    triangleTop = new Point(xPos, height - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue);

                    bottomCap = new Point[] { triangleLeft, triangleRight, triangleTop };

                    gfx.FillPolygon(brush, bottomCap);
                }

                //rectangle
                else if (settings.BotCursorStyle == CursorStyle.Rectangle)
                {
                    rectangleTopLeft = new Point(xPos - settings.ScaledBotCursorSize.ActualValue / 2, height - settings.ScaledBotCursorOffset.ActualValue);
                    rectangleTopRight = new Point(xPos + settings.ScaledBotCursorSize.ActualValue / 2, height - settings.ScaledBotCursorOffset.ActualValue);
                    // The points named Bottom lie higher on screen here, size pixels above the
                    // base line at height minus offset.
                    rectangleBottomLeft = new Point(xPos - settings.ScaledBotCursorSize.ActualValue / 2, height - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue);
                    rectangleBottomRight = new Point(xPos + settings.ScaledBotCursorSize.ActualValue / 2, height - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue);

                    bottomCap = new Point[] { rectangleTopLeft, rectangleTopRight, rectangleBottomRight, rectangleBottomLeft };

                    gfx.FillPolygon(brush, bottomCap);
                }
                //bitmap
                else if (settings.BotCursorStyle == CursorStyle.Bitmap && bottomImage != null)
                {
                    //paints bitmap from bottom to top (no resizing), e.g. bitmap has 20x50 -> paints from y=(clientarea.height)-x-50 to y=(clientarea.height)-x

                    rectangleTopLeft = new Point(xPos - bottomImage.Width / 2, height - settings.ScaledBotCursorOffset.ActualValue - bottomImage.Height);

                    // Example: height 200, offset 5 and a 20x50 image at xPos 100 put its top-left
                    // corner at (90,145), so its lower edge sits at y 195.
                    gfx.DrawImage(bottomImage, rectangleTopLeft);
                }
            }
            else //draws cursor on the right axis
            {
                // The right edge of the clip bounds is the reference for the offset in this
                // layout.
                var width = (int)gfx.ClipBounds.Width;
                //triangle
                if (settings.BotCursorStyle == CursorStyle.Triangle)
                {
                    triangleLeft = new Point(width - settings.ScaledBotCursorOffset.ActualValue, xPos - settings.ScaledBotCursorSize.ActualValue / 2);
                    triangleRight = new Point(width - settings.ScaledBotCursorOffset.ActualValue, xPos + settings.ScaledBotCursorSize.ActualValue / 2);
                    triangleTop = new Point(width - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue, xPos);

                    bottomCap = new Point[] { triangleLeft, triangleRight, triangleTop };

                    gfx.FillPolygon(brush, bottomCap);
                }

                //rectangle
                else if (settings.BotCursorStyle == CursorStyle.Rectangle)
                {
                    rectangleTopLeft = new Point(width - settings.ScaledBotCursorOffset.ActualValue, xPos - settings.ScaledBotCursorSize.ActualValue / 2);
                    rectangleTopRight = new Point(width - settings.ScaledBotCursorOffset.ActualValue, xPos + settings.ScaledBotCursorSize.ActualValue / 2);
                    rectangleBottomLeft = new Point(width - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue, xPos - settings.ScaledBotCursorSize.ActualValue / 2);
                    rectangleBottomRight = new Point(width - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue, xPos + settings.ScaledBotCursorSize.ActualValue / 2);

                    bottomCap = new Point[] { rectangleTopLeft, rectangleTopRight, rectangleBottomRight, rectangleBottomLeft };

                    gfx.FillPolygon(brush, bottomCap);
                }
                //bitmap
                else if (settings.BotCursorStyle == CursorStyle.Bitmap && bottomImage != null)
                {
                    //paints bitmap from bottom to top (no resizing), e.g. bitmap has 20x50 -> paints from y=(clientarea.height)-x-50 to y=(clientarea.height)-x

                    rectangleTopLeft = new Point(width - settings.ScaledBotCursorOffset.ActualValue - bottomImage.Height, xPos - bottomImage.Width / 2);

                    // Shifted left by the image height so that its right edge lands at width minus
                    // offset.
                    gfx.DrawImage(bottomImage, rectangleTopLeft);
                }
            }
        }

        /// <summary>
        /// Chooses endpoints by which caps are enabled. With both caps, the line joins the inner
        /// end of the top cap to the inner end of the bottom cap and slants when their positions
        /// differ. A lone top cap runs to the far clip edge at its own position, and a lone bottom
        /// cap starts at the near edge, 0.
        /// </summary>
        private void DrawConnectionLine(Graphics gfx)
        {
            //connects top and bottomCursor

            if (manager.LayoutManager.BaseAlign == System.Windows.Forms.Orientation.Horizontal) //normal, draws vertical
            {
                if (settings.EnableTopCursor && settings.EnableBotCursor)
                {
                    // Example: top value at pixel 100, bottom value at pixel 120, offsets 5, sizes
                    // 10 and clip height 200 give a line from (100,15) to (120,185).
                    top = new Point(manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(topCursorDynPos.CurrentValue),
                                                      settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue);
                    bottom = new Point(manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(botCursorDynPos.CurrentValue),
                                                         (int)gfx.ClipBounds.Height - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue);
                    PaintConnectionLine(gfx);
                }
                else if (settings.EnableTopCursor && !settings.EnableBotCursor) //connect Cursor from top offset
                {
                    top = new Point(manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(topCursorDynPos.CurrentValue), settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue);
                    bottom = new Point(manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(topCursorDynPos.CurrentValue), (int)gfx.ClipBounds.Height);
                    PaintConnectionLine(gfx);
                }
                else if (!settings.EnableTopCursor && settings.EnableBotCursor) //connect Cursor from top to bottom cursor
                {
                    top = new Point(manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(botCursorDynPos.CurrentValue), 0);
                    bottom = new Point(manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(botCursorDynPos.CurrentValue), (int)gfx.ClipBounds.Height - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue);
                    PaintConnectionLine(gfx);
                }
            }
            else //draws horizontal Line
            {
                // Same three cases with x and y swapped, measured from the left edge and up to the
                // clip width.
                if (settings.EnableTopCursor && settings.EnableBotCursor)
                {
                    top = new Point(settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue,
                                                        manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(topCursorDynPos.CurrentValue));
                    bottom = new Point((int)gfx.ClipBounds.Width - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue,
                                                         manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(botCursorDynPos.CurrentValue));
                    PaintConnectionLine(gfx);
                }
                else if (settings.EnableTopCursor && !settings.EnableBotCursor) //connect Cursor from top offset
                {
                    top = new Point(settings.ScaledTopCursorOffset.ActualValue + settings.ScaledTopCursorSize.ActualValue,
                                                       manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(topCursorDynPos.CurrentValue));

                    bottom = new Point((int)gfx.ClipBounds.Width,
                                                         manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(topCursorDynPos.CurrentValue));
                    PaintConnectionLine(gfx);
                }
                else if (!settings.EnableTopCursor && settings.EnableBotCursor) //connect Cursor from left to bottom cursor
                {
                    top = new Point(0,
                                                      manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(botCursorDynPos.CurrentValue));
                    bottom = new Point((int)gfx.ClipBounds.Width - settings.ScaledBotCursorOffset.ActualValue - settings.ScaledBotCursorSize.ActualValue,
                                                         manager.AbManager.Axes[settings.XAxis].CurrentScale.TransformToPixel(botCursorDynPos.CurrentValue));
                    PaintConnectionLine(gfx);
                }
            }
        }

        /// <summary>
        /// None draws nothing and Solid uses cursorPen. Any other style is mapped onto dashedPen,
        /// whose DashStyle is rewritten on every call.
        /// </summary>
        private void PaintConnectionLine(Graphics gfx)
        {
            var dashStyle = settings.ConnectionlineStyle;
            switch (dashStyle)
            {
                case DashStyleExtended.None:
                    break;
                case DashStyleExtended.Solid:
                    gfx.DrawLine(cursorPen, top, bottom);
                    break;
                default:
                    dashedPen.DashStyle = DashStyleGetter.GetDashStyle(settings.ConnectionlineStyle);
                    if (dashedPen.DashStyle != System.Drawing.Drawing2D.DashStyle.Custom) //custompattern
                        gfx.DrawLine(dashedPen, top, bottom);
                    break;
            }
        }
        #endregion
    }
}
