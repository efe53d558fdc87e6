/*
 * Checks Visualize Parking on a computed result. It outputs one outline for each cell not marked
 * X, and a number of stall rectangles set by each typed cell's parking type, each lying inside its
 * cell. Stalls are sorted by the side of the cell their depth runs to, and failing fit checks
 * empty every output and leave one message.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static PRKNG_sqr.Tests.Hst;

namespace PRKNG_sqr.Tests
{
    public class VisualizePrkngTests
    {
        /// <summary>
        /// Stalls expected per parking type: three for one side, six for two opposite sides, and
        /// four for two adjacent sides, three on one side and one on the other.
        /// </summary>
        private static readonly Dictionary<string, int> StllCnt = new Dictionary<string, int>
        {
            ["U"] = 3, ["D"] = 3, ["L"] = 3, ["R"] = 3, ["UD"] = 6, ["LR"] = 6, ["UL"] = 4, ["UR"] = 4, ["DL"] = 4, ["DR"] = 4,
        };

        [Fact]
        public void DrawsTheGridsAndStallsOfAResult()
        {
            Rslt rslt = Cmpt(Crv(0, 0, 60, 0, 60, 45, 0, 45, 0, 0), new[] { Crv(44, 33, 60, 33, 60, 45, 44, 45, 44, 33) }, new[] { Crv(25.9, 0, 25.9, 45) });
            GH_Component vslz = Run(new VisualizePrkng(), rslt);

            List<Cll> typd = rslt.CllLst.Where(c => c.PrkngTyp != null).ToList();
            Assert.Equal(rslt.CllLst.Count(c => c.Fnctn != "X"), vslz.Outputs[0].Data.Count);
            Assert.Equal(typd.Sum(c => StllCnt[c.PrkngTyp]), vslz.Outputs[1].Data.Count);
            Assert.All(vslz.Outputs[1].Data.Cast<Rectangle3d>(), s => Assert.Contains(typd, c => c.Rctngl.Contains(s.Center) == PointContainment.Inside));
        }

        [Theory]
        // each stall named by the side of the cell its depth runs to
        [InlineData("U", "UUU")]
        [InlineData("D", "DDD")]
        [InlineData("L", "LLL")]
        [InlineData("R", "RRR")]
        [InlineData("UD", "DDDUUU")]
        [InlineData("LR", "LLLRRR")]
        [InlineData("UL", "LUUU")]
        [InlineData("UR", "RUUU")]
        [InlineData("DL", "DDDL")]
        [InlineData("DR", "DDDR")]
        public void StallsFollowTheTypology(string prkngTyp, string sds)
        {
            // The cell's plane is moved off the origin and turned 45 degrees, so the test passes
            // only if stalls follow the cell's own axes.
            Plane pln = new Plane(new Point3d(10, 20, 0), new Vector3d(1, 1, 0), new Vector3d(-1, 1, 0));
            Cll cll = new Cll(new Rectangle3d(pln, 8.2, 8.2), 0, 0, 1, 1, pln) { PrkngTyp = prkngTyp };

            List<Rectangle3d> stlls = new VisualizePrkng().GetStlls(cll, new Vrbls(0, 8.2, 2.5, 2.6, 5.0, 0.6, 0.6, 6.0));

            string sd(Rectangle3d s)
            {
                Vector3d ofst = s.Center - cll.CntrPnt;
                // For unit vectors, a dot product above 0.5 means the stall's Y axis lies within
                // 60 degrees of the cell's X axis, so its depth runs along X.
                bool alngX = System.Math.Abs(Vector3d.Multiply(s.Plane.YAxis, cll.Pln.XAxis)) > 0.5;
                double d = Vector3d.Multiply(ofst, alngX ? cll.Pln.XAxis : cll.Pln.YAxis);
                // For example, a stall centred on the +X side of the cell centre gives d > 0 and
                // so "R".
                return alngX ? (d > 0 ? "R" : "L") : (d > 0 ? "U" : "D");
            }
            // The letters are sorted, so only the count per side is compared, not the order of the
            // stalls.
            Assert.Equal(sds, string.Concat(stlls.Select(sd).OrderBy(c => c)));
            Assert.All(stlls, s => Assert.Equal(PointContainment.Inside, cll.Rctngl.Contains(s.Center)));
        }

        [Fact]
        public void FitChecksStopIt()
        {
            Rslt rslt = Cmpt(Crv(0, 0, 60, 0, 60, 45, 0, 45, 0, 0), new Curve[0], new Curve[0]);
            var cases = new (Vrbls, string)[]
            {
                (new Vrbls(0, 8.2, 2.5, 2.7, 5.0, 0.6, 0.6, 6.0), "not enough space for 3 parking stalls between columns"),
                (new Vrbls(0, 8.2, 2.5, 2.6, 5.3, 0.6, 0.6, 6.0), "drive way width is narrower than required"),
            };
            foreach ((Vrbls dsgn, string msg) in cases)
            {
                // The same cells and islands are paired with a faulty design, so only the design
                // check changes.
                GH_Component vslz = Run(new VisualizePrkng(), new Rslt(rslt.St, dsgn, rslt.IslndLst, rslt.CllLst));
                Assert.Equal(new[] { msg }, vslz.Messages.Select(m => m.Value));
                Assert.All(vslz.Outputs, o => Assert.Empty(o.Data));
            }
        }
    }
}
