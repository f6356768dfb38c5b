// Stand-in for more of the host's transforms (Rhino.Geometry.Transform.ChangeBasis, Rotation about an axis,
// PlanarProjection) and Point3d.Transform: computed exactly.
using System;

namespace Rhino.Geometry
{
  public partial struct Transform
  {
    /// <summary>The coordinates in plane1 of a point given by its coordinates in plane0 (both taken as orthonormal).</summary>
    public static Transform ChangeBasis(Plane plane0, Plane plane1)
    {
      var from0 = new Transform(1.0)
      {
        M00 = plane0.XAxis.X, M01 = plane0.YAxis.X, M02 = plane0.ZAxis.X, M03 = plane0.Origin.X,
        M10 = plane0.XAxis.Y, M11 = plane0.YAxis.Y, M12 = plane0.ZAxis.Y, M13 = plane0.Origin.Y,
        M20 = plane0.XAxis.Z, M21 = plane0.YAxis.Z, M22 = plane0.ZAxis.Z, M23 = plane0.Origin.Z
      };
      var o = (Vector3d)plane1.Origin;
      var to1 = new Transform(1.0)
      {
        M00 = plane1.XAxis.X, M01 = plane1.XAxis.Y, M02 = plane1.XAxis.Z, M03 = -(plane1.XAxis * o),
        M10 = plane1.YAxis.X, M11 = plane1.YAxis.Y, M12 = plane1.YAxis.Z, M13 = -(plane1.YAxis * o),
        M20 = plane1.ZAxis.X, M21 = plane1.ZAxis.Y, M22 = plane1.ZAxis.Z, M23 = -(plane1.ZAxis * o)
      };
      return to1 * from0;
    }

    /// <summary>A turn by the angle about the axis through the centre (right-handed).</summary>
    public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
    {
      var a = rotationAxis;
      if (!a.Unitize()) return Identity;
      double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians), t = 1 - c;
      var r = new Transform(1.0)
      {
        M00 = t * a.X * a.X + c, M01 = t * a.X * a.Y - s * a.Z, M02 = t * a.X * a.Z + s * a.Y,
        M10 = t * a.X * a.Y + s * a.Z, M11 = t * a.Y * a.Y + c, M12 = t * a.Y * a.Z - s * a.X,
        M20 = t * a.X * a.Z - s * a.Y, M21 = t * a.Y * a.Z + s * a.X, M22 = t * a.Z * a.Z + c
      };
      return Translation((Vector3d)rotationCenter) * r * Translation(-(Vector3d)rotationCenter);
    }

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

  public partial struct Point3d
  {
    public void Transform(Transform xform) => this = xform * this;
  }
}
