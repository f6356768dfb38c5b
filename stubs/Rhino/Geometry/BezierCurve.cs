// Stand-in for the host's Bezier curve (Rhino.Geometry.BezierCurve): any degree, given by its control points or
// lofted through points at evenly spaced parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class BezierCurve
  {
    readonly Point3d[] m_cvs;
    public BezierCurve(IEnumerable<Point3d> controlPoints) { m_cvs = controlPoints.ToArray(); }
    public NurbsCurve ToNurbsCurve() => Curve.CreateControlPointCurve(m_cvs, m_cvs.Length - 1);

    public static BezierCurve CreateLoftedBezier(IEnumerable<Point3d> points)
    {
      var p = points.ToArray();
      var n = p.Length - 1;
      if (n < 1) return null;
      // Solve Bernstein(t_i) * cv = p_i for t_i = i/n.
      var a = new Matrix(n + 1, n + 1);
      for (var i = 0; i <= n; i++)
        for (var j = 0; j <= n; j++)
          a[i, j] = Binomial(n, j) * Math.Pow((double)i / n, j) * Math.Pow(1 - (double)i / n, n - j);
      if (!a.Invert(1e-12)) return null;
      var cvs = new Point3d[n + 1];
      for (var j = 0; j <= n; j++)
        for (var i = 0; i <= n; i++)
          cvs[j] += p[i] * a[j, i];
      return new BezierCurve(cvs);
    }

    static double Binomial(int n, int k)
    {
      double r = 1;
      for (var i = 1; i <= k; i++) r = r * (n - k + i) / i;
      return r;
    }
  }
}
