/*
 * Converts a control mesh into a SubD. Two integer inputs pick the interior crease and convex
 * corner tests, and a boolean chooses whether mesh vertices are interpolated. The integer codes
 * are offered as named values in the interface and mapped to SubDCreationOptions in the two
 * switches. Any code outside the known range falls back to None with a warning instead of stopping
 * the solve.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;

using XformComponents.Properties;

namespace SubDComponents
{
    public class SubDFromMeshComponent : GH_Component
    {
        public SubDFromMeshComponent() : base("Sub-D from Mesh", "SubDMesh", "Create a subdivision surface from a control mesh", "Surface", "SubD") { }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("{855A2C73-31C0-41D2-B061-57D54229D11B}");
        protected override System.Drawing.Bitmap Icon => Resources.SubDFromMesh_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Control Mesh", GH_ParamAccess.item);
            // Both integer inputs default to 1, which the switches below map to None.
            pManager.AddIntegerParameter("Creases", "Cr", "Subdivision crease option", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Corners", "Co", "Subdivision corner option", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Interpolate", "I", "Interpolate mesh vertices", GH_ParamAccess.item, false);

            // Indices 1 and 2 refer to the Creases and Corners inputs only because of the
            // registration order above; reordering the inputs would attach the named values to the
            // wrong parameters.
            var p = pManager[1] as Param_Integer;
            var q = pManager[2] as Param_Integer;

            // These labels and codes must match the cases in the crease switch in SolveInstance.
            p.AddNamedValue("None", 1);
            p.AddNamedValue("At Mesh Creases", 2);
            p.AddNamedValue("At Mesh Edges", 3);

            // The corner input offers only two codes, so 3 is invalid here even though it is valid
            // for creases.
            q.AddNamedValue("None", 1);
            q.AddNamedValue("At Mesh Corners", 2);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subdivision surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Mesh M = null;
            int crease = 0;
            int corner = 0;
            bool interpolate = false;

            if (!access.GetData(0, ref M)) { return; }
            if (!access.GetData(1, ref crease)) { return; }
            if (!access.GetData(2, ref corner)) { return; }
            if (!access.GetData(3, ref interpolate)) { return; }

            var option = new SubDCreationOptions();

            // Code 1 maps to None, 2 to AtMeshCrease and 3 to AtMeshEdge.
            switch(crease)
            {
                case 1: option.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.None; break;
                case 2: option.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.AtMeshCrease; break;
                case 3: option.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.AtMeshEdge; break;
                // For example, 0 or 4 adds a warning and uses None, and the SubD is still created.
                default:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid crease option, revering to 'none'.");
                    option.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.None;
                    break;
            }

            // Code 1 maps to None and 2 to AtMeshCorner; every other value falls to the default
            // case.
            switch(corner)
            {
                case 1: option.ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.None; break;
                case 2: option.ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.AtMeshCorner; break;
                default:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid corner option, revering to 'none'.");
                    option.ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.None;
                    break;
            }

            option.InterpolateMeshVertices = interpolate;
            // The SubD is output as returned, with no check on whether creation succeeded.
            var sub = SubD.CreateFromMesh(M, option);
            access.SetData(0, sub);
        }
    }
}
