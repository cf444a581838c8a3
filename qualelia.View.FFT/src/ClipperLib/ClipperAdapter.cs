// IntPoint and Clipper of the old ClipperLib API (cut from clipper.cs): the few calls the label
// placement makes, handed on to the Clipper2 package.
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public class Clipper
    {
        readonly Paths64 subject = new Paths64();
        readonly Paths64 clip = new Paths64();

        static Path64 ToPath(List<IntPoint> poly)
        {
            return new Path64(poly.Select(p => new Point64(p.X, p.Y)));
        }

        static List<List<IntPoint>> ToList(Paths64 paths)
        {
            return paths.Select(p => p.Select(q => new IntPoint(q.X, q.Y)).ToList()).ToList();
        }

        public bool AddPolygons(List<List<IntPoint>> ppg, PolyType polyType)
        {
            (polyType == PolyType.ptSubject ? subject : clip).AddRange(ppg.Select(ToPath));
            return true;
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
        {
            Clipper2Lib.ClipType ct = clipType == ClipType.ctIntersection ? Clipper2Lib.ClipType.Intersection
                : clipType == ClipType.ctUnion ? Clipper2Lib.ClipType.Union
                : clipType == ClipType.ctDifference ? Clipper2Lib.ClipType.Difference : Clipper2Lib.ClipType.Xor;
            Paths64 result = Clipper2Lib.Clipper.BooleanOp(ct, subject, clip, FillRule.EvenOdd);
            solution.Clear();
            solution.AddRange(ToList(result));
            return true;
        }

        public static double Area(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.Area(ToPath(poly));
        }

        /// <summary>
        /// Widens each path by delta with square ends (an open two-point line becomes a rectangle).
        /// </summary>
        public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> poly, double delta)
        {
            Paths64 paths = new Paths64(poly.Select(ToPath));
            return ToList(Clipper2Lib.Clipper.InflatePaths(paths, delta, Clipper2Lib.JoinType.Square, EndType.Square));
        }
    }
}
