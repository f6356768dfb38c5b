// Stand-in for the host's mesh checks (Rhino.Geometry.Mesh and its face and n-gon lists, RhinoObject.Description):
// faces of no area (wholly, or a quad with one triangle of none), faces repeating another's corners, pairs of faces
// that cut through each other (faces that share a corner are not compared; triangles cross when an edge of one passes
// through the other), pieces connected across edges, n-gon validity and a short description of an object.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.FileIO;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    /// <summary>The number of pieces whose faces connect across shared edges.</summary>
    public int DisjointMeshCount
    {
      get
      {
        var edges = TopologyEdges;
        var piece = new int[Faces.Count];
        var count = 0;
        for (var seed = 0; seed < Faces.Count; seed++)
        {
          if (piece[seed] != 0) continue;
          piece[seed] = ++count;
          var stack = new Stack<int>(new[] { seed });
          while (stack.Count > 0)
            foreach (var e in edges.GetEdgesForFace(stack.Pop()).Where(e => e >= 0))
              foreach (var f in edges.GetConnectedFaces(e).Where(f => piece[f] == 0))
              {
                piece[f] = count;
                stack.Push(f);
              }
        }
        return count;
      }
    }

    /// <summary>The face's corners as one or two triangles.</summary>
    internal IEnumerable<Point3d[]> TrianglesOf(int faceIndex) =>
      Triangles(Faces[faceIndex]).Select(t => t.Select(v => Vertices.Point3dAt(v)).ToArray());

    internal static double Area(Point3d[] t) => Vector3d.CrossProduct(t[1] - t[0], t[2] - t[0]).Length / 2;

    /// <summary>Whether the segment passes through the triangle.</summary>
    static bool Crosses(Point3d from, Point3d to, Point3d[] t)
    {
      var dir = to - from;
      Vector3d e1 = t[1] - t[0], e2 = t[2] - t[0];
      var p = Vector3d.CrossProduct(dir, e2);
      var det = e1 * p;
      if (Math.Abs(det) < RhinoMath.ZeroTolerance) return false;
      var s = from - t[0];
      var u = s * p / det;
      if (u < 0 || u > 1) return false;
      var q = Vector3d.CrossProduct(s, e1);
      var v = dir * q / det;
      if (v < 0 || u + v > 1) return false;
      var w = e2 * q / det;
      return w >= 0 && w <= 1;
    }

    internal static bool Clash(Point3d[] a, Point3d[] b) =>
      Enumerable.Range(0, 3).Any(k => Crosses(a[k], a[(k + 1) % 3], b) || Crosses(b[k], b[(k + 1) % 3], a));
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshFaceList
  {
    /// <summary>Faces of no area, and quads with one triangle of no area; false when there are none.</summary>
    public bool GetZeroAreaFaces(out int[] whollyDegenerateFaces, out int[] partiallyDegenerateFaces)
    {
      var wholly = new List<int>();
      var partly = new List<int>();
      for (var fi = 0; fi < Count; fi++)
      {
        var areas = Owner.TrianglesOf(fi).Select(Mesh.Area).ToList();
        if (areas.Sum() <= RhinoMath.ZeroTolerance) wholly.Add(fi);
        else if (areas.Any(a => a <= RhinoMath.ZeroTolerance)) partly.Add(fi);
      }
      whollyDegenerateFaces = wholly.ToArray();
      partiallyDegenerateFaces = partly.ToArray();
      return wholly.Count + partly.Count > 0;
    }

    /// <summary>The faces whose corners (as locations) are those of an earlier face.</summary>
    public int[] GetDuplicateFaces()
    {
      var seen = new HashSet<string>();
      var rc = new List<int>();
      for (var fi = 0; fi < Count; fi++)
      {
        var key = string.Join(" ", GetTopologicalVertices(fi).Distinct().OrderBy(v => v));
        if (!seen.Add(key)) rc.Add(fi);
      }
      return rc.ToArray();
    }

    /// <summary>Pairs of faces that cut through each other; all of them when maxPairCount is not positive.</summary>
    public IndexPair[] GetClashingFacePairs(int maxPairCount)
    {
      var corners = Enumerable.Range(0, Count).Select(fi => new HashSet<int>(GetTopologicalVertices(fi))).ToList();
      var boxes = Enumerable.Range(0, Count).Select(fi => new BoundingBox(Owner.TrianglesOf(fi).SelectMany(t => t))).ToList();
      var rc = new List<IndexPair>();
      for (var i = 0; i < Count; i++)
        for (var j = i + 1; j < Count; j++)
        {
          if (corners[i].Overlaps(corners[j]) || !BoundingBox.Intersection(boxes[i], boxes[j]).IsValid) continue;
          if (!Owner.TrianglesOf(i).Any(a => Owner.TrianglesOf(j).Any(b => Mesh.Clash(a, b)))) continue;
          rc.Add(new IndexPair(i, j));
          if (maxPairCount > 0 && rc.Count >= maxPairCount) return rc.ToArray();
        }
      return rc.ToArray();
    }
  }

  public partial class MeshNgonList
  {
    /// <summary>0 for an n-gon with missing faces or fewer than three corners (the log says why), else its corner count.</summary>
    public int IsValid(int index, TextLog textLog)
    {
      var ngon = L[index];
      if (ngon.BoundaryVertexCount < 3 || ngon.FaceCount == 0 || ngon.FaceIndexList().Any(f => f >= m_mesh.Faces.Count))
      {
        textLog?.Print("N-gon {0} is not valid.\n", index);
        return 0;
      }
      return ngon.BoundaryVertexCount;
    }
  }
}

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    /// <summary>A short description: the kind of object and, for a mesh, its counts.</summary>
    public void Description(TextLog textLog)
    {
      textLog.Print("{0} object, id {1}\n", ObjectType, Id);
      if (Geometry is Geometry.Mesh mesh)
        textLog.Print("{0} mesh: {1} vertices, {2} faces ({3} quads, {4} triangles)\n", mesh.IsClosed ? "Closed" : "Open",
          mesh.Vertices.Count, mesh.Faces.Count, mesh.Faces.Count(f => f.IsQuad), mesh.Faces.Count(f => f.IsTriangle));
    }
  }
}
