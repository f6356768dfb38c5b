/*
 * Reads one SubD and outputs two parallel lists, the control net point and the id text of each
 * vertex. It walks the vertices as a linked list, starting at Vertices.First and following Next
 * until null. Position i in both lists refers to the same vertex. The component has no icon and is
 * hidden from the toolbar.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace SubDComponents
{
    public class SubDVertices : GH_Component
    {
        public SubDVertices() : base("Sub-D Vertices", "SubDVerts", "Extract all vertex data from a Sub-D surface.", "Surface", "SubD") { }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{CD9EFA8F-0084-4D52-AB13-AD88FF22DC46}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subdivision surface", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Vertex location on control net.", GH_ParamAccess.list);
            pManager.AddTextParameter("Id", "I", "Edge identifier", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            SubD S = null;

            if (!access.GetData(0, ref S)) { return; }

            // The arrays are sized from Vertices.Count, while the loop below is bounded by the
            // linked list itself.
            var N = S.Vertices.Count;
            var Point = new GH_Point[N];
            var Id = new GH_String[N];

            int i = 0;
            var vertex = S.Vertices.First;

            // The walk ends when Next returns null, and i advances with each vertex so that both
            // arrays stay aligned.
            while (vertex != null)
            {
                Point[i] = new GH_Point(vertex.ControlNetPoint);
                Id[i] = new GH_String(vertex.Id.ToString());

                vertex = vertex.Next;
                i++;
            }

            access.SetDataList(0, Point);
            access.SetDataList(1, Id);
        }
    }
}
