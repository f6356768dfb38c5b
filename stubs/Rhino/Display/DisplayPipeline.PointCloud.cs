// Stand-in for the host's display pipeline (Rhino.Display.DisplayPipeline): drawing point clouds, which draws nothing.
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayPipeline
  {
    public void DrawPointCloud(PointCloud cloud, int size) { }
  }
}
