/*
 * Interactive point picker that, while the cursor moves, finds the nearest point lying on a mesh
 * topology edge and previews it. Which edges are searched depends on the fields the caller sets
 * before getting: a mesh plus an edge index list limits the search to those edges, a mesh alone
 * searches all of its edges, and a document with no mesh searches every mesh object in it.
 * OnMouseMove stores the result in ClosestPoint and ClosestEdgeIndex, which OnDynamicDraw and
 * subclasses then read.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino;
using System;
using Rhino.Display;
using Rhino.Commands;
using Rhino.DocObjects;

namespace MeshUtilities
{
  class GetMeshEdgePoint : GetPoint
  {
    public Mesh Mesh;
    public List<int> EdgeIndices;
    public Point3d ClosestPoint;
    public int ClosestEdgeIndex;
    public RhinoDoc Document;
    public MeshObject ClosestMeshObject;

    public GetMeshEdgePoint()
      : base()
    {
      Mesh = null;
      EdgeIndices = null;
      ClosestPoint = Point3d.Unset;
      ClosestEdgeIndex = -1;
      Document = null;
      ClosestMeshObject = null;
    }

    /// <summary>
    /// Searches only the listed edges and skips indices outside the mesh's topology edge range.
    /// Because the test is strictly less-than, a tie keeps the edge that comes first in the list.
    /// If no index is valid, the result stays Point3d.Unset and the index stays -1.
    /// </summary>
    private static Point3d CalculateClosestPoint(Mesh mesh, List<int> edgeIndices, Point3d point, ref int closestEdgeIndex)
    {
      var closestPoint = Point3d.Unset;
      double closestDistance = double.MaxValue;
      closestEdgeIndex = -1;
      foreach(int edgeIndex in edgeIndices)
      {
        if (0 <= edgeIndex && edgeIndex < mesh.TopologyEdges.Count)
        {
          // The true argument limits the projection to the edge segment, so the point never lies
          // past an endpoint.
          var cp = mesh.TopologyEdges.EdgeLine(edgeIndex).ClosestPoint(point, true);
          var d = cp.DistanceTo(point);
          if (d < closestDistance)
          {
            closestDistance = d;
            closestPoint = cp;
            closestEdgeIndex = edgeIndex;
          }
        }
      }
      return closestPoint;
    }

    private static Point3d CalculateClosestPoint(Mesh mesh, Point3d point, ref int closestEdgeIndex)
    {
      var closestPoint = Point3d.Unset;
      double closestDistance = double.MaxValue;
      closestEdgeIndex = -1;
      for(int i=0; i<mesh.TopologyEdges.Count; i++)
      {
        var cp = mesh.TopologyEdges.EdgeLine(i).ClosestPoint(point, true);
        var d = cp.DistanceTo(point);
        if (d < closestDistance)
        {
          closestDistance = d;
          closestPoint = cp;
          closestEdgeIndex = i;
        }
      }
      return closestPoint;
    }

    /// <summary>
    /// Runs the all-edges search on each mesh object and keeps the nearest result overall, together
    /// with the object that owns it. Objects without mesh geometry are skipped.
    /// </summary>
    private static Point3d CalculateClosestPoint(RhinoDoc doc, Point3d point, ref MeshObject closestMeshObject, ref int closestEdgeIndex)
    {
      var closestPoint = Point3d.Unset;
      double closestDistance = double.MaxValue;
      closestEdgeIndex = -1;
      closestMeshObject = null;

      var meshes = doc.Objects.GetObjectsByType<MeshObject>();
      foreach(var meshObj in meshes)
      {
        var mesh = meshObj.MeshGeometry;
        if(mesh != null)
        {
          int testEdgeIndex = -1;
          var cp = CalculateClosestPoint(mesh, point, ref testEdgeIndex);
          var d = cp.DistanceTo(point);
          if ( d < closestDistance )
          {
            closestDistance = d;
            closestPoint = cp;
            closestEdgeIndex = testEdgeIndex;
            closestMeshObject = meshObj;
          }
        }
      }

      return closestPoint;
    }

    /// <summary>
    /// Picks the search from the fields that are set: edge subset, whole mesh, or whole document.
    /// In the document case the owning object is written into ClosestMeshObject. Any other
    /// combination, such as nothing set, throws.
    /// </summary>
    public Point3d CalculateClosestPoint(Point3d point, ref int closestEdgeIndex)
    {
      if(Mesh != null && EdgeIndices != null)
        return CalculateClosestPoint(Mesh, EdgeIndices, point, ref closestEdgeIndex);
      if (Mesh != null && EdgeIndices==null)
        return CalculateClosestPoint(Mesh, point, ref closestEdgeIndex);
      if (Document != null && Mesh == null)
        return CalculateClosestPoint(Document, point, ref ClosestMeshObject, ref closestEdgeIndex);
      throw new Exception("GetMeshEdgePoint not in a valid state");
    }

    

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      // Updated before the base call so that the dynamic draw for this move already sees the new
      // point.
      ClosestPoint = CalculateClosestPoint(e.Point, ref ClosestEdgeIndex);
      base.OnMouseMove(e);
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if ( ClosestPoint.IsValid )
      {
        e.Display.DrawPoint(ClosestPoint, Rhino.ApplicationSettings.AppearanceSettings.DefaultObjectColor);
      }
    }

  }
}
