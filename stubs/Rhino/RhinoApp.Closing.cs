// Stand-in for the host's exit (RhinoApp.Exit): tells the plug-ins the host is closing, then ends the process as the
// host would.
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static void Exit()
    {
      Close();
      Environment.Exit(0);
    }
  }
}
