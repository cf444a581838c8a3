/*
 * Maps the extended dash-style enum onto GDI+ dash styles and defines the settings for a cursor
 * item. These cover color, x axis, draw order, a connection line, and separate top and bottom
 * markers, each with style, scaled size and offset, bitmap path, position source and default
 * bitmap. Settings start from fixed defaults and can be cloned and saved to or restored from XML.
 * They can also be wrapped in a properties node that builds the cursor control on demand. Loading
 * overlays stored values on the defaults, accepts alternate connection-line and color-index
 * elements, and may later swap the default bitmaps through backup-storage callbacks.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Xml;

using System.Windows.Forms;
using cytaRio.Shared;
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    public static class DashStyleGetter
    {
        /// <summary>
        /// Solid, Dash, DashDot, DashDotDot and Dot map to the DashStyle of the same name; every
        /// other value, None included, becomes Custom.
        /// </summary>
        public static DashStyle GetDashStyle(DashStyleExtended dashStyleExtended)
        {
            switch (dashStyleExtended)
            {
                case DashStyleExtended.Solid:
                    return DashStyle.Solid;
                case DashStyleExtended.Dash:
                    return DashStyle.Dash;
                case DashStyleExtended.DashDot:
                    return DashStyle.DashDot;
                case DashStyleExtended.DashDotDot:
                    return DashStyle.DashDotDot;
                case DashStyleExtended.Dot:
                    return DashStyle.Dot;
                default:
                    return DashStyle.Custom;
            }
        }
    }


    internal class ItemCursorSettings : IItemSettings
    {
        #region Properties


        public Color Color { get; set; }


        public bool EnableTopCursor { get; set; }


        public CursorStyle TopCursorStyle { get; set; }


        public ScaledInt ScaledTopCursorSize { get; set; }


        public string TopCursorBitmapPath { get; set; }


        public ScaledInt ScaledTopCursorOffset { get; set; }


        public DynValueSettings TopCursorPosition { get; set; }


        public Bitmap DefaultTopBitmap { get; set; }

        public bool EnableBotCursor { get; set; }


        public CursorStyle BotCursorStyle { get; set; }


        public ScaledInt ScaledBotCursorSize { get; set; }


        public string BotCursorBitmapPath { get; set; }


        public ScaledInt ScaledBotCursorOffset { get; set; }


        public DynValueSettings BotCursorPosition { get; set; }


        public Bitmap DefaultBottomBitmap { get; set; }


        public int PenWidth { get; set; }


        public DashStyleExtended ConnectionlineStyle { get; set; }


        public bool ConnectCursor { get; set; }


        public int XAxis { get; set; }
        #endregion


        /// <summary>
        /// A cursor has no y axis: reads give -1 and writes are discarded.
        /// </summary>
        public int YAxis
        {
            get { return -1; }
            set { }
        }


        public string Name { get; set; }


        public int DrawPosition { get; set; }


        public IItemSettings Clone()
        {
            // Construction with number 0 runs Init, which makes a default name and default
            // bitmaps, and then every property is overwritten. Scaled values, positions and
            // bitmaps get their own Clone calls, while the color, strings and enums are assigned
            // directly.
            return new ItemCursorSettings(0)
            {
                Color = Color,
                Name = Name,
                XAxis = XAxis,
                DrawPosition = DrawPosition,
                PenWidth = PenWidth,
                ConnectionlineStyle = ConnectionlineStyle,
                ConnectCursor = ConnectCursor,

                EnableTopCursor = EnableTopCursor,
                TopCursorStyle = TopCursorStyle,
                ScaledTopCursorSize = ScaledTopCursorSize.Clone(),
                TopCursorBitmapPath = TopCursorBitmapPath,
                ScaledTopCursorOffset = ScaledTopCursorOffset.Clone(),
                TopCursorPosition = TopCursorPosition.Clone(),
                DefaultTopBitmap = DefaultTopBitmap.Clone() as Bitmap,
                EnableBotCursor = this.EnableBotCursor,
                BotCursorStyle = BotCursorStyle,
                ScaledBotCursorSize = ScaledBotCursorSize.Clone(),
                BotCursorBitmapPath = BotCursorBitmapPath,
                ScaledBotCursorOffset = ScaledBotCursorOffset.Clone(),
                BotCursorPosition = BotCursorPosition.Clone(),
                DefaultBottomBitmap = DefaultBottomBitmap.Clone() as Bitmap
            };
        }


        /// <summary>
        /// Init sets an initial name, which is then replaced by the name AcManager.GetAvailableName
        /// returns for ItemCursor within the given settings.
        /// </summary>
        public ItemCursorSettings(AcSettings acSettings)
        {
            Init(0);

            Name = AcManager.GetAvailableName(acSettings, typeof(ItemCursor));
        }
        public ItemCursorSettings(int number)
        {
            Init(number);
        }

        private void Init(int number)
        {
            #region Member Initialization

            // The number only affects this initial name; no other default depends on it.
            Name = AcManager.GetInitialName(typeof(ItemCursor), number);
            Color = Control.DefaultForeColor;

            DrawPosition = 200;
            XAxis = 0;

            PenWidth = 1;
            ConnectionlineStyle = DashStyleExtended.Solid;
            ConnectCursor = true;

            EnableTopCursor = true;
            TopCursorStyle = CursorStyle.Triangle;
            ScaledTopCursorSize = new ScaledInt(10);
            TopCursorBitmapPath = string.Empty;
            ScaledTopCursorOffset = new ScaledInt(0);
            TopCursorPosition = new DynValueSettings(0);

            // Each side gets its own copy of Manager.DefaultImage, so disposing or replacing one
            // side's bitmap touches neither the shared image nor the other side.
            DefaultTopBitmap = Manager.DefaultImage.Clone() as Bitmap;

            EnableBotCursor = true;
            BotCursorStyle = CursorStyle.Triangle;
            ScaledBotCursorSize = new ScaledInt(10);
            BotCursorBitmapPath = string.Empty;
            ScaledBotCursorOffset = new ScaledInt(0);
            BotCursorPosition = new DynValueSettings(0);

            DefaultBottomBitmap = Manager.DefaultImage.Clone() as Bitmap;

            #endregion
        }

        /// <summary>
        /// The node shows the item name and the cursor icon. The lambda defers building the
        /// ControlCursor, bound to this instance, until it is invoked.
        /// </summary>
        public DynamicViewPropertiesNode CreatePropertiesNode(ControlDialogInfo info, ManagerSettings managerSettings, ProfileBaseType profileType)
        {
            return new DynamicViewPropertiesNode(FDPropertiesForm.GetItemName(this), qualelia.View.Utility.Properties.Resources.cursor_16, () =>
            {
                return new ControlCursor(managerSettings, this, info.Host);
            });
        }

        #region methods

        /// <summary>
        /// Element names must match those LoadFromXml reads. The connection style goes under
        /// connlineStyle, which the loader reads only when connectionlineStyle is not 0 or 1. Each
        /// position is stored as its channel id plus a default value.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Color", Color);
            XmlHelper.AddElement(xmlOut, "drawPosition", DrawPosition);
            XmlHelper.AddElement(xmlOut, "name", Name);
            XmlHelper.AddElement(xmlOut, "xAxis", XAxis);

            XmlHelper.AddElement(xmlOut, "enableTop", EnableTopCursor);
            XmlHelper.AddElement(xmlOut, "topCursorStyle", (int)TopCursorStyle);
            XmlHelper.AddElement(xmlOut, "topCursorBitmapPath", TopCursorBitmapPath);
            XmlHelper.AddElement(xmlOut, "topCursorPositionID", TopCursorPosition.ChannelId);
            XmlHelper.AddElement(xmlOut, "topCursorPositionDefaultValue", TopCursorPosition.DefaultValue);
            ScaledTopCursorOffset.SaveToXml("topCursorOffset", xmlOut);
            ScaledTopCursorSize.SaveToXml("topCursorSize", xmlOut);

            XmlHelper.AddElement(xmlOut, "enableBot", EnableBotCursor);
            XmlHelper.AddElement(xmlOut, "botCursorStyle", (int)BotCursorStyle);
            XmlHelper.AddElement(xmlOut, "botCursorBitmapPath", BotCursorBitmapPath);
            XmlHelper.AddElement(xmlOut, "botCursorPositionID", BotCursorPosition.ChannelId);
            XmlHelper.AddElement(xmlOut, "botCursorPositionDefaultValue", BotCursorPosition.DefaultValue);
            ScaledBotCursorOffset.SaveToXml("botCursorOffset", xmlOut);
            ScaledBotCursorSize.SaveToXml("botCursorSize", xmlOut);

            XmlHelper.AddElement(xmlOut, "penWidth", PenWidth);
            XmlHelper.AddElement(xmlOut, "connlineStyle", (int)ConnectionlineStyle);
            XmlHelper.AddElement(xmlOut, "bConnectCursor", ConnectCursor);
        }

        public static ItemCursorSettings LoadFromXml(qualelia.Client.View.IViewHost3 viewhost, XmlNode node, int number)
        {
            // Starting from the defaults for this number means any absent element keeps its Init
            // value. Color is the exception: it falls back to Color.Empty.
            ItemCursorSettings s = new ItemCursorSettings(number);

            s.Color = XmlHelper.LoadElementColor(node, "Color", Color.Empty);
            s.DrawPosition = XmlHelper.LoadElementInt(node, "drawPosition", s.DrawPosition);
            s.Name = XmlHelper.LoadElementString(node, "name", s.Name);
            s.XAxis = XmlHelper.LoadElementInt(node, "xAxis", s.XAxis);

            s.EnableTopCursor = XmlHelper.LoadElementBool(node, "enableTop", s.EnableTopCursor);
            s.TopCursorStyle = (CursorStyle)XmlHelper.LoadElementInt(node, "topCursorStyle", (int)s.TopCursorStyle);
            s.TopCursorBitmapPath = XmlHelper.LoadElementString(node, "topCursorBitmapPath", s.TopCursorBitmapPath);
            s.TopCursorPosition.ChannelId = XmlHelper.LoadElementString(node, "topCursorPositionID", s.TopCursorPosition.ChannelId);
            s.TopCursorPosition.DefaultValue = XmlHelper.LoadElementDouble(node, "topCursorPositionDefaultValue", s.TopCursorPosition.DefaultValue);

            // Scaled offset and size load into the instances Init created, each under its own
            // element name.
            s.ScaledTopCursorOffset.LoadFromXml("topCursorOffset", node);
            s.ScaledTopCursorSize.LoadFromXml("topCursorSize", node);

            s.EnableBotCursor = XmlHelper.LoadElementBool(node, "enableBot", s.EnableBotCursor);
            s.BotCursorStyle = (CursorStyle)XmlHelper.LoadElementInt(node, "botCursorStyle", (int)s.BotCursorStyle);
            s.BotCursorBitmapPath = XmlHelper.LoadElementString(node, "botCursorBitmapPath", s.BotCursorBitmapPath);
            s.BotCursorPosition.ChannelId = XmlHelper.LoadElementString(node, "botCursorPositionID", s.BotCursorPosition.ChannelId);
            s.BotCursorPosition.DefaultValue = XmlHelper.LoadElementDouble(node, "botCursorPositionDefaultValue", s.BotCursorPosition.DefaultValue);
            s.ScaledBotCursorOffset.LoadFromXml("botCursorOffset", node);
            s.ScaledBotCursorSize.LoadFromXml("botCursorSize", node);

            s.ConnectCursor = XmlHelper.LoadElementBool(node, "bConnectCursor", s.ConnectCursor);
            s.PenWidth = XmlHelper.LoadElementInt(node, "penWidth", s.PenWidth);
            // A connectionlineStyle of 0 selects Solid and 1 selects Dash. Any other value, or no
            // element at all (read as -1), falls through to connlineStyle with a default of 0.
            int dashStyle = XmlHelper.LoadElementInt(node, "connectionlineStyle", -1);
            if (dashStyle == 0)
            {
                s.ConnectionlineStyle = DashStyleExtended.Solid;
            }
            else if (dashStyle == 1)
            {
                s.ConnectionlineStyle = DashStyleExtended.Dash;
            }
            else
            {
                s.ConnectionlineStyle = (DashStyleExtended)XmlHelper.LoadElementInt(node, "connlineStyle", 0);
                // A stored None is never kept as the style: the line becomes solid and
                // ConnectCursor is switched off. This overrides the value read above, so the order
                // of the two reads matters.
                if (s.ConnectionlineStyle == DashStyleExtended.None)
                {
                    s.ConnectionlineStyle = DashStyleExtended.Solid;
                    s.ConnectCursor = false;
                }
            }

            // An embedded TopCursorBmp replaces the default bitmap, and the bitmap made by Init is
            // disposed first. A missing element, or an image that is not a Bitmap, leaves the
            // default in place.
            Bitmap topBmp = XmlHelper.LoadElementImage(node, "TopCursorBmp", null) as Bitmap;
            if (topBmp != null)
            {
                s.DefaultTopBitmap?.Dispose();
                s.DefaultTopBitmap = topBmp;
            }

            Bitmap botBmp = XmlHelper.LoadElementImage(node, "BottomCursorBmp", null) as Bitmap;
            if (botBmp != null)
            {
                s.DefaultBottomBitmap?.Dispose();
                s.DefaultBottomBitmap = botBmp;
            }

            //load default bitmaps
            if (!(viewhost.GetService(typeof(qualelia.Client.View.ILayoutFileBackupStorage)) is qualelia.Client.View.ILayoutFileBackupStorage backup))
            {
                // Without a backup storage service from the host, image paths are not read, and
                // the settings come back with their embedded or default bitmaps.
                return s;
            }
            string topImagePath = XmlHelper.LoadElementString(node, "TopImagePath", null);
            if (topImagePath != null)
            {
                // The bitmap is set inside the callback, so s is returned without waiting for it.
                // Any exception while decoding the stream is swallowed, and the earlier bitmap
                // stays.
                backup.LoadAsync(topImagePath, (stream, isFromFile) =>
                {
                    try
                    {
                        s.DefaultTopBitmap = new Bitmap(Image.FromStream(stream));
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            // The bottom image works the same way, and each path is requested only when its
            // element exists.
            string botImagePath = XmlHelper.LoadElementString(node, "BottomImagePath", null);
            if (botImagePath != null)
            {
                backup.LoadAsync(botImagePath, (stream, isFromFile) =>
                {
                    try
                    {
                        s.DefaultBottomBitmap = new Bitmap(Image.FromStream(stream));
                    }
                    catch (Exception)
                    {
                    }
                });
            }

            return s;
        }

        #endregion
        /// <summary>
        /// A colorIndex element is resolved through colorPool, and an index at or past the end
        /// keeps the current Color. A missing element reads as 0, so a non-empty pool sets Color to
        /// its first entry.
        /// </summary>
        public void EnsureCompatibility(XmlNode node, Color[] colorPool)
        {
            int colorIndex = XmlHelper.LoadElementInt(node, "colorIndex", 0);

            if (colorIndex < colorPool.Length)
            {
                this.Color = colorPool[colorIndex];
            }
        }

        internal void SetScaleFactor(float f)
        {
            // One factor goes to all four scaled values, so the top and bottom sizes and offsets
            // always scale together.
            ScaledBotCursorSize.Factor = ScaledTopCursorSize.Factor = ScaledBotCursorOffset.Factor = ScaledTopCursorOffset.Factor = f;
        }

        internal void ResetScaleFactor()
        {
            // Undoes SetScaleFactor on the same four values.
            ScaledBotCursorSize.ResetFactor();
            ScaledTopCursorSize.ResetFactor();
            ScaledBotCursorOffset.ResetFactor();
            ScaledTopCursorOffset.ResetFactor();
        }
    }
}
