// Stand-in for the host's idle event (Rhino.RhinoApp.Idle) and Command.InCommand: the host is idle when a script has
// run out and no command runs.
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static event EventHandler Idle;

    internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
  }
}

namespace Rhino.Commands
{
  public abstract partial class Command
  {
    public static bool InCommand() => g_running.Count > 0;
  }
}
