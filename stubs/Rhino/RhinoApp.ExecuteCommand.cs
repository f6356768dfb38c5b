// Stand-in for the host's way of running a command from code (Rhino.RhinoApp.ExecuteCommand, RhinoDoc.GetGumballPlane):
// one command run by name in a document ("-" before the name runs it scripted), giving its result; the stand-in host
// has no gumball.
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static Result ExecuteCommand(RhinoDoc document, string commandName)
    {
      var name = commandName.TrimStart('_');
      var mode = name.StartsWith("-") ? RunMode.Scripted : RunMode.Interactive;
      var command = Runtime.StandInHost.FindCommand(name.TrimStart('-', '_'));
      return command == null ? Result.UnknownCommand : command.Run(document ?? RhinoDoc.ActiveDoc, mode);
    }
  }

  public partial class RhinoDoc
  {
    public bool GetGumballPlane(out Plane plane)
    {
      plane = Plane.Unset;
      return false;
    }
  }
}
