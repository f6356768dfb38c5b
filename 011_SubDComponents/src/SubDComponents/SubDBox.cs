/*
 * Builds a SubD box. It meshes the input Box with the same density along all three directions and
 * converts that mesh to a SubD using fixed creation options. The Creases toggle is the only input
 * that changes those options: it switches interior crease detection on or off. Density below 1 is
 * raised to 1 with a warning, but unlike the mesh component there is no upper cap. No icon is
 * supplied.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;

using XformComponents.Properties;

namespace SubDComponents
{
    public class SubDBox : GH_Component
    {
        public SubDBox() : base("SubD Box", "SubDBox", "Create a subdivision box", "Surface", "SubD") { }

        public override GH_Exposure Exposure => GH_Exposure.hidden | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{10487E4E-A405-48B5-B188-5A8A6328418B}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBoxParameter("Box", "B", "Box", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Density", "D", "Subdivision density", GH_ParamAccess.item, 2);
            pManager.AddBooleanParameter("Creases", "C", "Sharp box creases", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subdivision surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Box B = default(Box);
            int d = 2;
            bool sharp = false;

            if (!access.GetData(0, ref B)) { return; }
            if (!access.GetData(1, ref d)) { return; }
            if (!access.GetData(2, ref sharp)) { return; }

            // For example, 0 or -5 becomes 1. Large values pass through unchanged.
            if (d < 1)
            {
                d = 1;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Box density must be one or higher.");
            }

            // Vertex interpolation and convex corner tagging are both off for every box; only the
            // crease test depends on input.
            var options = new SubDCreationOptions();
            options.InterpolateMeshVertices = false;
            options.ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.None;
            options.InteriorCreaseTest = sharp ? SubDCreationOptions.InteriorCreaseOption.AtMeshCrease : SubDCreationOptions.InteriorCreaseOption.None;
            // With d = 2, each side of the box is split into 2 by 2 faces, giving 24 faces on the
            // control mesh.
            var surface = SubD.CreateFromMesh(Mesh.CreateFromBox(B, d, d, d), options);

            access.SetData(0, surface);
        }
    }
}
