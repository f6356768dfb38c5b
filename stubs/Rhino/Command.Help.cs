// Stand-in for the host's command help (Rhino.Commands.Command.DisplayHelp): names the command's help page.
using System;
using System.Linq;

namespace Rhino.Commands
{
  public abstract partial class Command
  {
    public static void DisplayHelp(Guid commandId)
    {
      var command = Runtime.StandInHost.FindCommand(commandId);
      RhinoApp.WriteLine("Help: {0}", command?.EnglishName ?? commandId.ToString());
    }
  }
}

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    internal static Commands.Command FindCommand(Guid id) => g_commands.LastOrDefault(c => c.Id == id);
  }
}
