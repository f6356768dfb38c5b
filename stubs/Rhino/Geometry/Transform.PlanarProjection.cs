// Stand-in for the host's planar projection (Rhino.Geometry.Transform.PlanarProjection): computed exactly.
using System;

namespace Rhino.Geometry
{
  public partial struct Transform
  {
    /// <summary>Moves points straight onto the plane, along its normal.</summary>
    public static Transform PlanarProjection(Plane plane)
    {
      var n = plane.ZAxis;
      n.Unitize();
      var d = n * (Vector3d)plane.Origin;
      return new Transform(1.0)
      {
        M00 = 1 - n.X * n.X, M01 = -n.X * n.Y, M02 = -n.X * n.Z, M03 = d * n.X,
        M10 = -n.Y * n.X, M11 = 1 - n.Y * n.Y, M12 = -n.Y * n.Z, M13 = d * n.Y,
        M20 = -n.Z * n.X, M21 = -n.Z * n.Y, M22 = 1 - n.Z * n.Z, M23 = d * n.Z
      };
    }
  }
}
