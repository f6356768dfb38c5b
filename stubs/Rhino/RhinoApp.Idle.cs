// Stand-in for the host's idle event (Rhino.RhinoApp.Idle) and Command.InCommand: the host is idle when a script has
// run out and no command runs; then linked blocks whose files changed are read again.
using System;
using System.Linq;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static event EventHandler Idle;

    internal static void RaiseIdle()
    {
      foreach (var doc in RhinoDoc.OpenDocuments().ToList())
        doc.InstanceDefinitions.RefreshChangedLinkedBlocks();
      Idle?.Invoke(null, EventArgs.Empty);
    }
  }
}

namespace Rhino.Commands
{
  public abstract partial class Command
  {
    public static bool InCommand() => g_running.Count > 0;
  }
}
