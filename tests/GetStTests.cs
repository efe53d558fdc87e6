/*
 * Checks the Get Site component by feeding it curves through Hst.Run and reading its single
 * output. A valid boundary comes back as an St that holds the very curves it was given, and
 * leaving the building and aisle inputs off gives empty lists. Each faulty input instead leaves
 * the output empty and raises exactly one error message.
 */
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static PRKNG_sqr.Tests.Hst;

namespace PRKNG_sqr.Tests
{
    public class GetStTests
    {
        private static readonly Curve Bndr = Crv(0, 0, 60, 0, 60, 45, 0, 45, 0, 0);
        private static readonly Curve Bldng = Crv(20, 15, 32, 15, 32, 27, 20, 27, 20, 15);
        private static readonly Curve Asl = Crv(0, 10.2, 60, 10.2);

        [Fact]
        public void HoldsTheSiteItWasGiven()
        {
            St st = (St)Out(Run(new GetSt(), Bndr, new[] { Bldng }, new[] { Asl }));
            Assert.Same(Bndr, st.Bndr);
            Assert.Equal(new[] { Bldng }, st.Bldngs);
            Assert.Equal(new[] { Asl }, st.Asls);

            // Only the boundary is wired here, because Run leaves a null input off.
            St bare = (St)Out(Run(new GetSt(), Bndr));
            Assert.Empty(bare.Bldngs);
            Assert.Empty(bare.Asls);
        }

        [Fact]
        public void ChecksStopItWithTheirMessage()
        {
            Curve opn = Crv(0, 0, 60, 0, 60, 45);
            // Each case holds the boundary, buildings, aisles and the one error expected; a null
            // entry in a list and an open curve give different messages.
            var cases = new (object, object, object, string)[]
            {
                (opn, null, null, "Site boundary must be closed"),
                (Bndr, new Curve[] { Bldng, null }, null, "Buildings contain invalid polylines"),
                (Bndr, new[] { Bldng, opn }, null, "All buildings must be closed"),
                (Bndr, null, new Curve[] { null }, "Aisles contain invalid polylines"),
            };
            foreach ((object bndr, object bldngs, object asls, string msg) in cases)
            {
                GH_Component st = Run(new GetSt(), bndr, bldngs, asls);
                Assert.Null(Out(st));
                Assert.Equal(new[] { msg }, st.Messages.Where(m => m.Key == GH_RuntimeMessageLevel.Error).Select(m => m.Value));
            }

            // With no boundary the component gives no output and no message at all.
            GH_Component none = Run(new GetSt(), null, new[] { Bldng });
            Assert.Null(Out(none));
            Assert.Empty(none.Messages);
        }
    }
}
