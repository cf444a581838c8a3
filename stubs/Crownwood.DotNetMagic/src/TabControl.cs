// Stand-in for Crownwood DotNetMagic's TabControl and TabPage (Crownwood.DotNetMagic.Controls):
// a Windows Forms TabControl showing Windows Forms TabPages.
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Controls
{
    public class TabControl : System.Windows.Forms.TabControl
    {
        public VisualStyle Style { get; set; }
        public new VisualAppearance Appearance { get; set; }

        public bool PositionTop
        {
            get => Alignment == TabAlignment.Top;
            set => Alignment = value ? TabAlignment.Top : TabAlignment.Bottom;
        }

        public bool TextTips { get => ShowToolTips; set => ShowToolTips = value; }

        // Look and behaviour of the Crownwood tabs; kept, the TabControl has its own.
        public bool AllowCtrlTab { get; set; }
        public bool AllowDragReorder { get; set; }
        public bool BoldSelectedPage { get; set; }
        public bool IDE2005HeaderBorder { get; set; }
        public bool IDE2005PixelBorder { get; set; }
        public bool MediaPlayerDockSides { get; set; }
        public bool OfficeDockSides { get; set; }
        public bool ShowArrows { get; set; }
        public bool ShowClose { get; set; }
        public bool ShowDropSelect { get; set; }
        public Color TextInactiveColor { get; set; }

        // Mono keeps the index when a page is removed or inserted at it but leaves the old page shown
        // (or none): after each layout only the selected page is visible.
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int i = SelectedIndex;
            if (i < 0 || i >= TabCount)
                return;
            for (int k = 0; k < TabCount; k++)
            {
                Control page = TabPages[k];
                if (page.Visible != (k == i))
                    page.Visible = k == i;
            }
        }
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
        private Image image;

        public string Title { get => Text; set => Text = value; }

        /// <summary>Whether this is its tab control's selected page; setting true selects it.</summary>
        public bool Selected
        {
            get => Parent is System.Windows.Forms.TabControl tc && tc.SelectedTab == this;
            set
            {
                if (value && Parent is System.Windows.Forms.TabControl tc)
                    tc.SelectedTab = this;
            }
        }

        /// <summary>The tab's image, shown through the tab control's ImageList (made when there is none).</summary>
        public Image Image
        {
            get => image;
            set { image = value; ShowImage(); }
        }

        public Color InactiveBackColor { get; set; }
        public Color InactiveTextBackColor { get; set; }
        public Color InactiveTextColor { get; set; }
        public Color SelectBackColor { get; set; }
        public Color SelectTextBackColor { get; set; }
        public Color SelectTextColor { get; set; }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            ShowImage();
        }

        private void ShowImage()
        {
            if (image == null || !(Parent is System.Windows.Forms.TabControl tc))
                return;
            if (tc.ImageList == null)
                tc.ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            string key = "img" + RuntimeHelpers.GetHashCode(image);
            if (!tc.ImageList.Images.ContainsKey(key))
                tc.ImageList.Images.Add(key, image);
            ImageKey = key;
        }
    }
}
