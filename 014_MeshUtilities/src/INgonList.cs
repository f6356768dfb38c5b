/*
 * Ngon collection with count, indexed access, id checks and lookup by face index.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
  interface INgonList
  {
    INgon this[int index] { get; }
    int Count { get; }

    int NgonIndexFromFaceIndex(int faceIndex);
    bool IsValidNgonId(int ngonId);
  }
}
