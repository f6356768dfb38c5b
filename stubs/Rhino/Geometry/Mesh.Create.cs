// Stand-in for the host's mesh primitives (Rhino.Geometry.Mesh.CreateFromPlane, CreateFromBox): a grid of quads on a
// plane, and a closed box of quads on the surface of a lattice through eight corners (bottom four counter-clockwise,
// then the top four), faces pointing out, vertices shared along the box's edges.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    public static Mesh CreateFromPlane(Plane plane, Interval xInterval, Interval yInterval, int xCount, int yCount)
    {
      if (xCount < 1 || yCount < 1 || !plane.IsValid) return null;
      var mesh = new Mesh();
      for (var j = 0; j <= yCount; j++)
        for (var i = 0; i <= xCount; i++)
          mesh.Vertices.Add(plane.PointAt(xInterval.ParameterAt((double)i / xCount), yInterval.ParameterAt((double)j / yCount)));
      for (var j = 0; j < yCount; j++)
        for (var i = 0; i < xCount; i++)
        {
          var a = j * (xCount + 1) + i;
          mesh.Faces.AddFace(a, a + 1, a + xCount + 2, a + xCount + 1);
        }
      mesh.Normals.ComputeNormals();
      return mesh;
    }

    public static Mesh CreateFromBox(BoundingBox box, int xCount, int yCount, int zCount)
    {
      Point3d a = box.Min, b = box.Max;
      return CreateFromBox(new[]
      {
        a, new Point3d(b.X, a.Y, a.Z), new Point3d(b.X, b.Y, a.Z), new Point3d(a.X, b.Y, a.Z),
        new Point3d(a.X, a.Y, b.Z), new Point3d(b.X, a.Y, b.Z), b, new Point3d(a.X, b.Y, b.Z)
      }, xCount, yCount, zCount);
    }

    public static Mesh CreateFromBox(IEnumerable<Point3d> corners, int xCount, int yCount, int zCount)
    {
      var c = new List<Point3d>(corners);
      if (c.Count != 8 || xCount < 1 || yCount < 1 || zCount < 1) return null;
      int[] n = { xCount, yCount, zCount };
      Point3d At(int i, int j, int k)
      {
        double u = (double)i / n[0], v = (double)j / n[1], w = (double)k / n[2];
        Point3d Bilinear(int o) =>
          new Point3d(0, 0, 0) + (1 - u) * (1 - v) * (Vector3d)c[o] + u * (1 - v) * (Vector3d)c[o + 1] + u * v * (Vector3d)c[o + 2] + (1 - u) * v * (Vector3d)c[o + 3];
        return new Point3d(0, 0, 0) + (1 - w) * (Vector3d)Bilinear(0) + w * (Vector3d)Bilinear(4);
      }
      var mesh = new Mesh();
      var index = new Dictionary<(int, int, int), int>();
      int Vertex(int i, int j, int k)
      {
        if (!index.TryGetValue((i, j, k), out var vi))
          index[(i, j, k)] = vi = mesh.Vertices.Add(At(i, j, k));
        return vi;
      }
      // A mirrored set of corners (drawn clockwise, or with the top below the base) turns every face.
      var flip = Vector3d.CrossProduct(c[1] - c[0], c[3] - c[0]) * (c[4] - c[0]) < 0;
      void Quad(int a, int b, int cc, int d)
      {
        if (flip) mesh.Faces.AddFace(a, d, cc, b); else mesh.Faces.AddFace(a, b, cc, d);
      }
      // Each side: the two axes it spans, in the order that makes its normal point out of the box.
      for (var axis = 0; axis < 3; axis++)
      {
        int p = (axis + 1) % 3, q = (axis + 2) % 3;
        foreach (var side in new[] { 0, n[axis] })
          for (var s = 0; s < n[p]; s++)
            for (var t = 0; t < n[q]; t++)
            {
              int V(int ds, int dt)
              {
                var ijk = new int[3];
                ijk[axis] = side; ijk[p] = s + ds; ijk[q] = t + dt;
                return Vertex(ijk[0], ijk[1], ijk[2]);
              }
              if (side == 0) Quad(V(0, 0), V(0, 1), V(1, 1), V(1, 0));
              else Quad(V(0, 0), V(1, 0), V(1, 1), V(0, 1));
            }
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }
  }
}
