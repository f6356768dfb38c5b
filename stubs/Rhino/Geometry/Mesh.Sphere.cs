// Stand-in for the host's sphere meshes (Rhino.Geometry.Mesh.CreateFromSphere, CreateIcoSphere, CreateQuadSphere):
// a latitude/longitude mesh (triangles at the poles, quads between), an icosahedron and a cube, each subdivision
// splitting every face in four, with all vertices on the sphere and the faces turned outward.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    /// <summary>xCount faces around, yCount from pole to pole.</summary>
    public static Mesh CreateFromSphere(Sphere sphere, int xCount, int yCount)
    {
      if (!sphere.IsValid || xCount < 3 || yCount < 2) return null;
      var mesh = new Mesh();
      mesh.Vertices.Add(sphere.PointAt(0, Math.PI / 2));
      for (var r = 1; r < yCount; r++)
        for (var i = 0; i < xCount; i++)
          mesh.Vertices.Add(sphere.PointAt(2 * Math.PI * i / xCount, Math.PI / 2 - Math.PI * r / yCount));
      var south = mesh.Vertices.Add(sphere.PointAt(0, -Math.PI / 2));
      int At(int ring, int i) => 1 + (ring - 1) * xCount + i % xCount;
      for (var i = 0; i < xCount; i++)
      {
        mesh.Faces.AddFace(0, At(1, i), At(1, i + 1));
        for (var r = 1; r < yCount - 1; r++)
          mesh.Faces.AddFace(At(r, i), At(r + 1, i), At(r + 1, i + 1), At(r, i + 1));
        mesh.Faces.AddFace(At(yCount - 1, i), south, At(yCount - 1, i + 1));
      }
      mesh.RebuildNormals();
      return mesh;
    }

    public static Mesh CreateIcoSphere(Sphere sphere, int subdivisions)
    {
      var t = (1 + Math.Sqrt(5)) / 2;
      var points = new List<Vector3d>
      {
        new Vector3d(-1, t, 0), new Vector3d(1, t, 0), new Vector3d(-1, -t, 0), new Vector3d(1, -t, 0),
        new Vector3d(0, -1, t), new Vector3d(0, 1, t), new Vector3d(0, -1, -t), new Vector3d(0, 1, -t),
        new Vector3d(t, 0, -1), new Vector3d(t, 0, 1), new Vector3d(-t, 0, -1), new Vector3d(-t, 0, 1)
      };
      var faces = new[]
      {
        "0 11 5", "0 5 1", "0 1 7", "0 7 10", "0 10 11", "1 5 9", "5 11 4", "11 10 2", "10 7 6", "7 1 8",
        "3 9 4", "3 4 2", "3 2 6", "3 6 8", "3 8 9", "4 9 5", "2 4 11", "6 2 10", "8 6 7", "9 8 1"
      }.Select(f => f.Split(' ').Select(int.Parse).ToArray()).ToList();
      return SubdividedOnSphere(sphere, points, faces, subdivisions);
    }

    public static Mesh CreateQuadSphere(Sphere sphere, int subdivisions)
    {
      var points = new List<Vector3d>();
      for (var i = 0; i < 8; i++) points.Add(new Vector3d((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
      var faces = new[] { "0 2 3 1", "4 5 7 6", "0 1 5 4", "2 6 7 3", "0 4 6 2", "1 3 7 5" }
        .Select(f => f.Split(' ').Select(int.Parse).ToArray()).ToList();
      return SubdividedOnSphere(sphere, points, faces, subdivisions);
    }

    /// <summary>Splits every face in four, subdivisions times (a quad about its centre), then puts the points on the sphere.</summary>
    static Mesh SubdividedOnSphere(Sphere sphere, List<Vector3d> points, List<int[]> faces, int subdivisions)
    {
      if (!sphere.IsValid || subdivisions < 0) return null;
      for (var s = 0; s < subdivisions; s++)
      {
        var mids = new Dictionary<(int, int), int>();
        int Mid(int a, int b)
        {
          var key = (Math.Min(a, b), Math.Max(a, b));
          if (!mids.TryGetValue(key, out var m)) { m = points.Count; points.Add((points[a] + points[b]) / 2); mids.Add(key, m); }
          return m;
        }
        var next = new List<int[]>();
        foreach (var f in faces)
        {
          var n = f.Length;
          var m = Enumerable.Range(0, n).Select(k => Mid(f[k], f[(k + 1) % n])).ToArray();
          if (n == 3)
          {
            next.Add(new[] { f[0], m[0], m[2] });
            next.Add(new[] { m[0], f[1], m[1] });
            next.Add(new[] { m[2], m[1], f[2] });
            next.Add(new[] { m[0], m[1], m[2] });
            continue;
          }
          var c = points.Count;
          points.Add(f.Aggregate(Vector3d.Zero, (sum, v) => sum + points[v]) / 4);
          for (var k = 0; k < 4; k++)
            next.Add(new[] { f[k], m[k], c, m[(k + 3) % 4] });
        }
        faces = next;
      }
      var mesh = new Mesh();
      var plane = sphere.EquatorialPlane;
      foreach (var p in points)
      {
        var u = p;
        u.Unitize();
        mesh.Vertices.Add(plane.Origin + sphere.Radius * (u.X * plane.XAxis + u.Y * plane.YAxis + u.Z * plane.ZAxis));
      }
      foreach (var f in faces)
      {
        var face = f.Length == 3 ? new MeshFace(f[0], f[1], f[2]) : new MeshFace(f[0], f[1], f[2], f[3]);
        if (FaceNormal(mesh, face) * (mesh.Vertices.Point3dAt(face.A) - sphere.Center) < 0) face = face.Flip();
        mesh.Faces.AddFace(face);
      }
      mesh.RebuildNormals();
      return mesh;
    }
  }
}
