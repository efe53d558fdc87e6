// Stand-in for RhinoCommon, Rhino's geometry library, which cannot run here: a Brep is a planar
// region of faces, each an outer loop with optional holes. Union and splitting are handed on to
// NetTopologySuite, snapping coordinates to a fine grid so that corners from separate sums meet.
// Written from the plug-in's calls (see shared/standins.md), not from Rhino's own code.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Overlay.Snap;
using NetTopologySuite.Operation.OverlayNG;
using NetTopologySuite.Operation.Polygonize;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    using Geometry = NetTopologySuite.Geometries.Geometry;

    public class Brep
    {
        internal static readonly GeometryFactory Fctry = new GeometryFactory(new PrecisionModel(1e6));

        public List<BrepFace> Faces { get; } = new List<BrepFace>();

        internal Brep(IEnumerable<Polygon> plgns)
        {
            foreach (Polygon plgn in plgns)
                Faces.Add(new BrepFace(this, plgn));
        }

        /// <summary>
        /// Every loop of every face, one edge a straight segment, in loop order: face by face,
        /// outer loop first.
        /// </summary>
        public BrepEdgeList Edges
        {
            get
            {
                BrepEdgeList edgs = new BrepEdgeList();
                foreach (BrepFace fce in Faces)
                    edgs.AddRange(fce.Edgs());
                return edgs;
            }
        }

        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance)
        {
            List<Coordinate> crds = inputLoop.Pts.Select(p => new Coordinate(p.X, p.Y)).ToList();
            crds[crds.Count - 1] = crds[0];
            return new[] { new Brep(new[] { Fctry.CreatePolygon(crds.ToArray()) }) };
        }

        /// <summary>
        /// Breps whose faces share an edge become one Brep holding those faces.
        /// </summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            List<Polygon> fcs = brepsToJoin.SelectMany(b => b.Faces).Select(f => f.Plgn).ToList();
            return Union(fcs, tolerance).Select(u => new Brep(fcs.Where(f => u.Covers(f.InteriorPoint)))).ToArray();
        }

        /// <summary>
        /// Faces that share edges become one face, with an inner loop for each hole.
        /// </summary>
        public bool MergeCoplanarFaces(double tolerance)
        {
            List<Polygon> un = Union(Faces.Select(f => f.Plgn), tolerance);
            Faces.Clear();
            foreach (Polygon plgn in un)
                Faces.Add(new BrepFace(this, plgn));
            return true;
        }

        public Curve[] DuplicateEdgeCurves(bool nakedOnly) => Edges.Select(e => (Curve)new NurbsCurve(e.Pts)).ToArray();

        internal static List<Polygon> Polys(Geometry gmtry) => Enumerable.Range(0, gmtry.NumGeometries).Select(i => gmtry.GetGeometryN(i)).OfType<Polygon>().ToList();

        /// <summary>
        /// Corners within the tolerance of each other are first made one and rounded, so that faces
        /// share their edges exactly; the union then needs no rounding of its own, which would join
        /// faces that touch at a corner and leave slivers along shared edges.
        /// </summary>
        private static List<Polygon> Union(IEnumerable<Polygon> plgns, double tolerance)
        {
            GeometryFactory fltFctry = new GeometryFactory();
            List<Coordinate> crnrs = new List<Coordinate>();
            Coordinate snp(Coordinate c)
            {
                Coordinate crnr = crnrs.FirstOrDefault(s => s.Distance(c) < tolerance);
                if (crnr == null)
                    crnrs.Add(crnr = c);
                Coordinate prcs = crnr.Copy();
                Fctry.PrecisionModel.MakePrecise(prcs);
                return prcs;
            }
            LinearRing rng(LineString r) => fltFctry.CreateLinearRing(r.Coordinates.Select(snp).ToArray());
            List<Polygon> snpd = plgns.Select(p => fltFctry.CreatePolygon(rng(p.Shell), p.Holes.Select(rng).ToArray())).ToList();
            return Polys(UnaryUnionNG.Union(fltFctry.BuildGeometry(snpd), fltFctry.PrecisionModel));
        }
    }

    public class BrepFace
    {
        internal readonly Polygon Plgn;

        internal BrepFace(Brep brep, Polygon plgn)
        {
            Brep = brep;
            Plgn = plgn;
        }

        public Brep Brep { get; }

        internal IEnumerable<BrepEdge> Edgs()
        {
            foreach (LineString rng in new[] { Plgn.ExteriorRing }.Concat(Plgn.InteriorRings))
                for (int i = 0; i < rng.NumPoints - 1; i++)
                    yield return new BrepEdge(new[] { Pnt(rng.GetCoordinateN(i)), Pnt(rng.GetCoordinateN(i + 1)) });
        }

        /// <summary>
        /// Indices into Brep.Edges of this face's edges, outer loop first.
        /// </summary>
        public int[] AdjacentEdges()
        {
            int strt = Brep.Faces.TakeWhile(f => f != this).Sum(f => f.Edgs().Count());
            return Enumerable.Range(strt, Edgs().Count()).ToArray();
        }

        /// <summary>
        /// A new Brep of the pieces that the curves cut this face into; parts of the curves outside
        /// the face are ignored. Faces[0] is the piece that keeps the face's outer loop.
        /// </summary>
        public Brep Split(IEnumerable<Curve> curves, double tolerance)
        {
            // a cut that ends within the tolerance of the face's corners is snapped onto them, and
            // the slivers that it still leaves, narrower than the tolerance, are no pieces
            Geometry cts = Brep.Fctry.BuildGeometry(curves.Select(c => Brep.Fctry.CreateLineString(c.Pts.Select(p => new Coordinate(p.X, p.Y)).ToArray())).ToList<Geometry>());
            cts = new GeometrySnapper(cts).SnapTo(Plgn.Boundary, tolerance);
            Polygonizer plgnzr = new Polygonizer();
            plgnzr.Add(UnaryUnionNG.Union(Brep.Fctry.BuildGeometry(new[] { Plgn.Boundary, cts }), Brep.Fctry.PrecisionModel));
            IEnumerable<Polygon> pcs = plgnzr.GetPolygons().OfType<Polygon>().Where(p => Plgn.Covers(p.InteriorPoint) && 2 * p.Area / p.Length >= tolerance);
            return new Brep(pcs.OrderByDescending(p => Brep.Fctry.CreatePolygon((LinearRing)p.ExteriorRing).Area));
        }

        private static Point3d Pnt(Coordinate c) => new Point3d(c.X, c.Y, 0);
    }

    public class BrepEdge : Curve
    {
        internal BrepEdge(IEnumerable<Point3d> pts) : base(pts) { }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepEdgeList : List<BrepEdge> { }
}
