// Stand-in for the host's NURBS end conditions and degree raising (Rhino.Geometry.NurbsCurve.SetEndCondition,
// IncreaseDegree, NurbsCurveEndConditionType) and curvature (Curve.CurvatureAt). Position and tangency are set
// exactly: the end control point goes to the point and the next one onto the tangent, at its old distance from the end;
// the stand-in does not solve for curvature, so the third control point stays. The degree of a curve of one span (a
// Bezier) is raised exactly; longer curves keep theirs. Curvature comes from differences of points along the curve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class NurbsCurve
  {
    public enum NurbsCurveEndConditionType
    {
      None = 0,
      Position = 1,
      Tangency = 2,
      Curvature = 3
    }

    public bool SetEndCondition(bool bSetEnd, NurbsCurveEndConditionType continuity, Point3d point, Vector3d tangent, Vector3d curvature)
    {
      var n = Points.Count;
      if (continuity == NurbsCurveEndConditionType.None) return true;
      if (n < (int)continuity) return false;
      int end = bSetEnd ? n - 1 : 0, next = bSetEnd ? n - 2 : 1;
      var length = Points[next].Location.DistanceTo(Points[end].Location);
      Points[end] = new ControlPoint(point, Points[end].Weight);
      if (continuity >= NurbsCurveEndConditionType.Tangency)
      {
        var t = tangent;
        if (!t.Unitize()) return false;
        Points[next] = new ControlPoint(point + (bSetEnd ? -t : t) * length, Points[next].Weight);
      }
      return true;
    }

    /// <summary>Exact for a curve of one span, where each step up blends the control points by the Bezier rule.</summary>
    public bool IncreaseDegree(int desiredDegree)
    {
      if (desiredDegree <= Degree) return desiredDegree == Degree;
      if (Points.Count != Degree + 1 || IsRational()) return false;
      var cvs = Enumerable.Range(0, Points.Count).Select(i => Points[i].Location).ToList();
      while (cvs.Count - 1 < desiredDegree)
      {
        var d = cvs.Count - 1;
        var up = new List<Point3d> { cvs[0] };
        for (var i = 1; i <= d; i++)
          up.Add((Point3d)(((Vector3d)cvs[i - 1] * i + (Vector3d)cvs[i] * (d + 1 - i)) / (d + 1)));
        up.Add(cvs[d]);
        cvs = up;
      }
      var t0 = Domain.T0;
      var t1 = Domain.T1;
      var elevated = (NurbsCurve)Curve.CreateControlPointCurve(cvs, desiredDegree);
      m_cvs.Clear();
      m_cvs.AddRange(elevated.m_cvs);
      m_knots.Clear();
      m_knots.AddRange(elevated.m_knots.Select(k => t0 + (t1 - t0) * (k - elevated.DomainStart) / (elevated.DomainEnd - elevated.DomainStart)));
      m_order = desiredDegree + 1;
      return true;
    }

    bool IsRational() => Enumerable.Range(0, Points.Count).Any(i => Points[i].Weight != 1.0);
  }

  public abstract partial class Curve
  {
    /// <summary>The curvature vector (towards the centre, of length one over the radius) at the parameter.</summary>
    public Vector3d CurvatureAt(double t)
    {
      var h = 1e-4 * Math.Max(1, DomainEnd - DomainStart);
      var t0 = Math.Max(DomainStart, Math.Min(DomainEnd - 2 * h, t - h));
      Point3d a = Evaluate(t0), b = Evaluate(t0 + h), c = Evaluate(t0 + 2 * h);
      Vector3d d1 = (c - a) / (2 * h), d2 = ((c - b) - (b - a)) / (h * h);
      var speed2 = d1 * d1;
      if (speed2 <= 0) return Vector3d.Zero;
      return (d2 - d1 * ((d1 * d2) / speed2)) / speed2;
    }
  }
}
