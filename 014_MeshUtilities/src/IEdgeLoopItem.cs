/*
 * Defines the abstract contract for one edge in an edge loop. Items link to their previous and
 * next items and know their edge, their start and end vertices and the faces on their left and
 * right. Each item can also report the adjacent edges at both ends on each side and give lines
 * offset to either side.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Commands;

namespace MeshUtilities
{
  abstract class IEdgeLoopItem
  {
    public abstract IEdgeLoopItem PrevItem { get; set; }
    public abstract IEdgeLoopItem NextItem { get; set; }
    public abstract int EdgeIndex { get; set; }
    public abstract int StartTopVertexIndex { get; set; }
    public abstract int EndTopVertexIndex { get; }
    public abstract bool CalculateAdjacent(IEdgeLoopItem item, bool bNext);

    public abstract Point3d StartVertexPoint { get; }
    public abstract Point3d EndVertexPoint { get; }

    public abstract int LeftFaceIndex { get; set; }
    public abstract int RightFaceIndex { get; set; }

    public abstract Line LeftOffsetLine(bool proportionalOffset, double distance);
    public abstract Line RightOffsetLine(bool proportionalOffset, double distance);

    public abstract int LeftStartEdgeIndex { get; }
    public abstract int RightStartEdgeIndex { get; }
    public abstract int LeftEndEdgeIndex { get; }
    public abstract int RightEndEdgeIndex { get; }
        
  }
}
