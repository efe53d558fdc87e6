// Stand-in for RhinoCommon, Rhino's geometry library, which cannot run here: straight-edged curves
// and polylines. A curve holds its points, and its parameter is the arc length from its start.
// Point in region is handed on to NetTopologySuite. Written from the plug-in's calls (see
// shared/standins.md), not from Rhino's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;

namespace Rhino.Geometry
{
    public enum PointContainment { Unset, Inside, Outside, Coincident }

    public enum CurveOrientation { Undefined, Clockwise, CounterClockwise }

    public class Curve
    {
        internal readonly List<Point3d> Pts;

        internal Curve(IEnumerable<Point3d> pts) { Pts = pts.ToList(); }

        public bool IsClosed => Pts.Count > 3 && Pts[0].DistanceTo(Pts[Pts.Count - 1]) < 1e-9;

        public Point3d PointAtStart => Pts[0];
        public Point3d PointAtEnd => Pts[Pts.Count - 1];

        internal double Lngth => Sgmnts().Sum(s => s.Length);

        internal IEnumerable<Line> Sgmnts()
        {
            for (int i = 0; i < Pts.Count - 1; i++)
                yield return new Line(Pts[i], Pts[i + 1]);
        }

        public Point3d PointAt(double t)
        {
            List<Line> sgmnts = Sgmnts().ToList();
            for (int i = 0; i < sgmnts.Count; i++)
            {
                double l = sgmnts[i].Length;
                if (t <= l || i == sgmnts.Count - 1)
                    return l == 0 ? sgmnts[i].From : sgmnts[i].PointAt(Math.Max(0, Math.Min(1, t / l)));
                t -= l;
            }
            return Pts[0];
        }

        public Point3d PointAtNormalizedLength(double length) => PointAt(length * Lngth);

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            double bst = double.MaxValue, strt = 0;
            foreach (Line sgmnt in Sgmnts())
            {
                double l = sgmnt.Length;
                double s = l == 0 ? 0 : Math.Max(0, Math.Min(l, Vector3d.Multiply(testPoint - sgmnt.From, sgmnt.To - sgmnt.From) / l));
                double d = testPoint.DistanceTo(sgmnt.From + (sgmnt.To - sgmnt.From) * (l == 0 ? 0 : s / l));
                if (d < bst)
                {
                    bst = d;
                    t = strt + s;
                }
                strt += l;
            }
            return Pts.Count > 0;
        }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(Pts);

        /// <summary>
        /// The box is aligned to the plane and keeps that plane.
        /// </summary>
        public bool GetBoundingBox(Plane plane, out Box box)
        {
            List<Point3d> pc = Pts.Select(p => plane.PlnCrds(p)).ToList();
            box = new Box(plane, new Interval(pc.Min(p => p.X), pc.Max(p => p.X)), new Interval(pc.Min(p => p.Y), pc.Max(p => p.Y)));
            return Pts.Count > 0;
        }

        public BoundingBox GetBoundingBox(bool accurate) =>
            new BoundingBox(new Point3d(Pts.Min(p => p.X), Pts.Min(p => p.Y), Pts.Min(p => p.Z)), new Point3d(Pts.Max(p => p.X), Pts.Max(p => p.Y), Pts.Max(p => p.Z)));

        public bool TryGetPolyline(out Polyline polyline)
        {
            // Always true in this stub, since every curve here is a polyline; RhinoCommon returns
            // false for a curve that is not one.
            polyline = new Polyline(Pts);
            return true;
        }

        /// <summary>
        /// Seen from world +Z.
        /// </summary>
        public CurveOrientation ClosedCurveOrientation()
        {
            double area = SgndArea();
            if (!IsClosed || area == 0)
                return CurveOrientation.Undefined;
            return area > 0 ? CurveOrientation.CounterClockwise : CurveOrientation.Clockwise;
        }

        internal double SgndArea()
        {
            double area = 0;
            for (int i = 0; i < Pts.Count - 1; i++)
                area += Pts[i].X * Pts[i + 1].Y - Pts[i + 1].X * Pts[i].Y;
            return area / 2;
        }

