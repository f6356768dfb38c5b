/*
 * Wraps a Rhino mesh's vertex list behind IVertices; Add appends a vertex and returns its new
 * index, which AddQuadGrid uses to build faces.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
    class MeshVertexList : IVertices
    {
        public Mesh Mesh { get; set; }

        public int Count
        {
            get
            {
                return this.Mesh.Vertices.Count;
            }
        }

        public MeshVertexList(Mesh mesh)
        {
            this.Mesh = mesh;
        }
       
        public Point3d Point(int index)
        {
            return Utilities.VertexPoint(Mesh, index);
        }

        public int Add(Point3d point)
        {
            return Mesh.Vertices.Add(point);
        }
    }
}
