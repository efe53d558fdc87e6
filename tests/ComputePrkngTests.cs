using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using static PRKNG_sqr.Tests.Hst;

namespace PRKNG_sqr.Tests
{
    public class ComputePrkngTests
    {
        private static readonly Curve[] None = new Curve[0];

        /// <summary>
        /// A cell of 10 x 10 centred on (x, y).
        /// </summary>
        private static Cll Cl(double x, double y, int u = 0, int v = 0) =>
            new Cll(new Rectangle3d(new Plane(new Point3d(x - 5, y - 5, 0), Vector3d.XAxis, Vector3d.YAxis), 10, 10), u, v, 9, 9, Plane.WorldXY);

        /// <summary>
        /// Solving a site sets the grid that the rules read: 10 wide at angle 0.
        /// </summary>
        private static void Grd10() => Cmpt(Crv(0, 0, 100, 0, 100, 100, 0, 100, 0, 0), None, None, 0, 10);

        [Fact]
        public void ClassesTheCellsOfASite()
        {
            // the example site: a building in the corner and an aisle through the fourth column
            Rslt rslt = Cmpt(Crv(0, 0, 60, 0, 60, 45, 0, 45, 0, 0), new[] { Crv(44, 33, 60, 33, 60, 45, 44, 45, 44, 33) }, new[] { Crv(25.9, 0, 25.9, 45) });

            Assert.Equal(48, rslt.CllLst.Count);
            Assert.Equal("X", At(rslt.CllLst, 6, 4).Fnctn); // in the building
            Assert.Equal("X", At(rslt.CllLst, 0, 0).Fnctn); // a corner with no driveway beside it
            Assert.Equal("D", At(rslt.CllLst, 1, 1).Fnctn); // the ring inside the perimeter
            Assert.Equal("D", At(rslt.CllLst, 3, 0).Fnctn); // the aisle
            Assert.Equal("U", At(rslt.CllLst, 1, 0).PrkngTyp);
            Assert.Equal("LR", At(rslt.CllLst, 2, 2).PrkngTyp);
            Assert.NotEmpty(rslt.IslndLst);
            Assert.All(rslt.CllLst.Where(c => c.Fnctn == "P"), c => Assert.NotNull(c.PrkngTyp));
        }

        public static IEnumerable<object[]> Sts()
        {
            // a plain rectangle with an aisle across it
            yield return new object[] { Crv(0, 0, 100, 0, 100, 60, 0, 60, 0, 0), None, new[] { Crv(50, 0, 50, 60) }, 0.0 };
            // an L-shaped boundary and a building inside: an island with a reflex corner and a hole
            Curve l = Crv(0, 0, 140, 0, 140, 70, 70, 70, 70, 140, 0, 140, 0, 0);
            Curve[] bldng = { Crv(30, 30, 40, 30, 40, 40, 30, 40, 30, 30) };
            Curve[] asl = { Crv(100, 0, 100, 70) };
            yield return new object[] { l, bldng, asl, 0.0 };
            yield return new object[] { l, bldng, asl, 30.0 };
            // turned grids on which a free cell meets the others only at a corner, and on which two free cells share an edge
            yield return new object[] { Crv(0, 0, 90, 0, 20, 70, 0, 0), None, new[] { Crv(10, 5, 60, 10) }, 17.0 };
            yield return new object[] { Crv(0, 0, 100, 0, 80, 50, 15, 50, 0, 0), None, new[] { Crv(40, 0, 45, 50) }, -35.0 };
        }

        [Theory]
        [MemberData(nameof(Sts))]
        public void GivesASensibleResultOnRealSites(Curve bndr, Curve[] bldngs, Curve[] asls, double grdAngl)
        {
            Rslt rslt = Cmpt(bndr, bldngs, asls, grdAngl);

            foreach (Cll c in rslt.CllLst)
            {
                bool inSt = bndr.Contains(c.CntrPnt, Plane.WorldXY, 0.001) != PointContainment.Outside && bldngs.All(b => b.Contains(c.CntrPnt, Plane.WorldXY, 0.001) != PointContainment.Inside);
                bool nxtToD = rslt.CllLst.Any(n => System.Math.Abs(n.U - c.U) + System.Math.Abs(n.V - c.V) == 1 && n.Fnctn == "D");
                Assert.True(inSt ? c.Fnctn != "X" || !nxtToD : c.Fnctn == "X");
                Assert.Equal(c.Fnctn == "P", c.PrkngTyp != null);
            }

            Assert.Contains(rslt.IslndLst, i => i.StrpLst.Count > 0);
            foreach (Islnd islnd in rslt.IslndLst)
            {
                foreach (Rectangle3d strp in islnd.StrpLst)
                {
                    Assert.Equal(8.2, System.Math.Min(strp.Width, strp.Height), 2);
                    Point3d cntr = strp.Center;
                    Assert.NotEqual(PointContainment.Outside, islnd.Otln.ToNurbsCurve().Contains(cntr, Plane.WorldXY, 0.001));
                    Assert.All(islnd.HlLst, h => Assert.Equal(PointContainment.Outside, h.ToNurbsCurve().Contains(cntr, Plane.WorldXY, 0.001)));
                }
            }
        }

