using System;
using System.Collections.Generic;

namespace ClipperLib
{
    /// <summary>
    /// Flag values; esBoth is esLeft | esRight.
    /// </summary>
    [Flags]
    internal enum EdgeSide { esNeither = 0, esLeft = 1, esRight = 2, esBoth = 3 };
    internal enum Direction { dRightToLeft , dLeftToRight };

    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    //By far the most widely used winding rules for polygon filling are
    //EvenOdd & NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Quartz, SVG, Gr32)
    //Others rules include Positive, Negative and ABS_GTR_EQ_TWO (only in OpenGL)
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
    /// <summary>
    /// Flag values; ipBoth is ipLeft | ipRight.
    /// </summary>
    [Flags]
    internal enum Protects { ipNone = 0, ipLeft = 1, ipRight = 2, ipBoth = 3 };

    public enum JoinType { jtSquare, jtRound, jtMiter };

    /// <summary>
    /// A polygon outline with its holes; both lists are null in a default value.
    /// </summary>
    public struct ExPolygon {
      public List<IntPoint> outer;
      public List<List<IntPoint> > holes;
    }
} //end ClipperLib namespace
