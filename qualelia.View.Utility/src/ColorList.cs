using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using qualelia.View.Utility.Enums;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A colour scale: colours at positions (0..100 by default) over which a relative value 0..1 is
    /// mapped, blended between neighbours (UseIntermediateColors) or in steps. Without UsePositions the
    /// colours are spread evenly.
    /// </summary>
    [Serializable]
    public class ColorList
    {
        public List<Color> Colors = new List<Color>();
        public List<double> Positions = new List<double>();
        public bool UseIntermediateColors = true;
        public bool UsePositions;
        private double min = 0, max = 100;

        public ColorList()
        {
        }

        public ColorList(CLDefaultType type)
        {
            switch (type)
            {
                case CLDefaultType.CLDTgreen: Colors.AddRange(new[] { Color.FromArgb(0, 64, 0), Color.Lime }); break;
                case CLDefaultType.CLDTiba: Colors.AddRange(new[] { Color.Blue, Color.Cyan, Color.Lime, Color.Yellow, Color.Red }); UseIntermediateColors = false; break;
                case CLDefaultType.CLDTgreytored: Colors.AddRange(new[] { Color.Gray, Color.Red }); break;
                case CLDefaultType.CLDTredtogrey: Colors.AddRange(new[] { Color.Red, Color.Gray }); break;
                default: Colors.AddRange(new[] { Color.Blue, Color.Cyan, Color.Lime, Color.Yellow, Color.Red }); break;
            }
            for (int i = 0; i < Colors.Count; i++)
                Positions.Add(Colors.Count == 1 ? 0 : 100.0 * i / (Colors.Count - 1));
        }

        /// <summary>The value range the positions are given in.</summary>
        public double Min => min;

        public double Max => max;

        public void SetRange(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        public static string GetName(CLDefaultType type)
        {
            switch (type)
            {
                case CLDefaultType.CLDTgreen: return "Green";
                case CLDefaultType.CLDTiba: return "Steps";
                case CLDefaultType.CLDTgreytored: return "Grey to red";
                case CLDefaultType.CLDTredtogrey: return "Red to grey";
                default: return "Spectrum";
            }
        }

        public ColorList Clone()
        {
            return new ColorList { Colors = new List<Color>(Colors), Positions = new List<double>(Positions), UseIntermediateColors = UseIntermediateColors, UsePositions = UsePositions, min = min, max = max };
        }

        /// <summary>
        /// Whether two lists give the same scale: the same colours at the same positions, blended alike.
        /// </summary>
        public static bool Equals(ColorList a, ColorList b)
        {
            if (a == null || b == null)
                return a == b;
            return a.UseIntermediateColors == b.UseIntermediateColors && a.Positions.SequenceEqual(b.Positions)
                && a.Colors.Select(c => c.ToArgb()).SequenceEqual(b.Colors.Select(c => c.ToArgb()));
        }

        private double PositionOf(int i)
        {
            if (UsePositions && i < Positions.Count)
                return (Positions[i] - min) / (max - min == 0 ? 1 : max - min);
            return Colors.Count <= 1 ? 0 : i / (double)(Colors.Count - 1);
        }

        public Color GetColor(double relPos)
        {
            if (Colors.Count == 0)
                return Color.Black;
            if (double.IsNaN(relPos) || relPos <= PositionOf(0))
                return Colors[0];
            for (int i = 1; i < Colors.Count; i++)
            {
                double p1 = PositionOf(i);
                if (relPos < p1)
                {
                    double p0 = PositionOf(i - 1);
                    if (!UseIntermediateColors || p1 <= p0)
                        return Colors[i - 1];
                    double f = (relPos - p0) / (p1 - p0);
                    Color a = Colors[i - 1], b = Colors[i];
                    return Color.FromArgb((int)(a.A + (b.A - a.A) * f), (int)(a.R + (b.R - a.R) * f), (int)(a.G + (b.G - a.G) * f), (int)(a.B + (b.B - a.B) * f));
                }
            }
            return Colors[Colors.Count - 1];
        }

        public void SaveToStrings(out string colors, out string positions)
        {
            colors = string.Join(";", Colors.Select(c => c.ToArgb().ToString("X8")));
            positions = string.Join(";", Positions.Select(p => p.ToString("R", CultureInfo.InvariantCulture)));
        }

        public void LoadFromStrings(string colors, string positions, double min, double max)
        {
            this.min = min;
            this.max = max;
            Colors = (colors ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Color.FromArgb(int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture))).ToList();
            Positions = (positions ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
        }
    }

    /// <summary>
    /// Shows a colour list as a bar; a click on a colour lets the user change it.
    /// </summary>
    public class ColorListCtrl : Control
    {
        private ColorList list;

        public ColorListCtrl(ColorList list)
        {
            this.list = list;
            DoubleBuffered = true;
            Height = 24;
        }

        public ColorList List
        {
            get => list;
            set { list = value; Invalidate(); }
        }

        public bool UsePositions
        {
            get => list?.UsePositions ?? false;
            set { if (list != null) { list.UsePositions = value; Invalidate(); } }
        }

        public event EventHandler ValueChanged;

        public bool ReadOnly { get; set; }

        public void SetRange(double min, double max)
        {
            list?.SetRange(min, max);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (list == null || Width <= 0)
                return;
            for (int x = 0; x < Width; x++)
                using (var p = new Pen(list.GetColor(x / (double)Math.Max(1, Width - 1))))
                    e.Graphics.DrawLine(p, x, 0, x, Height);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (list == null || list.Colors.Count == 0 || ReadOnly)
                return;
            int i = Math.Min(list.Colors.Count - 1, (int)(e.X / (double)Width * list.Colors.Count));
            using (var dlg = new ColorDialog { Color = list.Colors[i] })
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    list.Colors[i] = dlg.Color;
                    Invalidate();
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
        }
    }

    public struct HsbColor
    {
        /// <summary>
        /// The colour of hue (0..360), saturation and brightness (0..1).
        /// </summary>
        public static Color FromHsb(int alpha, double hue, double saturation, double brightness)
        {
            return Color.FromArgb(alpha, FromHsb(hue, saturation, brightness));
        }

        public static Color FromHsb(double hue, double saturation, double brightness)
        {
            hue = ((hue % 360) + 360) % 360;
            double c = brightness * saturation;
            double x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
            double m = brightness - c;
            double r, g, b;
            if (hue < 60) { r = c; g = x; b = 0; }
            else if (hue < 120) { r = x; g = c; b = 0; }
            else if (hue < 180) { r = 0; g = c; b = x; }
            else if (hue < 240) { r = 0; g = x; b = c; }
            else if (hue < 300) { r = x; g = 0; b = c; }
            else { r = c; g = 0; b = x; }
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }

    /// <summary>
    /// One colour dialog for all views, so the custom colours stay.
    /// </summary>
    public static class StandardColorDialog
    {
        private static ColorDialog instance;

        public static ColorDialog GetInstance()
        {
            return instance ?? (instance = new ColorDialog { FullOpen = true, AnyColor = true });
        }
    }
}
