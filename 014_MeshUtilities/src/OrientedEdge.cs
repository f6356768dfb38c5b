/*
 * Pairs a topology edge index with the topology vertex it starts from, giving the edge a direction
 * fixed at construction.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
  internal class OrientedEdge
  {
    public OrientedEdge( int startTvi, int ei )
    {
      _startTvi = startTvi;
      _ei = ei;
    }

    public int StartTopVertexIndex
    {
      get { return _startTvi; }
    }

    public int EdgeIndex
    {
      get { return _ei; }
    }

    int _startTvi;
    int _ei;
  }
}
