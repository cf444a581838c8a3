/*
 * Supplies shared, lazily built image lists for the diagnosis views, together with named indices
 * into them. Each list property builds its ImageList on first access from an embedded strip image
 * and caches it in a static field, so later callers get the same instance. The integer constants
 * name tile positions in List, which DiagnoseForm assigns to its tree; LegendList backs the
 * dialog's legend.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Expressions
{
    public static class DiagnoseTreeImageList
    {
        private static ImageList list;

        public static ImageList List
        {
            get
            {
                if (list == null)
                {
                    list = new ImageList();
                    list.ColorDepth = ColorDepth.Depth32Bit;
                    list.ImageSize = new System.Drawing.Size(37, 16);
                    // AddStrip cuts the bitmap into 37x16 tiles from left to right, so tile n
                    // becomes index n; a 370-pixel-wide strip, for example, gives indices 0 to 9.
                    list.Images.AddStrip(Properties.Resources.diagnose_tree);
                }
                return list;
            }
        }

        /// <summary>
        /// Lies far beyond any tile index the strip provides, so it never names one of the strip's
        /// images.
        /// </summary>
        public static readonly int Empty = int.MaxValue - 1;
        /// <summary>
        /// Indices 0 to 23 come in groups of six per signal kind (analog, digital, multi,
        /// expression), in the order time ok, length ok, time not ok, length not ok, unknown,
        /// license; for example, DigitalUnknown is 6 + 4 = 10.
        /// </summary>
        public static readonly int TimeAnalogOk = 0;
        public static readonly int LengthAnalogOk = 1;
        public static readonly int TimeAnalogNok = 2;
        public static readonly int LengthAnalogNok = 3;
        public static readonly int AnalogUnknown = 4;
        public static readonly int AnalogLicense = 5;
        public static readonly int TimeDigitalOk = 6;
        public static readonly int LengthDigitalOk = 7;
        public static readonly int TimeDigitalNok = 8;
        public static readonly int LengthDigitalNok = 9;
        public static readonly int DigitalUnknown = 10;
        public static readonly int DigitalLicense = 11;
        public static readonly int TimeMultiOk = 12;
        public static readonly int LengthMultiOk = 13;
        public static readonly int TimeMultiNok = 14;
        public static readonly int LengthMultiNok = 15;
        public static readonly int MultiUnknown = 16;
        public static readonly int MultiLicense = 17;
        public static readonly int TimeExprOk = 18;
        public static readonly int LengthExprOk = 19;
        public static readonly int TimeExprNok = 20;
        public static readonly int LengthExprNok = 21;
        public static readonly int ExprUnknown = 22;
        public static readonly int ExprLicense = 23;
        public static readonly int Const = 24;
        public static readonly int Math = 25;
        public static readonly int MathUnknown = 26;
        public static readonly int FilterOk = 27;
        public static readonly int FilterNok = 28;
        public static readonly int FilterLicense = 29;
        public static readonly int CircularRef = 30;
        public static readonly int TooComplex = 31;
        public static readonly int PlaceholderOk = 32;
        public static readonly int PlaceholderNok = 33;
        /// <summary>
        /// These repeat the values 0 and 1, so in List they select the same tiles as TimeAnalogOk
        /// and LengthAnalogOk.
        /// </summary>
        public static readonly int TechnoOk = 0;
        public static readonly int TechnoNok = 1;
        /// <summary>
        /// This is the highest index here, so the strip must hold at least 35 tiles for each of
        /// these indices to point at a tile in List.
        /// </summary>
        public static readonly int Ambiguous = 34;

        private static ImageList legendList;
        public static ImageList LegendList
        {
            get
            {
                if (legendList == null)
                {
                    legendList = new ImageList();
                    legendList.ColorDepth = ColorDepth.Depth32Bit;
                    legendList.ImageSize = new System.Drawing.Size(16, 16);
                    legendList.Images.AddStrip(Properties.Resources.legend_diagnose_tree);
                    // Appended after the last strip tile, so its index equals the strip's tile
                    // count.
                    legendList.Images.Add(Icons.Gui.Standard.Images.Warning(16));
                }
                return legendList;
            }
        }

        private static ImageList functionList;
        public static ImageList FunctionList
        {
            get
            {
                if (functionList == null)
                {
                    functionList = new ImageList();
                    functionList.ColorDepth = ColorDepth.Depth32Bit;
                    functionList.ImageSize = new System.Drawing.Size(16, 16);
                    functionList.Images.AddStrip(Properties.Resources.function_tree);
                    // Both folder images go after the strip's tiles and take the list's last two
                    // indices.
                    functionList.Images.Add(Icons.Gui.All.Images.FolderOpen(16));
                    functionList.Images.Add(Icons.Gui.All.Images.FolderOpen(16));
                }
                return functionList;
            }
        }
    }
}
