/*
 * Reads a SubD and an integer density, and clamps the density into the range 0 to Limit, adding a
 * warning for each correction. It then passes the SubD and the density to Mesh.CreateFromSubD and
 * outputs the resulting mesh. The density input defaults to 2.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;

using XformComponents.Properties;

namespace SubDComponents
{
    public class MeshFromSubDComponent : GH_Component
    {
        /// <summary>
        /// The highest density passed on to Mesh.CreateFromSubD; larger inputs are lowered to this
        /// value.
        /// </summary>
        const int Limit = 6;

        public MeshFromSubDComponent() : base("Mesh from Sub-D", "MeshSubD", "Get the approximation mesh of a Sub-D surface.", "Surface", "SubD") { }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("{C0B3C6E9-D05D-4C51-A0DF-1CE2678C7A33}");
        protected override System.Drawing.Bitmap Icon => Resources.MeshFromSubD_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subdivision surface", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Density", "D", "Subdivision density", GH_ParamAccess.item, 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh approximation", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            SubD S = null;
            int d = 0;

            // If either input is missing, the solve ends early and nothing is output.
            if (!access.GetData(0, ref S)) { return; }
            if (!access.GetData(1, ref d)) { return; }

            // Clamping only adds a warning, so the solve goes on. For example, -1 becomes 0 and 9
            // becomes 6.
            if (d < 0)
            {
                d = 0;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Limit mesh density must be bigger than or equal to zero.");
            }

            if (d > Limit)
            {
                d = Limit;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Limit mesh density is capped at a density of {Limit}.");
            }

            var mod = Mesh.CreateFromSubD(S, d);
            // The mesh is output as returned, with no check on whether creation succeeded.
            access.SetData(0, mod);
        }
    }
}
