// Stand-in for more of the host's line segment (Rhino.Geometry.Line): evaluation, closest points and comparison.
using System;

namespace Rhino.Geometry
{
  public partial struct Line
  {
    public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
    public bool IsValid => From.IsValid && To.IsValid && From != To;
    public Vector3d Direction => To - From;
    public Vector3d UnitTangent { get { var v = Direction; v.Unitize(); return v; } }
    public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });

    public Point3d PointAt(double t) => From + t * Direction;

    public double ClosestParameter(Point3d testPoint)
    {
      var d = Direction;
      var len2 = d * d;
      return len2 > 0 ? ((testPoint - From) * d) / len2 : 0;
    }

    public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
    {
      var t = ClosestParameter(testPoint);
      if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
      return PointAt(t);
    }

    public double DistanceTo(Point3d testPoint, bool limitToFiniteSegment) => ClosestPoint(testPoint, limitToFiniteSegment).DistanceTo(testPoint);

    public void Flip() { var p = From; From = To; To = p; }

    public static bool operator ==(Line a, Line b) => a.From == b.From && a.To == b.To;
    public static bool operator !=(Line a, Line b) => !(a == b);
    public override bool Equals(object obj) => obj is Line l && l == this;
    public override int GetHashCode() => From.GetHashCode() ^ (To.GetHashCode() * 31);
    public override string ToString() => From + "," + To;
  }
}
