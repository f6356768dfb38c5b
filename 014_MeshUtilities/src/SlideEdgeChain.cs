/*
 * Works out, for one chain of connected mesh edges, which neighbouring edge each chain vertex
 * slides along, and moves those vertices. Build must run first: it gives the chain a consistent
 * direction, then classifies each face touching each chain edge as lying on the positive or
 * negative side. For each chain vertex it records that face's other edge through the vertex.
 * SlideVector turns an amount into a displacement along those edges, or along a two-edge curve
 * when a vertex has edges on both sides. ApplySlide and PreviewLines both call it and always
 * measure on the unmodified source mesh. The side maps also feed picking and the arrow display.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
  class SlideEdgeChain
  {
    Dictionary<int, int> _negSlideEdge;  // TVIs as keys, neg slide edge index as value
    Dictionary<int, int> _posSlideEdge;  // TVIs as keys, pos slide edge index as value
    /// <summary>
    /// Holds each chain vertex once, in first-seen order; these are the only vertices ApplySlide
    /// moves.
    /// </summary>
    List<int> _topVerticesToSlide;

    public SlideEdgeChain(IGeometry mesh, EdgeChain edgeChain)
    {
      Mesh = mesh;
      EdgeChain = edgeChain;
    }

    /// <summary>
    /// Throws InvalidOperationException when a chain edge has no adjacent face or more than two.
    /// </summary>
    public void Build()
    {
      Dictionary<int, EdgeChainEntry> entryFromEdge = new Dictionary<int, EdgeChainEntry>();
      for (int edgeChainIndex = 0; edgeChainIndex < EdgeChain.EdgeCount; edgeChainIndex++)
      {
        int edgeIndex = EdgeChain.Entries[edgeChainIndex].EdgeIndex;
        entryFromEdge[edgeIndex] = EdgeChain.Entries[edgeChainIndex];
      }

      // Determine flips
      Dictionary<int, bool> entryFlip = new Dictionary<int, bool>();
      // Each entry's flip is copied from the entry it connects to, so that entry must come earlier
      // in Entries or the lookup throws KeyNotFoundException; entries with no connection start
      // unflipped. Head-to-tail neighbours keep the same flip and any other joining inverts it, so
      // after negation every edge vector points along one walking direction.
      for (int edgeChainIndex = 0; edgeChainIndex < EdgeChain.EdgeCount; edgeChainIndex++)
      {
        int edgeIndex = EdgeChain.Entries[edgeChainIndex].EdgeIndex;
        int connectedEdgeIndex = EdgeChain.Entries[edgeChainIndex].ConnectedEdgeIndex;
        if (connectedEdgeIndex >= 0)
        {
          EdgeChainEntry connectedEntry = entryFromEdge[connectedEdgeIndex];
          EdgeChainEntry entry = EdgeChain.Entries[edgeChainIndex];
          if (connectedEntry.StartVertexIndex == entry.EndVertexIndex ||
              connectedEntry.EndVertexIndex == entry.StartVertexIndex)
            entryFlip[edgeIndex] = entryFlip[connectedEdgeIndex];
          else
            entryFlip[edgeIndex] = !entryFlip[connectedEdgeIndex];
        }
        else
          entryFlip[edgeIndex] = false;
      }

      Dictionary<int, Vector3d> entryVectors = new Dictionary<int, Vector3d>();
      Dictionary<int, Point3d> entryMidpoints = new Dictionary<int, Point3d>();
      for (int edgeChainIndex = 0; edgeChainIndex < EdgeChain.EdgeCount; edgeChainIndex++)
      {
        EdgeChainEntry entry = EdgeChain.Entries[edgeChainIndex];
        int edgeIndex = entry.EdgeIndex;
        // 3d vector of edge (very intrinsic to given mesh shape)
        Vector3d v = Utilities.TopVertexPoint(Mesh, entry.EndVertexIndex) - Utilities.TopVertexPoint(Mesh, entry.StartVertexIndex);
        if (entryFlip[edgeIndex])
          v = -v;
        entryVectors[edgeIndex] = v;

        // The edge midpoint is the reference for deciding which side of the chain each adjacent
        // face lies on.
        Point3d p = .5 * (Utilities.TopVertexPoint(Mesh, entry.EndVertexIndex) + Utilities.TopVertexPoint(Mesh, entry.StartVertexIndex));
        entryMidpoints[edgeIndex] = p;
      }

      _negSlideEdge = new Dictionary<int, int>();
      _posSlideEdge = new Dictionary<int, int>();
      _topVerticesToSlide = new List<int>();
      for (int edgeChainIndex = 0; edgeChainIndex < EdgeChain.EdgeCount; edgeChainIndex++)
      {
        EdgeChainEntry entry = EdgeChain.Entries[edgeChainIndex];
        int edgeIndex = entry.EdgeIndex;
        int[] connectedFaceIndices;
        bool[] connectedFaceOrientedCoherently;
        /// connectedFaceOrientedCoherently can be ignored here
        connectedFaceIndices = Mesh.TopologyEdges.GetConnectedFaces(edgeIndex, out connectedFaceOrientedCoherently);
        if (connectedFaceIndices.Length < 1 || connectedFaceIndices.Length > 2)
          throw new InvalidOperationException("SlideEdgeChain.Build: Edge should be manifold");
        Vector3d v = entryVectors[edgeIndex];
        Point3d p = entryMidpoints[edgeIndex];
        for (int cfi = 0; cfi < connectedFaceIndices.Length; cfi++)
        {
          int faceIndex = connectedFaceIndices[cfi];
          Point3d fc = Mesh.Faces.GetFaceCenter(faceIndex);
          Vector3d fn = Utilities.FaceNormal(Mesh, faceIndex, true);


          // Example: chain direction (1,0,0), face centre offset (0,1,0) and face normal (0,0,1)
          // give a cross product of (0,0,1) and d = 1, so the face is on the positive side. A d of
          // exactly zero counts as negative.
          Vector3d cm = fc - p;
          Vector3d n = Vector3d.CrossProduct(v, cm);
          double d = fn * n;
          if (d > 0.0)
          {
            // Positive slide edges if cross product with normal is positive
            _posSlideEdge[entry.StartVertexIndex] = Utilities.OtherConnectedEdgeIndex(Mesh, entry.StartVertexIndex, faceIndex, edgeIndex);
            _posSlideEdge[entry.EndVertexIndex] = Utilities.OtherConnectedEdgeIndex(Mesh, entry.EndVertexIndex, faceIndex, edgeIndex);
          }
          else
          {
            // Negative slide edges if cross product with normal is negative
            _negSlideEdge[entry.StartVertexIndex] = Utilities.OtherConnectedEdgeIndex(Mesh, entry.StartVertexIndex, faceIndex, edgeIndex);
            _negSlideEdge[entry.EndVertexIndex] = Utilities.OtherConnectedEdgeIndex(Mesh, entry.EndVertexIndex, faceIndex, edgeIndex);
          }
          if (!_topVerticesToSlide.Contains(entry.StartVertexIndex))
            _topVerticesToSlide.Add(entry.StartVertexIndex);
          if (!_topVerticesToSlide.Contains(entry.EndVertexIndex))
            _topVerticesToSlide.Add(entry.EndVertexIndex);
        }
      }
    }

    /// <summary>
    /// Appends one line per positive slide edge, built by Utilities.OrientedEdgeLine from the edge
    /// and its chain vertex.
    /// </summary>
    internal void AddPositiveSlideEdgeLines(List<Line> lines)
    {
      foreach (KeyValuePair<int, int> kv in _posSlideEdge)
      {
        int topVertexIndex = kv.Key;
        int posEdgeIndex = kv.Value;
        lines.Add(Utilities.OrientedEdgeLine(Mesh, posEdgeIndex, topVertexIndex));
      }
    }

    /// <summary>
    /// Returns the displacement for one chain vertex without changing any mesh; a vertex with no
    /// slide edge gets Vector3d.Zero.
    /// </summary>
    protected Vector3d SlideVector(int tvi, double amount, bool proportional, double smoothness)
    {
      // If both posSlideEdge and negSlideEdge exist then we have a smoothing curve.
      int posEdgeIndex;
      int negEdgeIndex;
      if (_posSlideEdge.TryGetValue(tvi, out posEdgeIndex) && _negSlideEdge.TryGetValue(tvi, out negEdgeIndex))
      {
        // When the vertex has edges on both sides, its new position comes from evaluating a curve
        // through the two edges at amount and smoothness. The returned displacement is that
        // position minus the current one.
        TwoEdgeCurve tec = new TwoEdgeCurve(Mesh, negEdgeIndex, posEdgeIndex, proportional);
        Point3d np = tec.Evaluate(amount, smoothness);
        Point3d op = Utilities.TopVertexPoint(Mesh, tvi);
        return (np - op);
      }

      // Otherwise we have a linear slide or no slide at all.
      int edgeIndex = -1;  // even if both pos and neg exist, just set edgeIndex once either exists.
      bool flip = false;
      bool foundEdgeIndex = true;
      // A positive amount prefers the positive edge and a negative amount the negative edge. If
      // only the other side exists, its direction is reversed, so the sign still decides which way
      // the vertex moves.
      if (amount >= 0.0)
      {
        if (!_posSlideEdge.TryGetValue(tvi, out edgeIndex))
        {
          if (_negSlideEdge.TryGetValue(tvi, out edgeIndex))
            flip = true;
          else
            foundEdgeIndex = false;
        }
      }
      else
      {
        if (!_negSlideEdge.TryGetValue(tvi, out edgeIndex))
        {
          if (_posSlideEdge.TryGetValue(tvi, out edgeIndex))
            flip = true;
          else
            foundEdgeIndex = false;
        }
      }
      if (foundEdgeIndex)
      {
        int otvi = Utilities.OtherTopVertexIndex(Mesh, edgeIndex, tvi);
        Vector3d vector = Utilities.TopVertexPoint(Mesh, otvi) - Utilities.TopVertexPoint(Mesh, tvi);
        if (flip)
          vector = -vector;
        // Proportional mode scales the whole edge vector, so 0.25 on an edge of length 4 moves the
        // vertex 1 unit; otherwise the vector is unitized and the amount is a distance. The
        // short-circuit skips Unitize in proportional mode, and a zero-length edge fails Unitize
        // and yields no movement.
        if (proportional || vector.Unitize())
        {
          vector *= Math.Abs(amount);
          return vector;
        }
      }
      return Vector3d.Zero;
    }

    /// <summary>
    /// Adds the displaced chain edge for each chain edge. For edges with two faces, it also adds
    /// lines from each displaced endpoint to the far vertex of the other edge through that endpoint
    /// in both faces, outlining the reshaped neighbours. A negative index from
    /// OtherConnectedEdgeIndex adds no line.
    /// </summary>
    public void PreviewLines(double amount, bool proportional, double smoothness, out List<Line> lines)
    {
      lines = new List<Line>();
      for (int edgeChainIndex = 0; edgeChainIndex < EdgeChain.EdgeCount; edgeChainIndex++)
      {
        int edgeIndex = EdgeChain.Entries[edgeChainIndex].EdgeIndex;
        IndexPair ips = Mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
        Vector3d[] vectors = new Vector3d[2] { SlideVector(ips[0], amount, proportional, smoothness), SlideVector(ips[1], amount, proportional, smoothness) };
        Point3d[] oldPoints = new Point3d[2] { Utilities.TopVertexPoint(Mesh, ips[0]), Utilities.TopVertexPoint(Mesh, ips[1]) };
        lines.Add(new Line(oldPoints[0] + vectors[0], oldPoints[1] + vectors[1]));
        int[] connectedFaceIndices = Mesh.TopologyEdges.GetConnectedFaces(edgeIndex);
        if (connectedFaceIndices.Length == 2)
        {
          for (int t = 0; t < 2; t++)
          {
            for (int cfi = 0; cfi < 2; cfi++)
            {
              int otherEdgeIndex = Utilities.OtherConnectedEdgeIndex(Mesh, ips[t], connectedFaceIndices[cfi], edgeIndex);
              if (otherEdgeIndex >= 0)
              {
                int otvi = Utilities.OtherTopVertexIndex(Mesh, otherEdgeIndex, ips[t]);
                Point3d otvp = Utilities.TopVertexPoint(Mesh, otvi);
                lines.Add(new Line(oldPoints[t] + vectors[t], otvp));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// meshInOut must match Mesh in topology vertex, face and edge counts, otherwise
    /// ArgumentException is thrown. Displacements come from Mesh rather than meshInOut, so moving
    /// one vertex never alters another vertex's vector, and several chains can be applied to the
    /// same copy in turn.
    /// </summary>
    public void ApplySlide(IGeometry meshInOut, double amount, bool proportional, double smoothness)
    {
      if (meshInOut.TopologyVertices.Count != Mesh.TopologyVertices.Count ||
          meshInOut.Faces.Count != Mesh.Faces.Count ||
          meshInOut.TopologyEdges.Count != Mesh.TopologyEdges.Count)
        throw new ArgumentException("Incompatible mesh passed to SlideEdgeChain.ApplySlide");
      foreach (int tvi in _topVerticesToSlide)
      {
        Vector3d v = SlideVector(tvi, amount, proportional, smoothness);
        if (!v.IsZero)
        {
          Point3d p = meshInOut.TopologyVertices.Point(tvi);
          meshInOut.TopologyVertices.SetLocation(tvi, p + v);
        }
      }
    }

    public IGeometry Mesh { get; private set; }

    public EdgeChain EdgeChain { get; private set; }

    /// <summary>
    /// Both properties expose the values of the per-vertex side maps, so Build must have run before
    /// they are read.
    /// </summary>
    public IEnumerable<int> PositiveSlideEdges
    {
      get { return _posSlideEdge.Values; }
    }

    public IEnumerable<int> NegativeSlideEdges
    {
      get { return _negSlideEdge.Values; }
    }
  }
}
