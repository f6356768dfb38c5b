/*
 * Ngon contract returning its boundary vertex indices as a uint array.
 */
namespace MeshUtilities
{
  interface INgon
  {
    uint[] BoundaryVertexIndexList();
  }
}
