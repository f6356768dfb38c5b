/*
 * Takes a single SubD and outputs its control net as a mesh by calling
 * Mesh.CreateFromSubDControlNet. When the SubD input is missing, the solve stops without setting
 * the output. The component adds no option inputs and does no validation or clamping of its own.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino.Geometry;

using XformComponents.Properties;

namespace SubDComponents
{
    public class SubDControlPolygonComponent : GH_Component
    {
        public SubDControlPolygonComponent() : base("Sub-D Control Polygon", "SubDPoly", "Extract the control polygon from a Sub-D surface.", "Surface", "SubD") { }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{C1A57C2A-11C5-4F77-851E-0A7DFFEF848E}");
        protected override System.Drawing.Bitmap Icon => Resources.SubDControlPolygon_24x24;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subdivision surface", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Control mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            SubD S = null;

            if (!access.GetData(0, ref S)) { return; }

            // The result is output as returned, with no check for a failed conversion.
            var M = Mesh.CreateFromSubDControlNet(S);
            access.SetData(0, M);
        }
    }
}
