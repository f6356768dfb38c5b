// Stand-in for the host's command launcher (Rhino.RhinoApp.ExecuteCommand): runs one command by name in a document
// ("-" before the name runs it scripted) and gives its result; and RhinoDoc.GetGumballPlane: the stand-in host has no
// gumball.
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static Result ExecuteCommand(RhinoDoc document, string commandName)
    {
      var command = Runtime.CommandLine.FindCommand(commandName, out var mode);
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
