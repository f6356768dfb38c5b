// Stand-in for the host's line curve (Rhino.Geometry.LineCurve), parameterized from 0 to 1.
namespace Rhino.Geometry
{
  public partial class LineCurve : Curve
  {
    Line m_line;

    public LineCurve() { }
    public LineCurve(Line line) { m_line = line; }
    public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }

    public Line Line => m_line;
    public void SetStartPoint(Point3d point) { m_line.From = point; }
    public void SetEndPoint(Point3d point) { m_line.To = point; }

    /// <summary>
    /// The domain is fixed at 0 to 1 whatever the line's length, and reversing keeps it;
    /// RhinoCommon's line curve made from a line runs from 0 to that line's length.
    /// </summary>
    internal override double DomainStart => 0;
    internal override double DomainEnd => 1;
    internal override Point3d Evaluate(double t) => m_line.From + (m_line.To - m_line.From) * t;
    internal override System.Collections.Generic.IEnumerable<double> SampleParameters() => new[] { 0.0, 1.0 };

    public override bool IsValid => m_line.Length > RhinoMath.ZeroTolerance;
    public override bool IsClosed => false;

    public override bool Transform(Transform xform)
    {
      m_line = new Line(xform * m_line.From, xform * m_line.To);
      return true;
    }

    public override bool Reverse()
    {
      m_line = new Line(m_line.To, m_line.From);
      return true;
    }

    public override Curve DuplicateCurve() => new LineCurve(m_line);
  }
}
