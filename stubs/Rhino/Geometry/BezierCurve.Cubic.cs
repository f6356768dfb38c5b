// Stand-in for the host's cubic Bezier spans of a curve (Rhino.Geometry.BezierCurve.CreateCubicBeziers): each span
// between two of the curve's own samples passes through the curve at a third and two thirds of its parameter step,
// and is halved until its middle lies within the distance tolerance of the curve.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class BezierCurve
  {
    public Point2d GetControlVertex2d(int index) => new Point2d(m_cvs[index].X, m_cvs[index].Y);
    internal Point3d GetControlVertex3d(int index) => m_cvs[index];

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
      var step = (t1 - t0) / 3;
      var span = CreateLoftedBezier(new[] { curve.Evaluate(t0), curve.Evaluate(t0 + step), curve.Evaluate(t1 - step), curve.Evaluate(t1) });
      var tm = (t0 + t1) / 2;
      var middle = (span.m_cvs[0] + span.m_cvs[1] * 3 + span.m_cvs[2] * 3 + span.m_cvs[3]) / 8;
      if (depth < 8 && middle.DistanceTo(curve.Evaluate(tm)) > tolerance)
      {
        AddSpans(curve, t0, tm, tolerance, depth + 1, spans);
        AddSpans(curve, tm, t1, tolerance, depth + 1, spans);
      }
      else
        spans.Add(span);
    }
  }
}