        [Fact]
        public void BoundaryAndBuildingContainment()
        {
            Curve bndr = Crv(0, 0, 40, 0, 40, 40, 0, 40, 0, 0);
            List<Cll> clls = new List<Cll> { Cl(5, 5), Cl(45, 5), Cl(40, 20), Cl(25, 25), Cl(20, 25), Cl(50, 25) };
            ComputePrkng.GetCllBndryCntnmnt(bndr, clls);
            ComputePrkng.GetCllBldngCntnmnt(new List<Curve> { Crv(20, 20, 30, 20, 30, 30, 20, 30, 20, 20), Crv(45, 20, 55, 20, 55, 30, 45, 30, 45, 20) }, clls);
            ComputePrkng.SetOtrCllFnctn(clls);

            // inside; outside; on the boundary counts as inside; in a building; on a building's
            // edge stays inside; in a building outside the boundary stays outside
            Assert.Equal(new[] { "I", "O", "I", "O", "I", "O" }, clls.Select(c => c.Cntnmnt));
            Assert.Equal(new[] { null, "X", null, "X", null, "X" }, clls.Select(c => c.Fnctn));
        }

        [Fact]
        public void PerimeterAndDrivewayMarking()
        {
            Grd10();
            Curve bndr = Crv(0, 0, 100, 0, 100, 100, 0, 100, 0, 0);
            List<Cll> clls = new List<Cll> { Cl(4.9, 50), Cl(5, 50), Cl(50, 4.99), Cl(50, 45.1), Cl(50, 55), Cl(95.1, 50) };
            clls.ForEach(c => c.Cntnmnt = "I");

            // the nearest point of a curve strictly inside the cell's square marks it
            ComputePrkng.SetPrmtrCllFnctn(bndr, new List<Curve>(), clls);
            Assert.Equal(new[] { "P", null, "P", null, null, "P" }, clls.Select(c => c.Fnctn));

            // an aisle marks driveway over perimeter parking too
            ComputePrkng.SetDrvwyCllFnctn(new List<Curve> { Crv(50, 50, 100, 50) }, clls);
            Assert.Equal(new[] { "P", null, "P", "D", null, "D" }, clls.Select(c => c.Fnctn));

            // a free cell with parking or outside among its eight neighbours becomes driveway
            List<Cll> grd = new List<Cll>();
            for (int u = 0; u < 6; u++)
                for (int v = 0; v < 5; v++)
                    grd.Add(new Cll { U = u, V = v, Fnctn = u == 0 || v == 0 || u == 5 ? "X" : v == 4 ? "P" : null });
            ComputePrkng.SetPrmtrDrvwyCllFnctn(grd);
            Assert.Equal(new[] { "2,2", "3,2" }, grd.Where(c => c.Fnctn == null).Select(c => $"{c.U},{c.V}"));
            Assert.Equal(10, grd.Count(c => c.Fnctn == "D"));
        }

        [Fact]
        public void IslandOutlineAndHoles()
        {
            // a block of 5 x 5 free cells round a driveway cell, and one free cell at its corner
            List<Cll> clls = new List<Cll>();
            for (int u = 0; u < 5; u++)
                for (int v = 0; v < 5; v++)
                    clls.Add(Cl(u * 10 + 5, v * 10 + 5, u, v));
            At(clls, 2, 2).Fnctn = "D";
            clls.Add(Cl(55, 55, 5, 5));

            List<Islnd> islnds = ComputePrkng.GetIslnds(clls);

            Assert.Equal(2, islnds.Count);
            Islnd blck = islnds.Single(i => i.HlLst.Count == 1);
            Assert.Equal(5, blck.Otln.Count);
            Assert.Equal(2500, AreaMassProperties.Compute(blck.Otln.ToNurbsCurve()).Area, 6);
            Assert.Equal(100, AreaMassProperties.Compute(blck.HlLst[0].ToNurbsCurve()).Area, 6);
            Assert.Equal(new Point3d(25, 25, 0), blck.HlLst[0].CenterPoint());
            Assert.Equal(new Point3d(55, 55, 0), islnds.Single(i => i.HlLst.Count == 0).Otln.CenterPoint());
        }

        [Theory]
        // driveway cells along the diagonal, the last in the corner, on a turned grid
        [InlineData("1,1 2,2 3,3", 28.0)]
        // a notch in the outline that touches a hole, which touches another hole
        [InlineData("0,1 1,2 2,1", 0.0)]
        public void IslandOfCellsThatTouchAtCorners(string drvws, double grdAngl)
        {
            Plane pln = Plane.WorldXY;
            pln.Rotate(grdAngl * System.Math.PI / 180, Vector3d.ZAxis);
            List<Cll> clls = new List<Cll>();
            for (int u = 0; u < 4; u++)
                for (int v = 0; v < 4; v++)
                    clls.Add(new Cll(new Rectangle3d(new Plane(pln.Origin + pln.XAxis * (u * 10) + pln.YAxis * (v * 10), pln.XAxis, pln.YAxis), 10, 10), u, v, 4, 4, pln));
            foreach (string uv in drvws.Split(' '))
                At(clls, uv[0] - '0', uv[2] - '0').Fnctn = "D";

            Islnd islnd = Assert.Single(ComputePrkng.GetIslnds(clls));

            double area(Polyline p) => AreaMassProperties.Compute(p.ToNurbsCurve()).Area;
            Assert.Equal(1300, area(islnd.Otln) - islnd.HlLst.Sum(area), 3);
        }

