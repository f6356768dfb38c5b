// Stand-in for the host's earth location of a model (Rhino.DocObjects.EarthAnchorPoint, RhinoDoc.EarthAnchorPoint).
namespace Rhino.DocObjects
{
  public class EarthAnchorPoint
  {
    public double EarthBasepointLatitude { get; set; }
    public double EarthBasepointLongitude { get; set; }
    public double EarthBasepointElevation { get; set; }
    internal EarthAnchorPoint Copy() => (EarthAnchorPoint)MemberwiseClone();
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.EarthAnchorPoint m_earth_anchor = new DocObjects.EarthAnchorPoint();
    public DocObjects.EarthAnchorPoint EarthAnchorPoint { get => m_earth_anchor.Copy(); set => m_earth_anchor = value?.Copy() ?? new DocObjects.EarthAnchorPoint(); }
  }
}
