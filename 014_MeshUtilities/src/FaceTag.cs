/*
 * Holds the mutable flags kept for mesh faces, edges and top vertices during processing, each
 * built on TagBase's mesh, id and list of connected dissolving edges. Edge tags keep dissolving
 * and fadable exclusive by throwing when the other flag is already set. A face's fadability is not
 * stored but derived from its dissolving-edge count.
 */
using System;
using Rhino.Geometry;

namespace MeshUtilities
{
  // Stores tags applicable to a mesh face
  class FaceTag : TagBase
  {
    bool _needsHandling = false;
    bool _isHandled = false;

    public FaceTag(Mesh mesh, int faceId) : base(mesh, faceId) { }

    /// <summary>
    /// True only when exactly one dissolving edge has been connected to the face; zero, two or more
    /// give false.
    /// </summary>
    public bool IsFadable => ConnectedDissolvingEdges.Count == 1;

    public bool NeedsHandling
    {
      get { return _needsHandling; }
      set { _needsHandling = value; }
    }

    public bool IsHandled
    {
      get { return _isHandled; }
      set { _isHandled = value; }
    }
  }

  // Stores tags applicable to a mesh edge
  class EdgeTag : TagBase
  {
    bool _isDissolving = false, _isFadable = false;

    public EdgeTag(Mesh mesh, int edgeId) : base(mesh, edgeId) { }

    public bool IsDissolving => _isDissolving;

    public void SetDissolving()
    {
      // Whichever setter runs first wins: calling the other one afterwards throws, while repeating
      // the same setter is harmless.
      if (IsFadable) throw new Exception("Trying to set fadable edge as dissolving");

      _isDissolving = true;
    }

    public bool IsFadable => _isFadable;

    public void SetFadable()
    {
      if (IsDissolving) throw new Exception("Trying to set dissolving edge as fadable");

      _isFadable = true;
    }
  }

  // Stores tags applicable to a mesh top vertex
  class TopVertexTag : TagBase
  {
    bool _isDissolving = false;

    public StripTessellator.VertexLinkAdvice Advisor
    {
      get; set;
    }

    public TopVertexTag(Mesh mesh, int topVertexId) : base(mesh, topVertexId)
    {
      // Each top vertex gets its own advisor built on the same mesh; the public setter can replace
      // it later.
      Advisor = new StripTessellator.VertexLinkAdvice(mesh);
    }

    public bool IsDissolving => _isDissolving;

    public void SetDissolving()
    {
      _isDissolving = true;
    }
  }
}
