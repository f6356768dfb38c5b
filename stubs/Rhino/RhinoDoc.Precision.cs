// Stand-in for the host's distance display precision under its longer name (RhinoDoc.ModelDistanceDisplayPrecision).
namespace Rhino
{
  public partial class RhinoDoc
  {
    /// <summary>The model's distance display precision, under its longer name.</summary>
    public int ModelDistanceDisplayPrecision
    {
      get => DistanceDisplayPrecision;
      set => DistanceDisplayPrecision = value;
    }
  }
}
