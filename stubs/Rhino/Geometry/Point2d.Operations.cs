// Stand-in for more of the host's 2-D points (Rhino.Geometry.Point2d) and the 2-D vector and float point
// (Vector2d, Point2f): screen and texture coordinates.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
  public partial struct Point2d
  {
    public Point2d(Point2d point) : this(point.X, point.Y) { }
    public Point2d(Vector2d vector) : this(vector.X, vector.Y) { }
    public static Point2d Origin => new Point2d(0, 0);
    public double DistanceTo(Point2d other) => (this - other).Length;
    public static Point2d operator +(Point2d a, Point2d b) => new Point2d(a.X + b.X, a.Y + b.Y);
    public static Point2d operator +(Point2d a, Vector2d v) => new Point2d(a.X + v.X, a.Y + v.Y);
    public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
    public static Point2d operator *(Point2d a, double t) => new Point2d(a.X * t, a.Y * t);
    public static Point2d operator *(double t, Point2d a) => a * t;
    public static Point2d operator /(Point2d a, double t) => new Point2d(a.X / t, a.Y / t);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
  }

  public partial struct Vector2d
  {
    public double X, Y;
    public Vector2d(double x, double y) { X = x; Y = y; }
    public double Length => Math.Sqrt(X * X + Y * Y);
    public static double operator *(Vector2d a, Vector2d b) => a.X * b.X + a.Y * b.Y;
    public static Vector2d operator *(Vector2d a, double t) => new Vector2d(a.X * t, a.Y * t);
  }

  public partial struct Point2f
  {
    public float X, Y;
    public Point2f(float x, float y) { X = x; Y = y; }
    public Point2f(double x, double y) { X = (float)x; Y = (float)y; }
  }
}
