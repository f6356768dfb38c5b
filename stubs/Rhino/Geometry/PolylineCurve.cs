// Stand-in for the host's polyline curve (Rhino.Geometry.PolylineCurve): point i is at parameter i.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class PolylineCurve : Curve
  {
    readonly Polyline m_points;

    public PolylineCurve(IEnumerable<Point3d> points) { m_points = new Polyline(points); }

    public int PointCount => m_points.Count;
    public Point3d Point(int index) => m_points[index];

    internal override double DomainStart => 0;
    internal override double DomainEnd => Math.Max(m_points.Count - 1, 0);
    internal override Point3d Evaluate(double t)
    {
      var i = Math.Min(Math.Max((int)Math.Floor(t), 0), Math.Max(m_points.Count - 2, 0));
      if (m_points.Count < 2) return m_points.Count == 1 ? m_points[0] : Point3d.Unset;
      return m_points[i] + (m_points[i + 1] - m_points[i]) * (t - i);
    }
    internal override IEnumerable<double> SampleParameters() => Enumerable.Range(0, m_points.Count).Select(i => (double)i);

    public override bool IsValid => m_points.IsValid;

    /// <summary>
    /// This always returns true, whatever the transform, whereas the host's Transform returns false
    /// when it fails.
    /// </summary>
    public override bool Transform(Transform xform)
    {
      m_points.Transform(xform);
      return true;
    }

    public override bool Reverse()
    {
      m_points.Reverse();
      return true;
    }

    public override Curve DuplicateCurve() => new PolylineCurve(m_points);
  }
}