        /// <summary>
        /// Coincident within the tolerance of the curve, else inside or outside, measured in the plane.
        /// </summary>
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed)
                return PointContainment.Unset;
            Point3d p = plane.PlnCrds(testPoint);
            Curve pc = new Curve(Pts.Select(q => { Point3d c = plane.PlnCrds(q); return new Point3d(c.X, c.Y, 0); }));
            pc.ClosestPoint(new Point3d(p.X, p.Y, 0), out double t);
            if (pc.PointAt(t).DistanceTo(new Point3d(p.X, p.Y, 0)) <= tolerance)
                return PointContainment.Coincident;
            Coordinate[] rng = pc.Pts.Select(q => new Coordinate(q.X, q.Y)).ToArray();
            return PointLocation.IsInRing(new Coordinate(p.X, p.Y), rng) ? PointContainment.Inside : PointContainment.Outside;
        }

        /// <summary>
        /// Chains the curves whose ends meet within the tolerance, reversing where needed; one
        /// curve a chain.
        /// </summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            List<List<Point3d>> lft = inputCurves.Select(c => c.Pts.ToList()).ToList();
            List<Curve> jnd = new List<Curve>();
            while (lft.Count > 0)
            {
                List<Point3d> chn = lft[0];
                lft.RemoveAt(0);
                bool fnd = true;
                while (fnd && !Nr(chn[0], chn[chn.Count - 1], joinTolerance))
                {
                    fnd = false;
                    for (int i = 0; i < lft.Count && !fnd; i++)
                    {
                        List<Point3d> c = lft[i];
                        if (Nr(chn[chn.Count - 1], c[c.Count - 1], joinTolerance) || Nr(chn[0], c[0], joinTolerance))
                            c.Reverse();
                        if (Nr(chn[chn.Count - 1], c[0], joinTolerance))
                            chn.AddRange(c.Skip(1));
                        else if (Nr(chn[0], c[c.Count - 1], joinTolerance))
                            chn.InsertRange(0, c.Take(c.Count - 1));
                        else
                            continue;
                        lft.RemoveAt(i);
                        fnd = true;
                    }
                }
                if (chn.Count > 3 && Nr(chn[0], chn[chn.Count - 1], joinTolerance))
                    chn[chn.Count - 1] = chn[0];
                jnd.Add(new Curve(chn));
            }
            return jnd.ToArray();
        }

        private static bool Nr(Point3d a, Point3d b, double tl) => a.DistanceTo(b) <= tl;
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> pts) : base(pts) { }
    }

    public class AreaMassProperties
    {
        public double Area { get; private set; }

        /// <summary>
        /// Any curve gets an area in this stub, an open one too, where RhinoCommon gives null for a
        /// curve that is not closed.
        /// </summary>
        public static AreaMassProperties Compute(Curve closedCurve) => new AreaMassProperties { Area = Math.Abs(closedCurve.SgndArea()) };
    }

    /// <summary>
    /// A list of points; closed when the last point repeats the first.
    /// </summary>
    public class Polyline : List<Point3d>
    {
        public Polyline() { }

        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        private bool Clsd => Count > 3 && this[0].DistanceTo(this[Count - 1]) < 1e-9;

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(this);

        public Line[] GetSegments() => Enumerable.Range(0, Math.Max(0, Count - 1)).Select(i => new Line(this[i], this[i + 1])).ToArray();

        /// <summary>
        /// The mean of the distinct vertices.
        /// </summary>
        public Point3d CenterPoint()
        {
            List<Point3d> pts = Clsd ? GetRange(0, Count - 1) : this;
            return new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z));
        }

        public bool IsValid => Count >= 2 && GetSegments().All(s => s.Length > 0);

        /// <summary>
        /// Drops the vertices between segments that run on in the same direction; with
        /// includeSeam the closing vertex too, keeping the polyline closed.
        /// </summary>
        public bool MergeColinearSegments(double angleTolerance, bool includeSeam)
        {
            bool clsd = Clsd;
            int cnt = Count;
            for (int i = Count - 2; i >= 1; i--)
                if (Vector3d.VectorAngle(this[i] - this[i - 1], this[i + 1] - this[i]) <= angleTolerance)
                    RemoveAt(i);
            if (includeSeam && clsd && Count > 4 && Vector3d.VectorAngle(this[Count - 1] - this[Count - 2], this[1] - this[0]) <= angleTolerance)
            {
                RemoveAt(Count - 1);
                RemoveAt(0);
                Add(this[0]);
            }
            return Count != cnt;
        }

        /// <summary>
        /// Removes the segments shorter than the tolerance and says how many went.
        /// </summary>
        public int DeleteShortSegments(double tolerance)
        {
            int dltd = 0;
            for (int i = Count - 1; i >= 1 && Count > 2; i--)
            {
                if (this[i].DistanceTo(this[i - 1]) < tolerance)
                {
                    RemoveAt(i == Count - 1 && i > 1 ? i - 1 : i);
                    dltd++;
                }
            }
            return dltd;
        }
    }
}
