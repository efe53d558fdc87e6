// Stand-in for RhinoCommon, Rhino's geometry library, which cannot run here: curve-curve
// intersection of straight-edged planar curves. Written from the plug-in's calls (see
// shared/standins.md), not from Rhino's own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        public bool IsOverlap { get; internal set; }
        public Point3d PointA { get; internal set; }
        public Interval OverlapA { get; internal set; }
    }

    public class CurveIntersections
    {
        private readonly List<IntersectionEvent> evnts;

        internal CurveIntersections(List<IntersectionEvent> evnts) { this.evnts = evnts; }

        public int Count => evnts.Count;

        public IntersectionEvent this[int index] => evnts[index];
    }

    public static class Intersection
    {
        /// <summary>
        /// Overlaps where the curves run together for longer than the tolerance, points where
        /// they cross or touch within it; touches that close to each other or to an overlap are
        /// one event. Sorted by the parameter on curveA.
        /// </summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            List<Interval> hts = new List<Interval>();
            List<bool> ovrlps = new List<bool>();
            double strt = 0;
            foreach (Line p in curveA.Sgmnts())
            {
                foreach (Line q in curveB.Sgmnts())
                    SgmntHt(p, q, strt, tolerance, hts, ovrlps);
                strt += p.Length;
            }

            List<IntersectionEvent> evnts = new List<IntersectionEvent>();
            foreach (int i in Enumerable.Range(0, hts.Count).OrderBy(i => hts[i].T0).ThenBy(i => ovrlps[i] ? 0 : 1))
            {
                Interval ht = hts[i];
                Point3d s = curveA.PointAt(ht.T0), e = curveA.PointAt(ht.T1);
                Func<IntersectionEvent, bool> prmNr = ev => ht.T0 <= ev.OverlapA.T1 + tolerance && ev.OverlapA.T0 <= ht.T1 + tolerance;
                IntersectionEvent mtch = evnts.FirstOrDefault(ev => prmNr(ev) || new[] { ev.OverlapA.T0, ev.OverlapA.T1 }.Any(t => s.DistanceTo(curveA.PointAt(t)) <= tolerance || e.DistanceTo(curveA.PointAt(t)) <= tolerance));
                if (mtch == null || (ovrlps[i] && !mtch.IsOverlap))
                {
                    evnts.Remove(mtch);
                    evnts.Add(new IntersectionEvent { IsOverlap = ovrlps[i], PointA = s, OverlapA = ht });
                }
                else if (ovrlps[i] && prmNr(mtch))
                    mtch.OverlapA = new Interval(Math.Min(mtch.OverlapA.T0, ht.T0), Math.Max(mtch.OverlapA.T1, ht.T1));
            }
            evnts = evnts.OrderBy(ev => ev.OverlapA.T0).ToList();
            return new CurveIntersections(evnts);
        }

        /// <summary>
        /// Adds the hit of segment p (starting at parameter strt on its curve) with segment q, in
        /// the XY plane.
        /// </summary>
        private static void SgmntHt(Line p, Line q, double strt, double tl, List<Interval> hts, List<bool> ovrlps)
        {
            Vector3d d = p.To - p.From, e = q.To - q.From;
            double lp = p.Length, lq = q.Length;
            if (lp == 0 || lq == 0)
                return;

            // collinear within the tolerance: an overlap when they run together longer than it
            if (Math.Abs(Crss(d, q.From - p.From)) / lp <= tl && Math.Abs(Crss(d, q.To - p.From)) / lp <= tl)
            {
                double s0 = Vector3d.Multiply(q.From - p.From, d) / lp, s1 = Vector3d.Multiply(q.To - p.From, d) / lp;
                double lo = Math.Max(0, Math.Min(s0, s1)), hi = Math.Min(lp, Math.Max(s0, s1));
                if (hi - lo > tl)
                {
                    hts.Add(new Interval(strt + lo, strt + hi));
                    ovrlps.Add(true);
                    return;
                }
            }

            double dnm = Crss(d, e);
            double t = -1;
            if (dnm != 0)
            {
                double a = Crss(q.From - p.From, e) / dnm, b = Crss(q.From - p.From, d) / dnm;
                if (a >= 0 && a <= 1 && b >= 0 && b <= 1)
                    t = a * lp;
            }
            if (t < 0)
            {
                // the nearest approach is at one of the four ends
                double[] cnds = { 0, lp, Prjct(p, q.From), Prjct(p, q.To) };
                double[] dsts = { Dst(q, p.From), Dst(q, p.To), q.From.DistanceTo(p.PointAt(cnds[2] / lp)), q.To.DistanceTo(p.PointAt(cnds[3] / lp)) };
                int bst = Array.IndexOf(dsts, dsts.Min());
                if (dsts[bst] > tl)
                    return;
                t = cnds[bst];
            }
            hts.Add(new Interval(strt + t, strt + t));
            ovrlps.Add(false);
        }

        private static double Crss(Vector3d a, Vector3d b) => a.X * b.Y - a.Y * b.X;

        private static double Prjct(Line l, Point3d pt) => Math.Max(0, Math.Min(l.Length, Vector3d.Multiply(pt - l.From, l.To - l.From) / l.Length));

        private static double Dst(Line l, Point3d pt) => pt.DistanceTo(l.PointAt(Prjct(l, pt) / l.Length));
    }
}
