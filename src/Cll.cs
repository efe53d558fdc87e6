/*
 * Holds one rectangular cell of a Rhino grid with its U/V indices, the grid's counts, a plane
 * centered on the cell and three string attributes that both constructors leave null.
 */
using Rhino.Geometry;

namespace PRKNG_sqr
{
    public class Cll
    {
        public Rectangle3d Rctngl { get; set; }
        public Plane Pln { get; set; }
        public Point3d CntrPnt { get; set; }
        public int U { get; set; }
        public int V { get; set; }
        public int UMx { get; set; }
        public int VMx { get; set; }
        public string Cntnmnt { get; set; }
        public string Fnctn { get; set; }
        public string PrkngTyp { get; set; }

        public Cll() { }

        /// <summary>
        /// Stores the indices and counts exactly as given, with no range checks.
        /// </summary>
        public Cll(Rectangle3d rctngl, int uIndx, int vIndx, int uMxCnt, int vMxCnt, Plane pln)
        {
            Rctngl = rctngl;

            U = uIndx;
            V = vIndx;

            UMx = uMxCnt;
            VMx = vMxCnt;

            // Keeps pln's axes but moves the origin to the rectangle's center, so pln's own origin
            // is dropped.
            Pln = new Plane(rctngl.Center, pln.XAxis, pln.YAxis);
            CntrPnt = rctngl.Center;
        }
    }
}
