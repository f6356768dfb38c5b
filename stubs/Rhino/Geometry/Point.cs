// Stand-in for the host's point geometry (Rhino.Geometry.Point): one location, the geometry of a point object.
namespace Rhino.Geometry
{
  public class Point : GeometryBase
  {
    public Point(Point3d location) { Location = location; }
    public Point3d Location { get; set; }
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Point;
    public override GeometryBase Duplicate() => new Point(Location);
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Location, Location);
    public override bool Transform(Transform xform) { Location = xform * Location; return true; }
  }
}
