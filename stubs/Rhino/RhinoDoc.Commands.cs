// Stand-in for more of the host's document (Rhino.RhinoDoc): display precision, its file path (none: the stand-in
// host opens no files), its name, and finding the document by serial number.
namespace Rhino
{
  public partial class RhinoDoc
  {
    public int DistanceDisplayPrecision { get; set; } = 3;
    public string Path => null;
    public string Name => null;
    public bool Modified { get; set; }

    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) =>
      ActiveDoc.RuntimeSerialNumber == serialNumber ? ActiveDoc : null;
  }
}
