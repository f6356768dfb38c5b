// Stand-in for the host's start-up event (Rhino.RhinoApp.Initialized): raised once, when the host has loaded its
// plug-ins and is ready for commands.
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static event EventHandler Initialized;

    internal static void RaiseInitialized() => Initialized?.Invoke(null, EventArgs.Empty);
  }
}

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    static bool g_initialized_raised;

    /// <summary>Tells the plug-ins the host has started (once), as the host does after loading them.</summary>
    public static void RaiseInitialized()
    {
      if (g_initialized_raised) return;
      g_initialized_raised = true;
      RhinoApp.RaiseInitialized();
    }
  }
}
