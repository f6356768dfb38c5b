/*
 * Lets the user move the cursor over a mesh while the topology edge nearest the cursor is
 * highlighted; Run starts the point pick and ignores its result.
 */
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;

namespace MeshUtilities
{
  internal class EdgeSelectHelper
  {
    Mesh _mesh;

    public EdgeSelectHelper(Mesh mesh)
    {
      _mesh = mesh;
    }
    public void Run()
    {
      using (GetEdge ge = new GetEdge(_mesh))
      {
        ge.Get();
      }
    }

    #region GetEdge

    internal class GetEdge : GetPoint
    {
      Mesh _mesh;
      int _closestEdgeIndex;

      public GetEdge(Mesh mesh)
      {
        _mesh = mesh;
        _closestEdgeIndex = -1;
        Constrain(_mesh, false);
      }
      /// <summary>
      /// Scans every topology edge and measures distance to the closest point on the segment. The
      /// strict comparison keeps the lowest index on ties. A mesh with no edges leaves -1, so
      /// nothing is drawn.
      /// </summary>
      protected override void OnMouseMove(GetPointMouseEventArgs e)
      {
        int closestEdgeIndex = -1;
        double closestDist = double.MaxValue;
        for (int i = 0; i < _mesh.TopologyEdges.Count; i++)
        {
          Line line = _mesh.TopologyEdges.EdgeLine(i);
          Point3d closestPoint = line.ClosestPoint(e.Point, true);
          double dist = closestPoint.DistanceTo(e.Point);
          if (dist < closestDist)
          {
            closestEdgeIndex = i;
            closestDist = dist;
          }
        }
        _closestEdgeIndex = closestEdgeIndex;
        base.OnMouseMove(e);
      }
      protected override void OnDynamicDraw(GetPointDrawEventArgs e)
      {
        if (-1 != _closestEdgeIndex)
        {
          Line line = _mesh.TopologyEdges.EdgeLine(_closestEdgeIndex);
          e.Display.DrawLine(line, System.Drawing.Color.AliceBlue, 2);
        }
      }
    }
    #endregion
  }
}
