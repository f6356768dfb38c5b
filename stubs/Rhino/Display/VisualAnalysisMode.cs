// Stand-in for the host's analysis modes (Rhino.Display.VisualAnalysisMode): the edge continuity kinds.
namespace Rhino.Display
{
  public abstract partial class VisualAnalysisMode
  {
    public enum EdgeContinuityMode { Distance = 0, Tangency = 1, Curvature = 2 }
  }
}
