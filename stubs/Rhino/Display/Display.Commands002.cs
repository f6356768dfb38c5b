// Stand-in for more of the host's drawing calls (Rhino.Display.DisplayPipeline) and its viewport control
// (Rhino.UI.Controls.ViewportControl): the stand-in draws nothing; the control holds a viewport of its own.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayPipeline
  {
    public void DrawCircle(Circle circle, Color color) { }
    public void DrawCircle(Circle circle, Color color, int thickness) { }
    public void DrawBrepWires(Brep brep, Color color) { }
    public void DrawBrepWires(Brep brep, Color color, int wireDensity) { }
    public void DrawExtrusionWires(Extrusion extrusion, Color color) { }
    public void DrawExtrusionWires(Extrusion extrusion, Color color, int wireDensity) { }
    public void PushModelTransform(Transform xform) { }
    public void PopModelTransform() { }
  }

  public partial class DisplayPipelineAttributes
  {
    public bool ShowSurfaceEdges { get; set; } = true;
  }
}

namespace Rhino.UI.Controls
{
  public class ViewportControl : Eto.Forms.Drawable
  {
    public Display.RhinoViewport Viewport { get; } = new Display.RhinoViewport();
  }
}
