/*
 * Turns a Rslt into drawable rectangles: one grid rectangle per cell, plus stall rectangles inside
 * cells that carry a parking type. SolveInstance first reruns the stall-fit and aisle-width checks
 * on the Rslt's design values. It then walks the cells, using GetGrd for each cell rectangle and
 * GetStlls for its stalls. GetStlls builds candidate stalls around the cell plane origin with
 * transforms, and the type string picks which ones are kept, whether rows are shifted in Y, and
 * whether everything turns 90 degrees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using PRKNG_sqr.Properties;

namespace PRKNG_sqr
{
    public class VisualizePrkng : GH_Component
    {
        public VisualizePrkng() : base("Visualize Parking", "Visualize Parking", "Visualizes results", "DA", "PRKNG.sqr")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("_Result", "_Result", "Result", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Grids_", "Grids_", "Grids", GH_ParamAccess.list);
            pManager.AddGenericParameter("Stalls_", "Stalls_", "Stalls", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rslt rslt = new Rslt();

            if (!DA.GetData(0, ref rslt))
                return;

            double grdDmnsn = rslt.Dsgn.GrdDmnsn;
            double stllWdthTpcl = rslt.Dsgn.StllWdthTpcl;
            double stllWdthExpndd = rslt.Dsgn.StllWdthExpndd;
            double stllDpth = rslt.Dsgn.StllDpth;
            double clmnWdth = rslt.Dsgn.ClmnWdth;
            double mnmmAslsWdth = rslt.Dsgn.MnmmAslsWdth;

            Vrbls dsgn = rslt.Dsgn;
            List<Cll> cllLst = rslt.CllLst;
            List<Rectangle3d> grds = new List<Rectangle3d>();
            List<Rectangle3d> stlls = new List<Rectangle3d>();

            // Same quantities as in GetVrbls, written differently: drvw expands to 2*(grid - stall
            // depth), so the defaults again give 8.2 and 6.4.
            double stlls3w = clmnWdth + stllWdthTpcl * 2 + stllWdthExpndd * 1;
            double drvw = (grdDmnsn / 2 - (stllDpth - grdDmnsn / 2)) * 2;

            if (stlls3w > grdDmnsn)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "not enough space for 3 parking stalls between columns");
                return;
            }

            if (drvw < mnmmAslsWdth)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "drive way width is narrower than required");
                return;
            }

            // Grids_ and Stalls_ are not index-aligned, because each typed cell adds one grid but
            // three to six stalls.
            foreach (Cll cll in cllLst)
            {
                if (cll.PrkngTyp != null)
                {
                    grds.Add(GetGrd(cll));
                    stlls.AddRange(GetStlls(cll, dsgn));
                }
            }

            // The other cells whose Fnctn is not "X" are added after them, so each cell appears
            // once in Grids_.
            grds.AddRange(cllLst.Where(c => c.Fnctn != "X" && c.PrkngTyp == null).Select(c => c.Rctngl).ToList());

            DA.SetDataList(0, grds);
            DA.SetDataList(1, stlls);
        }

        public Rectangle3d GetGrd(Cll cll)
        {
            return cll.Rctngl;
        }

        /// <summary>
        /// R1 and R2 start with one corner at the plane origin, spanning stall width along the
        /// plane X axis and stall depth along Y. The transforms below then move copies of them into
        /// place.
        /// </summary>
        public List<Rectangle3d> GetStlls(Cll cll, Vrbls dsgn)
        {
            List<Rectangle3d> stlls = new List<Rectangle3d>();

            Plane pln = cll.Pln;
            string prkngTyp = cll.PrkngTyp;

            double stllWdthTpcl = dsgn.StllWdthTpcl;
            double stllWdthExpndd = dsgn.StllWdthExpndd;
            double stllDpth = dsgn.StllDpth;
            double grdDmnsn = dsgn.GrdDmnsn;
            double clmnDpth = dsgn.ClmnDpth;

            Rectangle3d R1 = new Rectangle3d(pln, stllWdthTpcl, stllDpth);
            Rectangle3d R2 = new Rectangle3d(pln, stllWdthExpndd, stllDpth);
            // Rectangle3d is a value type, so each local is an independent copy that can be
            // transformed on its own.
            Rectangle3d R1_U = R1; Rectangle3d R2_U = R2; Rectangle3d R3_U = R1;
            Rectangle3d R1_D = R1; Rectangle3d R2_D = R2; Rectangle3d R3_D = R1;
            Rectangle3d R1_DL = R1; Rectangle3d R3_DR = R1; Rectangle3d R1_UL = R1;
            Rectangle3d R3_UR = R1;

            // Transform.Rotation(angle, point) turns about the world Z axis through the plane
            // origin.
            Transform Rotate90 = Rhino.Geometry.Transform.Rotation(Math.PI * 0.5, pln.Origin);
            Transform Rotate180 = Rhino.Geometry.Transform.Rotation(Math.PI, pln.Origin);
            Transform Rotate270 = Rhino.Geometry.Transform.Rotation(Math.PI * 1.5, pln.Origin);

            // Stalls are shifted down in Y by the depth beyond half the grid plus the column depth.
            // With the defaults: 5.0 - (8.2 + 0.6)/2 = 0.6.
            Transform TranslateYNeg = Rhino.Geometry.Transform.Translation(pln.YAxis * -(stllDpth - (grdDmnsn + clmnDpth) / 2));
            // These offsets center the three-stall row on the origin. With the defaults, the X
            // shifts are -3.8, -1.3 and +1.3, so the stalls cover -3.8..-1.3, -1.3..1.3 and
            // 1.3..3.8, a row 7.6 wide.
            Transform TranslateXNeg = Rhino.Geometry.Transform.Translation(pln.XAxis * (-stllWdthTpcl - (stllWdthExpndd / 2)));
            Transform TranslateXNeg1 = Rhino.Geometry.Transform.Translation(pln.XAxis * (-stllWdthExpndd / 2));
            Transform TranslateXPos = Rhino.Geometry.Transform.Translation(pln.XAxis * (stllWdthExpndd / 2));

            // The eight one-sided and corner types get the Y shift, while "LR" and any other
            // string keep the rows unshifted. Two translations combine the same way in either
            // order.
            if (prkngTyp == "UL" || prkngTyp == "UR" || prkngTyp == "DL" || prkngTyp == "DR" || prkngTyp == "U" || prkngTyp == "D" || prkngTyp == "L" || prkngTyp == "R")
            {
                TranslateXNeg = Rhino.Geometry.Transform.Multiply(TranslateYNeg, TranslateXNeg);
                TranslateXNeg1 = Rhino.Geometry.Transform.Multiply(TranslateYNeg, TranslateXNeg1);
                TranslateXPos = Rhino.Geometry.Transform.Multiply(TranslateYNeg, TranslateXPos);
            }

            // Multiply(A, B) applies B first. Each corner stall is therefore slid along X, then
            // turned 90 or 270 degrees about the origin, so it lies perpendicular to the rows.
            Transform R1_DLTransform = Rhino.Geometry.Transform.Multiply(Rotate90, TranslateXPos);
            Transform R3_DRTransform = Rhino.Geometry.Transform.Multiply(Rotate270, TranslateXNeg);
            Transform R1_ULTransform = Rhino.Geometry.Transform.Multiply(Rotate90, TranslateXNeg);
            Transform R3_URTransform = Rhino.Geometry.Transform.Multiply(Rotate270, TranslateXPos);

            // For "LR", "L" and "R", every transform gets a further 90 degree turn about the
            // origin.
            if (prkngTyp == "LR" || prkngTyp == "L" || prkngTyp == "R")
            {
                TranslateXNeg = Rhino.Geometry.Transform.Multiply(Rotate90, TranslateXNeg);
                TranslateXNeg1 = Rhino.Geometry.Transform.Multiply(Rotate90, TranslateXNeg1);
                TranslateXPos = Rhino.Geometry.Transform.Multiply(Rotate90, TranslateXPos);
                R1_DLTransform = Rhino.Geometry.Transform.Multiply(Rotate90, R1_DLTransform);
                R3_DRTransform = Rhino.Geometry.Transform.Multiply(Rotate90, R3_DRTransform);
                R1_ULTransform = Rhino.Geometry.Transform.Multiply(Rotate90, R1_ULTransform);
                R3_URTransform = Rhino.Geometry.Transform.Multiply(Rotate90, R3_URTransform);
            }

            R1_D.Transform(TranslateXNeg);
            R2_D.Transform(TranslateXNeg1);
            R3_D.Transform(TranslateXPos);
            // The opposite X offset followed by a 180 degree turn puts this row on the same X
            // spans, mirrored through the origin. With the Y shift and defaults, one row spans Y
            // -0.6..4.4 and the other -4.4..0.6.
            R1_U.Transform(Rhino.Geometry.Transform.Multiply(Rotate180, TranslateXPos));
            R2_U.Transform(Rhino.Geometry.Transform.Multiply(Rotate180, TranslateXNeg1));
            R3_U.Transform(Rhino.Geometry.Transform.Multiply(Rotate180, TranslateXNeg));

            R1_DL.Transform(R1_DLTransform);
            R3_DR.Transform(R3_DRTransform);
            R1_UL.Transform(R1_ULTransform);
            R3_UR.Transform(R3_URTransform);

            // "D", "R", "DL" and "DR" drop this row, and "U", "L", "UR" and "UL" drop the other.
            // "LR" or any other type keeps both rows, giving six stalls.
            if (prkngTyp != "D" && prkngTyp != "R" && prkngTyp != "DL" && prkngTyp != "DR")
            {
                stlls.Add(R1_D);
                stlls.Add(R2_D);
                stlls.Add(R3_D);
            }

            if (prkngTyp != "U" && prkngTyp != "L" && prkngTyp != "UR" && prkngTyp != "UL")
            {
                stlls.Add(R1_U);
                stlls.Add(R2_U);
                stlls.Add(R3_U);
            }

            // Each corner type adds its one perpendicular stall to its single row, giving four
            // stalls.
            if (prkngTyp == "UR")
            {
                stlls.Add(R3_UR);
            }
            if (prkngTyp == "UL")
            {
                stlls.Add(R1_UL);
            }
            if (prkngTyp == "DR")
            {
                stlls.Add(R3_DR);
            }
            if (prkngTyp == "DL")
            {
                stlls.Add(R1_DL);
            }

            return stlls;
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override Bitmap Icon => PRKNG_sqr.Properties.Resources.visualizer;
        public override Guid ComponentGuid => new Guid("85FA2ADE-F215-474A-8BCE-4AA590E2701B");
    }
}
