// Stand-in for the host's layer (Rhino.DocObjects.Layer).
namespace Rhino.DocObjects
{
  public partial class Layer
  {
    public string Name { get; set; }
    public int Index { get; internal set; }
  }
}
