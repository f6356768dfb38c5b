// Stand-in for more of the host's geometry (Rhino.Geometry): NURBS curves by degree and point count with uniform knots,
// the tangent at a curve's start, more transforms (change of basis, rotation about an axis, products), plane equality,
// moving a point, an interval's middle, boxes by corner numbers and polylines from polyline curves.
using System;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class NurbsCurve
  {
    public NurbsCurve(int degree, int pointCount) : this(3, false, degree + 1, pointCount) { }
  }

  public partial class NurbsCurvePointList
  {
    public bool SetPoint(int index, Point3d point) { this[index] = new ControlPoint(point); return true; }
    public bool SetPoint(int index, Point3d point, double weight) { this[index] = new ControlPoint(point, weight); return true; }
  }

  public partial class NurbsCurveKnotList
  {
    /// <summary>Clamped knots, uniform inside (spacing apart), as the host makes them.</summary>
    public bool CreateUniformKnots(double knotSpacing)
    {
      // The host's knot form has degree copies of each end.
      var count = m_knots.Count;
      var points = Curve.Points.Count;
      var degree = Curve.Degree;
      if (degree < 1 || knotSpacing <= 0) return false;
      for (var i = 0; i < count; i++)
        m_knots[i] = knotSpacing * Math.Max(0, Math.Min(points - degree, i - degree + 1));
      return true;
    }

    internal NurbsCurve Curve;
  }

  public abstract partial class Curve
  {
    public Vector3d TangentAtStart => TangentAt(DomainStart);
    public Vector3d TangentAtEnd => TangentAt(DomainEnd);
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(SamplePoints());
  }

  public partial struct Transform
  {
    /// <summary>From coordinates described on plane0 to the same points described on plane1.</summary>
    public static Transform ChangeBasis(Plane plane0, Plane plane1)
    {
      PlaneToPlane(Plane.WorldXY, plane1).TryGetInverse(out var to1);
      return to1 * PlaneToPlane(Plane.WorldXY, plane0);
    }

    public static Transform Multiply(Transform a, Transform b) => a * b;

    /// <summary>Rotation by the angle about the axis through the centre.</summary>
    public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) =>
      Rotation(Math.Sin(angleRadians), Math.Cos(angleRadians), rotationAxis, rotationCenter);

    /// <summary>Rotation given the angle's sine and cosine (normalized first) about the axis through the centre.</summary>
    public static Transform Rotation(double sinAngle, double cosAngle, Vector3d rotationAxis, Point3d rotationCenter)
    {
      var len = Math.Sqrt(sinAngle * sinAngle + cosAngle * cosAngle);
      if (len == 0) return Identity;
      double s = sinAngle / len, c = cosAngle / len;
      var a = rotationAxis;
      a.Unitize();
      double x = a.X, y = a.Y, z = a.Z, t = 1 - c;
      var r = Identity;
      r.M00 = t * x * x + c; r.M01 = t * x * y - s * z; r.M02 = t * x * z + s * y;
      r.M10 = t * x * y + s * z; r.M11 = t * y * y + c; r.M12 = t * y * z - s * x;
      r.M20 = t * x * z - s * y; r.M21 = t * y * z + s * x; r.M22 = t * z * z + c;
      return Translation(rotationCenter - Point3d.Origin) * r * Translation(Point3d.Origin - rotationCenter);
    }
  }

  public partial struct Plane
  {
    public static bool operator ==(Plane a, Plane b) => a.Origin == b.Origin && a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.ZAxis == b.ZAxis;
    public static bool operator !=(Plane a, Plane b) => !(a == b);
    public override bool Equals(object obj) => obj is Plane p && p == this;
    public override int GetHashCode() => Origin.GetHashCode() ^ ZAxis.GetHashCode();
  }

  public partial struct Point3d
  {
    public void Transform(Transform xform) => this = xform * this;
  }

  public partial struct Interval
  {
    public double Mid => (T0 + T1) / 2;
  }

  public partial struct BoundingBox
  {
    public BoundingBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ) : this(new Point3d(minX, minY, minZ), new Point3d(maxX, maxY, maxZ)) { }
  }

  public partial class PolylineCurve
  {
    public Polyline ToPolyline() => new Polyline(Enumerable.Range(0, PointCount).Select(Point));
  }
}
