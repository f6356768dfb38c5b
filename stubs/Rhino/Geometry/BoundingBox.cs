// Stand-in for the host's axis-aligned box (Rhino.Geometry.BoundingBox).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public partial struct BoundingBox
  {
    public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
    public BoundingBox(IEnumerable<Point3d> points) : this(Point3d.Unset, Point3d.Unset)
    {
      this = Empty;
      foreach (var p in points) Union(p);
    }

    public Point3d Min { get; set; }
    public Point3d Max { get; set; }
    public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
    public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
    public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
    public Point3d Center => 0.5 * (Min + Max);
    public Vector3d Diagonal => Max - Min;

    public void Union(Point3d point)
    {
      if (!point.IsValid) return;
      if (!IsValid) { Min = point; Max = point; return; }
      Min = new Point3d(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
      Max = new Point3d(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
    }

    public void Union(BoundingBox other)
    {
      if (!other.IsValid) return;
      Union(other.Min);
      Union(other.Max);
    }

    public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }

    /// <summary>The common part of two boxes; not valid when they do not meet.</summary>
    public static BoundingBox Intersection(BoundingBox a, BoundingBox b)
    {
      if (!a.IsValid || !b.IsValid) return Empty;
      return new BoundingBox(
        new Point3d(Math.Max(a.Min.X, b.Min.X), Math.Max(a.Min.Y, b.Min.Y), Math.Max(a.Min.Z, b.Min.Z)),
        new Point3d(Math.Min(a.Max.X, b.Max.X), Math.Min(a.Max.Y, b.Max.Y), Math.Min(a.Max.Z, b.Max.Z)));
    }

    public bool Contains(Point3d point) =>
      IsValid && point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y && point.Z >= Min.Z && point.Z <= Max.Z;
  }
}
