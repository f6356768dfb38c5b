// Stand-in for the host's 2-D point (Rhino.Geometry.Point2d).
namespace Rhino.Geometry
{
  public partial struct Point2d
  {
    public double X, Y;
    public Point2d(double x, double y) { X = x; Y = y; }
  }
}
