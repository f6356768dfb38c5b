// Stand-in for the host's dynamic commands (Rhino.Runtime.HostUtils.RegisterDynamicCommand): a plug-in may add command
// objects it makes itself, which the host then runs by name like the others.
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static bool RegisterDynamicCommand(PlugIn plugin, Command command)
    {
      if (plugin == null || command == null) return false;
      command.PlugIn = plugin;
      StandInHost.AddCommand(command);
      return true;
    }
  }

  public static partial class StandInHost
  {
    internal static void AddCommand(Command command) => g_commands.Add(command);
  }
}
