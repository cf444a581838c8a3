// Stands in for DevExpress.Utils.ToolTipController and its event arguments (DevExpress WinForms), over a Windows Forms ToolTip.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    /// <summary>What a tooltip shows for one object under the mouse.</summary>
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo() { }
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        public ToolTipControlInfo(object obj, string text, string title) : this(obj, text) { Title = title; }
        public ToolTipControlInfo(object obj, string text, bool immediateToolTip, ToolTipIconType iconType) : this(obj, text) { ImmediateToolTip = immediateToolTip; IconType = iconType; }
        public object Object { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public bool ImmediateToolTip { get; set; }
        public ToolTipIconType IconType { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public Point ToolTipPosition { get; set; } = new Point(-10000, -10000);
        public ToolTipLocation ToolTipLocation { get; set; }
        public bool AllowHtmlText { get; set; }
        public ToolTipControlInfoImageOptions ImageOptions { get; } = new ToolTipControlInfoImageOptions();
    }

    public class ToolTipControlInfoImageOptions { public Image Image { get; set; } public int ImageIndex { get; set; } = -1; public object Images { get; set; } }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, ToolTipControlInfo info, Point controlMousePosition)
        { SelectedControl = control; SelectedObject = selectedObject; Info = info; ControlMousePosition = controlMousePosition; }
        public Control SelectedControl { get; }
        public object SelectedObject { get; set; }
        public ToolTipControlInfo Info { get; set; }
        public Point ControlMousePosition { get; }
    }
    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public ToolTipControllerShowEventArgs() { }
        public ToolTipControllerShowEventArgs(Control control, object selectedObject, string toolTip) { SelectedControl = control; SelectedObject = selectedObject; ToolTip = toolTip; }
        public Control SelectedControl { get; set; }
        public object SelectedObject { get; set; }
        public string ToolTip { get; set; }
        public string Title { get; set; }
        public bool ShowBeak { get; set; }
        public ToolTipLocation ToolTipLocation { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public ToolTipIconType IconType { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public bool AllowHtmlText { get; set; }
        public bool AutoHide { get; set; } = true;
        public bool Show { get; set; } = true;
        public object ImageList { get; set; }
        public int ImageIndex { get; set; } = -1;
        public Image Image { get; set; }
        public bool Rounded { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceTitle { get; } = new AppearanceObject();
    }

    public class ToolTipControllerCalcSizeEventArgs : EventArgs
    {
        public ToolTipControllerCalcSizeEventArgs(ToolTipControllerShowEventArgs showArgs, Size size) { ShowInfo = showArgs; Size = size; }
        public ToolTipControllerShowEventArgs ShowInfo { get; }
        public Size Size { get; set; }
        public string ToolTip => ShowInfo?.ToolTip;
        public string Title => ShowInfo?.Title;
        public object SelectedObject => ShowInfo?.SelectedObject;
        public Control SelectedControl => ShowInfo?.SelectedControl;
    }
    public delegate void ToolTipControllerCalcSizeEventHandler(object sender, ToolTipControllerCalcSizeEventArgs e);

    public class ToolTipControllerCustomDrawEventArgs : EventArgs
    {
        public ToolTipControllerCustomDrawEventArgs(GraphicsCache cache, ToolTipControllerShowEventArgs showInfo, Rectangle bounds) { Cache = cache; ShowInfo = showInfo; Bounds = bounds; }
        public GraphicsCache Cache { get; }
        public ToolTipControllerShowEventArgs ShowInfo { get; }
        public Rectangle Bounds { get; }
        public bool Handled { get; set; }
    }
    public delegate void ToolTipControllerCustomDrawEventHandler(object sender, ToolTipControllerCustomDrawEventArgs e);

    /// <summary>The window a ToolTipController shows its hints in.</summary>
    public class ToolTipControllerBaseWindow : Form
    {
        internal ToolTipController controller;
        public ToolTipControllerBaseWindow()
        {
            FormBorderStyle = FormBorderStyle.None; ShowInTaskbar = false; StartPosition = FormStartPosition.Manual; TopMost = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }
        protected override bool ShowWithoutActivation => true;
        public virtual object ViewInfo { get; set; }
        public void DrawBackground(GraphicsCache cache, AppearanceObject appearance)
        {
            cache.Graphics.FillRectangle(cache.GetSolidBrush(appearance.Options.UseBackColor ? appearance.BackColor : SystemColors.Info), ClientRectangle);
            cache.Graphics.DrawRectangle(cache.GetPen(SystemColors.ControlDark), 0, 0, Width - 1, Height - 1);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            using (var cache = new GraphicsCache(e)) controller?.PaintWindow(cache);
        }
    }

    /// <summary>The image of a hint.</summary>
    public class ToolTipControllerImage
    {
        readonly Image image;
        public ToolTipControllerImage(ToolTipControllerShowEventArgs args) { image = args?.Image ?? ImageCollection.GetImageListImage(args?.ImageList, args?.ImageIndex ?? -1); }
        public bool HasImage => image != null;
        public Size Size => image?.Size ?? Size.Empty;
        public void Draw(GraphicsCache cache, int x, int y) { if (image != null) cache.Graphics.DrawImage(image, x, y, image.Width, image.Height); }
    }

    /// <summary>Shows hints for the controls it is attached to: asks GetActiveObjectInfo where the mouse rests, and draws
    /// the hint in its own window through its view info (DrawToolWindow can be overridden).</summary>
    public class ToolTipController : Component
    {
        static ToolTipController defaultController;
        ToolTipControllerShowEventArgs showArgs = new ToolTipControllerShowEventArgs();
        ToolTipControllerBaseWindow toolWindow;
        DevExpress.Utils.ToolTip.ViewInfo.ToolTipViewInfoBase viewInfo;
        readonly Timer hideTimer = new Timer();
        object lastObject;

        public ToolTipController() { hideTimer.Tick += (s, e) => HideHint(); }
        public ToolTipController(IContainer container) : this() { container?.Add(this); }


        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
        public event ToolTipControllerCalcSizeEventHandler CalcSize;
        public event ToolTipControllerCustomDrawEventHandler CustomDraw;
        public event EventHandler BeforeShow;

        public int InitialDelay { get; set; } = 500;
        public int ReshowDelay { get; set; } = 100;
        public int AutoPopDelay { get; set; } = 5000;
        public bool Active { get; set; } = true;
        public bool AllowHtmlText { get; set; }
        public bool ShowBeak { get; set; }
        public bool ShowShadow { get; set; } = true;
        public bool Rounded { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public ToolTipLocation ToolTipLocation { get; set; }
        public ToolTipIconType IconType { get; set; }
        public object ImageList { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceTitle { get; } = new AppearanceObject();
        protected AppearanceObject Style => Appearance;
        protected ToolTipType CurrentToolTipType { get; set; }
        protected ToolTipControllerBaseWindow ToolWindow => toolWindow ?? (toolWindow = new ToolTipControllerBaseWindow { controller = this });
        protected DevExpress.Utils.ToolTip.ViewInfo.ToolTipViewInfoBase ViewInfo => viewInfo ?? (viewInfo = CreateViewInfo());
        protected virtual DevExpress.Utils.ToolTip.ViewInfo.ToolTipViewInfoBase CreateViewInfo() => new DevExpress.Utils.ToolTip.ViewInfo.ToolTipViewInfo();
        protected ToolTipControllerShowEventArgs CloneCurrentShowArgs() => showArgs;
        public bool IsHintVisible => toolWindow != null && toolWindow.Visible;

        /// <summary>Attaches the controller to a control: mouse moves over it ask for hints.</summary>
        public void SetControl(Control control)
        {
            if (control == null) return;
            control.MouseMove -= OnControlMouseMove;
            control.MouseMove += OnControlMouseMove;
            control.MouseLeave -= OnControlMouseLeave;
            control.MouseLeave += OnControlMouseLeave;
        }

        public void RemoveControl(Control control)
        {
            if (control == null) return;
            control.MouseMove -= OnControlMouseMove;
            control.MouseLeave -= OnControlMouseLeave;
        }

        internal void Attach(Control hoverControl, Control reportedControl)
        {
            hoverControl.MouseMove += (s, e) => Ask(hoverControl, reportedControl, e.Location);
            hoverControl.MouseLeave += (s, e) => HideHint();
        }

        void OnControlMouseMove(object sender, MouseEventArgs e) => Ask((Control)sender, (Control)sender, e.Location);
        void OnControlMouseLeave(object sender, EventArgs e) => HideHint();

        void Ask(Control hover, Control reported, Point location)
        {
            if (!Active) return;
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(reported, null, null, location);
            GetActiveObjectInfo?.Invoke(this, args);
            if (args.Info == null || string.IsNullOrEmpty(args.Info.Text) && args.Info.SuperTip == null) { HideHint(); return; }
            if (Equals(args.Info.Object, lastObject) && lastObject != null && IsHintVisible) return;
            lastObject = args.Info.Object;
            var show = CreateShowArgs();
            show.SelectedControl = reported; show.SelectedObject = args.Info.Object; show.ToolTip = args.Info.Text; show.Title = args.Info.Title;
            show.SuperTip = args.Info.SuperTip; show.IconType = args.Info.IconType; show.ToolTipType = args.Info.ToolTipType;
            show.Image = args.Info.ImageOptions.Image;
            var pos = args.Info.ToolTipPosition.X > -10000 ? args.Info.ToolTipPosition : hover.PointToScreen(new Point(location.X + 12, location.Y + 18));
            ShowHint(show, pos);
        }

        public void ShowHint(ToolTipControlInfo info) => ShowHint(new ToolTipControllerShowEventArgs { ToolTip = info?.Text, Title = info?.Title, SuperTip = info?.SuperTip });
        public void ShowHint(string toolTip) => ShowHint(new ToolTipControllerShowEventArgs { ToolTip = toolTip });
        public void ShowHint(string toolTip, Point location) => ShowHint(new ToolTipControllerShowEventArgs { ToolTip = toolTip }, location);
        public void ShowHint(string toolTip, string title, Point location) => ShowHint(new ToolTipControllerShowEventArgs { ToolTip = toolTip, Title = title }, location);
        public void ShowHint(ToolTipControllerShowEventArgs args) => ShowHint(args, Control.MousePosition);

        /// <summary>Shows a hint at a screen point, in the size the view info (and CalcSize) gives.</summary>
        public virtual void ShowHint(ToolTipControllerShowEventArgs args, Point screenLocation)
        {
            if (args == null || !args.Show) return;
            if (args.SuperTip != null && string.IsNullOrEmpty(args.ToolTip)) args.ToolTip = args.SuperTip.ToString();
            showArgs = args;
            BeforeShow?.Invoke(this, args);
            ViewInfo.Calculate(args, screenLocation);
            var size = ViewInfo.ContentBounds.Size;
            if (CalcSize != null) { var e = new ToolTipControllerCalcSizeEventArgs(args, size); CalcSize(this, e); size = e.Size; }
            var w = ToolWindow;
            w.Bounds = new Rectangle(screenLocation, size);
            if (!w.Visible) w.Show(); else w.Invalidate();
            hideTimer.Stop();
            if (args.AutoHide && AutoPopDelay > 0) { hideTimer.Interval = AutoPopDelay; hideTimer.Start(); }
        }

        internal void PaintWindow(GraphicsCache cache) => DrawToolWindow(cache);

        protected virtual void DrawToolWindow(GraphicsCache cache)
        {
            var vi = ViewInfo;
            ToolWindow.DrawBackground(cache, vi.PaintAppearance);
            var e = new ToolTipControllerCustomDrawEventArgs(cache, showArgs, vi.ContentBounds);
            OnCustomDraw(e);
            if (e.Handled) return;
            var image = new ToolTipControllerImage(showArgs);
            if (image.HasImage) image.Draw(cache, vi.ImageBounds.X, vi.ImageBounds.Y);
            if (!string.IsNullOrEmpty(showArgs.Title))
                using (var bold = new Font(vi.PaintAppearanceTitle.Font, FontStyle.Bold)) cache.DrawString(showArgs.Title, bold, vi.PaintAppearanceTitle.GetForeBrush(cache), vi.TitleBounds, vi.PaintAppearanceTitle.GetStringFormat());
            cache.DrawString(showArgs.ToolTip, vi.PaintAppearance.Font, vi.PaintAppearance.GetForeBrush(cache), vi.TextBounds, vi.PaintAppearance.GetStringFormat(TextOptions.DefaultOptionsMultiLine));
        }

        public void HideHint()
        {
            lastObject = null;
            hideTimer.Stop();
            if (toolWindow != null && toolWindow.Visible) toolWindow.Hide();
        }

        public virtual ToolTipControllerShowEventArgs CreateShowArgs() => new ToolTipControllerShowEventArgs();

        protected virtual void OnCalcSize(ToolTipControllerCalcSizeEventArgs e) => CalcSize?.Invoke(this, e);
        protected virtual void OnCustomDraw(ToolTipControllerCustomDrawEventArgs e) => CustomDraw?.Invoke(this, e);

        protected override void Dispose(bool disposing) { if (disposing) { hideTimer.Dispose(); toolWindow?.Dispose(); } base.Dispose(disposing); }
    }
}

namespace DevExpress.Utils.ToolTip.ViewInfo
{
    /// <summary>The layout of a hint: title, text and image bounds and the appearances it is painted with.</summary>
    public abstract class ToolTipViewInfoBase
    {
        public ToolTipControllerShowEventArgs ShowArgs { get; private set; }
        public AppearanceObject PaintAppearance { get; } = new AppearanceObject();
        public AppearanceObject PaintAppearanceTitle { get; } = new AppearanceObject();
        public Rectangle ContentBounds { get; protected set; }
        public Rectangle TextBounds { get; protected set; }
        public Rectangle TitleBounds { get; protected set; }
        public Rectangle ImageBounds { get; protected set; }
        public object GetLookAndFeel(ToolTipControllerShowEventArgs args) => DevExpress.LookAndFeel.UserLookAndFeel.Default;
        public Rectangle GetWorkingArea(Point pt) => Screen.FromPoint(pt).WorkingArea;

        public virtual void Calculate(ToolTipControllerShowEventArgs args, Point pt)
        {
            ShowArgs = args;
            UpdatePaintAppearance();
            var image = new ToolTipControllerImage(args);
            Size title = string.IsNullOrEmpty(args?.Title) ? Size.Empty : CalcTitleSize();
            Size text = CalcTextSize(args?.ToolTip, PaintAppearance);
            int pad = 4, x = pad + (image.HasImage ? image.Size.Width + pad : 0);
            ImageBounds = new Rectangle(pad, pad, image.Size.Width, image.Size.Height);
            TitleBounds = new Rectangle(x, pad, title.Width, title.Height);
            TextBounds = new Rectangle(x, pad + title.Height + (title.Height > 0 ? 2 : 0), text.Width, text.Height);
            int w = x + Math.Max(title.Width, text.Width) + pad;
            int h = Math.Max(TextBounds.Bottom, ImageBounds.Bottom) + pad;
            ContentBounds = new Rectangle(0, 0, w, h);
        }

        protected virtual void UpdatePaintAppearance()
        {
            PaintAppearance.Reset(); PaintAppearanceTitle.Reset();
            PaintAppearance.ForeColor = SystemColors.InfoText; PaintAppearance.BackColor = SystemColors.Info;
            PaintAppearanceTitle.ForeColor = SystemColors.InfoText; PaintAppearanceTitle.BackColor = SystemColors.Info;
            if (ShowArgs != null) { PaintAppearance.Combine(ShowArgs.Appearance); PaintAppearanceTitle.Combine(ShowArgs.AppearanceTitle); }
        }

        protected virtual Size CalcTitleSize()
        {
            using (var bold = new Font(PaintAppearanceTitle.Font, FontStyle.Bold)) return CalcTextSize(ShowArgs?.Title, bold);
        }

        protected Size CalcTextSize(string text, AppearanceObject appearance) => CalcTextSize(text, appearance.Font);
        Size CalcTextSize(string text, Font font)
        {
            if (string.IsNullOrEmpty(text)) return Size.Empty;
            GraphicsInfo.Default.AddGraphics(null);
            try { return Size.Ceiling(GraphicsInfo.Default.Graphics.MeasureString(text, font, GetWorkingArea(Point.Empty).Width * 2 / 3)); }
            finally { GraphicsInfo.Default.ReleaseGraphics(); }
        }
    }

    public class ToolTipViewInfo : ToolTipViewInfoBase { }
}
