// Stand-in for the host's exit (RhinoApp.Exit, RhinoApp.Closing): tells the plug-ins the host is closing, then ends
// the process as the host would.
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static event EventHandler Closing;

    public static void Exit()
    {
      Closing?.Invoke(null, EventArgs.Empty);
      Environment.Exit(0);
    }
  }
}
