// The host's part, standing in for Grasshopper: loads the plug-in as the host does, then solves its
// four components on a site file in the order a user wires them on the canvas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Needs the site file's path as args[0]; PRKNG_sqr.dll is looked for beside this program,
        /// not in the working directory.
        /// </summary>
        public static void Main(string[] args)
        {
            // 1. load the plug-in: its assembly info and every component in it
            Assembly asm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PRKNG_sqr.dll"));
            // The first type deriving from GH_AssemblyInfo is taken; First throws if the plug-in
            // has none.
            GH_AssemblyInfo info = (GH_AssemblyInfo)Activator.CreateInstance(asm.GetTypes().First(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Console.WriteLine($"{info.Name} {info.Id}");

            // Each concrete component is built through its parameterless constructor, which also
            // registers its inputs and outputs, so the lists below are ready to fill.
            List<GH_Component> cmpnnts = asm.GetTypes().Where(t => typeof(GH_Component).IsAssignableFrom(t) && !t.IsAbstract).Select(t => (GH_Component)Activator.CreateInstance(t)).ToList();
            foreach (GH_Component c in cmpnnts)
                Console.WriteLine($"{c.Name} | {c.Category} | {c.SubCategory} | {c.Exposure} | {c.ComponentGuid} | icon {c.ShwnIcon?.Width}x{c.ShwnIcon?.Height}");

            GH_Component st = cmpnnts.First(c => c.Name == "Get Site");
            GH_Component vrbls = cmpnnts.First(c => c.Name == "Get Variables");
            GH_Component cmpt = cmpnnts.First(c => c.Name == "Compute Parking");
            GH_Component vslz = cmpnnts.First(c => c.Name == "Visualize Parking");

            // 2. the site file: curves onto Get Site, numbers onto Get Variables by input name
            string[] crvNms = { "boundary", "building", "aisle" };
            // Each line is split on whitespace, and lines of fewer than two words are skipped; the
            // first word names the target, so "boundary 0,0 40,0 40,30 0,0" makes one closed
            // polyline.
            foreach (string[] wrds in File.ReadAllLines(args[0]).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 1))
            {
                int crvIndx = Array.IndexOf(crvNms, wrds[0]);
                // A name's place in crvNms is the Get Site input it fills (boundary 0, building 1,
                // aisle 2); a repeated name adds another curve to the same input.
                if (crvIndx >= 0)
                    st.Inputs[crvIndx].Data.Add(new Polyline(wrds.Skip(1).Select(w => w.Split(',').Select(double.Parse).ToArray()).Select(xy => new Point3d(xy[0], xy[1], 0))).ToNurbsCurve());
                else if (vrbls.Inputs.Any(p => p.Name == wrds[0]))
                    vrbls.Inputs.First(p => p.Name == wrds[0]).Data.Add(double.Parse(wrds[1]));
            }

            // Each component must be solved before its outputs are copied onward, because Solve
            // clears its outputs first; the copies pass the same values to the next inputs.
            Run(st);
            Run(vrbls);
            cmpt.Inputs[0].Data.AddRange(st.Outputs[0].Data);
            cmpt.Inputs[1].Data.AddRange(vrbls.Outputs[0].Data);
            Run(cmpt);
            vslz.Inputs[0].Data.AddRange(cmpt.Outputs[0].Data);
            Run(vslz);

            foreach (GH_Param prm in vslz.Outputs)
            {
                Console.WriteLine($"{prm.Name}: {prm.Data.Count}");
                // Cast throws if an output holds anything but rectangles.
                foreach (Rectangle3d r in prm.Data.Cast<Rectangle3d>())
                    Console.WriteLine(string.Join(" ", Enumerable.Range(0, 4).Select(i => r.Corner(i)).Select(p => $"{p.X:0.###},{p.Y:0.###}")));
            }
        }

        private static void Run(GH_Component c)
        {
            c.Solve();
            foreach (KeyValuePair<GH_RuntimeMessageLevel, string> m in c.Messages)
                Console.WriteLine($"{c.Name}: {m.Key}: {m.Value}");
        }
    }
}
