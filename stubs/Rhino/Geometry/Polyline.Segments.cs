// Stand-in for more of the host's polyline (Rhino.Geometry.Polyline): ends, segments, tangents, closedness and
// removal of short segments.
using System;

namespace Rhino.Geometry
{
  public partial class Polyline
  {
    public Point3d First => Count > 0 ? this[0] : Point3d.Unset;
    public Point3d Last => Count > 0 ? this[Count - 1] : Point3d.Unset;
    public bool IsClosed => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
    public int SegmentCount => Math.Max(0, Count - 1);
    public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);

    /// <summary>The unit direction of the segment at the parameter (segment i spans i to i+1).</summary>
    public Vector3d TangentAt(double t)
    {
      var i = (int)Math.Floor(Math.Max(0, Math.Min(Count - 2, t)));
      return SegmentAt(i).UnitTangent;
    }

    /// <summary>Removes points no farther than the tolerance from the point before them, keeping the last; returns how many.</summary>
    public int DeleteShortSegments(double tolerance)
    {
      var removed = 0;
      for (var i = Count - 1; i > 0; i--)
        if (i < Count && this[i].DistanceTo(this[i - 1]) <= tolerance)
        {
          RemoveAt(i == Count - 1 && Count > 2 ? i - 1 : i);
          removed++;
        }
      return removed;
    }
  }
}
