// Stand-in for the host's command help (Rhino.Commands.Command.DisplayHelp): names the command's help page; and a plug-in's commands (PlugIn.GetCommands).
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

namespace Rhino.PlugIns
{
  public abstract partial class PlugIn
  {
    /// <summary>The commands the host registered for this plug-in.</summary>
    public Commands.Command[] GetCommands() => Runtime.StandInHost.CommandsOf(this);
  }
}

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    internal static Commands.Command[] CommandsOf(PlugIns.PlugIn plugin) => g_commands.Where(c => c.PlugIn == plugin).ToArray();
  }
}
