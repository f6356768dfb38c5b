/*
 * Exposes a SubD's vertices through ITopologyVertices, treating a SubD vertex id as the topology
 * vertex index, so TopologyVertexIndex returns its input. Lookups go through SubD.Vertices.Find,
 * and SetLocation writes through the pointer it finds.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class SubDTopologyVertexList : ITopologyVertices
    {

        public SubD SubD { get; set; }


        public SubDTopologyVertexList(SubD subD)
        {
            this.SubD = subD;
        }



        #region ITopologyVertices Members

        public int Count => SubD.Vertices.Count;


        public Point3d Point(int index)
        {
            return SubD.Vertices.Find(index).Location;
        }

        public int TopologyVertexIndex(int vertexIndex)
        {
            return vertexIndex;
        }

        public int[] ConnectedEdges(int topVertexIndex)
        {
            var subDVertexPtr = SubD.Vertices.Find(topVertexIndex);
            var edgeIds = new List<int>();
            foreach( var p in subDVertexPtr.Edges )
            {
                // Collects the Id of the edge in each entry of the vertex's edge list, in that
                // list's order.
                edgeIds.Add(p.Edge.Id);
            }
            return edgeIds.ToArray();
        }


        public bool IsValidTopologyVertexId(int topVertexId)
        {
            var subDVertexPtr = SubD.Vertices.Find(topVertexId);
            return true;
        }

        public void SetLocation(int topVertexId, Point3d location)
        {
            var subDVertexPtr = SubD.Vertices.Find(topVertexId);
            subDVertexPtr.Location = location;
            // Clears the SubD's evaluation cache after the move so that later evaluation reflects
            // the new location.
            SubD.ClearEvaluationCache();
        }

        #endregion
    }
}
