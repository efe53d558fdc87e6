/*
 * Gives Grasshopper the plugin's assembly name and fixed Id, with no icon and empty description
 * and author fields. Also defines Rslt, which bundles a site, design variables, islands and cells
 * into the single item that VisualizePrkng reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using PRKNG_sqr.Properties;
using Rhino;

namespace PRKNG_sqr
{
    public class PRKNG_sqrInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "PRKNG_sqr";
            }
        }
        public override Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override string Description
        {
            get
            {
                return "";
            }
        }
        public override Guid Id
        {
            get
            {
                return new Guid("062152D3-8ED1-467E-AB8E-64CA1B84D64A");
            }
        }

        public override string AuthorName
        {
            get
            {
                return "";
            }
        }
        public override string AuthorContact
        {
            get
            {
                return "";
            }
        }
    }

    /// <summary>
    /// VisualizePrkng reads Dsgn and CllLst from this object. Its default instance there is
    /// replaced by GetData before use.
    /// </summary>
    public class Rslt
    {
        public St St { get; set; }
        public Vrbls Dsgn { get; set; }
        public List<Islnd> IslndLst { get; set; }
        public List<Cll> CllLst { get; set; }

        public Rslt() { }

        public Rslt(St st, Vrbls dsgn, List<Islnd> islndLst, List<Cll> cllLst)
        {
            St = st;
            Dsgn = dsgn;
            IslndLst = islndLst;
            CllLst = cllLst;
        }
    }
}
