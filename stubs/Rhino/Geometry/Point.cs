// Stand-in for the host's point object geometry (Rhino.Geometry.Point): one location.
namespace Rhino.Geometry
{
  public class Point : GeometryBase
  {
    public Point(Point3d location) { Location = location; }
    public Point3d Location { get; set; }
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Point;
    public override GeometryBase Duplicate() => new Point(Location);
  }
}
