// Stand-in for the host's line segment (Rhino.Geometry.Line).
namespace Rhino.Geometry
{
  public partial struct Line
  {
    public Point3d From, To;
    public Line(Point3d from, Point3d to) { From = from; To = to; }
    public double Length => From.DistanceTo(To);
  }
}
