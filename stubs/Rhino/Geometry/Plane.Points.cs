// Stand-in for more of the host's plane constructors (Rhino.Geometry.Plane): through three points, and a copy.
namespace Rhino.Geometry
{
  public partial struct Plane
  {
    /// <summary>The plane at origin whose x axis points to xPoint and whose y axis leans toward yPoint.</summary>
    public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }

    public Plane(Plane other) : this() { this = other; }
  }
}
