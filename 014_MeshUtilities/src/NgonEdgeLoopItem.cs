/*
 * Wraps one NgonMeshEdge so an edge loop can hold it as an item. Every member forwards to that
 * edge, so Flip changes the wrapped edge, and every later query reads the flipped state.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
  internal class NgonEdgeLoopItem
  {
    public NgonEdgeLoopItem(NgonMeshEdge ngonMeshEdge)
    {
      _ngonMeshEdge = ngonMeshEdge;
    }

    public List<Line> Lines
    {
      get { return _ngonMeshEdge.Lines; }
    }

    public List<int> EdgeIndices
    {
      get { return _ngonMeshEdge.EdgeIndices; }
    }

    public int StartTopVertexIndex
    {
      get { return _ngonMeshEdge.StartTopVertexIndex; }
    }

    public int EndTopVertexIndex
    {
      get { return _ngonMeshEdge.EndTopVertexIndex; }
    }

    internal List<NgonMeshStickEdge> StickEdges( int side )
    {
      return _ngonMeshEdge.StickEdges(side);
    }

    internal int StartRingEdgeIndex( int side )
    {
      return _ngonMeshEdge.StartRingEdgeIndex(side);
    }

    internal int EndRingEdgeIndex( int side )
    {
      return _ngonMeshEdge.EndRingEdgeIndex(side);
    }

    /// <summary>
    /// Checks the start ring edge before the end one, so an index matching both reports the start
    /// vertex. connectedVertexIndex is left untouched when false is returned.
    /// </summary>
    internal bool IsEdgeRingEdgeIndex( int side, int edgeIndex, ref int connectedVertexIndex )
    {
      if (edgeIndex == StartRingEdgeIndex(side))
      {
        connectedVertexIndex = StartTopVertexIndex;
        return true;
      }

      if (edgeIndex == EndRingEdgeIndex(side))
      {
        connectedVertexIndex = EndTopVertexIndex;
        return true;
      }

      return false;
    }

    internal List<Line> EdgeRingChainLines( int side, bool proportionalOffset, double offsetAmount )
    {
      return _ngonMeshEdge.EdgeRingChainLines(side, proportionalOffset, offsetAmount);
    }

    internal void Flip()
    {
      _ngonMeshEdge.Flip();
    }

    internal bool IsConnectedFace( int faceIndex )
    {
      return _ngonMeshEdge.IsConnectedFace(faceIndex);
    }

    /// <summary>
    /// Set only in the constructor, and the item holds no other state.
    /// </summary>
    NgonMeshEdge _ngonMeshEdge;
  }
}
