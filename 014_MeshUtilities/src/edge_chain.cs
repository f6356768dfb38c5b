/*
 * Represents a chain of mesh topology edges as entries, each holding an edge index, a directed
 * start and end topology vertex, and the edge it was attached to. Connect grows a chain by any
 * edge that shares a vertex with an existing entry, and Append moves connectable entries in from
 * another chain. Order sorts the entries into sequence, so that the point, closure and
 * vertex-index members, which read the first and last entries, describe the chain's ends.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
  internal class EdgeChainEntry
  {
    /// <summary>
    /// Index of the topology edge in EdgeChain
    /// </summary>
    public int EdgeIndex { get; set; }
    public int StartVertexIndex { get; set; }
    public int EndVertexIndex { get; set; }
    public int[] VertexIndices
    {
      get
      {
        return new List<int>() { StartVertexIndex, EndVertexIndex }.ToArray();
      }
    }
    /// <summary>
    /// Edge index of the entry this one was attached to in Connect; -1 for the entry made by the
    /// single-edge constructor.
    /// </summary>
    public int ConnectedEdgeIndex { get; set; }
    internal EdgeChainEntry Duplicate()
    {
      var newEntry = new EdgeChainEntry();
      newEntry.EdgeIndex = EdgeIndex;
      newEntry.StartVertexIndex = StartVertexIndex;
      newEntry.EndVertexIndex = EndVertexIndex;
      newEntry.ConnectedEdgeIndex = ConnectedEdgeIndex;
      return newEntry;
    }
    /// <summary>
    /// Reverses the entry's direction; EdgeIndex and ConnectedEdgeIndex are left unchanged.
    /// </summary>
    internal void Flip()
    {
      int ti = StartVertexIndex;
      StartVertexIndex = EndVertexIndex;
      EndVertexIndex = ti;
    }
  }

  /// <summary>
  /// EdgeChain. Maintained as list of vertex indices
  /// Vertex indices here refer to all indices in array of mesh vertices
  /// </summary>
  internal class EdgeChain
  {
    protected IGeometry _mesh;
    // protected field
    protected List<EdgeChainEntry> _entries;
    // accessor
    public List<EdgeChainEntry> Entries
    {
      get { return _entries; }
    }
    public EdgeChain(IGeometry mesh, int edgeIndex, int startVertexIndex, int endVertexIndex)
    {
      _mesh = mesh;
      _entries = new List<EdgeChainEntry>();
      var newEntry = new EdgeChainEntry();
      newEntry.EdgeIndex = edgeIndex;
      newEntry.StartVertexIndex = startVertexIndex;
      newEntry.EndVertexIndex = endVertexIndex;
      newEntry.ConnectedEdgeIndex = -1;
      _entries.Add(newEntry);
    }
    public EdgeChain(EdgeChain edgeChain)
    {
      _mesh = edgeChain._mesh;
      _entries = new List<EdgeChainEntry>();
      // The copy shares the source's entry list, so adding, removing or reordering entries in
      // either chain shows in both; Duplicate makes an independent copy.
      _entries = edgeChain._entries;
    }
    public EdgeChain(IGeometry mesh)
    {
      _mesh = mesh;
      _entries = new List<EdgeChainEntry>();
    }
    public double GeometricLength
    {
      get
      {
        double length = 0.0;
        foreach (var entry in _entries)
        {
          Line line = Utilities.OrientedEdgeLine(_mesh, entry.EdgeIndex, entry.StartVertexIndex);
          length += line.Length;
        }
        return length;
      }
    }
    public bool Connect(int edgeIndex, int startVertexIndex, int endVertexIndex)
    {
      // An edge already in the chain counts as connected and is not added again.
      if (HasEdge(edgeIndex))
        return true;
      EdgeChainEntry connectedEntry;
      // Attaches to the first entry sharing any endpoint, which need not be a chain end, so
      // entries may branch and stay out of sequence until Order. Example: with edge 5 from vertex
      // 1 to 2, Connect(7, 2, 3) matches through vertex 2 and stores edge 7 with
      // ConnectedEdgeIndex 5.
      connectedEntry = ConnectsTo(startVertexIndex, endVertexIndex);
      if (connectedEntry != null)
      {
        EdgeChainEntry newEntry = new EdgeChainEntry() { 
          EdgeIndex = edgeIndex, 
          StartVertexIndex = startVertexIndex, 
          EndVertexIndex = endVertexIndex, 
          ConnectedEdgeIndex = connectedEntry.EdgeIndex
        };
        _entries.Add(newEntry);
        return true;
      }
      return false;
    }
    public EdgeChainEntry ConnectsTo(int startVertexIndex, int endVertexIndex)
    {
      foreach (var entry in _entries)
      {
        if (entry.StartVertexIndex == startVertexIndex || entry.EndVertexIndex == startVertexIndex ||
          entry.StartVertexIndex == endVertexIndex || entry.EndVertexIndex == endVertexIndex)
        {
          return entry;
        }
      }
      return null;
    }
    public bool HasEdge(int edgeIndex)
    {
      foreach (var entry in _entries)
      {
        if (edgeIndex == entry.EdgeIndex)
          return true;
      }
      return false;
    }
    public void Append(EdgeChain chain)
    {
      // Repeats passes over the remaining entries, removing each one that connects, and stops when
      // a pass connects none. Entries that never touch this chain stay in the source chain.
      while(chain._entries.Count > 0)
      {
        bool connected = false;
        // Find a good index to connect in chain
        for (var j = 0; j < chain._entries.Count; j++)
        {
          EdgeChainEntry entry = chain._entries[j];
          if (Connect(entry.EdgeIndex, entry.StartVertexIndex, entry.EndVertexIndex))
          {
            chain._entries.RemoveAt(j);
            connected = true;
          }
        }
        if (!connected)
          break;
      }
    }
    /// <summary>
    /// Orders the entries such that consecutive entries are connected as chain
    /// </summary>
    /// <param name="bAllowJunctions">Whether junctions are allowed in the ordered chain</param>
    /// <returns>Whether the ordering was successful</returns>
    internal bool Order(bool bAllowJunctions)
    {
      // Ordered returns null on failure, in which case the entries keep their previous order.
      List<EdgeChainEntry> ordered = _entries.Ordered(bAllowJunctions);
      if (ordered == null)
        return false;
      _entries = ordered;
      return true;
    }
    public int EdgeCount
    {
      get { return _entries.Count; }
    }
    internal EdgeChain Duplicate()
    {
      var output = new EdgeChain(_mesh);
      foreach (var entry in _entries)
      {
        output._entries.Add(entry.Duplicate());
      }
      return output;
    }
    public Point3d StartPoint
    {
      get { return Utilities.TopVertexPoint(_mesh, _entries.First().StartVertexIndex); }
    }
    public Point3d EndPoint
    {
      get { return Utilities.TopVertexPoint(_mesh, _entries.Last().EndVertexIndex); }
    }
    public int VertexCount
    {
      // Example: three open edges have four vertices, while a closed loop of three edges has
      // three, because the last end repeats the first start.
      get { return IsClosed ? EdgeCount : EdgeCount + 1; }
    }
    public bool IsClosed
    {
      // Compares the exact positions of the first start vertex and the last end vertex, so the
      // result depends on the entry order. An empty chain throws here.
      get { return StartPoint == EndPoint; }
    }
    public int TopVertexIndex(int index)
    {
      // Index 0 is the first entry's start, and index k is the end of entry k - 1; for example,
      // index 2 reads entries[1].EndVertexIndex.
      if (index == 0)
        return _entries[0].StartVertexIndex;
      else if (index < VertexCount)
        return _entries[index - 1].EndVertexIndex;
      else
        throw new ArgumentException("Invalid index for ExtendedEdgeChain.TopVertexIndex");
    }
    public Point3d TopVertex(int index, out int tvi)
    {
      tvi = TopVertexIndex(index);
      return Utilities.TopVertexPoint(_mesh, tvi);
    }
  }
}
