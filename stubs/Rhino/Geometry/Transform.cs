// Stand-in for the host's 4x4 transformation (Rhino.Geometry.Transform): translations, scales, rotations about an
// axis parallel to z, products, and applying them to points and vectors.
using System;

namespace Rhino.Geometry
{
  public partial struct Transform
  {
    public double M00, M01, M02, M03;
    public double M10, M11, M12, M13;
    public double M20, M21, M22, M23;
    public double M30, M31, M32, M33;

    public Transform(double diagonalValue)
    {
      this = default(Transform);
      M00 = M11 = M22 = diagonalValue;
      M33 = 1.0;
    }

    public static Transform Identity => new Transform(1.0);

    public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);
    public static Transform Translation(double dx, double dy, double dz)
    {
      var xform = Identity;
      xform.M03 = dx;
      xform.M13 = dy;
      xform.M23 = dz;
      return xform;
    }

    public static Transform Scale(Point3d anchor, double scaleFactor) =>
      Scale(new Plane(anchor, Vector3d.XAxis, Vector3d.YAxis), scaleFactor, scaleFactor, scaleFactor);

    /// <summary>Scales by x, y and z along the plane's axes, keeping the plane's origin fixed.</summary>
    public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor)
    {
      Vector3d x = plane.XAxis, y = plane.YAxis, z = plane.ZAxis;
      double M(double a, double b, double c, double d, double e, double f) =>
        xScaleFactor * a * b + yScaleFactor * c * d + zScaleFactor * e * f;
      var xform = Identity;
      xform.M00 = M(x.X, x.X, y.X, y.X, z.X, z.X); xform.M01 = M(x.X, x.Y, y.X, y.Y, z.X, z.Y); xform.M02 = M(x.X, x.Z, y.X, y.Z, z.X, z.Z);
      xform.M10 = M(x.Y, x.X, y.Y, y.X, z.Y, z.X); xform.M11 = M(x.Y, x.Y, y.Y, y.Y, z.Y, z.Y); xform.M12 = M(x.Y, x.Z, y.Y, y.Z, z.Y, z.Z);
      xform.M20 = M(x.Z, x.X, y.Z, y.X, z.Z, z.X); xform.M21 = M(x.Z, x.Y, y.Z, y.Y, z.Z, z.Y); xform.M22 = M(x.Z, x.Z, y.Z, y.Z, z.Z, z.Z);
      return xform.KeepingFixed(plane.Origin);
    }

    /// <summary>Rotation by an angle in radians about the axis through the centre parallel to z.</summary>
    public static Transform Rotation(double angleRadians, Point3d rotationCenter)
    {
      double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
      var xform = Identity;
      xform.M00 = c; xform.M01 = -s;
      xform.M10 = s; xform.M11 = c;
      return xform.KeepingFixed(rotationCenter);
    }

    // Sets the translation so that the linear part leaves the point where it is.
    Transform KeepingFixed(Point3d point)
    {
      var moved = this * point;
      M03 += point.X - moved.X;
      M13 += point.Y - moved.Y;
      M23 += point.Z - moved.Z;
      return this;
    }

    double[] Values => new[] { M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33 };

    public bool IsValid => Array.TrueForAll(Values, RhinoMath.IsValidDouble);
    public bool IsIdentity => this == Identity;

    public static Transform operator *(Transform a, Transform b)
    {
      double[] x = a.Values, y = b.Values, r = new double[16];
      for (var i = 0; i < 4; i++)
        for (var j = 0; j < 4; j++)
          for (var k = 0; k < 4; k++)
            r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
      return new Transform
      {
        M00 = r[0], M01 = r[1], M02 = r[2], M03 = r[3],
        M10 = r[4], M11 = r[5], M12 = r[6], M13 = r[7],
        M20 = r[8], M21 = r[9], M22 = r[10], M23 = r[11],
        M30 = r[12], M31 = r[13], M32 = r[14], M33 = r[15]
      };
    }

    public static Point3d operator *(Transform m, Point3d p)
    {
      var w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33;
      if (w == 0) w = 1;
      return new Point3d(
        (m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03) / w,
        (m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13) / w,
        (m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23) / w);
    }

    public static Vector3d operator *(Transform m, Vector3d v) => new Vector3d(
      m.M00 * v.X + m.M01 * v.Y + m.M02 * v.Z,
      m.M10 * v.X + m.M11 * v.Y + m.M12 * v.Z,
      m.M20 * v.X + m.M21 * v.Y + m.M22 * v.Z);

    public static bool operator ==(Transform a, Transform b)
    {
      double[] x = a.Values, y = b.Values;
      for (var i = 0; i < 16; i++)
        if (x[i] != y[i]) return false;
      return true;
    }
    public static bool operator !=(Transform a, Transform b) => !(a == b);
    public override bool Equals(object obj) => obj is Transform t && t == this;
    public override int GetHashCode() => M03.GetHashCode() ^ M13.GetHashCode() ^ M00.GetHashCode();
  }
}
