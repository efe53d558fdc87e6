/*
 * Reads eight numeric parking design inputs, each with a default, and validates them before
 * passing them on as one Vrbls object. The first check is that one grid bay can hold three stalls
 * plus a column. The second is that the aisle left between two stall rows meets the minimum width.
 * If any input fails to read, or either check fails, the solve ends with no output. Vrbls is a
 * plain holder of the eight values, and VisualizePrkng repeats the same two checks on the values
 * it receives.
 */
using System;
using Grasshopper.Kernel;
using PRKNG_sqr.Properties;

namespace PRKNG_sqr
{
    public class GetVrbls : GH_Component
    {
        public GetVrbls() : base("Get Variables", "Get Variables", "Get design variables from user inputs", "DA", "PRKNG.sqr")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("GridAngle", "GridAngle", "Grid angle (default 0.0)", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("GridDimension", "GridDimension", "Grid dimension (default 8.4m)", GH_ParamAccess.item, 8.2);
            pManager.AddNumberParameter("StallWidthTypical", "StallWidthTypical", "Typical stall width (default 2.5m)", GH_ParamAccess.item, 2.5);
            pManager.AddNumberParameter("StallWidthCenter", "StallWidthCenter", "Center stall width (default 2.6m)", GH_ParamAccess.item, 2.6);
            pManager.AddNumberParameter("StallDepth", "StallDepth", "Stall depth (default 5.0m", GH_ParamAccess.item, 5.0);
            pManager.AddNumberParameter("ColumnWidth", "ColumnWidth", "Column width (default 0.6m)", GH_ParamAccess.item, 0.6);
            pManager.AddNumberParameter("ColumnDepth", "ColumnDepth", "Column depth (default 0.6m)", GH_ParamAccess.item, 0.6);
            pManager.AddNumberParameter("MinAisleWidth", "MinAisleWidth", "Minimum aisle width (default 6.0m)", GH_ParamAccess.item, 6.0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Variables_", "Variables_", "Variables", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double grdAngl = 0.0;
            double grdDmnsn = 0.0;
            double stllWdthTpcl = 0.0;
            double stllWdthExpndd = 0.0;
            double stllDpth = 0.0;
            double clmnWdth = 0.0;
            double clmnDpth = 0.0;
            double mnmmAslsWdth = 0.0;

            // Indices 0 to 7 must match the order of the AddNumberParameter calls above.
            if (!DA.GetData(0, ref grdAngl))
                return;
            if (!DA.GetData(1, ref grdDmnsn))
                return;
            if (!DA.GetData(2, ref stllWdthTpcl))
                return;
            if (!DA.GetData(3, ref stllWdthExpndd))
                return;
            if (!DA.GetData(4, ref stllDpth))
                return;
            if (!DA.GetData(5, ref clmnWdth))
                return;
            if (!DA.GetData(6, ref clmnDpth))
                return;
            if (!DA.GetData(7, ref mnmmAslsWdth))
                return;

            // This is the width taken by two typical stalls, one center stall and a column. With
            // the defaults, 2.5*2 + 2.6 + 0.6 = 8.2. That equals the 8.2 grid value, so the check
            // below passes with no slack.
            double stlls3w = stllWdthTpcl * 2 + stllWdthExpndd * 1 + clmnWdth;
            // Simplifies to 2*(grid - stall depth), the gap left when stall rows reach past half
            // the grid from both sides. The defaults give 2*(8.2 - 5.0) = 6.4, above the 6.0
            // minimum. With the other defaults, any stall depth above 5.2 fails.
            double drvw = grdDmnsn - ((stllDpth - grdDmnsn / 2) * 2);

            if (stlls3w > grdDmnsn)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot fit 3 parking stalls in the grid");
                return;
            }

            if (drvw < mnmmAslsWdth)
            { 
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Aisls is narrower than required");
                return;
            }

            Vrbls dsgn = new Vrbls(grdAngl, grdDmnsn, stllWdthTpcl, stllWdthExpndd, stllDpth, clmnWdth, clmnDpth, mnmmAslsWdth);
            DA.SetData(0, dsgn);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon => PRKNG_sqr.Properties.Resources.variables;
        public override Guid ComponentGuid => new Guid("104a7df6-3b84-44f9-a579-d89d9a885d91");
    }

    /// <summary>
    /// Constructor parameters follow the input indices, from angle first to minimum aisle width
    /// last. The parameterless constructor leaves every value at zero.
    /// </summary>
    public class Vrbls
    {
        public double GrdAngl { get; set; }
        public double GrdDmnsn { get; set; }
        public double StllWdthTpcl { get; set; }
        public double StllWdthExpndd { get; set; }
        public double StllDpth { get; set; }
        public double ClmnWdth { get; set; }
        public double ClmnDpth { get; set; }
        public double MnmmAslsWdth { get; set; }

        public Vrbls() { }

        public Vrbls(double grdAngl, double grdDmnsn, double stllWdthTpcl, double stllWdthExpndd, double stllDpth, double clmnWdth, double clmnDpth, double mnmmAslsWdth)
        {
            GrdAngl = grdAngl;
            GrdDmnsn = grdDmnsn;
            StllWdthTpcl = stllWdthTpcl;
            StllWdthExpndd = stllWdthExpndd;
            StllDpth = stllDpth;
            ClmnWdth = clmnWdth;
            ClmnDpth = clmnDpth;
            MnmmAslsWdth = mnmmAslsWdth;
        }
    }
}
