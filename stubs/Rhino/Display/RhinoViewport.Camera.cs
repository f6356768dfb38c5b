// Stand-in for the host viewport's camera and size (Rhino.Display.RhinoViewport: projection, camera frame, near
// rectangle, standard projections, zoom to a box), the view's pipeline and activation event, and the view table's
// views in turn. A viewport
// keeps its camera in a ViewportInfo; the stand-in's one view is the top view, 800 by 600 pixels.
using System;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  public enum DefinedViewportProjection
  {
    None = 0,
    Top = 1,
    Bottom = 2,
    Left = 3,
    Right = 4,
    Front = 5,
    Back = 6,
    Perspective = 7
  }

  public partial class RhinoViewport
  {
    public System.Drawing.Size Size => new System.Drawing.Size(800, 600);

    public bool IsParallelProjection => Camera.IsParallelProjection;
    public bool IsPerspectiveProjection => Camera.IsPerspectiveProjection;
    public Vector3d CameraDirection => Camera.CameraDirection;
    public Point3d CameraLocation => Camera.CameraLocation;
    public Vector3d CameraUp => Camera.CameraUp;
    public Vector3d CameraX => Camera.CameraX;
    public Vector3d CameraY => Camera.CameraY;
    public Vector3d CameraZ => Camera.CameraZ;

    /// <summary>The near rectangle's corners: bottom-left, bottom-right, top-left, top-right.</summary>
    public Point3d[] GetNearRect() => Camera.GetNearPlaneCorners();

    /// <summary>The standard view's direction and up (the perspective looks from -X, -Y, +Z toward the origin).</summary>
    public bool SetProjection(DefinedViewportProjection projection, string viewName, bool updateConstructionPlane)
    {
      Vector3d direction, up = Vector3d.ZAxis;
      switch (projection)
      {
        case DefinedViewportProjection.Top: direction = -Vector3d.ZAxis; up = Vector3d.YAxis; break;
        case DefinedViewportProjection.Bottom: direction = Vector3d.ZAxis; up = Vector3d.YAxis; break;
        case DefinedViewportProjection.Left: direction = Vector3d.XAxis; break;
        case DefinedViewportProjection.Right: direction = -Vector3d.XAxis; break;
        case DefinedViewportProjection.Front: direction = Vector3d.YAxis; break;
        case DefinedViewportProjection.Back: direction = -Vector3d.YAxis; break;
        case DefinedViewportProjection.Perspective: direction = new Vector3d(1, 1, -1); break;
        default: return false;
      }
      Camera.SetCameraDirection(direction);
      Camera.SetCameraUp(up);
      if (projection == DefinedViewportProjection.Perspective)
        Camera.ChangeToPerspectiveProjection(Camera.TargetDistance(true), true, 50);
      else
        Camera.ChangeToParallelProjection(true);
      return true;
    }

    public bool ZoomBoundingBox(BoundingBox box) => Camera.ZoomBoundingBox(box);
  }

  public class ViewEventArgs : EventArgs
  {
    public ViewEventArgs(RhinoView view) { View = view; }
    public RhinoView View { get; }
  }

  public partial class RhinoView
  {
    public DisplayPipeline DisplayPipeline { get; } = new DisplayPipeline();

    /// <summary>Raised when a view becomes the active one; the stand-in's one view always is.</summary>
    public static event EventHandler<ViewEventArgs> SetActive { add { } remove { } }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ViewTable : System.Collections.Generic.IEnumerable<Display.RhinoView>
  {
    public System.Collections.Generic.IEnumerator<Display.RhinoView> GetEnumerator() =>
      ((System.Collections.Generic.IEnumerable<Display.RhinoView>)GetViewList(true, false)).GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
