using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace MeshUtilities
{
  /// <summary>
  /// An ordered chain of NgonMeshEdges that follows a polygon-group boundary. Corners sharper than
  /// the tolerance end the chain.
  /// </summary>
  internal class NgonEdgeLoop : IEdgeFormation
  {
    public NgonEdgeLoop(IGeometry mesh, int edgeIndex, List<int> edgeIndices, bool onlyNaked, double cornerAngleTolDeg)
    {
      // edgeIndices signals that we're interested in traveling along a portion of an edge loop...
      // ...but this loop construction algorithm doesn't care.  Our caller has to make sure that
      // start and end portions we return aren't a problem.

      if (!mesh.TopologyEdges.IsValidEdgeId(edgeIndex))
        throw new ArgumentException("Invalid edge index passed to NgonEdgeLoop ctor");
      if (edgeIndices != null && !edgeIndices.Contains(edgeIndex))
        throw new ArgumentException("Incompatible edge index passed to NgonEdgeLoop ctor");

      // _onlyNaked is still false at this point because fields are assigned below, so this check
      // never rejects anything.
      if (_onlyNaked && !Utilities.IsNakedEdge(mesh, edgeIndex))
        throw new ArgumentException("Insufficient edge index passed to NgonEdgeLoop ctor");

      _mesh = mesh;
      _onlyNaked = onlyNaked;
      _cornerAngleTolDeg = cornerAngleTolDeg;

      var mh = new NgonMeshHelper(_mesh);
      Items = new List<NgonEdgeLoopItem>();

      int seedEdgeIndex = edgeIndex;

      NgonMeshEdge seedNgonMeshEdge;
      var topVertexIndices = _mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
      // The seed is oriented from the edge's first topology vertex. That choice fixes the
      // direction of the whole loop.
      seedNgonMeshEdge = NgonMeshEdge.Create(mh, seedEdgeIndex, topVertexIndices[0], cornerAngleTolDeg);
      Items.Add(new NgonEdgeLoopItem(seedNgonMeshEdge));

      bool closed = false;

      // Look toward end of Ngon loop predecessors.
      NgonMeshEdge previousNgonMeshEdge = seedNgonMeshEdge;
      while (true)
      {
        NgonMeshEdge nextNgonMeshEdge = previousNgonMeshEdge.Next(cornerAngleTolDeg);
        if (nextNgonMeshEdge == null)
          break;
        // Coming back to the seed's start vertex and start edge means the loop is closed. It stops
        // here so the seed is not added twice.
        if (nextNgonMeshEdge.StartTopVertexIndex == seedNgonMeshEdge.StartTopVertexIndex && nextNgonMeshEdge.StartEdgeIndex == seedNgonMeshEdge.StartEdgeIndex)
        {
          closed = true;
          break;
        }
        if (_onlyNaked && !Utilities.AreNakedEdges(_mesh, nextNgonMeshEdge.EdgeIndices))
          break; // new Ngon edge has connected faces; end of naked loop
        if (edgeIndices != null && !nextNgonMeshEdge.EdgeIndices.TrueForAll(x => edgeIndices.Contains(x)))
          break; // edge is going off-subloop

        Items.Add(new NgonEdgeLoopItem(nextNgonMeshEdge));
        previousNgonMeshEdge = nextNgonMeshEdge;
      }

      // Look backwards to re-complete closed Ngon loops
      if (!closed)
      {
        NgonMeshEdge nextNgonMeshEdge = seedNgonMeshEdge;
        while (true)
        {
          previousNgonMeshEdge = nextNgonMeshEdge.Prev(cornerAngleTolDeg);
          if (previousNgonMeshEdge == null)
            break;
          if (previousNgonMeshEdge.StartTopVertexIndex == seedNgonMeshEdge.StartTopVertexIndex &&
              previousNgonMeshEdge.StartEdgeIndex == seedNgonMeshEdge.StartEdgeIndex)
          {
            // Don't think this can happen
            throw new Exception("Internal error traversing closed edge loop");
          }
          if (_onlyNaked && !Utilities.AreNakedEdges(_mesh, previousNgonMeshEdge.EdgeIndices))
            break; // New Ngon edge has connected faces; end of naked loop
          if (edgeIndices != null && !previousNgonMeshEdge.EdgeIndices.TrueForAll(x => edgeIndices.Contains(x)))
            break; // Edge is going off-subloop

          // Predecessors are inserted at the front, which keeps Items in travel order from start
          // to end.
          Items.Insert(0, new NgonEdgeLoopItem(previousNgonMeshEdge));
          nextNgonMeshEdge = previousNgonMeshEdge;
        }
      }

      // Now orient all the vertical NgonMeshEdges in the event that any of their normals are flipped.
      // To do this, all we have to do is flip a non-conforming edge's ordering.  The non-conforming
      // edge will automatically be oriented towards the 'middle' of the Ngon loop based on simple math.
      for (int i=1; i<Items.Count; ++i )
      {
        if (Items[i-1].EndRingEdgeIndex(0) >= 0)
        {
          if (Items[i].StartRingEdgeIndex(0) >= 0)
          {
            if (Items[i-1].EndRingEdgeIndex(0) != Items[i].StartRingEdgeIndex(0))
            {
              Items[i].Flip();
            }
          }
          else if (Items[i].StartRingEdgeIndex(1) >= 0)
          {
            if (Items[i-1].EndRingEdgeIndex(0) == Items[i].StartRingEdgeIndex(1))
            {
              Items[i].Flip();
            }
          }
        }
        else if (Items[i-1].EndRingEdgeIndex(1) >= 0)
        {
          if (Items[i].StartRingEdgeIndex(0) >= 0)
          {
            if (Items[i-1].EndRingEdgeIndex(1) == Items[i].StartRingEdgeIndex(0))
            {
              Items[i].Flip();
            }
          }
          else if (Items[i].StartRingEdgeIndex(1) >= 0)
          {
            if (Items[i-1].EndRingEdgeIndex(1) != Items[i].StartRingEdgeIndex(1))
            {
              Items[i].Flip();
            }
          }
        }
      }
    } // constructor

    public IGeometry Mesh
    {
      get { return _mesh; }
    }

    public bool Closed
    {
      get {
        // The loop is treated as closed when its ends meet at the same topology vertex. Items must
        // not be empty here.
        if (Items[0].StartTopVertexIndex == Items[Items.Count - 1].EndTopVertexIndex)
          return true;
        else
          return false;
      }
    }

    public List<int> EdgeIndices
    {
      get {
        var edgeIndices = new List<int>();
        foreach (var container in Items)
          edgeIndices.AddRange(container.EdgeIndices);
        return edgeIndices;
      }
    }

    public int EdgeRingCount
    {
      // An Ngon edge loop is composed of m-n edges, whereby
      // exactly two inter-dependent edge rings are defined by
      // all the respective 'next' and 'prior' ring edges.  By
      // inter-dependent, I mean the count of next edges has to
      // equal the count of prior edges in the case of a loop that
      // is open at both ends.  If the loop is closed, then prior will
      // equal the count of next -1. An Ngon loop could be open
      // at one end and closed at the other, but that would only
      // be possible for one of the pairs of edge rings, not both.
      // In the latter case, (next-prior > 1).
      get { return 2; }
    }

    /// <summary>
    /// Ring edges are collected without duplicates, since consecutive items share the ring edge at
    /// their joint.
    /// </summary>
    public List<int> RingEdgeIndices
    {
      get
      {
        var edgeIndices = new List<int>();
        foreach (var container in Items)
        {
          var edgeIndex = container.StartRingEdgeIndex(0);
          if (edgeIndex >= 0)
          {
            Utilities.AddIfNotIncluded(edgeIndices, edgeIndex);
          }
          edgeIndex = container.StartRingEdgeIndex(1);
          if (edgeIndex >= 0)
          {
            Utilities.AddIfNotIncluded(edgeIndices, edgeIndex);
          }
          edgeIndex = container.EndRingEdgeIndex(0);
          if (edgeIndex >= 0)
          {
            Utilities.AddIfNotIncluded(edgeIndices, edgeIndex);
          }
          edgeIndex = container.EndRingEdgeIndex(1);
          if (edgeIndex >= 0)
          {
            Utilities.AddIfNotIncluded(edgeIndices, edgeIndex);
          }
        }
        return edgeIndices;
      }
    }

    public List<NgonEdgeLoopItem> Items { get; internal set; }

    public List<int> EdgeRingEdgeCounts
    {
      get {
        var counts = new List<int>();
        for (int edgeRingIndex = 0; edgeRingIndex < EdgeRingCount; ++edgeRingIndex)
        {
          var edgeIndices = new List<int>();
          foreach (var container in Items)
          {
            var stickEdges = container.StickEdges(edgeRingIndex);
            foreach (var stickEdge in stickEdges)
            {
              Utilities.AddIfNotIncluded(edgeIndices, stickEdge.EdgeIndex);
            }
          }
          counts.Add(edgeIndices.Count);
        }
        return counts;
      }
    }

    /// <summary>
    /// refTopVertexIndex is not read. Lines are taken from the items in loop order.
    /// </summary>
    public List<Line> EdgeRingChainLines( int edgeRingIndex, bool proportionalOffset, double offsetAmount, int refTopVertexIndex )
    {
      var lines = new List<Line>();
      foreach (var container in Items)
      {
        lines.AddRange(container.EdgeRingChainLines(edgeRingIndex, proportionalOffset, offsetAmount));
      }
      return lines;
    }

    public bool IsEdgeRingEdgeIndex(int edgeRingIndex, int edgeIndex, ref int connectedVertexIndex)
    {
      foreach (var container in Items)
      {
        if (container.IsEdgeRingEdgeIndex(edgeRingIndex, edgeIndex, ref connectedVertexIndex))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The new loop is seeded at the first listed edge and walks only over the listed edges. It
    /// does not reuse this loop's items.
    /// </summary>
    internal NgonEdgeLoop SubLoop( List<int> edgeIndices )
    {
      if (Items.Count == 0)
        throw new InvalidOperationException("NgonEdgeLoop.SubLoop called on empty edge loop");
      if (edgeIndices.Count == 0)
        throw new ArgumentException("NgonEdgeLoop.SubLoop called with invalid arguments");
      var subLoop = new NgonEdgeLoop(
        Mesh,
        edgeIndices[0],
        edgeIndices,
        _onlyNaked,
        _cornerAngleTolDeg
        );
      return subLoop;
    }

    internal bool IsConnectedFace( int faceIndex )
    {
      foreach (var container in Items)
      {
        if (container.IsConnectedFace(faceIndex))
          return true;
      }
      return false;
    }

    private IGeometry _mesh;
    private bool _onlyNaked;
    private double _cornerAngleTolDeg;
  }
}
