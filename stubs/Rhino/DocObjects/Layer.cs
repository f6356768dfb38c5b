// Stand-in for the host's layer (Rhino.DocObjects.Layer).
namespace Rhino.DocObjects
{
  public partial class Layer : ModelComponent
  {
  }
}
