/*
 * Checks Get Variables. Solved with no inputs, it outputs a Vrbls holding the default dimensions.
 * Its fit checks between grid, stall and aisle sizes either pass and give an output, or give no
 * output and exactly one message.
 */
using System.Linq;
using Grasshopper.Kernel;
using Xunit;
using static PRKNG_sqr.Tests.Hst;

namespace PRKNG_sqr.Tests
{
    public class GetVrblsTests
    {
        [Fact]
        public void UnconnectedInputsTakeTheDefaults()
        {
            Vrbls v = (Vrbls)Out(Run(new GetVrbls()));
            Assert.Equal(new[] { 0, 8.2, 2.5, 2.6, 5.0, 0.6, 0.6, 6.0 },
                new[] { v.GrdAngl, v.GrdDmnsn, v.StllWdthTpcl, v.StllWdthExpndd, v.StllDpth, v.ClmnWdth, v.ClmnDpth, v.MnmmAslsWdth });
        }

        [Theory]
        // 2 * 2.5 + 2.7 + 0.6 = 8.3 is wider than the grid of 8.2
        [InlineData(null, 2.7, null, "Cannot fit 3 parking stalls in the grid")]
        // 2 * 8.2 - 2 * 5.3 = 5.8 is below the minimum of 6.0
        [InlineData(null, null, 5.3, "Aisls is narrower than required")]
        // a wider grid fits the stalls, and its aisle of 2 * 9 - 2 * 5 = 8 passes
        [InlineData(9.0, 2.7, null, null)]
        public void FitChecksStopIt(object grdDmnsn, object stllWdthExpndd, object stllDpth, string msg)
        {
            // By position the inputs are grid angle, grid dimension, typical stall width, expanded
            // stall width and stall depth; a null keeps that input's default.
            GH_Component vrbls = Run(new GetVrbls(), null, grdDmnsn, null, stllWdthExpndd, stllDpth);
            Assert.Equal(msg == null, Out(vrbls) != null);
            Assert.Equal(msg == null ? new string[0] : new[] { msg }, vrbls.Messages.Select(m => m.Value));
        }
    }
}
