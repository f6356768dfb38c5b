// Stand-in for the host's NURBS curve (Rhino.Geometry.NurbsCurve): weighted control points and a knot vector in the
// host's form (order + count - 2 knots); evaluated by de Boor's algorithm and trimmed by knot insertion.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial struct ControlPoint
  {
    public ControlPoint(Point3d pt) : this(pt, 1.0) { }
    public ControlPoint(Point3d pt, double weight) { Location = pt; Weight = weight; }
    public Point3d Location { get; set; }
    public double Weight { get; set; }
    public static implicit operator ControlPoint(Point3d pt) => new ControlPoint(pt);
  }

  public partial class NurbsCurvePointList
  {
    // Homogeneous: x·w, y·w, z·w, w.
    internal readonly List<double[]> m_cvs;
    internal NurbsCurvePointList(List<double[]> cvs) { m_cvs = cvs; }

    public int Count => m_cvs.Count;
    public ControlPoint this[int index]
    {
      get
      {
        var c = m_cvs[index];
        return new ControlPoint(new Point3d(c[0] / c[3], c[1] / c[3], c[2] / c[3]), c[3]);
      }
      set
      {
        var p = value.Location;
        var w = value.Weight;
        m_cvs[index] = new[] { p.X * w, p.Y * w, p.Z * w, w };
      }
    }
  }

  public partial class NurbsCurveKnotList
  {
    internal readonly List<double> m_knots;
    internal NurbsCurveKnotList(List<double> knots) { m_knots = knots; }

    public int Count => m_knots.Count;
    public double this[int index] { get => m_knots[index]; set => m_knots[index] = value; }
  }

  public partial class NurbsCurve : Curve
  {
    readonly int m_dimension;
    readonly bool m_rational;
    int m_order;
    readonly List<double[]> m_cvs;
    readonly List<double> m_knots;

    public NurbsCurve(int dimension, bool rational, int order, int pointCount)
    {
      m_dimension = dimension;
      m_rational = rational;
      m_order = order;
      m_cvs = Enumerable.Range(0, pointCount).Select(i => new[] { 0.0, 0.0, 0.0, 1.0 }).ToList();
      m_knots = new List<double>(new double[Math.Max(order + pointCount - 2, 0)]);
      Points = new NurbsCurvePointList(m_cvs);
      Knots = new NurbsCurveKnotList(m_knots) { Curve = this };
    }

    public NurbsCurvePointList Points { get; }
    public NurbsCurveKnotList Knots { get; }
    public int Degree => m_order - 1;

    // The full knot vector of the textbook form: the host's with one more knot at each end.
    List<double> FullKnots()
    {
      var knots = new List<double> { m_knots[0] };
      knots.AddRange(m_knots);
      knots.Add(m_knots[m_knots.Count - 1]);
      return knots;
    }

    internal override double DomainStart => m_knots[Degree - 1];
    internal override double DomainEnd => m_knots[m_cvs.Count - 1];

    static int Span(List<double> knots, int degree, int count, double t)
    {
      var k = degree;
      while (k < count - 1 && t >= knots[k + 1]) k++;
      return k;
    }

    static double[] Lerp(double[] a, double[] b, double s) => a.Select((x, i) => x + (b[i] - x) * s).ToArray();

    internal override Point3d Evaluate(double t)
    {
      var knots = FullKnots();
      int p = Degree, k = Span(knots, p, m_cvs.Count, t);
      var d = Enumerable.Range(0, p + 1).Select(j => m_cvs[j + k - p]).ToArray();
      for (var r = 1; r <= p; r++)
        for (var j = p; j >= r; j--)
        {
          var i = j + k - p;
          var denominator = knots[i + p - r + 1] - knots[i];
          d[j] = Lerp(d[j - 1], d[j], denominator == 0 ? 0 : (t - knots[i]) / denominator);
        }
      return new Point3d(d[p][0] / d[p][3], d[p][1] / d[p][3], d[p][2] / d[p][3]);
    }

    // Sixteen steps in each span of non-zero length.
    internal override IEnumerable<double> SampleParameters()
    {
      var list = new List<double> { DomainStart };
      for (var k = Degree - 1; k < m_cvs.Count - 1; k++)
        if (m_knots[k + 1] > m_knots[k])
          list.AddRange(Enumerable.Range(1, 16).Select(i => m_knots[k] + (m_knots[k + 1] - m_knots[k]) * i / 16.0));
      return list;
    }

    public override bool IsValid =>
      m_order >= 2 && m_cvs.Count >= m_order && DomainEnd > DomainStart &&
      m_knots.Zip(m_knots.Skip(1), (a, b) => a <= b).All(x => x) && m_cvs.All(c => c[3] > 0);

    public override bool Transform(Transform xform)
    {
      for (var i = 0; i < m_cvs.Count; i++)
      {
        var c = m_cvs[i];
        m_cvs[i] = new[]
        {
          xform.M00 * c[0] + xform.M01 * c[1] + xform.M02 * c[2] + xform.M03 * c[3],
          xform.M10 * c[0] + xform.M11 * c[1] + xform.M12 * c[2] + xform.M13 * c[3],
          xform.M20 * c[0] + xform.M21 * c[1] + xform.M22 * c[2] + xform.M23 * c[3],
          xform.M30 * c[0] + xform.M31 * c[1] + xform.M32 * c[2] + xform.M33 * c[3]
        };
      }
      return true;
    }

    /// <summary>The direction turns; the domain [a,b] becomes [-b,-a].</summary>
    public override bool Reverse()
    {
      m_cvs.Reverse();
      var knots = m_knots.Select(k => -k).Reverse().ToList();
      m_knots.Clear();
      m_knots.AddRange(knots);
      return true;
    }

    public override Curve DuplicateCurve() => Copy(m_cvs, m_knots);

    NurbsCurve Copy(IEnumerable<double[]> cvs, IEnumerable<double> knots)
    {
      var list = cvs.ToList();
      var curve = new NurbsCurve(m_dimension, m_rational, m_order, list.Count);
      for (var i = 0; i < list.Count; i++) curve.m_cvs[i] = (double[])list[i].Clone();
      curve.m_knots.Clear();
      curve.m_knots.AddRange(knots);
      return curve;
    }

    /// <summary>
    /// The part between two parameters. On a closed curve t0 after t1 gives the part that runs through the seam.
    /// </summary>
    public Curve Trim(double t0, double t1)
    {
      // Parameters within a hair of a knot (an end among them) are taken as that knot: no span a rounding step wide.
      var hair = 1e-10 * (DomainEnd - DomainStart);
      double Snap(double t) => m_knots.Where(k => Math.Abs(t - k) <= hair).DefaultIfEmpty(t).First();
      t0 = Snap(t0);
      t1 = Snap(t1);
      if (t0 < t1)
        return TrimSpan(t0, t1);
      if (t0 == t1 || !IsClosed)
        return null;
      var a = TrimSpan(t0, DomainEnd);
      var b = TrimSpan(DomainStart, t1);
      if (a == null || b == null)
        return a ?? b;
      // Join b after a: scale b's weights to meet a's at the seam, shift its knots to follow a's.
      var scale = a.m_cvs[a.m_cvs.Count - 1][3] / b.m_cvs[0][3];
      var shift = a.DomainEnd - b.DomainStart;
      return Copy(a.m_cvs.Concat(b.m_cvs.Skip(1).Select(c => c.Select(x => x * scale).ToArray())),
        a.m_knots.Concat(b.m_knots.Skip(Degree).Select(k => k + shift)));
    }

    NurbsCurve TrimSpan(double t0, double t1)
    {
      t0 = Math.Max(t0, DomainStart);
      t1 = Math.Min(t1, DomainEnd);
      if (t1 - t0 <= 1e-10 * (DomainEnd - DomainStart))
        return null;
      int p = Degree;
      var knots = FullKnots();
      var cvs = m_cvs.ToList();
      // Insert each end until it has multiplicity p; the curve then passes through a control point there.
      foreach (var u in new[] { t0, t1 })
        for (var multiplicity = knots.Count(k => k == u); multiplicity < p; multiplicity++)
        {
          var k = Span(knots, p, cvs.Count, u);
          var inserted = new List<double[]>();
          for (var i = 0; i <= cvs.Count; i++)
            inserted.Add(i <= k - p ? cvs[i] : i > k ? cvs[i - 1] : Lerp(cvs[i - 1], cvs[i], (u - knots[i]) / (knots[i + p] - knots[i])));
          knots.Insert(k + 1, u);
          cvs = inserted;
        }
      int s0 = knots.LastIndexOf(t0) - p + 1, s1 = knots.IndexOf(t1);
      return Copy(cvs.GetRange(s0 - 1, s1 - s0 + 1), knots.GetRange(s0, s1 - s0 + p));
    }
  }
}
