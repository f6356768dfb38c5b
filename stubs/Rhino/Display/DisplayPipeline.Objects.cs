// Stand-in for more of the host's drawing pipeline (Rhino.Display.DisplayPipeline.DrawObject, DrawPatternedLine, and
// the display attributes for point size and style and curve thickness): kept or drawn as nothing, like
// the rest of the stand-in's display.
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayPipelineAttributes
  {
    public float PointRadius { get; set; } = 2;
    public PointStyle PointStyle { get; set; } = PointStyle.ControlPoint;
    public int CurveThickness { get; set; } = 1;
  }

  public partial class DisplayPipeline
  {
    public void DrawObject(RhinoObject rhinoObject, Transform xform) { }
    public void DrawPatternedLine(Line line, Color color, int pattern, int thickness) { }
  }
}
