/*
 * Face contract with four vertex slots, a quad flag, flipping and indexed vertex access.
 */
namespace MeshUtilities
{
  interface IFace
  {
    int A { get; }
    int B { get; }
    int C { get; }
    int D { get; }
    bool IsQuad { get; }

    void Flip();

    int VertexCount { get; }
    int VertexId(int index);
  }
}
