// Stand-in for the host's tree view control (RhinoWindows.Forms.FlickerFreeTreeView): a double-buffered tree view.
namespace RhinoWindows.Forms
{
  public class FlickerFreeTreeView : System.Windows.Forms.TreeView
  {
    public FlickerFreeTreeView() { DoubleBuffered = true; }
  }
}
