/*
 * Topology edge contract covering edge ids and count, end vertices as an IndexPair, edge lines,
 * faces per edge, edges per face, edge lookup from two topology vertices, a naked-edge test and id
 * checks.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
  interface ITopologyEdges
  {
    int Count { get; }
    IEnumerable<int> EdgeIds { get; }
    int[] GetConnectedFaces(int edgeId);
    /// <summary>
    /// The overloads with out bool arrays also return orientation flags next to the plain index
    /// result.
    /// </summary>
    int[] GetConnectedFaces(int topologyEdgeIndex, out bool[] faceOrientationMatchesEdgeDirection);
    Line EdgeLine(int edgeId);
    IndexPair GetTopologyVertices(int edgeId);
    int[] GetEdgesForFace(int faceId);
    int[] GetEdgesForFace(int faceId, out bool[] sameOrientation);
    bool IsNaked(int edgeId);
    int GetEdgeIndex(int topVertexId1, int topVertexId2);
    int GetEdgeIndex(int topVertexId1, int topVertexId2, out bool sameOrientation);
    bool IsValidEdgeId(int edgeId);
  }
}
