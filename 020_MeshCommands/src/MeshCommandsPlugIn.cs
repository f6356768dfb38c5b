/*
 * A Rhino plug-in class that adds nothing to the base PlugIn.
 */
namespace MeshCommands
{
  public class MeshCommandsPlugIn : Rhino.PlugIns.PlugIn
  {
  }
}
