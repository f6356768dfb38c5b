// Stand-in for the host's mesh operations (Rhino.Geometry.Mesh) that the mesh tools call: bounds, validity, normals,
// flipping, closest point, offset (with solidify: the offset copy, the original and walls along the naked edges),
// unwelding edges, and polygon meshes (CreateFromClosedPolyline and CreatePatch fill the polygon with triangles by
// ear clipping in its best-fit plane; CreatePatch adds no inner points, whatever the division count).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    /// <summary>Unit normal of a face by the right-hand rule; a quad's from its two diagonals.</summary>
    internal static Vector3d FaceNormal(Mesh mesh, MeshFace f)
    {
      var v = mesh.Vertices;
      var n = f.IsQuad
        ? Vector3d.CrossProduct(v.Point3dAt(f.C) - v.Point3dAt(f.A), v.Point3dAt(f.D) - v.Point3dAt(f.B))
        : Vector3d.CrossProduct(v.Point3dAt(f.B) - v.Point3dAt(f.A), v.Point3dAt(f.C) - v.Point3dAt(f.A));
      n.Unitize();
      return n;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.Select(p => new Point3d(p)));

    public bool IsValid => IsValidWithLog(out _);

    public bool IsValidWithLog(out string log)
    {
      log = "";
      if (Faces.Count == 0) log = "Mesh has no faces.";
      for (var vi = 0; vi < Vertices.Count && log.Length == 0; vi++)
        if (!Vertices[vi].IsValid) log = $"Vertex {vi} has an invalid location.";
      for (var fi = 0; fi < Faces.Count && log.Length == 0; fi++)
        if (!Faces[fi].IsValid(Vertices.Count)) log = $"Face {fi} has invalid vertex indices.";
      if (log.Length == 0 && Normals.Count != 0 && Normals.Count != Vertices.Count) log = "Vertex normal count differs from the vertex count.";
      for (var gi = 0; gi < m_ngons.Count && log.Length == 0; gi++)
        if (m_ngons[gi].FaceIndexList().Any(f => f >= Faces.Count) || m_ngons[gi].BoundaryVertexIndexList().Any(v => v >= Vertices.Count))
          log = $"N-gon {gi} refers to a missing face or vertex.";
      return log.Length == 0;
    }

    public bool RebuildNormals()
    {
      FaceNormals.ComputeFaceNormals();
      return Normals.ComputeNormals();
    }

    /// <summary>The stand-in keeps no surface parameters, so there is nothing to clear.</summary>
    public void ClearSurfaceData() { }

    public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
    {
      if (vertexNormals)
        for (var i = 0; i < Normals.Count; i++) Normals[i] = -Normals[i];
      if (faceNormals)
        for (var i = 0; i < FaceNormals.Count; i++) FaceNormals[i] = -FaceNormals[i];
      if (!faceOrientation) return;
      for (var i = 0; i < Faces.Count; i++) Faces[i] = Faces[i].Flip();
      for (var i = 0; i < m_ngons.Count; i++)
      {
        var b = m_ngons[i].BoundaryVertexIndexList().Select(v => (int)v).ToList();
        b.Reverse(1, b.Count - 1);
        m_ngons[i] = MeshNgon.Create(b, m_ngons[i].FaceIndexList().Select(f => (int)f).ToList());
      }
    }

    static IEnumerable<int[]> Triangles(MeshFace f) =>
      f.IsQuad ? new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } } : new[] { new[] { f.A, f.B, f.C } };

    public Point3d ClosestPoint(Point3d testPoint) => ClosestPoint(testPoint, out var p, out _, 0) >= 0 ? p : Point3d.Unset;

    public int ClosestPoint(Point3d testPoint, out Point3d pointOnMesh, double maximumDistance) =>
      ClosestPoint(testPoint, out pointOnMesh, out _, maximumDistance);

    /// <summary>The face nearest the point (within maximumDistance when that is positive), the point on it and its normal; -1 when none.</summary>
    public int ClosestPoint(Point3d testPoint, out Point3d pointOnMesh, out Vector3d normalAtPoint, double maximumDistance)
    {
      pointOnMesh = Point3d.Unset;
      normalAtPoint = Vector3d.Unset;
      var best = double.MaxValue;
      var rc = -1;
      for (var fi = 0; fi < Faces.Count; fi++)
        foreach (var t in Triangles(Faces[fi]))
        {
          var p = ClosestOnTriangle(testPoint, Vertices.Point3dAt(t[0]), Vertices.Point3dAt(t[1]), Vertices.Point3dAt(t[2]));
          var d = p.DistanceTo(testPoint);
          if (d >= best || (maximumDistance > 0 && d > maximumDistance)) continue;
          best = d; rc = fi; pointOnMesh = p; normalAtPoint = FaceNormal(this, Faces[fi]);
        }
      return rc;
    }

    static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
    {
      Vector3d ab = b - a, ac = c - a, ap = p - a;
      double d1 = ab * ap, d2 = ac * ap;
      if (d1 <= 0 && d2 <= 0) return a;
      var bp = p - b;
      double d3 = ab * bp, d4 = ac * bp;
      if (d3 >= 0 && d4 <= d3) return b;
      var vc = d1 * d4 - d3 * d2;
      if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + d1 / (d1 - d3) * ab;
      var cp = p - c;
      double d5 = ab * cp, d6 = ac * cp;
      if (d6 >= 0 && d5 <= d6) return c;
      var vb = d5 * d2 - d1 * d6;
      if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + d2 / (d2 - d6) * ac;
      var va = d3 * d6 - d5 * d4;
      if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (d4 - d3) / ((d4 - d3) + (d5 - d6)) * (c - b);
      var den = va + vb + vc;
      if (den == 0) return a;
      return a + vb / den * ab + vc / den * ac;
    }

    public Mesh Offset(double distance) => Offset(distance, false);
    public Mesh Offset(double distance, bool solidify) => Offset(distance, solidify, Vector3d.Unset);

    /// <summary>
    /// Moves a copy of every vertex by distance along its vertex normal (or along the direction when one is given).
    /// With solidify the original joins it, facing the other way, with a wall of quads along each naked edge.
    /// </summary>
    public Mesh Offset(double distance, bool solidify, Vector3d direction)
    {
      if (Faces.Count == 0) return null;
      var src = DuplicateMesh();
      if (src.Normals.Count != src.Vertices.Count) src.Normals.ComputeNormals();
      var offset = src.DuplicateMesh();
      for (var vi = 0; vi < src.Vertices.Count; vi++)
      {
        var move = direction.IsValid ? direction * distance : new Vector3d(src.Normals[vi]) * distance;
        offset.Vertices[vi] = (Point3f)(src.Vertices.Point3dAt(vi) + move);
      }
      if (!solidify) { offset.RebuildNormals(); return offset; }

      var n = src.Vertices.Count;
      var rc = offset;
      var original = src.DuplicateMesh();
      if (distance > 0) original.Flip(true, true, true); else rc.Flip(true, true, true);
      rc.Append(original);
      // Walls: for each naked edge a->b as the original face runs it, a quad between the two shells.
      var edges = src.TopologyEdges;
      for (var ei = 0; ei < edges.Count; ei++)
      {
        var faces = edges.GetConnectedFaces(ei);
        if (faces.Length != 1) continue;
        var corners = src.Faces[faces[0]].Corners;
        var tv = edges.GetTopologyVertices(ei);
        for (var k = 0; k < corners.Length; k++)
        {
          int a = corners[k], b = corners[(k + 1) % corners.Length];
          var ta = src.TopologyVertices.TopologyVertexIndex(a);
          var tb = src.TopologyVertices.TopologyVertexIndex(b);
          if (!(ta == tv.I && tb == tv.J || ta == tv.J && tb == tv.I)) continue;
          // rc holds the offset vertices first (0..n-1), then the original's (n..2n-1).
          if (distance > 0) rc.Faces.AddFace(n + a, n + b, b, a);
          else rc.Faces.AddFace(n + b, n + a, a, b);
          break;
        }
      }
      rc.Normals.Clear();
      rc.RebuildNormals();
      return rc;
    }

    /// <summary>
    /// Splits the mesh vertices at the ends of the edges so that the faces on either side of each edge no longer
    /// share them. Faces around a vertex stay together where they meet across an edge that is not being unwelded.
    /// </summary>
    public bool UnweldEdge(IEnumerable<int> edgeIndices, bool modifyNormals)
    {
      var top = Topology;
      var cut = new HashSet<int>(edgeIndices.Where(e => e >= 0 && e < top.Edges.Count));
      if (cut.Count == 0) return false;
      var tvs = new HashSet<int>(cut.SelectMany(e => new[] { top.Edges[e].I, top.Edges[e].J }));
      var changes = new List<(int Face, int Corner, int Vertex)>();
      var new_vertices = new List<int>();
      foreach (var tv in tvs)
      {
        var faces = top.TopFaces[tv];
        // The mesh vertex each face uses at this topology vertex.
        var at = faces.ToDictionary(fi => fi, fi => Faces[fi].Corners.First(v => top.VertexToTop[v] == tv));
        var group = faces.ToDictionary(fi => fi, fi => fi);
        int Root(int f) { while (group[f] != f) f = group[f]; return f; }
        foreach (var ei in top.TopEdges[tv])
        {
          if (cut.Contains(ei)) continue;
          var ef = top.EdgeFaces[ei];
          for (var i = 1; i < ef.Count; i++)
            if (at[ef[0]] == at[ef[i]]) group[Root(ef[i])] = Root(ef[0]);
        }
        var claimed = new HashSet<int>();
        foreach (var g in faces.GroupBy(Root))
        {
          var vi = at[g.First()];
          if (claimed.Add(vi)) continue;
          var copy = Vertices.Count + new_vertices.Count;
          new_vertices.Add(vi);
          foreach (var fi in g)
            for (var k = 0; k < 4; k++)
              if (Faces[fi][k] == vi) changes.Add((fi, k, copy));
        }
      }
      foreach (var vi in new_vertices)
      {
        Vertices.Add(Vertices[vi]);
        if (Normals.Count == Vertices.Count - 1) Normals.Add(Normals[vi]);
        if (VertexColors.Count == Vertices.Count - 1) VertexColors.Add(VertexColors[vi]);
        if (TextureCoordinates.Count == Vertices.Count - 1) TextureCoordinates.Add(TextureCoordinates[vi]);
      }
      foreach (var c in changes)
      {
        var f = Faces[c.Face];
        f[c.Corner] = c.Vertex;
        Faces[c.Face] = f;
      }
      if (modifyNormals && new_vertices.Count > 0)
        Normals.ComputeNormals();
      return true;
    }

    public static Mesh CreateFromClosedPolyline(Polyline polyline)
    {
      if (polyline == null || !polyline.IsClosed) return null;
      return FromPolygon(polyline.Take(polyline.Count - 1).ToList());
    }

    public static Mesh CreatePatch(Polyline outerBoundary, double angleToleranceRadians, Surface pullbackSurface, IEnumerable<Curve> innerBoundaryCurves,
      IEnumerable<Curve> innerBothSideCurves, IEnumerable<Point3d> innerPoints, bool trimback, int divisions)
    {
      if (outerBoundary == null || outerBoundary.Count < 3) return null;
      var points = outerBoundary.ToList();
      if (outerBoundary.IsClosed) points.RemoveAt(points.Count - 1);
      return FromPolygon(points);
    }

    /// <summary>The polygon's points as vertices, in order, and triangles cut off as ears, turning as the polygon does.</summary>
    static Mesh FromPolygon(List<Point3d> points)
    {
      if (points.Count < 3 || Plane.FitPlaneToPoints(points, out var plane) == PlaneFitResult.Failure) return null;
      var uv = points.Select(p => (X: (p - plane.Origin) * plane.XAxis, Y: (p - plane.Origin) * plane.YAxis)).ToArray();
      var mesh = new Mesh();
      foreach (var p in points) mesh.Vertices.Add(p);
      var left = Enumerable.Range(0, points.Count).ToList();
      double Cross(int a, int b, int c) => (uv[b].X - uv[a].X) * (uv[c].Y - uv[a].Y) - (uv[b].Y - uv[a].Y) * (uv[c].X - uv[a].X);
      bool Inside(int p, int a, int b, int c) => Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0;
      while (left.Count > 3)
      {
        var cut = false;
        for (var i = 0; i < left.Count && !cut; i++)
        {
          int a = left[(i + left.Count - 1) % left.Count], b = left[i], c = left[(i + 1) % left.Count];
          if (Cross(a, b, c) <= 0) continue;
          if (left.Any(p => p != a && p != b && p != c && Inside(p, a, b, c))) continue;
          mesh.Faces.AddFace(a, b, c);
          left.RemoveAt(i);
          cut = true;
        }
        if (!cut) return null;
      }
      mesh.Faces.AddFace(left[0], left[1], left[2]);
      mesh.RebuildNormals();
      return mesh;
    }
  }
}
