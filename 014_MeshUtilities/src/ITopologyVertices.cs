/*
 * Topology vertex contract with count, positions read and set by topology id, a mapping from mesh
 * vertex index, connected edges and faces, and id checks.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
  interface ITopologyVertices
  {
    int Count { get; }
    Point3d Point(int index);
    int TopologyVertexIndex(int vertexIndex);
    int[] ConnectedEdges(int topVertexIndex);
    int[] ConnectedFaces(int topVertexIndex);
    bool IsValidTopologyVertexId(int topVertexId);
    void SetLocation(int topVertexId, Point3d location);
  }
}
