// Stand-in for the host's curve base (Rhino.Geometry.Curve): each curve gives its parameter interval and its point at
// a parameter; ends, closedness, length and closest points are worked out from those (samples, quadrature).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public abstract partial class Curve : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Curve;

    internal abstract double DomainStart { get; }
    internal abstract double DomainEnd { get; }
    internal abstract Point3d Evaluate(double t);

    /// <summary>Parameters close enough together that the chords between them follow the curve.</summary>
    internal virtual IEnumerable<double> SampleParameters() =>
      Enumerable.Range(0, 65).Select(i => DomainStart + (DomainEnd - DomainStart) * i / 64.0);

    internal List<Point3d> SamplePoints() => SampleParameters().Select(Evaluate).ToList();

    public abstract bool IsValid { get; }
    public virtual bool IsClosed => PointAtStart.DistanceTo(PointAtEnd) <= RhinoMath.SqrtEpsilon && GetLength() > RhinoMath.SqrtEpsilon;
    public Point3d PointAtStart => Evaluate(DomainStart);
    public Point3d PointAtEnd => Evaluate(DomainEnd);

    public abstract override bool Transform(Transform xform);
    public abstract bool Reverse();
    public abstract Curve DuplicateCurve();
    public override GeometryBase Duplicate() => DuplicateCurve();

    static readonly double[] g_gauss_x = { -0.906179845938664, -0.5384693101056831, 0.0, 0.5384693101056831, 0.906179845938664 };
    static readonly double[] g_gauss_w = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };

    /// <summary>Five-point Gauss-Legendre between samples, the speed taken from central differences.</summary>
    public double GetLength()
    {
      var ts = SampleParameters().ToList();
      var length = 0.0;
      for (var i = 1; i < ts.Count; i++)
      {
        double half = (ts[i] - ts[i - 1]) / 2, mid = (ts[i] + ts[i - 1]) / 2, h = half * 1e-4;
        for (var k = 0; k < 5; k++)
        {
          var t = mid + half * g_gauss_x[k];
          length += g_gauss_w[k] * half * Evaluate(t + h).DistanceTo(Evaluate(t - h)) / (2 * h);
        }
      }
      return length;
    }

    /// <summary>The nearest sample, refined by a ternary search between its neighbours.</summary>
    public bool ClosestPoint(Point3d testPoint, out double t)
    {
      var ts = SampleParameters().ToList();
      var best = 0;
      for (var i = 1; i < ts.Count; i++)
        if (Evaluate(ts[i]).DistanceTo(testPoint) < Evaluate(ts[best]).DistanceTo(testPoint))
          best = i;
      double a = ts[Math.Max(best - 1, 0)], b = ts[Math.Min(best + 1, ts.Count - 1)];
      for (var i = 0; i < 100; i++)
      {
        double t1 = a + (b - a) / 3, t2 = b - (b - a) / 3;
        if (Evaluate(t1).DistanceTo(testPoint) < Evaluate(t2).DistanceTo(testPoint)) b = t2;
        else a = t1;
      }
      t = (a + b) / 2;
      return true;
    }
  }
}
