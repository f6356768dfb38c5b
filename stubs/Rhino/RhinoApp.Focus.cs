// Stand-in for the host's focus call (Rhino.RhinoApp.SetFocusToMainWindow): the stand-in host's main window is the
// command line, which always has the input.
namespace Rhino
{
  public static partial class RhinoApp
  {
    public static void SetFocusToMainWindow()
    {
    }
  }
}
