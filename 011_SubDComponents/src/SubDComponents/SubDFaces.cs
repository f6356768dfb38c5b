/*
 * Reads one SubD and outputs four parallel lists with one entry per face. Each face yields its
 * limit surface centre point, its edge count, and two comma-separated text lists of the ids of its
 * edges and vertices. The two static helpers build those text lists by indexed access on the face.
 * The same index refers to the same face in every list. The component has no icon and is hidden
 * from the toolbar.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Collections;
using Rhino.Geometry;

namespace SubDComponents
{
    public class SubDFaces : GH_Component
    {
        public SubDFaces() : base("Sub-D Faces", "SubDFaces", "Extract all face data from a Sub-D surface.", "Surface", "SubD") { }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{83C81431-17BC-4BFF-BB85-BE0A846BD044}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSubDParameter("SubD", "S", "Subdivision surface", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Face centre point", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "C", "Number of edges (and vertices) which surround this face.", GH_ParamAccess.list);
            pManager.AddTextParameter("Edges", "E", "Edge identifiers", GH_ParamAccess.list);
            pManager.AddTextParameter("Vertices", "V", "Vertex identifiers", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            SubD S = null;

            if (!access.GetData(0, ref S)) { return; }

            // The arrays are sized from Faces.Count, and the foreach fills slot i for each face in
            // enumeration order.
            var N = S.Faces.Count;
            var Centre = new GH_Point[N];
            var Count = new GH_Integer[N];
            var Edges = new GH_String[N];
            var Vertices = new GH_String[N];

            int i=0;

            foreach(var face in S.Faces)
            {
                Centre[i] = new GH_Point(face.LimitSurfaceCenterPoint);
                // Only the edge count is output; the Count output's description treats it as the
                // vertex count as well.
                Count[i] = new GH_Integer(face.EdgeCount);
                Edges[i] = new GH_String(EdgeIdList(face));
                Vertices[i] = new GH_String(VertexIdList(face));
                i++;
            }

            access.SetDataList(0, Centre);
            access.SetDataList(1, Count);
            access.SetDataList(2, Edges);
            access.SetDataList(3, Vertices);
        }

        /// <summary>
        /// Walks EdgeAt from 0 to EdgeCount - 1 and joins the ids with ", ". For example, a quad
        /// face with edges 3, 7, 8 and 12 gives "3, 7, 8, 12", and a face with no edges gives an
        /// empty string.
        /// </summary>
        static string EdgeIdList(SubDFace face)
        {
            var N = face.EdgeCount;
            var Info = new string[N];

            for (var i = 0; i < N; i++)
            {
                Info[i] = face.EdgeAt(i).Id.ToString();
            }

            return String.Join(", ", Info);
        }
        /// <summary>
        /// Works like EdgeIdList but uses VertexCount and VertexAt, so the vertex ids are listed in
        /// the face's own vertex order.
        /// </summary>
        static string VertexIdList(SubDFace face)
        {
            var N = face.VertexCount;
            var Info = new string[N];

            for (var i = 0; i < N; i++)
            {
                Info[i] = face.VertexAt(i).Id.ToString();
            }

            return String.Join(", ", Info);
        }
    }
}
