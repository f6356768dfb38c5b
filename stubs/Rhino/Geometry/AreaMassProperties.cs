// Stand-in for the host's area properties (Rhino.Geometry.AreaMassProperties): the area of a mesh, face by face.
using System;

namespace Rhino.Geometry
{
  public class AreaMassProperties
  {
    public double Area { get; private set; }

    public static AreaMassProperties Compute(Mesh mesh)
    {
      if (mesh == null) return null;
      var area = 0.0;
      foreach (var f in mesh.Faces)
      {
        Point3d a = mesh.Vertices[f.A], b = mesh.Vertices[f.B], c = mesh.Vertices[f.C];
        area += Vector3d.CrossProduct(b - a, c - a).Length / 2;
        if (f.IsQuad) area += Vector3d.CrossProduct(c - a, (Point3d)mesh.Vertices[f.D] - a).Length / 2;
      }
      return new AreaMassProperties { Area = area };
    }
  }
}
