// Stand-in for the host's poly curve (Rhino.Geometry.PolyCurve): segments one after another; segment i spans the
// parameters i to i+1.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class PolyCurve : Curve
  {
    readonly List<Curve> m_segments = new List<Curve>();

    public int SegmentCount => m_segments.Count;
    public Curve SegmentCurve(int index) => m_segments[index];

    public bool Append(Line line) => Append(new LineCurve(line));
    /// <summary>Appends a copy of the curve; an invalid curve (a line of no length, say) is not appended.</summary>
    public bool Append(Curve curve)
    {
      if (curve == null || !curve.IsValid) return false;
      m_segments.Add(curve.DuplicateCurve());
      return true;
    }

    internal override double DomainStart => 0;
    internal override double DomainEnd => m_segments.Count;

    static double Local(Curve segment, double s) => segment.DomainStart + (segment.DomainEnd - segment.DomainStart) * s;

    internal override Point3d Evaluate(double t)
    {
      if (m_segments.Count == 0) return Point3d.Unset;
      var i = Math.Min(Math.Max((int)Math.Floor(t), 0), m_segments.Count - 1);
      return m_segments[i].Evaluate(Local(m_segments[i], t - i));
    }

    // Each segment's samples, without repeating the joints.
    internal override IEnumerable<double> SampleParameters() =>
      m_segments.SelectMany((c, i) => c.SampleParameters()
        .Select(t => i + (t - c.DomainStart) / (c.DomainEnd - c.DomainStart)).Skip(i == 0 ? 0 : 1));

    public override bool IsValid => m_segments.Count > 0 && m_segments.All(c => c.IsValid);

    public override bool Transform(Transform xform) => m_segments.All(c => c.Transform(xform));

    public override bool Reverse()
    {
      m_segments.Reverse();
      return m_segments.All(c => c.Reverse());
    }

    public override Curve DuplicateCurve()
    {
      var copy = new PolyCurve();
      foreach (var c in m_segments) copy.Append(c);
      return copy;
    }
  }
}
