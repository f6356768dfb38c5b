// Stand-in for more of the host's point and vector structs (Rhino.Geometry): unset values, angles, parallel tests,
// tolerant comparison, and exact equality of float points (so coincident mesh vertices can be matched).
using System;

namespace Rhino.Geometry
{
  public partial struct Point3d
  {
    public double DistanceToSquared(Point3d other) { var v = this - other; return v * v; }
    public bool EpsilonEquals(Point3d other, double epsilon) =>
      Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;
    public static Point3d operator +(Point3d a, Vector3f v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
    public static Point3d operator -(Point3d a) => new Point3d(-a.X, -a.Y, -a.Z);
  }

  public partial struct Vector3d
  {
    public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
    public double SquareLength => X * X + Y * Y + Z * Z;
    public bool IsTiny() => IsTiny(RhinoMath.ZeroTolerance);
    public bool IsTiny(double tolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
    public bool Reverse() { X = -X; Y = -Y; Z = -Z; return true; }
    public static Vector3d Multiply(Vector3d v, double t) => v * t;
    public static double Multiply(Vector3d a, Vector3d b) => a * b;
    public static Vector3d Add(Vector3d a, Vector3d b) => a + b;

    /// <summary>The angle between two vectors in radians; Unset when either is zero.</summary>
    public static double VectorAngle(Vector3d a, Vector3d b)
    {
      if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
      return Math.Acos(Math.Max(-1, Math.Min(1, a * b)));
    }

    /// <summary>1 when parallel, -1 when anti-parallel, 0 otherwise, within one degree.</summary>
    public int IsParallelTo(Vector3d other) => IsParallelTo(other, RhinoMath.ToRadians(1.0));
    public int IsParallelTo(Vector3d other, double angleTolerance)
    {
      var a = this; var b = other;
      if (!a.Unitize() || !b.Unitize()) return 0;
      var c = a * b;
      var cos = Math.Cos(angleTolerance);
      return c >= cos ? 1 : c <= -cos ? -1 : 0;
    }

    public bool IsPerpendicularTo(Vector3d other)
    {
      var a = this; var b = other;
      return a.Unitize() && b.Unitize() && Math.Abs(a * b) <= Math.Sin(RhinoMath.ToRadians(1.0));
    }
  }

  public partial struct Point3f
  {
    internal const float UnsetSingle = -1.234321e+38f;
    public static Point3f Unset => new Point3f(UnsetSingle, UnsetSingle, UnsetSingle);
    public bool IsValid => Valid(X) && Valid(Y) && Valid(Z);
    internal static bool Valid(float x) => x != UnsetSingle && !float.IsNaN(x) && !float.IsInfinity(x);
    public double DistanceTo(Point3f other) => new Point3d(this).DistanceTo(new Point3d(other));
    public static Vector3f operator -(Point3f a, Point3f b) => new Vector3f(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static bool operator ==(Point3f a, Point3f b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3f a, Point3f b) => !(a == b);
    public override bool Equals(object obj) => obj is Point3f p && p == this;
    // 0 and -0 are equal, so they hash alike.
    public override int GetHashCode() => (X + 0f).GetHashCode() ^ ((Y + 0f).GetHashCode() * 31) ^ ((Z + 0f).GetHashCode() * 961);
  }

  public partial struct Vector3f
  {
    public static Vector3f Unset => new Vector3f(Point3f.UnsetSingle, Point3f.UnsetSingle, Point3f.UnsetSingle);
    public static Vector3f Zero => new Vector3f(0, 0, 0);
    public bool IsValid => Point3f.Valid(X) && Point3f.Valid(Y) && Point3f.Valid(Z);
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public bool IsZero => X == 0 && Y == 0 && Z == 0;
    public bool Unitize()
    {
      var len = (float)Length;
      if (len <= 0) return false;
      X /= len; Y /= len; Z /= len;
      return true;
    }
    public void Reverse() { X = -X; Y = -Y; Z = -Z; }
    public static Vector3f operator -(Vector3f v) => new Vector3f(-v.X, -v.Y, -v.Z);
    public static Vector3f operator *(float t, Vector3f v) => v * t;
    public static Vector3f operator *(Vector3f v, float t) => new Vector3f(v.X * t, v.Y * t, v.Z * t);
    public static float operator *(Vector3f a, Vector3f b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static Vector3f operator +(Vector3f a, Vector3f b) => new Vector3f(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
  }
}
