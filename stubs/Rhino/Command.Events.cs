// Stand-in for the host's command events (Rhino.Commands.Command.BeginCommand, EndCommand): raised as each command
// starts and ends, with the command still on the running-command stack.
using System;

namespace Rhino.Commands
{
  public class CommandEventArgs : EventArgs
  {
    internal CommandEventArgs(Command command, RhinoDoc doc, Result result)
    {
      CommandId = command.Id;
      CommandEnglishName = command.EnglishName;
      Document = doc;
      CommandResult = result;
    }

    public Guid CommandId { get; }
    public string CommandEnglishName { get; }
    public RhinoDoc Document { get; }
    public Result CommandResult { get; }
  }

  public abstract partial class Command
  {
    public static event EventHandler<CommandEventArgs> BeginCommand;
    public static event EventHandler<CommandEventArgs> EndCommand;

    void RaiseBeginCommand(RhinoDoc doc) => BeginCommand?.Invoke(this, new CommandEventArgs(this, doc, Result.Nothing));
    void RaiseEndCommand(RhinoDoc doc, Result result) => EndCommand?.Invoke(this, new CommandEventArgs(this, doc, result));
  }
}
