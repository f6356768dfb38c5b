// Stand-in for the host's curve tools the ribbon offset uses (Rhino.Geometry.Curve.TryGetPlane, RibbonOffset, Rebuild,
// Fit, Split). The host offsets with blended corners, rebuilds and fits exact NURBS; the stand-in works on the curve's
// sample points: the plane through them when they lie in one; an offset polyline whose corners are mitred (the blend
// radius is not used), with a cross section at each corner; a rebuild through points at equal lengths; a fit that
// is the curve itself; and pieces between split parameters as polylines through the samples.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public abstract partial class Curve
  {
    public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);

    public bool TryGetPlane(out Plane plane, double tolerance)
    {
      var points = SamplePoints();
      if (IsClosed) points.RemoveAt(points.Count - 1);
      var rc = Plane.FitPlaneToPoints(points, out plane);
      var fit = plane;
      return rc != PlaneFitResult.Failure && points.All(p => Math.Abs(fit.DistanceTo(p)) <= Math.Max(tolerance, 1e-8));
    }

    /// <summary>
    /// The offset, in the plane normal to the direction, towards the side of the point; the parameters of the
    /// offset's corners and of the curve's points they come from, in pairs. Null when the curve is not closed.
    /// </summary>
    public Curve RibbonOffset(double distance, double blendRadius, Point3d directionPoint, Vector3d normal, double tolerance,
      out double[] outputCurveParameters, out double[] inputCurveParameters)
    {
      outputCurveParameters = inputCurveParameters = null;
      if (!IsClosed || !normal.Unitize()) return null;
      var ts = SampleParameters().ToList();
      ts.RemoveAt(ts.Count - 1);
      var points = ts.Select(Evaluate).ToList();
      var n = points.Count;
      if (n < 3) return null;
      // The in-plane normal of each side, then each corner's mitre: the direction and length that keep both sides at the distance.
      var sides = Enumerable.Range(0, n).Select(i => { var s = Vector3d.CrossProduct(points[(i + 1) % n] - points[i], normal); s.Unitize(); return s; }).ToList();
      var mitres = Enumerable.Range(0, n).Select(i =>
      {
        var m = sides[(i + n - 1) % n] + sides[i];
        if (!m.Unitize()) m = sides[i];
        return m / Math.Max(m * sides[i], 0.1);
      }).ToList();
      var nearest = Enumerable.Range(0, n).OrderBy(i => points[i].DistanceTo(directionPoint)).First();
      var sign = (directionPoint - points[nearest]) * mitres[nearest] >= 0 ? 1.0 : -1.0;
      var offset = points.Select((p, i) => p + mitres[i] * (sign * distance)).ToList();
      offset.Add(offset[0]);
      outputCurveParameters = Enumerable.Range(0, n).Select(i => (double)i).ToArray();
      inputCurveParameters = ts.ToArray();
      return new PolylineCurve(offset);
    }

    /// <summary>A curve of the degree through the given number of points at equal lengths along this one.</summary>
    public NurbsCurve Rebuild(int pointCount, int degree, bool preserveTangents)
    {
      if (pointCount < 2) return null;
      var points = Enumerable.Range(0, pointCount).Select(i => PointAtNormalizedLength(i / (double)(pointCount - 1))).ToList();
      return CreateControlPointCurve(points, Math.Min(degree, pointCount - 1));
    }

    /// <summary>The curve as a NURBS curve: it is within any tolerance of itself.</summary>
    public Curve Fit(int degree, double fitTolerance, double angleTolerance) => ToNurbsCurve();

    /// <summary>The pieces between the parameters in order; a closed curve's last piece runs on through its start.</summary>
    public Curve[] Split(IEnumerable<double> t)
    {
      var cuts = t.Where(x => x > DomainStart && x < DomainEnd).Distinct().OrderBy(x => x).ToList();
      if (cuts.Count == 0) return new[] { DuplicateCurve() };
      var pieces = new List<Curve>();
      if (!IsClosed)
      {
        cuts.Insert(0, DomainStart);
        cuts.Add(DomainEnd);
      }
      else
        cuts.Add(cuts[0] + (DomainEnd - DomainStart));
      for (var i = 0; i + 1 < cuts.Count; i++)
        pieces.Add(Piece(cuts[i], cuts[i + 1]));
      return pieces.ToArray();
    }

    /// <summary>The polyline through the curve's samples from a to b; past the end, a closed curve goes on from its start.</summary>
    Curve Piece(double a, double b)
    {
      var period = DomainEnd - DomainStart;
      var samples = SampleParameters().ToList();
      var ts = new List<double> { a };
      ts.AddRange(samples.Where(s => s > a && s < b));
      if (b > DomainEnd) ts.AddRange(samples.Select(s => s + period).Where(s => s > DomainEnd && s < b));
      ts.Add(b);
      return new PolylineCurve(ts.Select(x => Evaluate(x > DomainEnd ? x - period : x)));
    }
  }
}
