// Stand-in for the host document's model units and tolerance (Rhino.RhinoDoc): millimetres and 0.001 to start.
namespace Rhino
{
  public partial class RhinoDoc
  {
    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
    public double ModelAbsoluteTolerance { get; set; } = 0.001;
  }
}
