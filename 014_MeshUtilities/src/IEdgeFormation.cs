/*
 * Edge formation contract over an IGeometry mesh, with EEdgeFormationType naming loop and ring
 * forms, each either full or ranged.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
  public enum EEdgeFormationType { LoopFull, LoopRange, RingFull, RingRange }

  interface IEdgeFormation
  {
    IGeometry Mesh { get; }
    bool Closed { get; }
    List<int> EdgeIndices { get; }
    int EdgeRingCount { get; }
    /// <summary>
    /// connectedVertexIndex is passed by ref, so implementations can write to the caller's
    /// variable.
    /// </summary>
    bool IsEdgeRingEdgeIndex(int edgeRingIndex, int edgeIndex, ref int connectedVertexIndex);
    List<Line> EdgeRingChainLines(
      int edgeRingIndex, bool proportionalOffset, double offsetAmount, int refTopVertexIndex);
    List<int> RingEdgeIndices { get; }
    List<int> EdgeRingEdgeCounts { get; }
  }
}
