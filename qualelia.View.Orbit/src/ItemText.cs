/*
 * Draws a text label on the chart: either a static user string resolved through the view host, or
 * the current value of one channel from the view's provider. ItemTextSettings holds and persists
 * the configuration. ItemText takes one settings object and acquires the channel reference in its
 * constructor when the label is dynamic. Each AdvanceTime call refreshes a cached string while the
 * manager is not paused. Paint draws that cached string only in the topmost plane, aligned to a
 * clip corner or placed at X/Y.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Utility;
using qualelia.View.Utility.UserStrings.UI;
using Icons.Gui.All;
using cytaRio.Shared;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// ItemText reads ForeColor, Corner and DynamicValue only in its constructor. Font, X, Y,
    /// IsCornered, IsDynamic and the number format are read each time they are used.
    /// </summary>
    internal class ItemTextSettings : IItemSettings
    {
        /// <summary>
        /// All defaults are set here; the other two constructors chain to this one and then replace
        /// only Name.
        /// </summary>
        public ItemTextSettings()
        {
            DynamicValue = string.Empty;
            IsDynamic = false;
            NumberFormatter = new NumberFormatter();
            DisplayUnit = true;

            Name = string.Empty;
            DrawPosition = -1;
            Font = System.Windows.Forms.Control.DefaultFont;
            ForeColor = System.Windows.Forms.Control.DefaultForeColor;
            IsCornered = true;
            Corner = ContentAlignment.TopLeft;
            X = 0;
            Y = 0;
        }

        public ItemTextSettings(int number)
            : this()
        {
            Name = AcManager.GetInitialName(typeof(ItemText), number);
        }

        public ItemTextSettings(AcSettings acSettings) : this()
        {
            Name = AcManager.GetAvailableName(acSettings, typeof(ItemText));
        }

        /// <summary>
        /// NumberFormatter and Font are assigned by reference, so the clone shares the same
        /// formatter instance, and changing its digits on either object affects both.
        /// </summary>
        public IItemSettings Clone()
        {
            return new ItemTextSettings
            {
                StaticValue = StaticValue,
                DynamicValue = DynamicValue,
                IsDynamic = IsDynamic,
                NumberFormatter = NumberFormatter,
                DisplayUnit = DisplayUnit,
                Name = Name,
                DrawPosition = DrawPosition,
                Font = Font,
                ForeColor = ForeColor,
                IsCornered = IsCornered,
                Corner = Corner,
                X = X,
                Y = Y
            };
        }

        #region IItemSettings members

        public string Name { get; set; }
        public int DrawPosition { get; set; }

        /// <summary>
        /// Text is not tied to any axis: both indices report -1 and ignore writes.
        /// </summary>
        public int XAxis
        {
            get { return -1; }
            set { }
        }

        public int YAxis
        {
            get { return -1; }
            set { }
        }

        /// <summary>
        /// The ControlText editor receives this instance, so its edits apply directly to this
        /// object.
        /// </summary>
        public DynamicViewPropertiesNode CreatePropertiesNode(ControlDialogInfo info, ManagerSettings managerSettings, ProfileBaseType profileType)
        {
            return new DynamicViewPropertiesNode(FDPropertiesForm.GetItemName(this), Images.TypoLabel(16), () => new ControlText(info, this), false);
        }

        /// <summary>
        /// Writes the complete Text element, wrapper included, so ItemText.SaveToXml only
        /// delegates. ChannelID repeats DynamicValue when dynamic and is empty otherwise;
        /// LoadFromXml does not read it back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Text");

            StaticValue.SaveToXml(xmlOut, "StaticValue");

            XmlHelper.AddElement(xmlOut, "DynamicValue", DynamicValue);
            XmlHelper.AddElement(xmlOut, "IsDynamic", IsDynamic);
            XmlHelper.AddElement(xmlOut, "NumberFormatter_NrBeforePoint", NumberFormatter.NrBeforePoint);
            XmlHelper.AddElement(xmlOut, "NumberFormatter_NrAfterPoint", NumberFormatter.NrAfterPoint);
            XmlHelper.AddElement(xmlOut, "NumberFormatter_PositiveSign", NumberFormatter.PositiveSign);
            XmlHelper.AddElement(xmlOut, "DisplayUnit", DisplayUnit);

            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "DrawPosition", DrawPosition);
            XmlHelper.AddElement(xmlOut, "Font", Font);
            XmlHelper.AddElement(xmlOut, "ForeColor", ForeColor);
            XmlHelper.AddElement(xmlOut, "IsCornered", IsCornered);
            XmlHelper.AddElement(xmlOut, "Corner", (int)Corner);
            XmlHelper.AddElement(xmlOut, "X", X);
            XmlHelper.AddElement(xmlOut, "Y", Y);

            XmlHelper.AddElement(xmlOut, "ChannelID", IsDynamic ? DynamicValue : string.Empty);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Initialized inline, so LoadFromXml, SaveToXml and Clone find an instance even when no
        /// value was assigned.
        /// </summary>
        public UserString StaticValue { get; set; } = UserString.FromString("");
        /// <summary>
        /// Channel id used only while IsDynamic is true.
        /// </summary>
        public string DynamicValue { get; set; }
        public NumberFormatter NumberFormatter { get; set; }
        public bool DisplayUnit { get; set; }
        
        public bool IsDynamic { get; set; }

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public bool IsCornered { get; set; }

        public ContentAlignment Corner { get; set; }

        #endregion

        #region My Stuff

        /// <summary>
        /// Pixel position used by Paint only when IsCornered is false.
        /// </summary>
        public int X { get; set; }

        public int Y { get; set; }

        /// <summary>
        /// Missing elements keep the current values, except the number format, which falls back to
        /// 1 digit before the point, 2 after, and a space as the positive sign. StaticValue is
        /// loaded only when its element exists. Corner is read as the int value of
        /// ContentAlignment.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            var staticValueXml = xmlIn["StaticValue"];
            if (staticValueXml != null)
                StaticValue.LoadFromXml(staticValueXml);
            DynamicValue = XmlHelper.LoadElementString(xmlIn, "DynamicValue", DynamicValue);
            IsDynamic = XmlHelper.LoadElementBool(xmlIn, "IsDynamic", IsDynamic);
            NumberFormatter.NrBeforePoint = XmlHelper.LoadElementInt(xmlIn, "NumberFormatter_NrBeforePoint", 1);
            NumberFormatter.NrAfterPoint = XmlHelper.LoadElementInt(xmlIn, "NumberFormatter_NrAfterPoint", 2);
            NumberFormatter.PositiveSign = XmlHelper.LoadElementString(xmlIn, "NumberFormatter_PositiveSign", " ");
            DisplayUnit = XmlHelper.LoadElementBool(xmlIn, "DisplayUnit", DisplayUnit);

            Name = XmlHelper.LoadElementString(xmlIn, "Name", Name);
            DrawPosition = XmlHelper.LoadElementInt(xmlIn, "DrawPosition", DrawPosition);
            Font = XmlHelper.LoadElementFont(xmlIn, "Font", Font);
            ForeColor = XmlHelper.LoadElementColor(xmlIn, "ForeColor", ForeColor);
            IsCornered = XmlHelper.LoadElementBool(xmlIn, "IsCornered", IsCornered);
            Corner = (ContentAlignment)XmlHelper.LoadElementInt(xmlIn, "Corner", (int)Corner);
            X = XmlHelper.LoadElementInt(xmlIn, "X", X);
            Y = XmlHelper.LoadElementInt(xmlIn, "Y", Y);
        }

        #endregion
    }

    internal class ItemText : IItem, IDisposable
    {
        public static string InitialName = Properties.Resources.Text;

        private readonly Manager manager;
        private readonly ItemTextSettings settings;
        private readonly SolidBrush drawBrush;
        /// <summary>
        /// Null for static text, or when the provider returned no reference; a dynamic item then
        /// reports inactive.
        /// </summary>
        private IChannelInfo channel;
        private StringFormat stringFormat;
        /// <summary>
        /// Last text produced by UpdateText; Paint draws this cached string and does not query data
        /// itself.
        /// </summary>
        private string currentText;

        public ItemText(Manager manager, ItemTextSettings settings)
        {
            this.manager = manager;
            this.settings = settings;

            drawBrush = new SolidBrush(settings.ForeColor);

            currentText = string.Empty;
            channel = null;
            // Default format, used until ApplySettings replaces it for cornered text.
            stringFormat = new StringFormat();
            ApplySettings();
        }

        public ItemTextSettings CreateSettings()
        {
            return (ItemTextSettings)settings.Clone();
        }

        #region Helper methods

        /// <summary>
        /// Any held channel is dropped before the one named by DynamicValue is acquired, so
        /// reapplying never holds two references. Int64.MaxValue asks UpdateText for the latest
        /// available value.
        /// </summary>
        private void ApplySettings()
        {
            if (settings.IsCornered)
                stringFormat = StringFormatHelper.ContentAlignToStringFormat(settings.Corner, true);
            RemoveChannelReference();

            if (settings.IsDynamic)
            {
                AddChannel(settings.DynamicValue);
                UpdateText(Int64.MaxValue);
            }
            else
            {
                currentText = settings.StaticValue.Resolve(manager.View.Host);
            }
        }

        /// <summary>
        /// currentText stays unchanged while paused, when the channel is missing or invalid, when
        /// text data is null, or when the float is NaN, so the label keeps its last value.
        /// </summary>
        private void UpdateText(long timestamp)
        {
            if (manager.Paused)
                return;
            if (!settings.IsDynamic)
                currentText = settings.StaticValue.Resolve(manager.View.Host);
            else if (channel != null && channel.Valid)
            {
                // Text channels supply the string directly and skip number formatting; a null
                // value becomes an empty string.
                if (channel is ITextChannelInfo textChannelInfo)
                {
                    var data = textChannelInfo.GetTextData();
                    if (data != null)
                    {
                        currentText = data.GetValue(timestamp);
                        if (currentText == null)
                        {
                            currentText = "";
                        }
                    }
                    return;
                }
                if (channel.Data is IChannelData data2)
                {
                    // The Int64.MaxValue passed by ApplySettings is mapped to the end of the
                    // available time range.
                    if (timestamp == long.MaxValue)
                        timestamp = data2.AvailableTimeRange.End;
                    float value = data2.GetFloat(timestamp);
                    if (!float.IsNaN(value))
                    {
                        currentText = settings.NumberFormatter.Format(value);
                        // The unit follows after a space only when the channel has one and
                        // DisplayUnit is on; for example, a formatted "12.50" with unit "V"
                        // becomes "12.50 V".
                        if (!string.IsNullOrEmpty(channel.Channel.Unit) && settings.DisplayUnit)
                            currentText += " " + channel.Channel.Unit;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the same id is already referenced, and otherwise releases the old
        /// reference first. channel stays null if the provider returns null or an empty array.
        /// </summary>
        private void AddChannel(string id)
        {
            if (channel != null && channel.Id == id)
                return;
            if (channel != null)
                RemoveChannelReference();
            var channels = manager.View.Provider.AddReferences(new[] { id });
            if (channels != null && channels.Length > 0)
                channel = channels[0];
        }

        /// <summary>
        /// Clearing the field after release means repeated calls, such as Dispose after
        /// ApplySettings, release the id only once.
        /// </summary>
        private void RemoveChannelReference()
        {
            if (channel == null)
                return;

            manager.View.Provider.RemoveReferences(new[] { channel.Id });

            channel = null;
        }
        #endregion

        #region IItem members

        public Manager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Text takes no pool color: reads return 0 and writes are ignored.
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
            get { return settings.XAxis; }
            set { }
        }

        public int YAxis
        {
            get { return settings.YAxis; }
            set { }
        }

        public Bitmap Bitmap
        {
            get { return (Bitmap)Images.TypoLabel(16); }
        }

        public ProfileBaseType ProfileType
        {
            get { return ProfileBaseType.Line; }
        }

        public bool LicenseRequired
        {
            get
            {
                return false;
            }
        }

        public bool IsActive()
        {
            if (settings.IsDynamic && channel == null)
                return false;
            return true;
        }

        /// <summary>
        /// Draws only in planes from PlaneCount - 1 upward, so the label sits above items in lower
        /// planes. Cornered text is aligned inside ClipBounds by stringFormat; otherwise it starts
        /// at X/Y.
        /// </summary>
        public void Paint(Graphics gfx, int zIndex)
        {
            if (zIndex < manager.LayoutManager.PlaneCount - 1)
                return;

            if (settings.IsCornered)
                gfx.DrawString(currentText, settings.Font, drawBrush, gfx.ClipBounds, stringFormat);
            else
            {
                gfx.DrawString(currentText, settings.Font, drawBrush, new PointF(settings.X, settings.Y));
            }
        }

        public void Paint(nint hdc, int zIndex)
        {
        }

        public void SaveToXml(IViewHost3 viewHost, XmlWriter xmlOut)
        {
            settings.SaveToXml(xmlOut);
        }

        /// <summary>
        /// Refreshes currentText for timestamp x, then invalidates the chart so Paint shows the new
        /// text.
        /// </summary>
        public void AdvanceTime(long x)
        {
            UpdateText(x);
            manager.Chart.Invalidate();
        }

        /// <summary>
        /// Adds DynamicValue whenever the item is dynamic, whether or not it is empty and whether
        /// or not a reference is held.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (settings.IsDynamic)
                channels.Add(settings.DynamicValue);
        }

        public void ThrowAwayUnnecessaryData(int nrPlanes)
        {
        }

        /// <summary>
        /// The channel reference goes back to the provider through RemoveChannelReference, which
        /// also clears the field.
        /// </summary>
        public void Dispose()
        {
            drawBrush?.Dispose();
            stringFormat?.Dispose();
            RemoveChannelReference();
        }

        #endregion
    }
}
