// Stand-in for the host's display modes (Rhino.Display.DisplayModeDescription, RhinoViewport.DisplayMode): one mode
// whose attributes are kept; the stand-in draws nothing.
namespace Rhino.Display
{
  public class DisplayModeDescription
  {
    public DisplayPipelineAttributes DisplayAttributes { get; } = new DisplayPipelineAttributes();
  }

  public partial class DisplayPipelineAttributes
  {
    public int SurfaceEdgeThickness { get; set; } = 1;
  }

  public partial class RhinoViewport
  {
    public DisplayModeDescription DisplayMode { get; set; } = new DisplayModeDescription();
  }
}