        [Fact]
        public void OnlyRectangularPiecesOfAnIslandAreKept()
        {
            List<Polyline> pcs(params double[] xy) => ComputePrkng.GetRctngls(new Islnd(new Polyline(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0))), new List<Polyline>()), new List<Line>());

            // an island with no cuts is one piece
            Assert.Single(pcs(0, 0, 20, 0, 20, 10, 0, 10, 0, 0));
            Assert.Empty(pcs(0, 0, 20, 0, 20, 10, 10, 10, 10, 20, 0, 20, 0, 0));
        }

        [Fact]
        public void MovingTheSiteMovesTheStrips()
        {
            // the L-shaped site of the real sites on a turned grid, and the same moved below the X axis
            string strps(double dy)
            {
                Curve bndr = Crv(0, dy, 140, dy, 140, 70 + dy, 70, 70 + dy, 70, 140 + dy, 0, 140 + dy, 0, dy);
                Rslt rslt = Cmpt(bndr, new[] { Crv(30, 30 + dy, 40, 30 + dy, 40, 40 + dy, 30, 40 + dy, 30, 30 + dy) }, new[] { Crv(100, dy, 100, 70 + dy) }, 30);
                return string.Join(" ", rslt.IslndLst.SelectMany(i => i.StrpLst).Select(r => $"{r.Center.X:0.##},{r.Center.Y - dy:0.##} {r.Width:0.#}x{r.Height:0.#}").OrderBy(r => r));
            }

            Assert.Equal(strps(0), strps(-300));
        }

        [Fact]
        public void StripsOfARectangleInEachDirection()
        {
            Grd10();
            Rectangle3d rctngl = new Rectangle3d(Plane.WorldXY, 30, 30);

            // one cell deep, every other row from corner 0 upward, or every other column
            Assert.Equal(new[] { "0,0 30x10", "0,20 30x10" }, ComputePrkng.GetStrps(rctngl, 0).Select(Dscr));
            Assert.Equal(new[] { "0,0 10x30", "20,0 10x30" }, ComputePrkng.GetStrps(rctngl, 1).Select(Dscr));

            // an island rectangle takes the direction with more strip area; one cell deep stays whole
            Islnd islnd = new Islnd(new Polyline(), new List<Polyline>());
            islnd.RctnglLst = new List<Rectangle3d> { new Rectangle3d(Plane.WorldXY, 30, 20), new Rectangle3d(Plane.WorldXY, 20, 30), new Rectangle3d(Plane.WorldXY, 40, 10) };
            ComputePrkng.SeperateStrps(islnd);
            Assert.Equal(new[] { "0,0 10x20", "20,0 10x20", "0,0 20x10", "0,20 20x10", "0,0 40x10" }, islnd.StrpLst.Select(Dscr));
        }

        private static string Dscr(Rectangle3d r) => $"{r.Corner(0).X:0.#},{r.Corner(0).Y:0.#} {r.Width:0.#}x{r.Height:0.#}";

        [Theory]
        // south (V + 1), north (V - 1), east, west; "-" is beyond the grid, which counts as "X"
        [InlineData("D", "X", "X", "X", "P", "U")]
        [InlineData("X", "X", "X", "D", "P", "L")]
        [InlineData("D", "X", "P", "D", "P", "U")]
        [InlineData("D", "P", "P", "D", "P", "UL")]
        [InlineData("X", "D", "D", "-", "P", "DR")]
        [InlineData("D", "D", "P", "X", "P", "UD")]
        [InlineData("X", "P", "D", "D", "P", "LR")]
        [InlineData("D", "D", "D", "X", "P", "UD")]
        [InlineData("D", "X", "D", "D", "P", "LR")]
        [InlineData("D", "D", "D", "D", "P", "UD")]
        [InlineData("P", "X", "P", "-", "X", null)]
        public void TypologyFromDrivewayNeighbours(string south, string north, string est, string west, string fnctn, string prkngTyp)
        {
            List<Cll> clls = new List<Cll> { new Cll { U = 1, V = 1, Fnctn = "P" } };
            string[] nghbrs = { south, north, est, west };
            int[][] ofsts = { new[] { 0, 1 }, new[] { 0, -1 }, new[] { 1, 0 }, new[] { -1, 0 } };
            for (int i = 0; i < 4; i++)
                if (nghbrs[i] != "-")
                    clls.Add(new Cll { U = 1 + ofsts[i][0], V = 1 + ofsts[i][1], Fnctn = nghbrs[i] });

            ComputePrkng.GetPrkngTyp(clls);

            Assert.Equal(fnctn, clls[0].Fnctn);
            Assert.Equal(prkngTyp, clls[0].PrkngTyp);
        }
    }
}
