// Stand-in for the host's running-command queries (Rhino.Commands.Command): the stack of commands running now, and
// whether one of them is a script runner (CommandStyle ScriptRunner).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Commands
{
  public abstract partial class Command
  {
    static readonly Stack<Command> g_running = new Stack<Command>();

    public static bool InScriptRunnerCommand() => g_running.Any(c =>
      Attribute.GetCustomAttribute(c.GetType(), typeof(CommandStyleAttribute)) is CommandStyleAttribute a && (a.Styles & Style.ScriptRunner) != 0);

    /// <summary>Ids of the running commands, the innermost first.</summary>
    public static Guid[] GetCommandStack() => g_running.Select(c => c.Id).ToArray();
  }
}
