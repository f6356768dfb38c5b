// Stand-in for the host's box (Rhino.Geometry.Box): a plane and an interval along each of its axes; and the box mesh.
using System.Globalization;

namespace Rhino.Geometry
{
  public partial struct Box
  {
    public Box(BoundingBox bbox)
    {
      Plane = Plane.WorldXY;
      X = new Interval(bbox.Min.X, bbox.Max.X);
      Y = new Interval(bbox.Min.Y, bbox.Max.Y);
      Z = new Interval(bbox.Min.Z, bbox.Max.Z);
    }

    public Plane Plane { get; set; }
    public Interval X { get; set; }
    public Interval Y { get; set; }
    public Interval Z { get; set; }
    public bool IsValid => Plane.IsValid && X.Length > 0 && Y.Length > 0 && Z.Length > 0;

    /// <summary>The point at normalized parameters (0 to 1 along each interval).</summary>
    public Point3d PointAt(double x, double y, double z) =>
      Plane.Origin + Plane.XAxis * X.ParameterAt(x) + Plane.YAxis * Y.ParameterAt(y) + Plane.ZAxis * Z.ParameterAt(z);

    public override string ToString() =>
      string.Format(CultureInfo.InvariantCulture, "Box {0} x {1} x {2}", X.Length, Y.Length, Z.Length);
  }

  public partial class Mesh
  {
    /// <summary>
    /// Six sides of quads, xCount by yCount by zCount along the box's axes, facing out. Each side has its own
    /// vertices, so the mesh is unwelded along the box's edges.
    /// </summary>
    public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
    {
      if (!box.IsValid || xCount < 1 || yCount < 1 || zCount < 1)
        return null;
      var mesh = new Mesh();
      var counts = new[] { xCount, yCount, zCount };
      // Each side: the axis it is fixed on and where, then the two axes it spans in the order that makes it face out.
      foreach (var (axis, at, u, v) in new[] { (2, 0, 1, 0), (2, 1, 0, 1), (1, 0, 0, 2), (1, 1, 2, 0), (0, 0, 2, 1), (0, 1, 1, 2) })
      {
        var start = mesh.Vertices.Count;
        for (var j = 0; j <= counts[v]; j++)
          for (var i = 0; i <= counts[u]; i++)
          {
            var t = new double[3];
            t[axis] = at;
            t[u] = (double)i / counts[u];
            t[v] = (double)j / counts[v];
            mesh.Vertices.Add(box.PointAt(t[0], t[1], t[2]));
          }
        for (var j = 0; j < counts[v]; j++)
          for (var i = 0; i < counts[u]; i++)
          {
            var a = start + j * (counts[u] + 1) + i;
            mesh.Faces.AddFace(a, a + 1, a + counts[u] + 2, a + counts[u] + 1);
          }
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }
  }
}
