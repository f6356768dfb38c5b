// Stand-in for the host's mesh refinement (Rhino.Geometry.MeshRefinements, Mesh.CreateRefinedLoopMesh): Loop
// subdivision done for real, one pass per level. Quads are split in two first; mesh vertices at one place are refined
// as one; every triangle becomes four, with new points on the edges and the old points moved by the formula's weights.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.MeshRefinements;

namespace Rhino.Geometry.MeshRefinements
{
  /// <summary>How an old vertex with n neighbours moves: (1 - n·beta)·vertex + beta·(sum of the neighbours).</summary>
  public enum LoopFormula
  {
    /// <summary>Loop's weights: beta = (5/8 - (3/8 + cos(2π/n)/4)²) / n.</summary>
    Loop,
    /// <summary>Warren's weights: beta = 3/(8n), and 3/16 for n = 3.</summary>
    Warren,
    /// <summary>The centroid of the vertex and its neighbours: beta = 1/(n + 1).</summary>
    Centroid
  }

  /// <summary>What happens along naked edges (edges that do not lie between exactly two faces).</summary>
  public enum CreaseEdges
  {
    /// <summary>Naked edges are creases, refined as a curve of their own: a vertex on two of them moves to 3/4 of itself
    /// and 1/8 of each naked neighbour.</summary>
    Auto,
    /// <summary>Vertices on naked edges stay where they are.</summary>
    Fixed
  }

  public class RefinementSettings
  {
    /// <summary>Number of refinement passes.</summary>
    public int Level { get; set; } = 1;
    public CreaseEdges NakedEdgeMode { get; set; } = CreaseEdges.Auto;
  }
}

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    public static Mesh CreateRefinedLoopMesh(Mesh mesh, LoopFormula formula, RefinementSettings settings)
    {
      if (mesh == null || mesh.Faces.Count == 0)
        return null;
      settings = settings ?? new RefinementSettings();
      var top = mesh.TopologyVertices;
      var points = top.Select(p => (Point3d)p).ToList();
      var triangles = new List<int[]>();
      foreach (var f in mesh.Faces)
      {
        int a = top.TopologyVertexIndex(f.A), b = top.TopologyVertexIndex(f.B), c = top.TopologyVertexIndex(f.C);
        triangles.Add(new[] { a, b, c });
        if (f.IsQuad)
          triangles.Add(new[] { a, c, top.TopologyVertexIndex(f.D) });
      }
      for (var level = 0; level < settings.Level; level++)
        LoopStep(points, triangles, formula, settings.NakedEdgeMode);
      var rc = new Mesh();
      foreach (var p in points) rc.Vertices.Add(p);
      foreach (var t in triangles) rc.Faces.AddFace(t[0], t[1], t[2]);
      rc.Normals.ComputeNormals();
      return rc;
    }

    static (int, int) EdgeKey(int a, int b) => a < b ? (a, b) : (b, a);

    static double LoopBeta(LoopFormula formula, int n)
    {
      switch (formula)
      {
        case LoopFormula.Warren: return n == 3 ? 3.0 / 16 : 3.0 / (8 * n);
        case LoopFormula.Centroid: return 1.0 / (n + 1);
        default:
          var c = 3.0 / 8 + Math.Cos(2 * Math.PI / n) / 4;
          return (5.0 / 8 - c * c) / n;
      }
    }

    static void LoopStep(List<Point3d> points, List<int[]> triangles, LoopFormula formula, CreaseEdges nakedEdges)
    {
      // Each edge (smaller index first) with the corners opposite it, one per face.
      var opposite = new Dictionary<(int, int), List<int>>();
      foreach (var t in triangles)
        for (var k = 0; k < 3; k++)
        {
          var key = EdgeKey(t[k], t[(k + 1) % 3]);
          if (!opposite.TryGetValue(key, out var corners)) opposite.Add(key, corners = new List<int>());
          corners.Add(t[(k + 2) % 3]);
        }
      var neighbours = points.Select(p => new List<int>()).ToList();
      var naked = points.Select(p => new List<int>()).ToList();
      foreach (var e in opposite)
      {
        neighbours[e.Key.Item1].Add(e.Key.Item2);
        neighbours[e.Key.Item2].Add(e.Key.Item1);
        if (e.Value.Count == 2) continue;
        naked[e.Key.Item1].Add(e.Key.Item2);
        naked[e.Key.Item2].Add(e.Key.Item1);
      }
      var refined_points = new List<Point3d>();
      for (var i = 0; i < points.Count; i++)
      {
        var n = neighbours[i].Count;
        if (naked[i].Count > 0)
          refined_points.Add(nakedEdges == CreaseEdges.Auto && naked[i].Count == 2
            ? 0.75 * points[i] + 0.125 * (points[naked[i][0]] + points[naked[i][1]]) : points[i]);
        else if (n == 0)
          refined_points.Add(points[i]);
        else
        {
          var beta = LoopBeta(formula, n);
          var sum = neighbours[i].Aggregate(Point3d.Origin, (s, j) => s + points[j]);
          refined_points.Add((1 - n * beta) * points[i] + beta * sum);
        }
      }
      var edge_point = new Dictionary<(int, int), int>();
      foreach (var e in opposite)
      {
        var ends = points[e.Key.Item1] + points[e.Key.Item2];
        edge_point.Add(e.Key, refined_points.Count);
        refined_points.Add(e.Value.Count == 2 ? 0.375 * ends + 0.125 * (points[e.Value[0]] + points[e.Value[1]]) : 0.5 * ends);
      }
      var refined_triangles = new List<int[]>();
      foreach (var t in triangles)
      {
        int ab = edge_point[EdgeKey(t[0], t[1])], bc = edge_point[EdgeKey(t[1], t[2])], ca = edge_point[EdgeKey(t[2], t[0])];
        refined_triangles.Add(new[] { t[0], ab, ca });
        refined_triangles.Add(new[] { t[1], bc, ab });
        refined_triangles.Add(new[] { t[2], ca, bc });
        refined_triangles.Add(new[] { ab, bc, ca });
      }
      points.Clear();
      points.AddRange(refined_points);
      triangles.Clear();
      triangles.AddRange(refined_triangles);
    }
  }
}
