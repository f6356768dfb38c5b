// Stand-in for the host's point getter defaults (Rhino.Input.Custom.GetPoint.SetDefaultNumber, DrawLineFromPoint): Enter
// answers with the default number where one is set and the getter does not itself accept nothing; the rubber-band
// line from a point is kept for the preview, which the stand-in does not draw.
using System;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public partial class GetPoint
  {
    double m_default_number = RhinoMath.UnsetValue;

    public void SetDefaultNumber(double defaultNumber) { m_default_number = defaultNumber; }

    public Point3d LineFromPoint { get; private set; } = Point3d.Unset;
    public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) { LineFromPoint = startPoint; }

    GetResult WithDefaultNumber(Func<GetResult> get)
    {
      var accept_nothing = AcceptsNothing;
      var has_default = m_default_number != RhinoMath.UnsetValue;
      if (has_default) AcceptsNothing = true;
      try
      {
        var rc = get();
        if (rc != GetResult.Nothing || !has_default || accept_nothing) return rc;
        m_number = m_default_number;
        return SetResult(GetResult.Number);
      }
      finally
      {
        AcceptsNothing = accept_nothing;
      }
    }
  }
}
