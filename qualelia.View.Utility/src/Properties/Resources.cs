using System.Drawing;
using System.IO;

namespace qualelia.View.Utility.Properties
{
    /// <summary>
    /// Texts and art of the view library. The art is missing: images are blank placeholders of the
    /// size their name gives, cursors are blank .cur data.
    /// </summary>
    public static class Resources
    {
        public static string Properties => "Properties";
        public static string OK => "OK";
        public static string Cancel => "Cancel";
        public static string Apply => "Apply";
        public static string UserInteraction => "User interaction";
        public static string AllowChangeSignals => "Allow changing the signals";
        public static string Constant => "Constant";
        public static string Channel => "Channel";

        public static Bitmap settings_16 => Blank(16, 16);
        public static Bitmap arrow_goto_right_16 => Blank(16, 16);
        public static Bitmap arrow_long_vertical_24 => Blank(24, 24);
        public static Bitmap arrow_long_vertical_outline_24 => Blank(24, 24);
        public static Bitmap autoscale_16 => Blank(16, 16);
        public static Icon bands_16 => new Icon(new MemoryStream(BlankIconFile(1)));
        public static Bitmap braces_16 => Blank(16, 16);
        public static Bitmap close_7x5 => Blank(7, 5);
        public static Bitmap cursor_16 => Blank(16, 16);
        public static Bitmap cycle_expert_wave_16 => Blank(16, 16);
        public static Bitmap cycle_teach_wave_16 => Blank(16, 16);
        public static Bitmap green_arrow_16 => Blank(16, 16);
        public static Bitmap new_chart_item_16 => Blank(16, 16);
        public static Bitmap phasors_icon_16 => Blank(16, 16);
        public static Bitmap qualelia_logo_128 => Blank(128, 128);
        public static Bitmap region_16 => Blank(16, 16);
        public static Bitmap signal_analog_16 => Blank(16, 16);
        public static Bitmap sort_16 => Blank(16, 16);
        public static Bitmap square_filled_violet_16 => Blank(16, 16);
        public static Bitmap stack_icon_24 => Blank(24, 24);
        public static Bitmap text_16 => Blank(16, 16);
        public static Bitmap expression_edit_strip_24x12 => Blank(24, 12);
        public static Bitmap zoom_arrows_horizontal_40x13 => Blank(40, 13);
        public static Bitmap zoom_arrows_vertical_52x10 => Blank(52, 10);
        public static Bitmap zoom_center_squares_icon_28x7 => Blank(28, 7);
        public static Bitmap zoom_x2_horizontal_32x13 => Blank(32, 13);
        public static Bitmap zoom_x2_vertical_52x8 => Blank(52, 8);

        public static byte[] drag_copy_cursor_32 => BlankIconFile(2);
        public static byte[] drag_mx1_cursor_32 => BlankIconFile(2);
        public static byte[] drag_mx2_cursor_32 => BlankIconFile(2);

        public static Icon braces => new Icon(new MemoryStream(BlankIconFile(1)));

        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        /// <summary>
        /// A transparent 32x32 icon (type 1) or cursor (type 2) file with one 1-bit image.
        /// </summary>
        private static byte[] BlankIconFile(short type)
        {
            const int size = 32;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((short)0); w.Write(type); w.Write((short)1);
            int imageBytes = 40 + 8 + size * 4 * 2;
            w.Write((byte)size); w.Write((byte)size); w.Write((byte)2); w.Write((byte)0);
            w.Write((short)(type == 2 ? 0 : 1)); w.Write((short)(type == 2 ? 0 : 1));
            w.Write(imageBytes); w.Write(6 + 16);
            w.Write(40); w.Write(size); w.Write(size * 2); w.Write((short)1); w.Write((short)1);
            w.Write(0); w.Write(size * 4 * 2); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            w.Write(0); w.Write(0x00FFFFFF);
            w.Write(new byte[size * 4]);
            for (int i = 0; i < size * 4; i++)
                w.Write((byte)0xFF);
            w.Flush();
            return ms.ToArray();
        }
    }
}
