using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using PRKNG_sqr;
using Rhino.Geometry;
using Xunit;

// ComputePrkng keeps its grid in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRKNG_sqr.Tests
{
    /// <summary>
    /// Does the host's part for the tests: puts values on a component's inputs and solves it.
    /// </summary>
    public static class Hst
    {
        public static Curve Crv(params double[] xy) => new Polyline(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0))).ToNurbsCurve();

        /// <summary>
        /// A list goes onto its input whole, a null stays off.
        /// </summary>
        public static GH_Component Run(GH_Component cmpnnt, params object[] inpts)
        {
            for (int i = 0; i < inpts.Length; i++)
            {
                if (inpts[i] is IEnumerable lst)
                    cmpnnt.Inputs[i].Data.AddRange(lst.Cast<object>());
                else if (inpts[i] != null)
                    cmpnnt.Inputs[i].Data.Add(inpts[i]);
            }
            cmpnnt.Solve();
            return cmpnnt;
        }

        public static object Out(GH_Component cmpnnt) => cmpnnt.Outputs[0].Data.SingleOrDefault();

        /// <summary>
        /// Get Site and Get Variables feed Compute Parking, as a user wires them.
        /// </summary>
        public static Rslt Cmpt(Curve bndr, Curve[] bldngs, Curve[] asls, double grdAngl = 0, double grdDmnsn = 8.2)
        {
            object st = Out(Run(new GetSt(), bndr, bldngs, asls));
            object vrbls = Out(Run(new GetVrbls(), grdAngl, grdDmnsn));
            return (Rslt)Out(Run(new ComputePrkng(), st, vrbls));
        }

        public static Cll At(List<Cll> clls, int u, int v) => clls.Single(c => c.U == u && c.V == v);
    }
}
