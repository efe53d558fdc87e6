/*
 * Builds a parking layout on a square grid. The grid is rotated by a design angle and laid over
 * the boundary curve read from the St input. SolveInstance labels each Cll in a fixed series of
 * passes, and each pass filters on labels set by earlier passes (Cntnmnt "I"/"O", then Fnctn null,
 * "X", "P" or "D", then PrkngTyp), so the passes must keep that order. The static methods share
 * three static fields, and glblGrdPln is set only inside GetBndngBx, so that method must run
 * before anything that reads the plane. Cells still unlabelled after the perimeter and driveway
 * passes are merged into Islnd outlines with holes. Each island is cut into rectangles and strips
 * in both grid directions, the direction with the larger strip area is kept, and its strips become
 * "P" and the rest "D" before typologies are assigned and a Rslt is output.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System.Linq;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace PRKNG_sqr
{
    /// <summary>
    /// Grasshopper component whose work is done by static methods; because the three fields below
    /// are static, every instance of the component reads and writes the same values.
    /// </summary>
    public class ComputePrkng : GH_Component
    {
        // These settings are local to this component, and have no relevance outside of it
        private static double glblGrdAngl;
        /// <summary>
        /// Cell side length rounded to two decimals; SeperateStrps compares rectangle sizes rounded
        /// the same way against it with ==, so both sides carry the same precision.
        /// </summary>
        private static double glblGrdDmnsn;
        /// <summary>
        /// WorldXY rotated about Z by the grid angle; its X and Y axes drive the distance tests,
        /// ray directions, shift directions and rectangle orientation used throughout.
        /// </summary>
        private static Plane glblGrdPln;

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public ComputePrkng()
          : base("Compute Parking", "Compute Parking",
              "Compute parking patterns based on user inputs",
              "DA", "PRKNG.sqr")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Both inputs are generic items so custom objects can pass through; indices 0 and 1
            // here must match the GetData calls in SolveInstance.
            pManager.AddGenericParameter("_Site", "_Site", "Site", GH_ParamAccess.item);
            pManager.AddGenericParameter("_Variables", "_Variables", "Design variables", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Single output at index 0, filled by SetData with the Rslt at the end of
            // SolveInstance.
            pManager.AddGenericParameter("Result_", "Result_", "Result", GH_ParamAccess.item);
        }
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Instances exist only to serve as ref targets for GetData; if either input is
            // missing, GetData returns false and the solve ends with no output set.
            St st = new St();
            Vrbls vrbls = new Vrbls();

            if (!DA.GetData(0, ref st)) { return; }
            if (!DA.GetData(1, ref vrbls)) { return; }

            double grdDmnsn = vrbls.GrdDmnsn ; // m
            double grdAngl = vrbls.GrdAngl; // degrees
            Curve stBndr = st.Bndr;
            List<Curve> bldngs = st.Bldngs;
            // The Asls curves are the driveway curves passed to SetDrvwyCllFnctn.
            List<Curve> drvwyLst = st.Asls; 


            // convert values from Grasshopper's data structure type to C# data structure type and assigning them to global component specific variables
            glblGrdDmnsn = Math.Round(grdDmnsn, 2);
            // Both settings are written into static fields before any pass runs, because the
            // passes read the fields rather than taking parameters.
            glblGrdAngl = grdAngl;
            
            // assign initial values to global parking grid
            List<Cll> parkingGrid = GetClls(GetBndngBx(stBndr, glblGrdAngl), glblGrdDmnsn);

            // Location of cells relative to site boundary
            GetCllBndryCntnmnt(stBndr, parkingGrid); // check if it is within the boundary
            // Must follow the boundary pass because it only re-tests "I" cells; a centre inside
            // any building curve flips that cell to "O".
            GetCllBldngCntnmnt(bldngs , parkingGrid); // check if cell is within a building (override previous function)
            // After this, "O" cells carry Fnctn "X" while "I" cells still have a null Fnctn, which
            // is what the later null filters rely on.
            SetOtrCllFnctn(parkingGrid); // set cells outside to "X"

            // Perimeter prescriptive parking 
            SetPrmtrCllFnctn(stBndr, bldngs, parkingGrid);

            // Driveway
            SetDrvwyCllFnctn(drvwyLst, parkingGrid);
            // Runs after the driveway pass because it treats both null and "D" cells as open
            // ground when counting neighbours.
            SetPrmtrDrvwyCllFnctn(parkingGrid);

            // Island parking spaces
            List<Islnd> islndLst = GetIslnds(parkingGrid);

            // Parking strips
            GetPrkngStrps(islndLst);
            // Needs StrpLst filled by GetPrkngStrps; after this call no cell has a null Fnctn, so
            // every later neighbour lookup sees only "X", "P" or "D".
            GetIslndCllFnctn(islndLst, parkingGrid);

            // Parking typologies
            GetPrkngTyp(parkingGrid);

            // The Rslt receives the same grid list whose cells were labelled in place by all the
            // passes above.
            Rslt rslt = new Rslt(st,vrbls, islndLst, parkingGrid);

            DA.SetData(0,rslt);
        }

        /// <summary>
        /// Bounding box of the site boundary aligned with the grid plane
        /// </summary>
        /// <param name="stBndr"></param>
        /// <param name="angl"></param>
        /// <returns></returns>
        public static Box GetBndngBx(Curve stBndr, double angl)
        {
            // Plane.Rotate takes radians; for an angle of 30 degrees this is 30 * π / 180 ≈ 0.5236
            // about the world Z axis.
            Plane pln = Plane.WorldXY;
            pln.Rotate(angl * Math.PI / 180, Vector3d.ZAxis);
            // Side effect: the grid plane is stored here, so every later method that reads
            // glblGrdPln depends on this call having run first.
            glblGrdPln = pln;

            Box bndngBx;
            // The box is aligned with the rotated plane, so its X and Y lengths are measured along
            // the grid axes, not the world axes.
            stBndr.ToNurbsCurve().GetBoundingBox(pln, out bndngBx);
            return bndngBx;
        }

        /// <summary>
        /// Create the cells of the grid. The properties of the grid is set globally
        /// </summary>
        /// <param name="bx"></param>
        /// <returns></returns>
        public static List<Cll> GetClls(Box bx, double grdDmnsn)
        {
            List<Cll> cllLst = new List<Cll>();
            double xGrdSpn = grdDmnsn;
            double yGrdSpn = grdDmnsn;
            double bxWdth = bx.X.Length;
            double bxDpth = bx.Y.Length;
            // Column and row counts round up so the grid fully covers the box; a width of 23.5
            // with a side of 5 gives 4.7, so 5 columns spanning 25.
            int divX = (int)Math.Ceiling( bxWdth / xGrdSpn );
            int divY = (int)Math.Ceiling(bxDpth / yGrdSpn);

            for (int u = 0; u < divX; u++)
            {
                for (int v = 0; v < divY; v++)
                {
                    // The plane starts at the box centre each time and is then offset, so the grid
                    // is centred on the box and any overhang is split evenly between both sides.
                    Plane pln = bx.Plane;
                    pln.Transform(Transform.Translation(bx.Center - Point3d.Origin));
                    Vector3d xAxis = pln.XAxis;
                    Vector3d yAxis = pln.YAxis;
                    // Half the total grid span; with 5 columns of 5 this is 12.5, so column u = 0
                    // starts at −12.5 and u = 4 starts at 7.5, and each rectangle extends one side
                    // length in +X and +Y from its plane origin.
                    double xPos = divX * xGrdSpn / 2;
                    double yPos = divY * yGrdSpn / 2;

                    pln.Transform(Transform.Translation(xAxis * (xGrdSpn * u - xPos) + yAxis * (yGrdSpn * v - yPos)));

                    // Each Cll stores its column and row indices U and V plus the grid counts; the
                    // list is ordered column by column, with V varying fastest.
                    cllLst.Add(
                        new Cll(new Rectangle3d(pln, xGrdSpn, yGrdSpn),
                        u, v, divX, divY, pln)
                        );
                }
            }

            return cllLst;
        }

        /// <summary>
        /// Get the location of the cells relative to site boundary
        /// </summary>
        /// <param name="stBndr"></param>
        /// <param name="cllLst"></param>
        public static void GetCllBndryCntnmnt(Curve stBndr,List<Cll> cllLst )
        {

            for (int i = 0; i < cllLst.Count; i++) {

                Cll cll = cllLst[i];
                Point3d cntr = cll.CntrPnt;
                // Only the centre point is tested, with a 0.001 tolerance in world XY; a centre
                // lying on the boundary is not "Outside", so that cell counts as inside.
                if(stBndr.Contains(cntr, Plane.WorldXY, 0.001) == PointContainment.Outside)
                {
                    cll.Cntnmnt = "O"; // outside
                }
                else 
                {
                    cll.Cntnmnt = "I"; // inside
                }
              
            }
        }

        /// <summary>
        /// Get the location of the cells relative to building in the site
        /// </summary>
        /// <param name="bldngs"></param>
        /// <param name="cllLst"></param>
        public static void GetCllBldngCntnmnt(List<Curve> bldngs, List<Cll> cllLst)
        {
            // Only cells already marked "I" are tested against the buildings; cells marked "O" by
            // the boundary test keep their label.
            List<Cll> cllLstToCheck = cllLst.Where(cll => cll.Cntnmnt == "I").Select(cll => cll).ToList(); // filter the ones that are inside the site boundary
            for (int i = 0; i < cllLstToCheck.Count; i++)
            {
                Cll cll = cllLstToCheck[i];
                Point3d cntr = cll.CntrPnt;
                {
                    for (int j = 0; j < bldngs.Count; j++)
                    {
                        // Only a strict Inside result flips the cell, so a centre lying on a
                        // building edge stays "I"; the break stops at the first building that
                        // contains it.
                        if (bldngs[j].Contains(cntr, Plane.WorldXY, 0.001) == PointContainment.Inside)
                        {
                            cll.Cntnmnt = "O"; // outside
                            break;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set cells outside boundary to "X" function
        /// </summary>
        /// <param name="cllLst"></param>
        public static void SetOtrCllFnctn(List<Cll> cllLst)
        {
            // Every "O" cell gets "X"; no other pass before GetPrkngTyp writes "X".
            List<Cll> cllLstOtrBndry = cllLst.Where(cll => cll.Cntnmnt == "O").Select(cll => cll).ToList();
            foreach (Cll cll in cllLstOtrBndry) 
            {
                cll.Fnctn = "X";
            }
        }



        /// <summary>
        /// Perimeter prescriptive parking
        /// </summary>
        /// <param name="stBndr"></param>
        /// <param name="bldngs"></param>
        /// <param name="cllLst"></param>
        public static void SetPrmtrCllFnctn(Curve stBndr, List<Curve> bldngs, List<Cll> cllLst)
        {
            List<Cll> cllLstInBndry = cllLst.Where(cll => cll.Cntnmnt == "I").Select(cll => cll).ToList();
            for (int i = 0; i < cllLstInBndry.Count; i++)
            {
                Cll cll = cllLstInBndry[i];
                Point3d cntr = cll.CntrPnt;
                // The building curves and the boundary are merged into one list so each inside
                // cell is tested against all of them in a single loop.
                List<Curve> curveLst = new List<Curve>();
                curveLst.AddRange(bldngs);
                curveLst.Add(stBndr);

                for (int j = 0; j < curveLst.Count; j++)
                {
                    Curve crv = curveLst[j];
                    double prm;
                    // The offset from the cell centre to the nearest point on the curve is
                    // projected onto the grid axes and rounded to three decimals.
                    crv.ClosestPoint(cntr, out prm);
                    Vector3d crvPnt = crv.PointAt(prm) - cntr;
                    double dX =  Math.Abs( Math.Round(Rhino.Geometry.Vector3d.Multiply(glblGrdPln.XAxis, crvPnt), 3));
                    double dY =  Math.Abs(Math.Round(Rhino.Geometry.Vector3d.Multiply(glblGrdPln.YAxis, crvPnt), 3));

                    // The cell is marked when that nearest point falls inside the cell's square in
                    // grid coordinates; with a side of 5, an offset of (2.4, 0.3) qualifies, but
                    // (2.5, 0) does not because the bounds are strict.
                    if (dX >= 0 && dX < glblGrdDmnsn / 2  && dY >= 0 && dY < glblGrdDmnsn / 2)
                    {
                        cll.Fnctn = "P"; // perimeter prescriptive
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Driveway (assigning cells that are within the driveway curves to "Driveway")
        /// </summary>
        public static void SetDrvwyCllFnctn(List<Curve> drvwyLst ,List<Cll> cllLst) {

  
            // Cells are filtered by Cntnmnt, not by Fnctn, so a cell already set to "P" by the
            // perimeter pass can be turned into "D" here.
            List<Cll> cllLstInBndry = cllLst.Where(cll => cll.Cntnmnt == "I").Select(cll => cll).ToList();
            for (int i = 0; i < cllLstInBndry.Count; i++)
            {
                Cll cll = cllLstInBndry[i];
                Point3d cntr = cll.CntrPnt;

                for (int j = 0; j < drvwyLst.Count; j++)
                {
                    Curve crv = drvwyLst[j];
                    double prm;
                    crv.ClosestPoint(cntr, out prm);
                    Vector3d crvPnt = crv.PointAt(prm) - cntr;
                    // Same square-window test as the perimeter pass: a driveway curve whose
                    // closest point lies within half a side on both grid axes claims the cell.
                    double dX = Math.Abs( Math.Round(Rhino.Geometry.Vector3d.Multiply(glblGrdPln.XAxis, crvPnt), 3));
                    double dY = Math.Abs(Math.Round(Rhino.Geometry.Vector3d.Multiply(glblGrdPln.YAxis, crvPnt), 3));

                    if (dX >= 0 && dX < glblGrdDmnsn / 2  && dY >= 0 && dY < glblGrdDmnsn / 2)
                    {
                        cll.Fnctn = "D"; // driveway
                        break;
                    }   
                }
            }
        }

        /// <summary>
        /// Perimeter driveway
        /// </summary>
        public static void SetPrmtrDrvwyCllFnctn(List<Cll>cllLst )
        {
            // The candidate list is built once; cells changed to "D" below stay in it, so the
            // neighbour counts are not affected by changes made during this loop.
            List<Cll> cllLstNullDr = cllLst.Where(cll => cll.Fnctn == null || cll.Fnctn == "D").Select(cll => cll).ToList();

            for (int i = 0; i < cllLstNullDr.Count; i++)
            {
                Cll cll = cllLstNullDr[i];
                int cCllU = cll.U;
                int cCllV = cll.V;
                // Neighbours are searched only among null and "D" cells, so a neighbour that is
                // "X", "P" or beyond the grid edge counts as absent.
                List<Cll> nrthLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV + 1 && nghbr.U == cCllU).Select(nghbr => nghbr).ToList();
                List<Cll> sthLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV - 1 && nghbr.U == cCllU).Select(nghbr => nghbr).ToList();
                List<Cll> estLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV && nghbr.U == cCllU + 1).Select(nghbr => nghbr).ToList();
                List<Cll> wstLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV && nghbr.U == cCllU - 1).Select(nghbr => nghbr).ToList();
                List<Cll> neLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV + 1 && nghbr.U == cCllU + 1).Select(nghbr => nghbr).ToList();
                List<Cll> nwLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV + 1 && nghbr.U == cCllU - 1).Select(nghbr => nghbr).ToList();
                List<Cll> seLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV - 1 && nghbr.U == cCllU + 1).Select(nghbr => nghbr).ToList();
                List<Cll> swLst = cllLstNullDr.Where(nghbr => nghbr.V == cCllV - 1 && nghbr.U == cCllU - 1).Select(nghbr => nghbr).ToList();

                // A cell with even one of its eight neighbours absent becomes "D"; for example, a
                // null cell with a "P" cell to its north-east finds 7 and becomes driveway, giving
                // a one-cell ring of driveway next to perimeter parking, outside cells and grid
                // edges.
                if (nrthLst.Count + sthLst.Count + estLst.Count + wstLst.Count + neLst.Count + nwLst.Count + seLst.Count + swLst.Count < 8)
                {
                    cll.Fnctn = "D";
                }
            }
        }        

        /// <summary>
        /// Remaining parking area is marked as the islands where north south parking is prescribed along edges
        /// unless a larger area is generated by prescribing the east-west parking.
        /// </summary>
        /// <param name="cllLst"></param>
        /// <returns></returns>
        public static List<Islnd> GetIslnds(List<Cll> cllLst)
        {
            // list to return 
            List<Islnd> islndLst = new List<Islnd>();

            // empty cells list
            List<Cll> cllLstNll = cllLst.Where(cll => cll.Fnctn == null).Select(cll => cll).ToList();

            // With no unlabelled cells left, no islands are built and the later island passes do
            // nothing.
            if (cllLstNll.Count == 0)
            {
                return islndLst; // empty list returned
            }

            // planer breps for cell rectangle
            List<Brep> brPlnrLst = new List<Brep>();
            foreach (Cll cll in cllLstNll)
            {
                // Each unlabelled cell becomes a planar square brep, so adjacent cells can be
                // joined along their shared edges.
                brPlnrLst.AddRange(Rhino.Geometry.Brep.CreatePlanarBreps(cll.Rctngl.ToNurbsCurve(), 0.001).ToList());
            }
            // Joining along shared edges produces one brep per connected group of unlabelled
            // cells; each group becomes one island.
            List<Brep>brJnLst = Rhino.Geometry.Brep.JoinBreps(brPlnrLst, 0.001).ToList();

            for (int i = 0; i < brJnLst.Count; i++)
            {
                List<Polyline> plyLst = new List<Polyline>();
                Brep jnBrp = brJnLst[i];
                // Merging coplanar faces collapses the many square faces into one face, so only
                // the boundary edges remain as naked edges.
                jnBrp.MergeCoplanarFaces(0.001);

                // Only naked edges are duplicated; JoinSgmnts reorders and joins them into closed
                // loops, one per outline or hole.
                List<Curve> crvLst = JoinSgmnts(jnBrp.DuplicateEdgeCurves(true).ToList());

                // Sorting by enclosed area puts the outer loop first, because the outer loop of a
                // group encloses every hole inside it.
                crvLst = crvLst.OrderByDescending(crv => AreaMassProperties.Compute(crv).Area).ToList();

                for (int j = 0; j < crvLst.Count; j++)
                {
                    Polyline ply;
                    crvLst[j].TryGetPolyline(out ply);
                    // Merging colinear segments leaves one segment per straight side, so each
                    // polyline vertex is a true corner; the corner tests in GetSgmntsO2I and
                    // GetSgmntsI2O step through these vertices.
                    ply.MergeColinearSegments(0.001 , true);
                    plyLst.Add(ply);
                }

                Polyline otln = plyLst[0];
                List<Polyline> hlLst = new List<Polyline>();
                if (plyLst.Count > 1)
                {
                    // Every loop after the largest is treated as a hole of this island.
                    hlLst = plyLst.GetRange(1, plyLst.Count - 1);
                }

                Islnd trgtIslnd = new Islnd(otln, hlLst);
                islndLst.Add(trgtIslnd);

            }

            return islndLst;
        }

        /// <summary>
        /// Create parking strips for each island
        /// </summary>
        /// <param name="islndLst"></param>
        public static void GetPrkngStrps(List<Islnd> islndLst)
        {
            for (int i = 0; i < islndLst.Count; i++)
            {
                List<double> vlLst = new List<double>();

                // Both directions are tried: 0 gives strips along the grid Y axis and 1 along the
                // grid X axis.
                for (int j = 0; j < 2; j++)
                {
                    double vl = 0.0;

                    // A new Islnd built from the same outline and holes takes the trial rectangles
                    // and strips, so the trial results are not written to islndLst[i].
                    Islnd crrntIsln = new Islnd(islndLst[i].Otln, islndLst[i].HlLst);
                    RectangulateIslnd(crrntIsln , j);
                    SeperateStrps(crrntIsln);

                    for (int k = 0; k < crrntIsln.StrpLst.Count; k++)
                    {
                        vl += crrntIsln.StrpLst[k].Area;
                    }
                    vlLst.Add(vl);
                }

                // The larger total strip area wins, and IndexOf returns the first maximum, so a
                // tie picks direction 0; areas [120, 150] give direction 1.
                int drctn = vlLst.IndexOf(vlLst.Max());
                // The chosen direction is run again on the real island so its RctnglLst and
                // StrpLst hold the final result.
                RectangulateIslnd(islndLst[i], drctn);
                SeperateStrps(islndLst[i]);

            }
        }

        /// <summary>
        /// Get island cell function
        /// </summary>
        /// <param name="islndLst"></param>
        /// <param name="cllLst"></param>
        public static void GetIslndCllFnctn (List<Islnd> islndLst, List<Cll> cllLst)
        {
            // Only cells still null are considered; "X", "P" and "D" cells from earlier passes are
            // not changed here.
            List<Cll> cllLstNll = cllLst.Where(cll => cll.Fnctn == null).Select(cll => cll).ToList();

            for (int i = 0; i < islndLst.Count; i++)
            {
                List<Rectangle3d> strpLst = islndLst[i].StrpLst;

                for (int j = 0; j < strpLst.Count; j++)
                {
                    Rectangle3d rctngl = strpLst[j];

                    foreach (Cll cll in cllLstNll)
                    {
                        // A cell becomes "P" when its centre lies strictly inside any strip
                        // rectangle; a centre lying on a strip edge does not count.
                        if (rctngl.Contains(cll.Rctngl.Center) == PointContainment.Inside)
                        {
                            cll.Fnctn = "P";
                        }
                    }
                }
            }

            // Set the remaining cells to driveway

            cllLstNll = cllLst.Where(cll => cll.Fnctn == null).Select(cll => cll).ToList();
            // Any island cell not covered by a strip becomes driveway, which leaves no null Fnctn
            // anywhere in the grid.
            foreach (Cll cll in cllLstNll)
            {
                cll.Fnctn = "D";
            }
        }

        /// <summary>
        /// Get parking typology
        /// </summary>
        /// <param name="cllLst"></param>
        public static void GetPrkngTyp(List<Cll> cllLst)
        {
            // The candidate list is fixed here, but neighbour Fnctn values are read live, so a
            // cell turned to "X" earlier in this loop appears as "X" to the cells checked after
            // it.
            List<Cll> cllLstPrkng = cllLst.Where(cll => cll.Fnctn == "P").Select(cll => cll).ToList();

            foreach (Cll cll in cllLstPrkng)
            {
                int cCllU = cll.U;
                int cCllV = cll.V;
                // "north" is V + 1 and "south" is V - 1, as in SetPrmtrDrvwyCllFnctn. A driveway
                // to the north gives the typology "U", one to the south "D".
                List<Cll> northLst = cllLst.Where(nghbr => nghbr.U == cCllU && nghbr.V == cCllV + 1).Select(nghbr => nghbr).ToList();
                List<Cll> southLst = cllLst.Where(nghbr => nghbr.U == cCllU && nghbr.V == cCllV - 1).Select(nghbr => nghbr).ToList();
                // Lookups run over the whole grid, so outside cells appear as "X"; a neighbour
                // index beyond the grid edge matches nothing and is also treated as "X" below.
                List<Cll> estLst = cllLst.Where(nghbr => nghbr.U == cCllU + 1 && nghbr.V == cCllV).Select(nghbr => nghbr).ToList();
                List<Cll> westLst = cllLst.Where(nghbr => nghbr.U == cCllU - 1 && nghbr.V == cCllV).Select(nghbr => nghbr).ToList();

                string north;
                if (northLst.Count > 0)
                {
                    north = northLst[0].Fnctn;
                }
                else {
                    north = "X";
                }

                string south;
                if (southLst.Count > 0)
                {
                    south = southLst[0].Fnctn;
                }
                else
                {
                    south = "X";
                }

                string est;
                if (estLst.Count > 0)
                {
                    est = estLst[0].Fnctn;
                }
                else
                {
                    est = "X";
                }

                string west;

                if (westLst.Count > 0)
                {
                    west = westLst[0].Fnctn;
                }
                else
                {
                    west = "X";
                }

                // At this stage every neighbour value is "X", "P" or "D", since every cell's Fnctn
                // has been set by the earlier passes.
                List<string> nghbrLst = new List<string> { north, south, est, west };

                var cntDrvwy = nghbrLst.Where(strng => strng == "D");
                // The number of orthogonal driveway neighbours, from 0 to 4, selects the branch
                // below.
                int cnt = cntDrvwy.Select(strng => strng).ToList().Count;

                // A parking cell without an adjacent driveway cannot be used.
                if (cnt == 0)
                {
                    cll.Fnctn = "X";
                }
                // With a single driveway side, the typology is the letter for that side: north U,
                // south D, east R, west L.
                if (cnt == 1)
                {

                    if (north == "D")
                    {
                        cll.PrkngTyp = "U";
                    }
                    else if (south == "D")
                    {
                        cll.PrkngTyp = "D";
                    }
                    else if (est == "D")
                    {
                        cll.PrkngTyp = "R";
                    }
                    else if (west == "D")
                    {
                        cll.PrkngTyp = "L";
                    }
                }
                // With two driveway sides on a corner, the first chain handles the case where
                // exactly one of the other two sides is "X"; for example, north D, west D, south
                // X, east P gives "U".
                if (cnt == 2)
                {
                    // U
                    if (north == "D" && south == "X" && west == "D" && est == "P")
                    {
                        cll.PrkngTyp = "U";
                    }
                    else if (north == "D" && south == "P" && west == "D" && est == "X")
                    {
                        cll.PrkngTyp = "L";
                    }
                    else if (north == "D" && south == "X" && est == "D" && west == "P")
                    {
                        cll.PrkngTyp = "U";
                    }
                    else if (north == "D" && south == "P" && est == "D" && west == "X")
                    {
                        cll.PrkngTyp = "R";
                    }

                    // D
                    else if (north == "X" && south == "D" && est == "D" && west == "P")
                    {
                        cll.PrkngTyp = "D";
                    }
                    else if (north == "P" && south == "D" && est == "D" && west == "X")
                    {
                        cll.PrkngTyp = "R";
                    }
                    else if (north == "X" && south == "D" && west == "D" && est == "P")
                    {
                        cll.PrkngTyp = "D";
                    }
                    else if (north == "P" && south == "D" && west == "D" && est == "X")
                    {
                        cll.PrkngTyp = "L";
                    }

                    // Handles corners where both non-driveway sides are "P"; its conditions do not
                    // overlap the previous chain, so it fills cases that chain left unset, such as
                    // north D, west D, south P, east P giving "UL".
                    if (north == "D" && south == "P" && west == "D" && est == "P")
                    {
                        cll.PrkngTyp = "UL";
                    }
                    else if (north == "D" && south == "P" && est == "D" && west == "P")
                    {
                        cll.PrkngTyp = "UR";
                    }
                    else if (north == "P" && south == "D" && est == "D" && west == "P")
                    {
                        cll.PrkngTyp = "DR";
                    }
                    else if (north == "P" && south == "D" && west == "D" && est == "P")
                    {
                        cll.PrkngTyp = "DL";
                    }

                    // Handles corners where both non-driveway sides are "X"; the trailing branches
                    // catch opposite pairs, giving "UD" for north and south or "LR" for east and
                    // west, since no corner condition can match those.
                    if (north == "D" && south == "X" && west == "D" && est == "X")
                    {
                        cll.PrkngTyp = "UL";
                    }
                    else if (north == "D" && south == "X" && est == "D" && west == "X")
                    {
                        cll.PrkngTyp = "UR";
                    }
                    else if (north == "X" && south == "D" && est == "D" && west == "X")
                    {
                        cll.PrkngTyp = "DR";
                    }
                    else if (north == "X" && south == "D" && west == "D" && est == "X")
                    {
                        cll.PrkngTyp = "DL";
                    }

                    else if (south == "D" && north == "D")
                    {
                        cll.PrkngTyp = "UD";
                    }
                    else if (est == "D" && west == "D")
                    {
                        cll.PrkngTyp = "LR";
                    }
                }
                // With three driveway sides, the one non-driveway side decides: a missing north or
                // south gives "LR" and a missing east or west gives "UD"; only one of these ifs
                // can match when the count is 3.
                if (cnt == 3)
                {
                    if (west == "D" && south == "D" && est == "D")
                    {
                        cll.PrkngTyp = "LR";
                    }
                    if (west == "D" && north == "D" && est == "D")
                    {
                        cll.PrkngTyp = "LR";
                    }
                    if (north == "D" && south == "D" && est == "D")
                    {
                        cll.PrkngTyp = "UD";
                    }
                    if (north == "D" && south == "D" && west == "D")
                    {
                        cll.PrkngTyp = "UD";
                    }
                }
                if (cnt == 4)
                {
                    cll.PrkngTyp = "UD";
                }
            }
        }


        /// <summary>
        /// Assign strips to the rectangular cells
        /// </summary>
        /// <param name="islnd"></param>
        public static void RectangulateIslnd(Islnd islnd, int drctn)
        {

            // Segments are drawn from corners of the outline and holes in the given direction,
            // then GetRctngls splits the island along them.
            List<Line> sgmntLst = GetSgmnts(islnd , drctn); // assign rectangle to square cells
            List<Rectangle3d> rctnglLst = SeperateRctngls(GetRctngls(islnd, sgmntLst), drctn); // get rectangular cells

            // The rectangle list is replaced on each call, which is why GetPrkngStrps can call
            // this on the same island more than once.
            islnd.RctnglLst = rctnglLst;
        }

        /// <summary>
        /// Seperate strips perpendicular to islnds
        /// </summary>
        /// <param name="islnd"></param>
        public static void SeperateStrps(Islnd islnd)
        {      
            // SeperateStrps only appends to StrpLst; it relies on RctnglLst having been set by
            // RectangulateIslnd first.
            List<Rectangle3d> rctnglLst = islnd.RctnglLst;

            for (int i = 0; i < rctnglLst.Count; i++)
            {
                Rectangle3d rctngl = rctnglLst[i];
                // Sizes are rounded to two decimals so they can be compared exactly with the
                // rounded grid dimension.
                double rctnglHght = Math.Round( rctngl.Height, 2);
                double rctnglWdth = Math.Round(rctngl.Width , 2);

                // if the width or depth of strip is same as the main spacing dimenstion
                if (rctnglHght == glblGrdDmnsn  || rctnglWdth == glblGrdDmnsn)
                {
                    // A rectangle one grid deep or wide is used whole as a single strip.
                    islnd.StrpLst.Add(rctngl);
                }

                else
                {
                    // variables for parking space areas for width and depth of the southern strip
                    double deptStrpn = Math.Round(Math.Ceiling( Math.Round(rctnglWdth / glblGrdDmnsn,0) / 2 ) * glblGrdDmnsn * rctnglHght , 2);

                    // The alternative area for strips stacked along the height; for the same
                    // rectangle, ceil(round(15 / 5) / 2) = 2 strips give 2 * 5 * 20 = 200, which
                    // is at least 150, so direction 0 is chosen, and ties also go to 0.
                    if (Math.Round( Math.Ceiling( Math.Round(rctnglHght / glblGrdDmnsn,0) / 2) * glblGrdDmnsn * rctnglWdth , 2) >= deptStrpn)

                    {
                        islnd.StrpLst.AddRange(GetStrps(rctngl, 0)); // depth


                    }
                    else
                    {
                        islnd.StrpLst.AddRange(GetStrps(rctngl, 1)); // width

                    }
                }

            }
        }

        /// <summary>
        /// Segment internal islands
        /// </summary>
        /// <param name="islnd"></param>
        /// <returns></returns>
        public static List<Line> GetSgmnts(Islnd islnd, int drctn)
        {
            List<Line> sgmntLst = new List<Line>();
            // Segments from outline corners and from hole corners are combined before duplicates
            // are removed across the two sets.
            sgmntLst.AddRange(GetSgmntsO2I(islnd, drctn)); // outside to inside
            sgmntLst.AddRange(GetSgmntsI2O(islnd, drctn)); // inside to outside

            // remove overlapped segments
            for (int i = 0; i < sgmntLst.Count; i++)
            {
                for (int j = 0; j < sgmntLst.Count; j++)
                {
                    // Two segments count as duplicates when their first intersection event is an
                    // overlap; the j-th one is removed and the loop indices are adjusted so no
                    // entry is skipped.
                    if (i != j)
                    {
                        CurveIntersections itrscLst = Intersection.CurveCurve(sgmntLst[i].ToNurbsCurve(), sgmntLst[j].ToNurbsCurve(), 0.001, 0.001);
                        if (itrscLst.Count > 0)
                        {
                            if (itrscLst[0].IsOverlap)
                            {
                                // Stepping back keeps i on its segment and j on the next one.
                                if (j < i)
                                {
                                    i--;
                                }
                                sgmntLst.RemoveAt(j--);

                            }

                        }
                    }
                }
            }

            // Scale segments to guarentee intersections
            for (int i = 0; i < sgmntLst.Count; i++)
            {
                Line sgmnt = sgmntLst[i];
                // Scaling by 1.01 about the midpoint extends each end by 0.5% of the length; a 10
                // m segment grows to 10.1 m, so ends that stop exactly on a boundary cross it when
                // the face is split.
                sgmnt.Transform(Transform.Scale(sgmnt.PointAt(0.5), 1.01));
                sgmntLst[i] = sgmnt;
            }

            return sgmntLst;


        }

        /// <summary>
        /// Sgment outside to inside
        /// </summary>
        /// <param name="islnd"></param>
        /// <returns></returns>
        public static List<Line> GetSgmntsO2I(Islnd islnd, int drctn)
        {
            List<Line> sgmntLst = new List<Line>();
            Polyline otln = islnd.Otln;
            List<Polyline> hlLst = islnd.HlLst;
            Point3d[] otlnPts = otln.ToArray();
            // The diagonal of the outline's bounding box is used as the ray length, which is long
            // enough to cross the whole island from any corner.
            double glblBndngDgnl = otln.ToNurbsCurve().GetBoundingBox(true).Diagonal.Length;

            for (int i = 0; i < otlnPts.Length - 1; i++)
            {
                // A closed polyline repeats its first point at the end, so there are Length − 1
                // distinct corners and indices wrap modulo that; for a rectangle with 5 points, i
                // = 0 has prev 3 and next 1.
                int next = (i + 1) % (otlnPts.Length - 1);
                int curr = i;
                int prev = (i - 1 + otlnPts.Length - 1) % (otlnPts.Length - 1);

                Point3d pntCrr = otlnPts[curr];
                Point3d pntNxt = otlnPts[next];
                Point3d pntPrv = otlnPts[prev];

                Vector3d vctCN = pntNxt - pntCrr;
                Vector3d vctCP = pntPrv - pntCrr;

                // The loop's winding sets the normal of the plane used to measure the corner
                // angle, so the same kind of corner gives the same angle whichever way the outline
                // runs.
                Rhino.Geometry.CurveOrientation otln_cW = otln.ToNurbsCurve().ClosedCurveOrientation();

                Vector3d vtc;

                if (otln_cW == Rhino.Geometry.CurveOrientation.Clockwise)
                {
                    vtc = -Vector3d.ZAxis; // downward
                }
                else
                {
                    vtc = Vector3d.ZAxis; // upward
                }

                // make segment only if orthogonal
                if (Convert.ToInt32(Vector3d.VectorAngle(vctCN, vctCP, new Plane(pntCrr, vtc) ) * 180 / Math.PI) == 270)
                {
                    Vector3d vctTrgt;
                    if (drctn == 0)
                    {
                        // For direction 0, the ray continues whichever adjacent edge is parallel
                        // or antiparallel to the grid Y axis (IsParallelTo returns nonzero for
                        // both); direction 1 uses the X axis instead.
                        vctTrgt = glblGrdPln.YAxis.IsParallelTo(vctCN) != 0 ? vctCN : vctCP;
                    }
                    else
                    {
                        vctTrgt = glblGrdPln.XAxis.IsParallelTo(vctCN) != 0 ? vctCN : vctCP;
                    }


                    // Negating the edge vector points the ray away from that edge's far end, so it
                    // extends the edge past the corner into the island.
                    Line lne = new Line(pntCrr, -vctTrgt, glblBndngDgnl);

                    List<Polyline> plyLst = new List<Polyline>();
                    plyLst.Add(otln);
                    plyLst.AddRange(hlLst);

                    List<Line> lneLst = new List<Line>();

                    for (int j = 0; j < plyLst.Count; j++)
                    {

                        Polyline ply = plyLst[j];

                        CurveIntersections intrscLst = Intersection.CurveCurve(lne.ToNurbsCurve(), ply.ToNurbsCurve(), 0.001, 0.001);

                        if (intrscLst.Count > 0)
                        {
                            int indx;

                            // The ray starts on the outline, so the first outline event is taken
                            // to be the starting corner and the second one is used; for holes, the
                            // first event is the first hit.
                            if (j == 0)
                            {
                                indx = 1;
                            }
                            else
                            {
                                indx = 0;
                            }

                            lneLst.Add(new Line(pntCrr, intrscLst[indx].PointA));

                        }

                    }

                    // The shortest candidate ends at the nearest boundary the ray reaches, so the
                    // segment stops where the island ends in that direction.
                    sgmntLst.Add(lneLst.OrderBy(sgmnt => sgmnt.Length).ToList()[0]);

                }

            }

            // remove invalid segments
            sgmntLst = sgmntLst.Where(sgmnt => sgmnt.IsValid).Select(sgmnt => sgmnt).ToList();


            // remove overlapped segments
            for (int i = 0; i < sgmntLst.Count; i++)
            {
                for (int j = 0; j < sgmntLst.Count; j++)
                {
                    if (i != j)
                    {
                        // Same duplicate removal as in GetSgmnts, but limited to segments from
                        // outline corners.
                        CurveIntersections match = Intersection.CurveCurve(sgmntLst[i].ToNurbsCurve(), sgmntLst[j].ToNurbsCurve(), 0.001, 0.001);
                        if (match.Count > 0)
                        {
                            if (match[0].IsOverlap)
                            {
                                // Stepping back keeps i on its segment and j on the next one.
                                if (j < i)
                                {
                                    i--;
                                }
                                sgmntLst.RemoveAt(j--);

                            }

                        }
                    }
                }
            }
            return sgmntLst;

        }


        /// <summary>
        /// Sgment inside to outside
        /// </summary>
        /// <param name="islnd"></param>
        /// <returns></returns>
        public static List<Line> GetSgmntsI2O(Islnd islnd, int drctn)
        {


            List<Line> sgmntLst = new List<Line>();

            Polyline otln = islnd.Otln;
            List<Polyline> hlLst = islnd.HlLst;
            for (int i = 0; i < hlLst.Count; i++)
            {
                Polyline hl = hlLst[i];
                Point3d[] hlPts = hl.ToArray();
                // The ray length comes from the outline, not the hole, so a ray from a hole can
                // still reach the outer boundary.
                double glblBndngDgnl = otln.ToNurbsCurve().GetBoundingBox(true).Diagonal.Length;

                for (int j = 0; j < hlPts.Length - 1; j++)
                {
                    int next = (j + 1) % (hlPts.Length - 1);
                    int curr = j;
                    int prev = (j - 1 + hlPts.Length - 1) % (hlPts.Length - 1);

                    Point3d pntCrr = hlPts[curr];
                    Point3d pntNxt = hlPts[next];
                    Point3d pntPrv = hlPts[prev];

                    Vector3d vctCN = pntNxt - pntCrr;
                    Vector3d vctCP = pntPrv - pntCrr;

                    Rhino.Geometry.CurveOrientation hl_cW = hl.ToNurbsCurve().ClosedCurveOrientation();

                    Vector3d vtc;

                    if (hl_cW == Rhino.Geometry.CurveOrientation.Clockwise)
                    {
                        vtc = -Vector3d.ZAxis; // downward
                    }
                    else
                    {
                        vtc = Vector3d.ZAxis; // upward
                    }

                    // make segment only if orthogonal
                    if (Convert.ToInt32(Vector3d.VectorAngle(vctCN, vctCP, new Plane(pntCrr, vtc)) * 180 / Math.PI) == 90)
                    {
                        Vector3d vctTrgt;
                        if (drctn == 0)
                        {
                            vctTrgt = glblGrdPln.YAxis.IsParallelTo(vctCN) != 0 ? vctCN : vctCP;
                        }
                        else
                        {
                            vctTrgt = glblGrdPln.XAxis.IsParallelTo(vctCN) != 0 ? vctCN : vctCP;
                        }

                        Line lne = new Line(pntCrr, -vctTrgt, glblBndngDgnl);


                        List<Polyline> plyLst = new List<Polyline>();

                        // The current hole is removed from the targets because the ray starts on
                        // it and would otherwise hit it at its start point.
                        List<Polyline> hlLstCpy = new List<Polyline>(hlLst);
                        hlLstCpy.RemoveAt(i);
                        plyLst.Add(otln);
                        plyLst.AddRange(hlLstCpy);

                        List<Line> lneLst = new List<Line>();
                        for (int k = 0; k < plyLst.Count; k++)
                        {

                            Polyline ply = plyLst[k];

                            CurveIntersections intrscLst = Intersection.CurveCurve(lne.ToNurbsCurve(), ply.ToNurbsCurve(), 0.001, 0.001);

                            if (intrscLst.Count > 0)
                            {
                                // The first event is used for every target, including the outline,
                                // since the ray does not start on any of them.
                                lneLst.Add(new Line(pntCrr, intrscLst[0].PointA));
                            }

                        }

                        sgmntLst.Add(lneLst.OrderBy(sgmnt => sgmnt.Length).ToList()[0]);

                    }

                }


                // remove invalid segments
                sgmntLst = sgmntLst.Where(sgmnt => sgmnt.IsValid).Select(sgmnt => sgmnt).ToList();


                // remove overlapped segments
                for (int l = 0; l < sgmntLst.Count; l++)
                {
                    for (int m = 0; m < sgmntLst.Count; m++)
                    {
                        if (l != m)
                        {
                            CurveIntersections match = Intersection.CurveCurve(sgmntLst[l].ToNurbsCurve(), sgmntLst[m].ToNurbsCurve(), 0.001, 0.001);
                            if (match.Count > 0)
                            {
                                if (match[0].IsOverlap)
                                {
                                    // Stepping back keeps l on its segment and m on the next one.
                                    if (m < l)
                                    {
                                        l--;
                                    }
                                    sgmntLst.RemoveAt(m--);

                                }

                            }
                        }
                    }
                }

            }
            return sgmntLst;

        }

        /// <summary>
        /// Join segments (for outermost boundry)
        /// </summary>
        /// <param name="sgmntLst"></param>
        /// <returns></returns>
        public static List<Curve> JoinSgmnts(List<Curve> sgmntLst)
        {
            // order the list to ensure the prper join among segmetnts where the conventional Curve.Join() fails
            for (int i = 0; i < sgmntLst.Count - 1; i++)
            {
                // The test line runs from the segment's midpoint to its end, so it overlaps the
                // segment itself and touches only segments that meet at that end.
                Curve sgmnt = sgmntLst[i];
                NurbsCurve crvToTest = new Line(sgmnt.PointAtNormalizedLength(0.5), sgmnt.PointAtNormalizedLength(1)).ToNurbsCurve();
                int intrscLstCnt = 0;
                foreach (var crv in sgmntLst)
                {
                    CurveIntersections intrscLst = Intersection.CurveCurve(crvToTest, crv, 0.001, 0.001);
                    // Hits against every segment, the segment itself included; a total of 2 means
                    // one neighbour at the end, and 4 means other loops touch at the same end
                    // point.
                    intrscLstCnt += intrscLst.Count;
                }


                for (int j = i + 1; j < sgmntLst.Count; j++)
                {
                    Curve crv = sgmntLst[j];
                    CurveIntersections intrscLst = Intersection.CurveCurve(crvToTest, crv, 0.001, 0.001);

                    if (intrscLst.Count > 0)
                    {
                        if (intrscLst.Count == 1 && intrscLstCnt == 2)
                        {
                            // The single neighbour is swapped into position i + 1, so the list is
                            // walked as a continuous chain of connected segments.
                            Curve tmpCrv = sgmntLst[i + 1];
                            sgmntLst[i + 1] = sgmntLst[j];
                            sgmntLst[j] = tmpCrv;
                            break;
                        }
                        else if (intrscLst.Count == 1 && intrscLstCnt == 4)
                        {
                            Vector3d vctCrr = sgmnt.PointAtEnd - sgmnt.PointAtStart;
                            Vector3d vctOth = crv.PointAtEnd - crv.PointAtStart;

                            // At four-way touches, the next segment is picked only at a signed
                            // turn of 270 degrees in the world plane.
                            if (Math.Abs(Vector3d.VectorAngle(vctCrr, vctOth, Plane.WorldXY) - 3 * Math.PI / 2) < 0.001)
                            {
                                Curve tmpCrv = sgmntLst[i + 1];
                                sgmntLst[i + 1] = sgmntLst[j];
                                sgmntLst[j] = tmpCrv;
                                break;
                            }
                        }

                        else
                        {
                            continue;
                        }
                    }

                }
            }

            // After reordering, consecutive segments are grouped into loops, each closed when the
            // current end returns to the group's first start within 0.001.
            List<Curve> jnCrvLst = new List<Curve>();
            List<Curve> tmpCrvLst = new List<Curve>();

            for (int i = 0; i < sgmntLst.Count; i++)
            {
                Curve crrntCrv = sgmntLst[i];
                tmpCrvLst.Add(crrntCrv);

                // A closed loop needs at least four segments. A group is joined once the current
                // segment ends where the group's first one starts.
                if (tmpCrvLst.Count > 3)
                {
                    if (crrntCrv.PointAtEnd.DistanceTo(tmpCrvLst[0].PointAtStart) < 0.001)
                    {
                        // JoinCurves returns an array, and only its first curve is kept as the
                        // loop.
                        jnCrvLst.Add(Curve.JoinCurves(tmpCrvLst, 0.001)[0]);
                        tmpCrvLst.Clear();
                    }
                }
            }

            return jnCrvLst;
        }

        /// <summary>
        /// Get rectangles
        /// </summary>
        /// <param name="sgmntLst"></param>
        /// <returns></returns>
        public static List<Polyline> GetRctngls(Islnd islnd, List<Line> sgmntLst)
        {
            List<Polyline> rctnglLst = new List<Polyline>();

            NurbsCurve otln = islnd.Otln.ToNurbsCurve();
            List<Curve> hlLst = new List<Curve>();
            hlLst.AddRange( islnd.HlLst.Select(hl => hl.ToNurbsCurve()).ToList());

            // The outline alone becomes a planar brep; holes are cut out afterwards by splitting.
            Brep[] brepLst = Rhino.Geometry.Brep.CreatePlanarBreps(otln, 0.001);

            if (brepLst.Length > 1)
            {
                // More than one brep from a single closed outline stops the solve with this
                // exception.
                throw new Exception($"brep has more than one face - {brepLst.Length}");
            }

            BrepFace frstFce = brepLst[0].Faces[0];

            BrepFace fce;

            if (hlLst.Count == 0)
            {
                fce = frstFce;
            }
            else
            {
                // The face is split by the hole curves and the first resulting face is used from
                // then on.
                fce = frstFce.Split(hlLst, 0.001).Faces[0];
            }

            List<Curve> lneLst = new List<Curve>();
            lneLst.AddRange(sgmntLst.Select(sgmnt => sgmnt.ToNurbsCurve()).ToList());

            List<BrepFace> spltFceLst = new List<BrepFace>();
            if (lneLst.Count == 0)
            {
                spltFceLst.Add(fce);
            }
            else
            {
                // The split uses a tighter tolerance (0.0001) than the other geometry calls; the
                // extended segments from GetSgmnts cut the face into pieces.
                spltFceLst = fce.Split(lneLst, 0.0001).Faces.ToList();
            }

            foreach (var splt in spltFceLst)
            {
                // Each piece's boundary is rebuilt from the edges adjacent to its face, then
                // joined and merged so each straight side is one segment.
                int[] rctnglAdjctIndxs = splt.AdjacentEdges();
                BrepEdgeList edgeLst = splt.Brep.Edges;
                List<Curve> crvLst = new List<Curve>();
                foreach (int index in rctnglAdjctIndxs)
                {
                    crvLst.Add(edgeLst[index]);
                }
                Polyline ply;
                Curve.JoinCurves(crvLst, 0.001)[0].TryGetPolyline(out ply);
                ply.MergeColinearSegments(0.001, true);

                bool isRctngl = true;
                foreach (var hle in hlLst)
                {
                    // A piece whose centre lies inside a hole is a hole region rather than parking
                    // area, so it is dropped.
                    if (hle.Contains(ply.CenterPoint(), Plane.WorldXY, 0.001) == PointContainment.Inside)
                    {
                        isRctngl = false;
                        break;
                    }
                }

                if (isRctngl)
                {
                    List<Point3d> plyPnts = ply.ToArray().ToList(); // if not closed, it should have five vertices. if it has four, this might be because the polyline did not merge with the next one
                    // Only valid pieces with exactly four corners are kept; an L-shaped piece has
                    // 7 points and is left out.
                    if (ply.IsValid && plyPnts.Count == 5)
                    {
                        rctnglLst.Add(ply);
                    }
                }
            }

            return rctnglLst;
        }

        /// <summary>
        /// Seperate rectangles
        /// </summary>
        /// <param name="rctnglLst"></param>
        /// <param name="drctn"></param>
        /// <returns></returns>
        public static List<Rectangle3d> SeperateRctngls(List<Polyline> rctnglLst , int drctn)
        {
            // Sort the list in opposite directions considering the normal vectors from northern and western edges respectively
            if (drctn == 0)
            {
                // The key is the centre's distance from the world origin times the cosine of its
                // counter-clockwise angle from the world X axis less the grid angle. For grid angle
                // 0 and centre (3, 4), that is 5 * 0.6 = 3.
                rctnglLst = rctnglLst.OrderBy(rctngl => rctngl.CenterPoint().DistanceTo(Point3d.Origin) * Math.Cos(Vector3d.VectorAngle(Plane.WorldXY.XAxis, rctngl.CenterPoint() - Plane.WorldXY.Origin, Plane.WorldXY) - glblGrdAngl * Math.PI / 180)).ToList();
            }
            else
            {
                // The sin variant is the centre's coordinate along the grid Y axis; for grid angle
                // 0 and centre (3, 4) it gives 5 * 0.8 = 4, so rectangles are processed from low
                // to high Y.
                rctnglLst = rctnglLst.OrderBy(rctngl => rctngl.CenterPoint().DistanceTo(Point3d.Origin) * Math.Sin(Vector3d.VectorAngle(Plane.WorldXY.XAxis, rctngl.CenterPoint() - Plane.WorldXY.Origin, Plane.WorldXY) - glblGrdAngl * Math.PI / 180)).ToList();

            }

            // Work is done on a copy so entries can be replaced or removed while the sorted order
            // is kept.
            List<Polyline> rctnglLstCpy = new List<Polyline>(rctnglLst);

            for (int i = 0; i < rctnglLstCpy.Count; i++)
            {
                for (int j = 0; j < rctnglLstCpy.Count; j++)
                {
                    if (i != j)
                    {
                        Polyline rctngl_i = rctnglLstCpy[i];
                        Polyline rctngl_j = rctnglLstCpy[j];

                        CurveIntersections intrscLst = Intersection.CurveCurve(rctngl_i.ToNurbsCurve(), rctngl_j.ToNurbsCurve(), 0.001, 0.001);
                        if (intrscLst.Count > 0)
                        {
                            // A single crossing point is ignored; rectangles that overlap along an
                            // edge or meet at several points are trimmed against each other.
                            if (intrscLst.Count != 1 || intrscLst[0].IsOverlap == true)
                            {
                                Polyline asl = GetAsl(rctngl_i, rctngl_j, drctn);

                                // clean up using Polyline.DeleteShortSegments
                                int deleted_short_segment_count = asl.DeleteShortSegments(0.001);

                                if (asl.IsValid && deleted_short_segment_count == 0)
                                {
                                    rctnglLstCpy[i] = asl;
                                }
                                else
                                {
                                    // Removing entry i and stepping back makes the next rectangle
                                    // take index i on the next outer iteration; the break leaves
                                    // the inner loop because entry i has changed.
                                    rctnglLstCpy.RemoveAt(i--);
                                    break;
                                }

                            }
                        }
                    }

                }

            }
            rctnglLstCpy = rctnglLstCpy.Where(rctngl => rctngl.IsValid).Select(rctngl => rctngl).ToList();

            List<Rectangle3d>rctngl3DLst = new List<Rectangle3d>();
            foreach (Polyline rctngl in rctnglLstCpy)
            {

                List<Point3d> rctnglPnts = rctngl.ToArray().ToList();
                // The closing point is dropped so the average is taken over the four distinct
                // corners only.
                rctnglPnts.RemoveAt(rctnglPnts.Count - 1);
                Point3d rctnglPnt = new Point3d(rctnglPnts.Average(pnt => pnt.X), rctnglPnts.Average(pnt => pnt.Y), rctnglPnts.Average(pnt => pnt.Z));

                Plane rctnglPln = new Plane(rctnglPnt, glblGrdPln.XAxis, glblGrdPln.YAxis);
                // With the plane on the grid axes and two opposite corners (indices 0 and 2), the
                // resulting Rectangle3d has its sides on the grid axes, which GetStrps relies on.
                Rectangle3d rctngl3D = new Rectangle3d(rctnglPln, rctnglPnts[0], rctnglPnts[2]);

                rctngl3DLst.Add(rctngl3D);
            }

            return rctngl3DLst;

        }

        /// <summary>
        /// Get remaining parking area
        /// </summary>
        /// <param name="pllnA"></param>
        /// <param name="pllnB"></param>
        /// <returns></returns>
        public static Polyline GetAsl(Polyline pllnA, Polyline pllnB, int drctn)
        {

            Polyline rsdlPly = new Polyline();

            List<Line> sgmntLstA = pllnA.GetSegments().ToList();   
            List<Line> sgmntLstB = pllnB.GetSegments().ToList();

            // Only four-sided inputs are handled, since the opposite side is found by index
            // arithmetic modulo 4.
            if (sgmntLstA.Count > 4 || sgmntLstB.Count > 4)
            {
                throw new Exception($"Some Island are not rectangle - sgmntLstA has {sgmntLstA.Count} points / sgmntLstB has {sgmntLstB.Count} points");
            }

            bool nt = true;

            for (int i = 0; i < sgmntLstA.Count; i++)
            {
                Line sgmnt_a = sgmntLstA[i];

                // In a closed four-sided polyline the opposite side is two steps along and runs
                // the other way round the loop.
                Line sgmnt_aNN = sgmntLstA[(i + 2) % 4];


                for (int j = 0; j < sgmntLstB.Count; j++)
                {
                    Line sgmnt_b = sgmntLstB[j];

                    CurveIntersections crvIntrscLst = Intersection.CurveCurve(sgmnt_a.ToNurbsCurve(), sgmnt_b.ToNurbsCurve(), 0.001, 0.001);

                    if (crvIntrscLst.Count > 0)
                    {
                        if (crvIntrscLst.Count != 1 || crvIntrscLst[0].IsOverlap == true)
                        {
                            if (crvIntrscLst.Count == 1 && crvIntrscLst[0].IsOverlap == true)
                            {
                                // Edge overlaps shorter than 1 after rounding to two decimals are
                                // skipped: an overlap of 0.996 rounds to 1.00 and is handled,
                                // while 0.994 rounds to 0.99 and is skipped.
                                if (Math.Round(crvIntrscLst[0].OverlapA.Length, 2) < 1)
                                {
                                    continue;
                                }
                            }

                            // The shift axis is grid X for direction 0 and grid Y otherwise,
                            // signed toward A's centre from the side's midpoint and then unitized.
                            Vector3d drctnVctr =  drctn == 0 ? glblGrdPln.XAxis : glblGrdPln.YAxis;
                            double drctnVctrCnt = Vector3d.Multiply(pllnA.CenterPoint() - sgmnt_a.PointAt(0.5), drctnVctr);
                            Vector3d mveVect = drctnVctr * drctnVctrCnt;
                      
                            mveVect.Unitize();

                            // When A's side is no longer than B's, that side moves one grid
                            // dimension inward and the new shape spans from it to the opposite
                            // side, trimming a one-cell band from A along the shared edge.
                            if (sgmnt_a.Length <= sgmnt_b.Length)
                            {
                                Line sgmnt_a_ = sgmnt_a;
                                sgmnt_a_.Transform(Transform.Translation(mveVect * glblGrdDmnsn));


                                // make sure if asl does not overlap with the pervious asl
                                if (Intersection.CurveCurve(sgmnt_a_.ToNurbsCurve(), sgmnt_aNN.ToNurbsCurve(), 0.001, 0.001).Count > 0)
                                {
                                    // The point order (shifted side start and end, then the
                                    // opposite side start and end, back to the first point) forms
                                    // a rectangle because the opposite side runs in reverse around
                                    // the loop.
                                    rsdlPly = new Polyline(new Point3d[] { sgmnt_a_.PointAt(0), sgmnt_a_.PointAt(1), sgmnt_aNN.PointAt(0), sgmnt_aNN.PointAt(1), sgmnt_a_.PointAt(0) });

                                }
                                else
                                {
                                    rsdlPly = new Polyline(new Point3d[] { sgmnt_a_.PointAt(0), sgmnt_a_.PointAt(1), sgmnt_aNN.PointAt(0), sgmnt_aNN.PointAt(1), sgmnt_a_.PointAt(0) });
                                }
                            }
                            else
                            {
                                // When A's side is longer than B's, A is returned unchanged;
                                // presumably B is left to be trimmed when it comes up as i, since
                                // the copy is checked in both pair orders.
                                rsdlPly = pllnA;
                            }

                            // The first qualifying pair of sides decides the result; with no
                            // match, an empty polyline is returned, which fails IsValid, and the
                            // caller removes it.
                            nt = false;
                            break;

                        }

                    }

                }

                if (!nt)
                {
                    break;
                }

            }

            return rsdlPly;

        }

        /// <summary>
        /// Get strips oriented in the direction of south north or west east
        /// </summary>
        /// <param name="rctngl"></param>
        /// <param name="drctn"></param>
        /// <returns></returns>
        public static List<Rectangle3d> GetStrps(Rectangle3d rctngl , int drctn)
        {
            List<Rectangle3d>  strpBsLst= new List<Rectangle3d>();

            double rctnglHght = Math.Round(rctngl.Height, 2);
            double rctnglWdth = Math.Round(rctngl.Width, 2);


            // Strip count along the height is ceil(round(h / g) / 2); for h = 15 and g = 5 that is
            // ceil(1.5) = 2 strips.
            double north = Math.Round(Math.Ceiling( Math.Round(rctnglHght / glblGrdDmnsn , 0) / 2));
            double east = Math.Round(Math.Ceiling(Math.Round(rctnglWdth / glblGrdDmnsn , 0) / 2));

            int numStrp = drctn == 0 ? (int)north : (int)east; // if northern orientation that is from below


            // ensure that rectangles strips will be anchored at the northern edge of the parking island
            double dim1 = drctn == 0 ? rctnglWdth : glblGrdDmnsn;
            double dim2 = drctn == 0 ? glblGrdDmnsn : rctnglHght;

            Vector3d vctStp = drctn == 0 ? rctngl.Plane.YAxis : rctngl.Plane.XAxis;


            for (int k = 0; k < numStrp; k++)
            {
                // Every strip starts at corner 0 of the rectangle and shares its axes, then is
                // shifted along the step axis.
                Plane strpPln = new Plane(rctngl.Corner(0), rctngl.Plane.XAxis, rctngl.Plane.YAxis);
                Rectangle3d strpBs = new Rectangle3d(strpPln, dim1, dim2);

                // Steps of two grid dimensions leave a one-cell gap between strips; with h = 15
                // and g = 5, the strips cover 0 to 5 and 10 to 15, and 5 to 10 stays open.
                strpBs.Transform(Transform.Translation(vctStp * glblGrdDmnsn * 2 * k)); // interval of strip to walkway

                strpBsLst.Add(strpBs);
            }

            return strpBsLst;

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.parking;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // This fixed GUID identifies the component in saved Grasshopper definitions, so
            // changing it breaks links to existing files.
            get { return new Guid("E941E158-DE69-435F-9CAB-915D069FB80A"); }
        }

        /// <summary>
        /// Secondary exposure places the component in the second group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
    }
}
