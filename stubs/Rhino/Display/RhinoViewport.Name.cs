// Stand-in for the host viewport's name (Rhino.Display.RhinoViewport.Name): the stand-in's one view is "Top".
namespace Rhino.Display
{
  public partial class RhinoViewport
  {
    public string Name { get; set; } = "Top";
  }
}
