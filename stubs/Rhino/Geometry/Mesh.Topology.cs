// Stand-in for the host's mesh topology (Rhino.Geometry.Collections.MeshTopologyVertexList/MeshTopologyEdgeList and
// Rhino.IndexPair): mesh vertices at the same location share a topology vertex; every distinct pair of topology
// vertices that a face side joins is a topology edge. Built from the mesh on first use and again after the vertices or
// faces change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino
{
  public struct IndexPair : IEnumerable<int>
  {
    public IndexPair(int i, int j) { I = i; J = j; }
    public int I { get; set; }
    public int J { get; set; }
    public int Count => 2;
    public int this[int index]
    {
      get => index == 0 ? I : index == 1 ? J : throw new IndexOutOfRangeException();
      set { if (index == 0) I = value; else if (index == 1) J = value; else throw new IndexOutOfRangeException(); }
    }
    public IEnumerator<int> GetEnumerator() { yield return I; yield return J; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public override string ToString() => $"{I},{J}";
  }
}

namespace Rhino.Geometry
{
  public partial struct MeshFace
  {
    public int this[int index]
    {
      get
      {
        switch (index) { case 0: return A; case 1: return B; case 2: return C; case 3: return D; }
        throw new IndexOutOfRangeException();
      }
      set
      {
        switch (index) { case 0: A = value; break; case 1: B = value; break; case 2: C = value; break; case 3: D = value; break; default: throw new IndexOutOfRangeException(); }
      }
    }

    /// <summary>The face's corners in order: three for a triangle, four for a quad.</summary>
    internal int[] Corners => IsQuad ? new[] { A, B, C, D } : new[] { A, B, C };
  }

  public partial class Mesh
  {
    MeshTopology m_topology;

    /// <summary>A count that changes whenever the vertices or faces change; the topology is rebuilt when it does.</summary>
    internal long ShapeVersion => Vertices.Version * 1000003L + Faces.Version;

    internal MeshTopology Topology
    {
      get
      {
        if (m_topology == null || m_topology.Version != ShapeVersion)
          m_topology = new MeshTopology(this);
        return m_topology;
      }
    }

    public MeshTopologyVertexList TopologyVertices => new MeshTopologyVertexList(this);
    public MeshTopologyEdgeList TopologyEdges => new MeshTopologyEdgeList(this);

    public void DestroyTopology() { m_topology = null; }
  }

  /// <summary>The topology tables of one state of a mesh.</summary>
  class MeshTopology
  {
    internal readonly long Version;
    internal readonly int[] VertexToTop;                     // mesh vertex -> topology vertex
    internal readonly List<List<int>> TopToVertices = new List<List<int>>();
    internal readonly List<IndexPair> Edges = new List<IndexPair>(); // I < J
    internal readonly List<List<int>> EdgeFaces = new List<List<int>>();
    internal readonly int[][] FaceEdges;                     // per face, edge k ends at corner k (from corner k-1)
    internal readonly List<List<int>> TopEdges = new List<List<int>>();
    internal readonly List<List<int>> TopFaces = new List<List<int>>();
    readonly Dictionary<(int, int), int> m_edge_index = new Dictionary<(int, int), int>();

    internal MeshTopology(Mesh mesh)
    {
      Version = mesh.ShapeVersion;
      var n = mesh.Vertices.Count;
      VertexToTop = new int[n];
      var by_location = new Dictionary<Point3f, int>();
      for (var vi = 0; vi < n; vi++)
      {
        var p = mesh.Vertices[vi];
        if (!by_location.TryGetValue(p, out var tvi))
        {
          tvi = TopToVertices.Count;
          by_location.Add(p, tvi);
          TopToVertices.Add(new List<int>());
          TopEdges.Add(new List<int>());
          TopFaces.Add(new List<int>());
        }
        VertexToTop[vi] = tvi;
        TopToVertices[tvi].Add(vi);
      }

      FaceEdges = new int[mesh.Faces.Count][];
      for (var fi = 0; fi < mesh.Faces.Count; fi++)
      {
        var corners = mesh.Faces[fi].Corners;
        FaceEdges[fi] = new int[corners.Length];
        for (var k = 0; k < corners.Length; k++)
        {
          var a = Top(corners[(k + corners.Length - 1) % corners.Length]);
          var b = Top(corners[k]);
          if (!TopFaces[b].Contains(fi)) TopFaces[b].Add(fi);
          if (a == b) { FaceEdges[fi][k] = -1; continue; }
          var key = (Math.Min(a, b), Math.Max(a, b));
          if (!m_edge_index.TryGetValue(key, out var ei))
          {
            ei = Edges.Count;
            m_edge_index.Add(key, ei);
            Edges.Add(new IndexPair(key.Item1, key.Item2));
            EdgeFaces.Add(new List<int>());
            TopEdges[key.Item1].Add(ei);
            TopEdges[key.Item2].Add(ei);
          }
          FaceEdges[fi][k] = ei;
          if (!EdgeFaces[ei].Contains(fi)) EdgeFaces[ei].Add(fi);
        }
      }
    }

    int Top(int vi) => vi >= 0 && vi < VertexToTop.Length ? VertexToTop[vi] : throw new IndexOutOfRangeException("face corner " + vi);

    internal int EdgeIndex(int tva, int tvb) => m_edge_index.TryGetValue((Math.Min(tva, tvb), Math.Max(tva, tvb)), out var ei) ? ei : -1;
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshVertexList
  {
    internal int Version;
  }

  public partial class MeshFaceList
  {
    internal int Version;
  }

  public class MeshTopologyVertexList : IEnumerable<Point3f>
  {
    readonly Mesh m_mesh;
    internal MeshTopologyVertexList(Mesh mesh) { m_mesh = mesh; }
    MeshTopology T => m_mesh.Topology;

    public int Count => T.TopToVertices.Count;
    public Point3f this[int topologyVertexIndex]
    {
      get => m_mesh.Vertices[T.TopToVertices[topologyVertexIndex][0]];
      set
      {
        // Moving a topology vertex moves every mesh vertex that shares it.
        foreach (var vi in T.TopToVertices[topologyVertexIndex].ToArray())
          m_mesh.Vertices[vi] = value;
      }
    }

    public int TopologyVertexIndex(int vertexIndex) => T.VertexToTop[vertexIndex];
    public int[] MeshVertexIndices(int topologyVertexIndex) => T.TopToVertices[topologyVertexIndex].ToArray();
    public int[] ConnectedEdges(int topologyVertexIndex) => T.TopEdges[topologyVertexIndex].ToArray();
    public int[] ConnectedFaces(int topologyVertexIndex) => T.TopFaces[topologyVertexIndex].ToArray();
    public int[] ConnectedTopologyVertices(int topologyVertexIndex) =>
      T.TopEdges[topologyVertexIndex].Select(ei => T.Edges[ei].I == topologyVertexIndex ? T.Edges[ei].J : T.Edges[ei].I).ToArray();

    public IEnumerator<Point3f> GetEnumerator() { for (var i = 0; i < Count; i++) yield return this[i]; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshTopologyEdgeList
  {
    readonly Mesh m_mesh;
    internal MeshTopologyEdgeList(Mesh mesh) { m_mesh = mesh; }
    MeshTopology T => m_mesh.Topology;

    public int Count => T.Edges.Count;
    public IndexPair GetTopologyVertices(int topologyEdgeIndex) => T.Edges[topologyEdgeIndex];
    public int[] GetConnectedFaces(int topologyEdgeIndex) => T.EdgeFaces[topologyEdgeIndex].ToArray();

    /// <summary>Faces on the edge; for each, whether the face runs along the edge from I to J.</summary>
    public int[] GetConnectedFaces(int topologyEdgeIndex, out bool[] faceOrientationMatchesEdgeDirection)
    {
      var faces = GetConnectedFaces(topologyEdgeIndex);
      var edge = T.Edges[topologyEdgeIndex];
      faceOrientationMatchesEdgeDirection = new bool[faces.Length];
      for (var i = 0; i < faces.Length; i++)
      {
        var corners = m_mesh.Faces[faces[i]].Corners;
        for (var k = 0; k < corners.Length; k++)
          if (T.VertexToTop[corners[k]] == edge.I && T.VertexToTop[corners[(k + 1) % corners.Length]] == edge.J)
            faceOrientationMatchesEdgeDirection[i] = true;
      }
      return faces;
    }

    public Line EdgeLine(int topologyEdgeIndex)
    {
      var edge = T.Edges[topologyEdgeIndex];
      var tv = m_mesh.TopologyVertices;
      return new Line(tv[edge.I], tv[edge.J]);
    }

    /// <summary>The edges of the face's sides, in order: edge k runs from corner k-1 to corner k.</summary>
    public int[] GetEdgesForFace(int faceIndex) => T.FaceEdges[faceIndex].ToArray();

    public int[] GetEdgesForFace(int faceIndex, out bool[] sameOrientation)
    {
      var edges = GetEdgesForFace(faceIndex);
      var corners = m_mesh.Faces[faceIndex].Corners;
      sameOrientation = new bool[edges.Length];
      for (var k = 0; k < edges.Length; k++)
        sameOrientation[k] = edges[k] >= 0 && T.Edges[edges[k]].I == T.VertexToTop[corners[(k + corners.Length - 1) % corners.Length]];
      return edges;
    }

    public int GetEdgeIndex(int topologyVertex1, int topologyVertex2) => T.EdgeIndex(topologyVertex1, topologyVertex2);

    public bool IsSwappedEdge(int topologyEdgeIndex) => false;
  }
}
