// Stand-in for the host's running-command queries (Rhino.Commands.Command): the stack of commands running now. The
// stand-in host has no script-runner commands, so no running command is one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Commands
{
  public abstract partial class Command
  {
    static readonly Stack<Command> g_running = new Stack<Command>();

    public static bool InScriptRunnerCommand() => false;

    /// <summary>Ids of the running commands, the innermost first.</summary>
    public static Guid[] GetCommandStack() => g_running.Select(c => c.Id).ToArray();
  }
}
