using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.FFT {
  /// <summary>
  /// Keeps information about one inspect marker.
  /// </summary>
  public class SlaveMarker : IMarker {
    /// <summary>
    /// Pixel gaps for the label box: HGAP is the horizontal space between marker line and box, VGAP
    /// the vertical offset of the leader line's box end.
    /// </summary>
    public const int HGAP = 5;
    public const int VGAP = 2;

    public bool IsInteractive {
      get { return MarkerType == MarkerType.InteractiveMainMarker; }
    }

    public bool IsHarmonic {
      // Multipliers of -1, 0 and 1 are not harmonics; 2 or -3 are.
      get { return HarmonicMultiplier > 1 || HarmonicMultiplier < -1; }
    }

    public bool IsSideBand {
      // Any nonzero offset factor, positive or negative, marks a sideband.
      get { return OffsetFactor != 0; }
    }

    public bool IsInspectra; // many settings are almost the same

    #region general appearance
    public bool Bold;
    public DashStyle DashStyle;
    #endregion

    #region geometry
    /// <summary>
    /// Master marker pixel position
    /// </summary>
    public int pxFreq; // integer part, for where to paint
    public double baseFreq; // position of main marker (for everything else)
    public double tickFreq; // this might also be different from the marker's frequency

    public Point p1, p2;
    public Point paintedP1, paintedP2;// after all markerstacklayer adjustments

    public Rectangle r1, r2; // endpoints for interactive
    public int CenterPixel; // for top layer, gapping
    #endregion

    #region text
    public bool showText;
    public bool gapLeft;

    public string text;
    public Rectangle rText;     // clickable rectangle for a tracking marker
    #endregion

    public Guid Id; // the guid of the FreqMarker that the inspect marker comes from

    public MarkerHarmonicsMode Mode;
    public Color Color;
    public bool Collapsed;
    #region collapsing & multiplicity
    // Numeric offset factor in case of sideband visualization or multiplicative factor in case
    // of harmonic visualization
    public int OffsetFactor;

    public int HarmonicMultiplier;
    public int SidebandMultiplier;
    #endregion

    public MarkerType MarkerType;


    public SlaveMarker(Guid id, bool showText, bool collapsed, MarkerType markerType) {
      this.MarkerType = markerType;

      // NaN marks a frequency that has not been set yet.
      baseFreq = double.NaN;
      tickFreq = double.NaN;
      this.showText = showText;
      Id = id;
      Mode = MarkerHarmonicsMode.Both;
      Collapsed = collapsed;
    }

    /// <summary>
    /// Swaps x and y of the endpoints and handle rectangles, turning a vertical marker into a
    /// horizontal one and back.
    /// </summary>
    public void FlipAlign() {
      p1 = new Point(p1.Y, p1.X);
      p2 = new Point(p2.Y, p2.X);
      r1 = new Rectangle(r1.Y, r1.X, r1.Height, r1.Width);
      r2 = new Rectangle(r2.Y, r2.X, r2.Height, r2.Width);
    }


    #region painting
    // NOTE :graphics object is assumed to have been translated
    public void Paint(Graphics gfx, Brush brush, Pen pen, MarkerTriangleStackLayer markerStackLayer,
                      out int pixelShift) {

      if (IsInteractive) {
        gfx.FillRectangle(brush, r1);
        gfx.FillRectangle(brush, r2);
      }

      // The painted points start as the raw points and may be shifted by the stack layer;
      // PointOnMarkerLine uses these shifted points.
      paintedP1 = p1;
      paintedP2 = p2;

      if (markerStackLayer != null && (HarmonicMultiplier >= -1 || HarmonicMultiplier <= 1)) {
        markerStackLayer.ChangeMarkerPoints(this, ref paintedP1, ref paintedP2, out pixelShift);
      } else {
        pixelShift = 0;
      }
      gfx.DrawLine(pen, paintedP1, paintedP2);

    }

    public void PaintLabel(Graphics gfx, Brush textBrush, Brush backBrush, Pen forePen, Font font, bool gfxTranslated) {
      if (showText && !string.IsNullOrEmpty(text)) {
        // With a translated Graphics the box is drawn at the origin with width and height swapped.
        Rectangle rectangle = gfxTranslated ? new Rectangle(0, 0, rText.Height, rText.Width) : rText;

        int y = rectangle.Y + (rectangle.Height / 2);
        Point p;
        if (gapLeft) {
          p = new Point(rectangle.Left + HGAP, y);
          // The label is drawn only when its leader line's anchor lies within the marker line's
          // vertical span; otherwise nothing more is painted.
          if (PointOnMarkerLine(p))
            gfx.DrawLine(forePen, new Point(rectangle.Left, y + VGAP + 1), p);
          else
            return;
        } else {
          p = new Point(rectangle.Right - HGAP, y);
          if (PointOnMarkerLine(p))
            gfx.DrawLine(forePen, p, new Point(rectangle.Right, y + VGAP + 1));
          else
            return;
        }

        // adjust thingies
        rectangle.Width -= HGAP;
        // Example: a box at X 100, width 60 with gapLeft becomes X 105, width 55, leaving the 5
        // pixel gap for the leader line.
        rectangle.X += (gapLeft) ? HGAP : 0;

        gfx.FillRectangle(backBrush, rectangle);
        gfx.DrawString(text, font, textBrush, rectangle.Location);

        gfx.DrawRectangle(forePen, rectangle);
      }
    }
    #endregion

    #region geometry functions. members (usually) assumed to be in screen coordinates.
    public Color GetColor() { return Color; }
    public Point GetP1() { return p1; }
    public Point GetP2() { return p2; }

    /// <summary>
    /// True when point.Y lies between the two painted endpoints inclusive; X is not checked.
    /// </summary>
    public bool PointOnMarkerLine(Point point) { // point is assumed to be in screen (i.e., irregular) coordinates
      if (paintedP1.Y < paintedP2.Y)
        return (point.Y >= paintedP1.Y && !(point.Y > paintedP2.Y));
      else
        return (point.Y >= paintedP2.Y && !(point.Y > paintedP1.Y));
    }

    #endregion
    #region MarkerStack
    public Guid GetGuid() { return Id; }

    public double GetHarmonicMultiplier() { return HarmonicMultiplier; }
    public double GetOffsetFactor() { return OffsetFactor; }
    #endregion
  }
}
