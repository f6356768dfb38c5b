// Stand-in for the host's SubD drawing (DisplayPipeline.DrawSubDWires): draws nothing, as the rest of the pipeline.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayPipeline
  {
    public void DrawSubDWires(SubD subd, Color color, float thickness) { }
  }
}
