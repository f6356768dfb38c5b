using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace MeshUtilities
{
  // Helps determine whether an edge or a top vertex is dissolving.
  // If an edge is a desired dissolving edge, it does not necessarily mean that topological
  // criteria for dissolving (such as the edge having exactly two faces) are being met
  class Helper
  {
    Mesh _mesh;
    IList<int> _desiredDissolvingEdgeIds;

    public Helper(Mesh mesh, IList<int> desiredDissolvingEdgeIds)
    {
      _mesh = mesh;
      _desiredDissolvingEdgeIds = desiredDissolvingEdgeIds;
    }

    public bool IsDissolvingEdge(int eid)
    {
      // Ids must index TopologyEdges; anything outside throws rather than returning false.
      if(eid < 0 || eid >= _mesh.TopologyEdges.Count)
      {
        throw new ArgumentException("Helper.IsDissolvingEdge: Edge id out of range");
      }

      // Boundary and non-manifold edges never dissolve, even when listed as desired.
      if(_mesh.TopologyEdges.GetConnectedFaces(eid).Length != 2) return false; // Must have two faces to start with

      if (!_desiredDissolvingEdgeIds.Contains(eid)) return false; // Must be desired

      // Passed all criteria

      return true;
    }

    /// <summary>
    /// A top vertex dissolves when any edge meeting it passes IsDissolvingEdge; a vertex with no
    /// such edge returns false.
    /// </summary>
    public bool IsDissolvingTopVertex(int tvid)
    {
      if(tvid<0 || tvid >= _mesh.TopologyVertices.Count)
      {
        throw new ArgumentException("Helper.IsDissolvingTopVertex: Top vertex id out of range");
      }
      foreach (int eid in _mesh.TopologyVertices.ConnectedEdges(tvid))
      {
        if (IsDissolvingEdge(eid)) return true;
      }
      return false;
    }
  }
}
