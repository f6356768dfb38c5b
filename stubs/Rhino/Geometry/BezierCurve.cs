// Stand-in for the host's Bezier curve (Rhino.Geometry.BezierCurve): a curve cut into cubic spans, each span between
// two of the curve's own samples passing through the curve at a third and two thirds of its parameter step, and
// halved until its middle lies within the distance tolerance of the curve.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class BezierCurve
  {
    readonly Point3d[] m_points;

    BezierCurve(Point3d[] points) { m_points = points; }

    public Point2d GetControlVertex2d(int index) => new Point2d(m_points[index].X, m_points[index].Y);
    internal Point3d GetControlVertex3d(int index) => m_points[index];

    public static BezierCurve[] CreateCubicBeziers(Curve sourceCurve, double distanceTolerance, double kinkTolerance)
    {
      var spans = new List<BezierCurve>();
      var ts = sourceCurve.SampleParameters().ToList();
      for (int i = 0; i + 1 < ts.Count; i++)
        AddSpans(sourceCurve, ts[i], ts[i + 1], distanceTolerance, 0, spans);
      return spans.ToArray();
    }

    static void AddSpans(Curve curve, double t0, double t1, double tolerance, int depth, List<BezierCurve> spans)
    {
      var span = Through(curve.Evaluate(t0), curve.Evaluate(t0 + (t1 - t0) / 3), curve.Evaluate(t0 + 2 * (t1 - t0) / 3), curve.Evaluate(t1));
      var tm = (t0 + t1) / 2;
      if (depth < 8 && span.PointAtMiddle().DistanceTo(curve.Evaluate(tm)) > tolerance)
      {
        AddSpans(curve, t0, tm, tolerance, depth + 1, spans);
        AddSpans(curve, tm, t1, tolerance, depth + 1, spans);
      }
      else
        spans.Add(span);
    }

    /// <summary>The cubic through four points at parameters 0, 1/3, 2/3 and 1.</summary>
    static BezierCurve Through(Point3d p0, Point3d q1, Point3d q2, Point3d p3)
    {
      Point3d Mix(double a, Point3d u, double b, Point3d v, double c, Point3d w, double d, Point3d x) =>
        new Point3d(a * u.X + b * v.X + c * w.X + d * x.X, a * u.Y + b * v.Y + c * w.Y + d * x.Y, a * u.Z + b * v.Z + c * w.Z + d * x.Z);
      // 12 p1 + 6 p2 = 27 q1 - 8 p0 - p3 and 6 p1 + 12 p2 = 27 q2 - p0 - 8 p3, solved for p1 and p2.
      var p1 = Mix(-15 / 18.0, p0, 54 / 18.0, q1, -27 / 18.0, q2, 6 / 18.0, p3);
      var p2 = Mix(6 / 18.0, p0, -27 / 18.0, q1, 54 / 18.0, q2, -15 / 18.0, p3);
      return new BezierCurve(new[] { p0, p1, p2, p3 });
    }

    Point3d PointAtMiddle() => (m_points[0] + m_points[1] * 3 + m_points[2] * 3 + m_points[3]) / 8;
  }
}
