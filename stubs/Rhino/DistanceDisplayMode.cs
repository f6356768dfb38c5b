// Stand-in for the host's length display modes (Rhino.DistanceDisplayMode); the stand-in's documents show decimals.
namespace Rhino
{
  public enum DistanceDisplayMode
  {
    Decimal = 0,
    Fractional = 1,
    FeetInches = 2
  }
}
