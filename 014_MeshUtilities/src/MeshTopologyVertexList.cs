/*
 * Exposes a Rhino mesh's topology vertices through ITopologyVertices, forwarding lookups to
 * Mesh.TopologyVertices and getting points through Utilities. One topology vertex can stand for
 * several mesh vertices at the same location, and SetLocation has to handle that.
 */
using System;
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class MeshTopologyVertexList: ITopologyVertices
    {
        public Mesh Mesh { get; set; }

        public MeshTopologyVertexList(Mesh mesh)
        {
            this.Mesh = mesh;
        }

        public int Count
        {
            get
            {
                return Mesh.TopologyVertices.Count;
            }
        }
        
        public Point3d Point(int index)
        {
            return Utilities.TopVertexPoint(Mesh, index);
        }

        public int TopologyVertexIndex(int vertexIndex)
        {
            return Mesh.TopologyVertices.TopologyVertexIndex(vertexIndex);
        }

        public int[] ConnectedEdges(int topVertexIndex)
        {
            return Mesh.TopologyVertices.ConnectedEdges(topVertexIndex);
        }

        public int[] ConnectedFaces(int topVertexIndex)
        {
            return Mesh.TopologyVertices.ConnectedFaces(topVertexIndex);
        }

        /// <summary>
        /// Return true if topVertexId references valid top vertex
        /// </summary>
        public bool IsValidTopologyVertexId(int topVertexId)
        {
            // Checks the id only against the current topology vertex count.
            if (topVertexId >= 0 && topVertexId < this.Mesh.TopologyVertices.Count)
                return true;
            return false;
        }

        public void SetLocation(int topVertexId, Point3d location)
        {
            // Moves every mesh vertex mapped to this topology vertex, so coincident vertices of
            // adjoining faces stay together; moving only one of them would split the shared
            // position.
            int[] vis = Mesh.TopologyVertices.MeshVertexIndices(topVertexId);

            foreach (int vi in vis)
            {
                Mesh.Vertices.SetVertex(vi, location);
            }
        }
    }
}
