// Stand-in for RhinoCommon, Rhino's geometry library, which cannot run here: the value types that
// the plug-in calls, doing real planar geometry. Written from the plug-in's calls (see
// shared/standins.md), not from Rhino's own code.
using System;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double DistanceTo(Point3d other) => (this - other).Length;

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
    }

    public struct Vector3d
    {
        public double X, Y, Z;

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>
        /// Scales the vector to length 1; a zero vector stays as it is and gives false.
        /// </summary>
        public bool Unitize()
        {
            double lngth = Length;
            if (lngth == 0)
                return false;
            X /= lngth; Y /= lngth; Z /= lngth;
            return true;
        }

        public static double Multiply(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        internal static Vector3d Cross(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>
        /// Unsigned angle between the two vectors, in [0, pi].
        /// </summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            // A zero-length vector makes this 0/0, so the result is NaN here, where RhinoCommon
            // returns RhinoMath.UnsetValue.
            double cs = Multiply(a, b) / (a.Length * b.Length);
            return Math.Acos(Math.Max(-1, Math.Min(1, cs)));
        }

        /// <summary>
        /// Angle turning from a to b counter-clockwise about the plane's normal, in [0, 2*pi).
        /// </summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            Vector3d nrml = plane.ZAxis;
            a -= nrml * Multiply(a, nrml);
            b -= nrml * Multiply(b, nrml);
            double angl = Math.Atan2(Multiply(Cross(a, b), nrml), Multiply(a, b));
            return angl < 0 ? angl + 2 * Math.PI : angl;
        }

        /// <summary>
        /// 1 for the same direction, -1 for the opposite one, within one degree; else 0.
        /// </summary>
        public int IsParallelTo(Vector3d other)
        {
            if (Length == 0 || other.Length == 0)
                return 0;
            double angl = VectorAngle(this, other) * 180 / Math.PI;
            return angl <= 1 ? 1 : angl >= 179 ? -1 : 0;
        }
    }

    public struct Interval
    {
        public double T0, T1;

        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }

        public double Length => T1 - T0;

        internal double Mid => (T0 + T1) / 2;
    }

    public struct Plane
    {
        public Point3d Origin;
        public Vector3d XAxis, YAxis, ZAxis;

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);

        /// <summary>
        /// The axes are made orthonormal: X along xDirection, Y in the plane of the two.
        /// </summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Origin = origin;
            XAxis = xDirection;
            XAxis.Unitize();
            ZAxis = Vector3d.Cross(XAxis, yDirection);
            ZAxis.Unitize();
            YAxis = Vector3d.Cross(ZAxis, XAxis);
        }

        public Plane(Point3d origin, Vector3d normal)
        {
            Origin = origin;
            ZAxis = normal;
            ZAxis.Unitize();
            XAxis = Vector3d.Cross(Math.Abs(ZAxis.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.XAxis, ZAxis);
            XAxis.Unitize();
            YAxis = Vector3d.Cross(ZAxis, XAxis);
        }

        /// <summary>
        /// Turns the axes about the given axis through the origin.
        /// </summary>
        public void Rotate(double angle, Vector3d axis)
        {
            Transform rttn = Geometry.Transform.Rotation(angle, axis, Origin);
            XAxis = rttn.Apply(XAxis);
            YAxis = rttn.Apply(YAxis);
            ZAxis = rttn.Apply(ZAxis);
        }

        public void Transform(Transform xform)
        {
            Origin = xform.Apply(Origin);
            XAxis = xform.Apply(XAxis);
            YAxis = xform.Apply(YAxis);
            ZAxis = xform.Apply(ZAxis);
        }

        internal Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

        internal Point3d PlnCrds(Point3d p)
        {
            Vector3d dlt = p - Origin;
            return new Point3d(Vector3d.Multiply(dlt, XAxis), Vector3d.Multiply(dlt, YAxis), Vector3d.Multiply(dlt, ZAxis));
        }
    }

    /// <summary>
    /// An affine transform, rows of [x y z 1] coefficients.
    /// </summary>
    public struct Transform
    {
        private readonly double[] m;

        private Transform(params double[] m) { this.m = m; }

        public static Transform Translation(Vector3d motion) => new Transform(1, 0, 0, motion.X, 0, 1, 0, motion.Y, 0, 0, 1, motion.Z);

        /// <summary>
        /// Counter-clockwise about the world Z axis through the centre.
        /// </summary>
        public static Transform Rotation(double angle, Point3d center) => Rotation(angle, Vector3d.ZAxis, center);

        internal static Transform Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d k = axis;
            k.Unitize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            Transform rttn = new Transform(
                c + k.X * k.X * t, k.X * k.Y * t - k.Z * s, k.X * k.Z * t + k.Y * s, 0,
                k.Y * k.X * t + k.Z * s, c + k.Y * k.Y * t, k.Y * k.Z * t - k.X * s, 0,
                k.Z * k.X * t - k.Y * s, k.Z * k.Y * t + k.X * s, c + k.Z * k.Z * t, 0);
            return Multiply(Translation(center - Point3d.Origin), Multiply(rttn, Translation(Point3d.Origin - center)));
        }

        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            double f = scaleFactor;
            return new Transform(f, 0, 0, anchor.X * (1 - f), 0, f, 0, anchor.Y * (1 - f), 0, 0, f, anchor.Z * (1 - f));
        }

        /// <summary>
        /// a after b: b applies first.
        /// </summary>
        public static Transform Multiply(Transform a, Transform b)
        {
            double[] r = new double[12];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = a.m[i * 4] * b.m[j] + a.m[i * 4 + 1] * b.m[4 + j] + a.m[i * 4 + 2] * b.m[8 + j] + (j == 3 ? a.m[i * 4 + 3] : 0);
            return new Transform(r);
        }

        internal Point3d Apply(Point3d p) => new Point3d(Row(0, p.X, p.Y, p.Z) + m[3], Row(1, p.X, p.Y, p.Z) + m[7], Row(2, p.X, p.Y, p.Z) + m[11]);

        internal Vector3d Apply(Vector3d v) => new Vector3d(Row(0, v.X, v.Y, v.Z), Row(1, v.X, v.Y, v.Z), Row(2, v.X, v.Y, v.Z));

        private double Row(int i, double x, double y, double z) => m[i * 4] * x + m[i * 4 + 1] * y + m[i * 4 + 2] * z;
    }

    public struct Line
    {
        public Point3d From, To;

        public Line(Point3d from, Point3d to) { From = from; To = to; }

        public Line(Point3d start, Vector3d direction, double length)
        {
            direction.Unitize();
            From = start;
            To = start + direction * length;
        }

        public double Length => From.DistanceTo(To);

        public bool IsValid => Fnt(From) && Fnt(To) && Length > 0;

        public Point3d PointAt(double t) => From + (To - From) * t;

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { From, To });

        public void Transform(Transform xform)
        {
            From = xform.Apply(From);
            To = xform.Apply(To);
        }

        private static bool Fnt(Point3d p) => !double.IsNaN(p.X + p.Y + p.Z) && !double.IsInfinity(p.X + p.Y + p.Z);
    }

    public struct Box
    {
        public Plane Plane;
        /// <summary>
        /// RhinoCommon's Box also has a Z interval; this stub has none, so Center always lies on
        /// the plane.
        /// </summary>
        public Interval X, Y;

        internal Box(Plane plane, Interval x, Interval y) { Plane = plane; X = x; Y = y; }

        public Point3d Center => Plane.PointAt(X.Mid, Y.Mid);
    }

    public struct BoundingBox
    {
        private readonly Point3d min, max;

        internal BoundingBox(Point3d min, Point3d max) { this.min = min; this.max = max; }

        public Vector3d Diagonal => max - min;
    }

    public struct Rectangle3d
    {
        public Plane Plane;
        public Interval X, Y;

        public Rectangle3d(Plane plane, double width, double height)
        {
            Plane = plane;
            X = new Interval(0, width);
            Y = new Interval(0, height);
        }

        /// <summary>
        /// The corners are read in plane coordinates; both intervals come out increasing.
        /// </summary>
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            Plane = plane;
            Point3d a = plane.PlnCrds(cornerA), b = plane.PlnCrds(cornerB);
            X = new Interval(Math.Min(a.X, b.X), Math.Max(a.X, b.X));
            Y = new Interval(Math.Min(a.Y, b.Y), Math.Max(a.Y, b.Y));
        }

        public double Width => X.Length;
        public double Height => Y.Length;
        public double Area => Width * Height;
        public Point3d Center => Plane.PointAt(X.Mid, Y.Mid);

        /// <summary>
        /// 0 = (X.T0, Y.T0), 1 = (X.T1, Y.T0), 2 = (X.T1, Y.T1), 3 = (X.T0, Y.T1).
        /// </summary>
        public Point3d Corner(int index) => Plane.PointAt(index == 0 || index == 3 ? X.T0 : X.T1, index < 2 ? Y.T0 : Y.T1);

        public PointContainment Contains(Point3d pt)
        {
            const double tl = 1e-6;
            Point3d p = Plane.PlnCrds(pt);
            if (p.X < X.T0 - tl || p.X > X.T1 + tl || p.Y < Y.T0 - tl || p.Y > Y.T1 + tl)
                return PointContainment.Outside;
            if (p.X > X.T0 + tl && p.X < X.T1 - tl && p.Y > Y.T0 + tl && p.Y < Y.T1 - tl)
                return PointContainment.Inside;
            return PointContainment.Coincident;
        }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });

        public void Transform(Transform xform) => Plane.Transform(xform);
    }
}
