// Stand-in for the host's NURBS curve (Rhino.Geometry.NurbsCurve): non-rational, clamped uniform knots on the domain
// [0, 1], evaluated by de Boor's algorithm.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class NurbsCurve : Curve
  {
    readonly Point3d[] m_cvs;
    readonly double[] m_knots;

    internal NurbsCurve(IEnumerable<Point3d> controlPoints, int degree)
    {
      m_cvs = controlPoints.ToArray();
      Degree = Math.Max(1, Math.Min(degree, m_cvs.Length - 1));
      var spans = m_cvs.Length - Degree;
      m_knots = new double[m_cvs.Length + Degree + 1];
      for (var i = 0; i < m_knots.Length; i++)
        m_knots[i] = Math.Max(0, Math.Min(spans, i - Degree)) / (double)spans;
    }

    public int Degree { get; }
    public IReadOnlyList<Point3d> ControlPoints => m_cvs;

    internal override double DomainStart => 0;
    internal override double DomainEnd => 1;
    public override bool IsValid => m_cvs.Length >= 2;
    public override Curve DuplicateCurve() => new NurbsCurve(m_cvs, Degree);
    public override bool Transform(Transform xform)
    {
      for (var i = 0; i < m_cvs.Length; i++) m_cvs[i] = xform * m_cvs[i];
      return true;
    }
    public override bool Reverse()
    {
      Array.Reverse(m_cvs);
      return true;
    }

    internal override Point3d Evaluate(double t)
    {
      t = Math.Max(0, Math.Min(1, t));
      var k = Degree;
      while (k < m_cvs.Length - 1 && m_knots[k + 1] <= t) k++;
      var d = new Point3d[Degree + 1];
      for (var j = 0; j <= Degree; j++) d[j] = m_cvs[j + k - Degree];
      for (var r = 1; r <= Degree; r++)
        for (var j = Degree; j >= r; j--)
        {
          var i = j + k - Degree;
          var den = m_knots[i + Degree - r + 1] - m_knots[i];
          var a = den > 0 ? (t - m_knots[i]) / den : 0;
          d[j] = (1 - a) * d[j - 1] + a * d[j];
        }
      return d[Degree];
    }
  }
}
