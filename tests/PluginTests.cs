/*
 * Checks that the plugin info and the four components report the name, id, category, subcategory,
 * exposure and icon size that Grasshopper reads when it loads the plugin.
 */
using System;
using Grasshopper.Kernel;
using Xunit;

namespace PRKNG_sqr.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LoadsAsGrasshopperDoes()
        {
            PRKNG_sqrInfo info = new PRKNG_sqrInfo();
            Assert.Equal("PRKNG_sqr", info.Name);
            Assert.Equal(new Guid("062152D3-8ED1-467E-AB8E-64CA1B84D64A"), info.Id);

            // Each tuple pairs a component with its expected display name and the toolbar exposure
            // it is listed under.
            var cmpnnts = new (GH_Component, string, GH_Exposure)[]
            {
                (new GetSt(), "Get Site", GH_Exposure.primary),
                (new GetVrbls(), "Get Variables", GH_Exposure.primary),
                (new ComputePrkng(), "Compute Parking", GH_Exposure.secondary),
                (new VisualizePrkng(), "Visualize Parking", GH_Exposure.tertiary),
            };
            foreach ((GH_Component c, string nm, GH_Exposure xpsr) in cmpnnts)
            {
                Assert.Equal(nm, c.Name);
                Assert.Equal("DA", c.Category);
                Assert.Equal("PRKNG.sqr", c.SubCategory);
                Assert.Equal(xpsr, c.Exposure);
                // Every component's shown icon must be exactly 24 by 24 pixels.
                Assert.Equal(24, c.ShwnIcon.Width);
                Assert.Equal(24, c.ShwnIcon.Height);
            }
        }
    }
}
