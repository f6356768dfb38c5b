/*
 * Enumerations for append pick events, append modes and polygon kinds: triangle, quad, n-gon.
 */
namespace MeshUtilities
{


  enum AppendEventType
  {
    PointPick,
    EdgePick,
    ChainStart
  }

  enum AppendMode
  {
    Point,
    Edge,
    Chain
  }
  enum AppendPolygonType
  {
    Triangle,
    Quad,
    Ngon,
  }
}
