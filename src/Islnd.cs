/*
 * Holds one island as an outline polyline with hole polylines, plus rectangle and strip lists. The
 * two-argument constructor starts both lists empty, while the parameterless one leaves them null.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace PRKNG_sqr
{
    public class Islnd
    {
        public Polyline Otln { get; set; }
        public List<Polyline> HlLst { get; set; }

        public List<Rectangle3d> RctnglLst { get; set; }
        public List<Rectangle3d> StrpLst { get; set; }

        public Islnd () { }

        public Islnd (Polyline otln, List<Polyline> hlLst)
        {
            Otln = otln;
            HlLst = hlLst;

            RctnglLst = new List<Rectangle3d>();
            StrpLst = new List<Rectangle3d>();
        }
    }
}
