// Stand-in for the host's way of running a command from code (Rhino.RhinoApp.ExecuteCommand, RhinoDoc.GetGumballPlane):
// the command line is handed the command name; the stand-in host has no gumball.
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static Result ExecuteCommand(RhinoDoc document, string commandName) =>
      RunScript(commandName, false) ? Result.Success : Result.Failure;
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
