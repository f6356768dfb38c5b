/*
 * Builds an ordered ring of mesh edges and derives edge lists, face lists and offset polylines
 * from it. Each step goes from one edge to the edge that Utilities.OppositeEdgeIndex gives across
 * a face they share. The constructor walks forward from one edge through
 * EdgeRingItem.CalculateAdjacent, then, if the ring did not close, walks backward from the first
 * item. Items are oriented so that one item's next face is the following item's prev face and the
 * left vertices run along one side of the ring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
  internal class EdgeRing : IEdgeFormation
  {
    public EdgeRing(IGeometry mesh, IList<int> edgeIndices) : this(mesh, edgeIndices[0], edgeIndices) { }
    /// <summary>
    /// With edgeIndices null the ring grows as far as the mesh allows; otherwise the start edge
    /// must be listed, and growth stops at the first unlisted edge. Example: on a strip of three
    /// quads crossed by edges e0..e3, starting at e1 walks forward to e2 and then e3, which ends
    /// the walk because it has one face; the backward walk then adds e0, giving e0, e1, e2, e3.
    /// </summary>
    public EdgeRing(IGeometry mesh, int edgeIndex, IList<int> edgeIndices = null)
    {
      if (null != edgeIndices && false == edgeIndices.Contains(edgeIndex))
      {
        throw new System.ArgumentException("Invalid arguments for EdgeRing constructor");
      }

      Mesh = mesh;
      Items = new List<EdgeRing.EdgeRingItem>();
      Items.Add(new EdgeRing.EdgeRingItem(Mesh, edgeIndex));

      while (true)
      {
        EdgeRing.EdgeRingItem item = Items.Last();

        EdgeRing.EdgeRingItem itemNext;
        if (false == item.CalculateAdjacent(out itemNext, true))
        { // no more adjacent edges in ring for this item
          break;
        }
        // These checks hold the orientation rule: the new item's prev face and prev side edges
        // must equal this item's next face and next side edges.
        if (item.NextFaceIndex != itemNext.PrevFaceIndex)
        {
          throw new System.Exception("Error in EdgeRing constructor logic");
        }
        if (item.NextLeftEdgeIndex != itemNext.PrevLeftEdgeIndex)
        {
          throw new System.Exception("Error in EdgeRing constructor logic");
        }
        if (item.NextRightEdgeIndex != itemNext.PrevRightEdgeIndex)
        {
          throw new System.Exception("Error in EdgeRing constructor logic");
        }

        if (null != edgeIndices && false == edgeIndices.Contains(itemNext.EdgeIndex))
        { // no more adjacent in edge indices input
          break;
        }
        // Coming back to the start edge means the ring wraps around. Its end vertices must match
        // the first item's, in either order, and the loop then ends without adding a duplicate.
        if (Items[0].EdgeIndex == itemNext.EdgeIndex)
        { // could be a full ring, make sure left & right verts line up
          if ((Items[0].LeftTopVertexIndex == itemNext.LeftTopVertexIndex &&
                Items[0].RightTopVertexIndex == itemNext.RightTopVertexIndex) ||
              (Items[0].LeftTopVertexIndex == itemNext.RightTopVertexIndex &&
                Items[0].RightTopVertexIndex == itemNext.LeftTopVertexIndex))
          {
            break;
          }
          else
          {
            throw new System.Exception("Error in EdgeRing constructor logic");
          }
        }
        Items.Add(itemNext);
      }

      // For an open ring, this extends Items from the first item toward the other end.
      if (Items.Last().NextRingEdgeIndex != Items[0].EdgeIndex)
      { // if not already found closed ring, search in the other direction
        while (true)
        {
          EdgeRing.EdgeRingItem item = Items[0];

          EdgeRing.EdgeRingItem itemPrev;
          if (false == item.CalculateAdjacent(out itemPrev, false))
          { // no more adjacent edges in ring for this item
            break;
          }
          if (itemPrev.NextFaceIndex != item.PrevFaceIndex)
          {
            throw new System.Exception("Error in EdgeRing constructor logic");
          }
          if (itemPrev.NextLeftEdgeIndex != item.PrevLeftEdgeIndex)
          {
            throw new System.Exception("Error in EdgeRing constructor logic");
          }
          if (itemPrev.NextRightEdgeIndex != item.PrevRightEdgeIndex)
          {
            throw new System.Exception("Error in EdgeRing constructor logic");
          }

          if (null != edgeIndices && false == edgeIndices.Contains(itemPrev.EdgeIndex))
          { // no more adjacent in edge indices input
            break;
          }
          // Meeting the last edge while walking backward would be a closed ring that the forward
          // walk missed, which is treated as an internal error.
          if (Items.Last().EdgeIndex == itemPrev.EdgeIndex)
          {
            throw new System.Exception("Error in EdgeRing constructor logic");
          }
          Items.Insert(0, itemPrev);
        }
      }
    }
    internal EdgeRing SubRing(IList<int> edgeIndices)
    {
      if (0 == Items.Count)
      {
        throw new System.InvalidOperationException("SubRing called on empty edge ring");
      }
      if (0 == edgeIndices.Count)
      {
        throw new System.ArgumentException("SubRing called with invalid arguments");
      }

      return new EdgeRing(Mesh, edgeIndices);
    }

    public IGeometry Mesh { get; private set; }
    public int EdgeRingCount { get { return 1; } } // always 1 in current implementation
    public List<int> EdgeRingEdgeCounts { get { return new List<int> { RingEdgeIndices.Count }; } }
    /// <summary>
    /// Only ring index 0 exists. On a match, connectedVertexIndex receives that item's left vertex;
    /// otherwise it is left unchanged and false is returned.
    /// </summary>
    public bool IsEdgeRingEdgeIndex(int edgeRingIndex, int edgeIndex, ref int connectedVertexIndex)
    {
      if (0 == edgeRingIndex)
      { // check if edgeIndex is in this ring
        foreach (EdgeRing.EdgeRingItem item in Items)
        {
          if (item.EdgeIndex == edgeIndex)
          {
            connectedVertexIndex = item.LeftTopVertexIndex; // by definition in this fomration
            return true;
          }
        }
      }
      return false;
    }
    private bool IsLeftTopVertex(int topVertexIndex)
    {
      foreach (EdgeRing.EdgeRingItem item in Items)
      {
        if (item.LeftTopVertexIndex == topVertexIndex)
        {
          return true;
        }
      }
      return false;
    }
    private bool IsRightTopVertex(int topVertexIndex)
    {
      foreach (EdgeRing.EdgeRingItem item in Items)
      {
        if (item.RightTopVertexIndex == topVertexIndex)
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Uses the left side when refTopVertexIndex is any item's left vertex, and the right side
    /// otherwise, even when it is on neither side. There is one offset point per item, and
    /// consecutive points are joined, so four items give three lines when open and four when
    /// closed.
    /// </summary>
    public List<Line> EdgeRingChainLines(int edgeRingIndex, bool proportionalOffset, double offsetAmount, int refTopVertexIndex)
    {
      List<Line> lines = new List<Line>();

      if (0 == edgeRingIndex)
      {
        bool bFromLeft = IsLeftTopVertex(refTopVertexIndex);
        List<Point3d> pts = new List<Point3d>();
        foreach (EdgeRing.EdgeRingItem item in Items)
        {
          pts.Add(item.EdgeOffsetPoint(bFromLeft, proportionalOffset, offsetAmount));
        }
        for (int i = 0; i + 1 < pts.Count(); i++)
        {
          lines.Add(new Line(pts[i], pts[i + 1]));
        }
        if (Closed)
        {
          lines.Add(new Line(pts.Last(), pts[0]));
        }
      }

      return lines;
    }

    public List<int> RingEdgeIndices
    {
      get
      {
        // Unlike EdgeIndices, which adds every item's edge as is, each edge here goes through
        // Utilities.IncludeIfValid.
        List<int> indices = new List<int>();
        foreach (EdgeRing.EdgeRingItem item in Items)
        {
          Utilities.IncludeIfValid(indices, item.EdgeIndex);
        }
        return indices;
      }
    }
    public List<EdgeRingItem> Items { get; private set; }

    public List<int> EdgeIndices
    {
      get
      {
        List<int> indices = new List<int>();
        foreach (EdgeRing.EdgeRingItem item in Items)
        {
          indices.Add(item.EdgeIndex);
        }
        return indices;
      }
    }
    public List<int> FaceIndices
    {
      get
      {
        // need to count how many times a face is referenced, and only include the ones that
        // have two references (on the left and the right as member of this edge ring)
        Dictionary<int, int> counts = new Dictionary<int, int>(Mesh.Faces.Count);
        foreach (EdgeRing.EdgeRingItem item in Items)
        {
          if (Mesh.Faces.IsValidFaceId(item.NextFaceIndex))
          {
            int currCount = counts.ContainsKey(item.NextFaceIndex) ? counts[item.NextFaceIndex] : 0;
            counts[item.NextFaceIndex] = currCount + 1;
          }
          if (Mesh.Faces.IsValidFaceId(item.PrevFaceIndex))
          {
            int currCount = counts.ContainsKey(item.PrevFaceIndex) ? counts[item.PrevFaceIndex] : 0;
            counts[item.PrevFaceIndex] = currCount + 1;
          }
        }
        // Faces come out in ring order as each item's next face. An inner face is counted once as
        // a next face and once as a prev face, so end faces touched only once, as when edgeIndices
        // limits the ring, are dropped.
        List<int> indices = new List<int>();
        foreach (EdgeRing.EdgeRingItem item in Items)
        {
          if (Mesh.Faces.IsValidFaceId(item.NextFaceIndex) && counts[item.NextFaceIndex] >= 2)
          {
            indices.Add(item.NextFaceIndex);
          }
        }
        return indices;
      }
    }
    public bool Closed
    {
      get
      {
        // The constructor always adds one item, so Items[0] exists.
        return (Items.Count >= 0) && (Items[0].PrevRingEdgeIndex == Items.Last().EdgeIndex);
      }
    }

    #region EdgeRingItem

    /// <summary>
    /// Holds orientation state for one ring edge: faces labelled next and prev, and end vertices
    /// labelled left and right. Side edges and ring edges are derived from these on demand.
    /// </summary>
    internal class EdgeRingItem
    {
      public EdgeRingItem(IGeometry mesh, int edgeIndex)
        : this(mesh, edgeIndex, mesh.TopologyEdges.GetTopologyVertices(edgeIndex).I, -1, -1)
      { }
      /// <summary>
      /// At most one of nextFaceIndex and prevFaceIndex may be non-negative. That face must touch
      /// the edge, and the faces are swapped to put it on the requested side. leftTopVertexIndex
      /// must be one end of the edge.
      /// </summary>
      public EdgeRingItem(IGeometry mesh, int edgeIndex, int leftTopVertexIndex, int nextFaceIndex, int prevFaceIndex)
      {
        if (nextFaceIndex >= 0 && prevFaceIndex >= 0)
        {
          throw new System.ArgumentException("Invalid arguments for EdgeRingItem constructor");
        }

        Mesh = mesh;
        EdgeIndex = edgeIndex;

        int[] faceIndices = Mesh.TopologyEdges.GetConnectedFaces(EdgeIndex);
        if (nextFaceIndex >= 0 && false == faceIndices.Contains(nextFaceIndex))
        {
          throw new System.ArgumentException("EdgeRingItem constructor called with invalid nextFaceIndex");
        }
        if (prevFaceIndex >= 0 && false == faceIndices.Contains(prevFaceIndex))
        {
          throw new System.ArgumentException("EdgeRingItem constructor called with invalid prevFaceIndex");
        }
        // Any face count other than one or two leaves both faces at -1, so every derived edge is
        // -1 and a ring walk ends at this edge.
        if (1 == faceIndices.Length)
        {
          NextFaceIndex = faceIndices[0];
          PrevFaceIndex = -1;
        }
        else if (2 == faceIndices.Length)
        {
          NextFaceIndex = faceIndices[0];
          PrevFaceIndex = faceIndices[1];
        }
        else
        { // undefined
          NextFaceIndex = -1;
          PrevFaceIndex = -1;
        }
        if (nextFaceIndex >= 0 && NextFaceIndex != nextFaceIndex)
        {
          FlipDirection();
        }
        if (prevFaceIndex >= 0 && PrevFaceIndex != prevFaceIndex)
        {
          FlipDirection();
        }

        IndexPair topVertIndexPair = Mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
        if (topVertIndexPair.I != leftTopVertexIndex && topVertIndexPair.J != leftTopVertexIndex)
        {
          throw new System.ArgumentException("EdgeRingItem constructor called with invalid arguments");
        }
        if (topVertIndexPair.I == leftTopVertexIndex)
        {
          LeftTopVertexIndex = topVertIndexPair.I;
          RightTopVertexIndex = topVertIndexPair.J;
        }
        else
        {
          LeftTopVertexIndex = topVertIndexPair.J;
          RightTopVertexIndex = topVertIndexPair.I;
        }
      }
      void FlipDirection()
      {
        int i = NextFaceIndex;
        NextFaceIndex = PrevFaceIndex;
        PrevFaceIndex = i;
      }
      /// <summary>
      /// Passes the shared face so the new item faces back toward this one. The new left vertex is
      /// the far end of this item's side edge at its left vertex, which keeps the left vertices on
      /// one side. Returns false with item null when there is no face or opposite edge on that
      /// side, or when the new item cannot put the shared face where expected.
      /// </summary>
      public bool CalculateAdjacent(out EdgeRingItem item, bool bNext)
      {
        if (bNext)
        {
          if (NextRingEdgeIndex >= 0)
          {
            int nextVertIndex = Utilities.OtherTopVertexIndex(Mesh, NextLeftEdgeIndex, LeftTopVertexIndex);
            item = new EdgeRingItem(Mesh, NextRingEdgeIndex, nextVertIndex, -1, NextFaceIndex);
            if (item.PrevFaceIndex == NextFaceIndex)
            {
              return true;
            }
            else
            {
              item = null;
              return false;
            }
          }
        }
        else
        { // bPrev
          if (PrevRingEdgeIndex >= 0)
          {
            int prevVertIndex = Utilities.OtherTopVertexIndex(Mesh, PrevLeftEdgeIndex, LeftTopVertexIndex);
            item = new EdgeRingItem(Mesh, PrevRingEdgeIndex, prevVertIndex, PrevFaceIndex, -1);
            if (item.NextFaceIndex == PrevFaceIndex)
            {
              return true;
            }
            else
            {
              item = null;
              return false;
            }
          }
        }
        item = null;
        return false;
      }

      public int EdgeIndex { get; private set; }
      public int NextFaceIndex { get; private set; }
      public int PrevFaceIndex { get; private set; }
      public int LeftTopVertexIndex { get; private set; }
      public int RightTopVertexIndex { get; private set; }
      /// <summary>
      /// Returns -1 when there is no next face; otherwise it takes the value
      /// Utilities.OtherConnectedEdgeIndex gives for the left vertex, the next face and this edge.
      /// The three sibling properties follow the same pattern.
      /// </summary>
      public int NextLeftEdgeIndex
      {
        get
        {
          if (-1 == NextFaceIndex)
          {
            return -1;
          }
          return Utilities.OtherConnectedEdgeIndex(Mesh, LeftTopVertexIndex, NextFaceIndex, EdgeIndex);
        }
      }
      public int NextRightEdgeIndex
      {
        get
        {
          if (-1 == NextFaceIndex)
          {
            return -1;
          }
          return Utilities.OtherConnectedEdgeIndex(Mesh, RightTopVertexIndex, NextFaceIndex, EdgeIndex);
        }
      }
      public int PrevLeftEdgeIndex
      {
        get
        {
          if (-1 == PrevFaceIndex)
          {
            return -1;
          }
          return Utilities.OtherConnectedEdgeIndex(Mesh, LeftTopVertexIndex, PrevFaceIndex, EdgeIndex);
        }
      }
      public int PrevRightEdgeIndex
      {
        get
        {
          if (-1 == PrevFaceIndex)
          {
            return -1;
          }
          return Utilities.OtherConnectedEdgeIndex(Mesh, RightTopVertexIndex, PrevFaceIndex, EdgeIndex);
        }
      }
      public int NextRingEdgeIndex
      {
        get
        {
          if (-1 == NextFaceIndex)
          {
            return -1;
          }
          return Utilities.OppositeEdgeIndex(Mesh, NextFaceIndex, EdgeIndex);
        }
      }
      public int PrevRingEdgeIndex
      {
        get
        {
          if (-1 == PrevFaceIndex)
          {
            return -1;
          }
          return Utilities.OppositeEdgeIndex(Mesh, PrevFaceIndex, EdgeIndex);
        }
      }

      public IGeometry Mesh { get; private set; }
      public Point3d LeftVertexPoint { get { return Utilities.TopVertexPoint(Mesh, LeftTopVertexIndex); } }
      public Point3d RightVertexPoint { get { return Utilities.TopVertexPoint(Mesh, RightTopVertexIndex); } }

      /// <summary>
      /// proportionalOffset decides whether offsetAmount is set as ProportionalDistance or
      /// AbsoluteDistance. It is measured from the chosen end of the edge.
      /// </summary>
      internal Point3d EdgeOffsetPoint(bool fromLeft, bool proportionalOffset, double offsetAmount)
      {
        Utilities.EdgeSplitArgs esa = new Utilities.EdgeSplitArgs(Mesh, EdgeIndex,
          (fromLeft) ? LeftTopVertexIndex : RightTopVertexIndex);
        if (proportionalOffset)
        {
          esa.ProportionalDistance = offsetAmount;
        }
        else
        {
          esa.AbsoluteDistance = offsetAmount;
        }
        return esa.SplitPoint;
      }
    }
    #endregion
  }
}
