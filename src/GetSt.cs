/*
 * Collects a closed site boundary, plus optional building outlines and aisle curves, from
 * Grasshopper inputs, checks them, and emits them together as one St object on a single output.
 * SolveInstance reads the three inputs and stops at the first failed check with an error message.
 * Only after every check passes does it build the St. As a result, no St is produced with an open
 * boundary, or with a null or open curve in its building list. St itself is a plain holder with no
 * logic.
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
    public class GetSt : GH_Component
    {
        public GetSt() : base("Get Site", "Get Site", "Get site informations from user inputs", "DA", "PRKNG.sqr")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("_Boundary", "_Boundary", "Provide a parking lot boundary as a closed curve", GH_ParamAccess.item);
            pManager.AddCurveParameter("Buildings", "Buildings", "Provide boundaries of building cores as closed curves", GH_ParamAccess.list);
            pManager.AddCurveParameter("Aisles", "Aisles", "Provide vehicular circulation paths as open curves", GH_ParamAccess.list);

            // Inputs 1 and 2 may be left unconnected. GetDataList then leaves their lists empty,
            // and an St with empty building and aisle lists is still produced.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Site_", "Site_", "Site", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve bndr = null;
            List<Curve> bldngsLst = new List<Curve>();
            List<Curve> aslsLst = new List<Curve>();

            // A missing boundary ends the solve with no output set.
            if (!DA.GetData(0, ref bndr))
                return;
            DA.GetDataList(1, bldngsLst);
            DA.GetDataList(2, aslsLst);

            if (bndr != null && !bndr.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Site boundary must be closed");
                return;
            }

            // The null check has to run before the closure check below. That check reads IsClosed
            // on each curve and would throw on a null entry.
            if (bldngsLst.Count > 0)
            {
                if (bldngsLst.Where(b => b == null).Select(b => b).ToList().Count > 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Buildings contain invalid polylines");
                    return;
                }
            }
            
            if (bldngsLst.Count > 0)
            {
                if (bldngsLst.Where(b => !b.IsClosed).Select(b => b).ToList().Count > 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "All buildings must be closed");
                    return;
                }
            }
            
            // Aisles are checked only for null entries, not for closure.
            if (aslsLst.Count > 0)
            {
                if (aslsLst.Where(a => a == null).Select(a => a).ToList().Count > 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Aisles contain invalid polylines");
                    return;
                }
            }

            St st = new St(bndr, bldngsLst, aslsLst);
            DA.SetData(0, st);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override Bitmap Icon => PRKNG_sqr.Properties.Resources.site;
        public override Guid ComponentGuid => new Guid("2F1BA7E7-5D3F-4995-8525-E36529FAC4BA");
    }

    /// <summary>
    /// Keeps the lists it receives by reference, so later changes to those List objects show
    /// through Bldngs and Asls.
    /// </summary>
    public class St
    {
        public Curve Bndr { get; set; }
        public List<Curve> Bldngs { get; set; }
        public List<Curve> Asls { get; set; }

        public St() { }

        public St(Curve bndr, List<Curve> bldngs, List<Curve> asls)
        {
            Bndr = bndr;
            Bldngs = bldngs;
            Asls = asls;
        }
    }
}
