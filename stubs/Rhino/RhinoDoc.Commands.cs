// Stand-in for more of the host's document (Rhino.RhinoDoc): display precision, its name and
// whether it is modified.
namespace Rhino
{
  public partial class RhinoDoc
  {
    public int DistanceDisplayPrecision { get; set; } = 3;
    public string Name => null;
    public bool Modified { get; set; }
  }
}
