// Stand-in for Grasshopper, the host that loads and runs the plug-in and cannot run here: just
// enough of Grasshopper.Kernel for a component to be created, given inputs, solved and read.
// Written from the plug-in's calls (see shared/standins.md), not from Grasshopper's own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess { item, list }

    public enum GH_RuntimeMessageLevel { Remark, Warning, Error }

    public enum GH_Exposure { primary, secondary, tertiary }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    /// <summary>
    /// One input or output of a component. Data holds the values the host put on an input, or
    /// the values a solve set on an output.
    /// </summary>
    public class GH_Param
    {
        public string Name { get; set; }
        public bool Optional { get; set; }
        public bool HasDflt { get; set; }
        public object Dflt { get; set; }
        public List<object> Data { get; } = new List<object>();
    }

    public abstract class GH_Component
    {
        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }

        public List<GH_Param> Inputs { get; } = new List<GH_Param>();
        public List<GH_Param> Outputs { get; } = new List<GH_Param>();
        public List<KeyValuePair<GH_RuntimeMessageLevel, string>> Messages { get; } = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        /// <summary>
        /// The params are registered once, when the component is created, as the host does.
        /// </summary>
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;

            RegisterInputParams(new GH_InputParamManager(Inputs));
            RegisterOutputParams(new GH_OutputParamManager(Outputs));
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;

        /// <summary>
        /// The icon the host shows on the canvas.
        /// </summary>
        public Bitmap ShwnIcon => Icon;

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            Messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        /// <summary>
        /// Clears the old outputs and messages, then solves once over the inputs' values.
        /// </summary>
        public void Solve()
        {
            foreach (GH_Param prm in Outputs)
                prm.Data.Clear();
            Messages.Clear();
            // Solves once over the whole inputs, where Grasshopper calls SolveInstance once per
            // item of item-access inputs; here an item input only ever yields its first value.
            SolveInstance(new GH_DataAccess(this));
        }

        public class GH_InputParamManager
        {
            private readonly List<GH_Param> prms;

            internal GH_InputParamManager(List<GH_Param> prms) { this.prms = prms; }

            public GH_Param this[int index] => prms[index];

            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access, false, null);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double dflt) => Add(name, nickname, description, access, true, dflt);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, nickname, description, access, false, null);

            private int Add(string name, string nickname, string description, GH_ParamAccess access, bool hasDflt, object dflt)
            {
                // Access, nickname and description are dropped, so item and list inputs are stored
                // alike here, unlike Grasshopper.
                prms.Add(new GH_Param { Name = name, HasDflt = hasDflt, Dflt = dflt });
                return prms.Count - 1;
            }
        }

        public class GH_OutputParamManager
        {
            private readonly List<GH_Param> prms;

            internal GH_OutputParamManager(List<GH_Param> prms) { this.prms = prms; }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                prms.Add(new GH_Param { Name = name });
                return prms.Count - 1;
            }
        }

        private class GH_DataAccess : IGH_DataAccess
        {
            private readonly GH_Component cmpnnt;

            public GH_DataAccess(GH_Component cmpnnt) { this.cmpnnt = cmpnnt; }

            public bool GetData<T>(int index, ref T destination)
            {
                GH_Param prm = cmpnnt.Inputs[index];
                object vl = prm.Data.Count > 0 ? prm.Data[0] : prm.HasDflt ? prm.Dflt : null;
                // A value that is not already a T gives false here, where Grasshopper first tries
                // to convert it, an integer into a double for instance.
                if (!(vl is T))
                    return false;
                destination = (T)vl;
                return true;
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                List<object> dt = cmpnnt.Inputs[index].Data;
                // A value of another type throws InvalidCastException here, and a number input's
                // default is never used for a list; Grasshopper converts values and falls back on
                // the default.
                list.AddRange(dt.Select(vl => (T)vl));
                return dt.Count > 0;
            }

            public bool SetData(int index, object data)
            {
                cmpnnt.Outputs[index].Data.Add(data);
                return true;
            }

            public bool SetDataList(int index, IEnumerable data)
            {
                cmpnnt.Outputs[index].Data.AddRange(data.Cast<object>());
                return true;
            }
        }
    }
}
