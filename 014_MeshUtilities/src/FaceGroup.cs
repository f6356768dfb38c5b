/*
 * Pairs an index with a list of face indices, keeping the list given by the caller.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;

namespace MeshUtilities
{
  class FaceGroup
  {
    public int _index;
    public List<int> _fis;

    public FaceGroup(int index, List<int> fis)
    {
      _index = index;
      _fis = fis;
    }
  }
}
