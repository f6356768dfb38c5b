// Stand-in for the host's view list and camera icon (Rhino.DocObjects.Tables.ViewTable): the stand-in host has one
// standard view; the camera icon of a view is shown until it is turned off.
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
  public partial class ViewTable
  {
    RhinoView m_camera_icon_view;

    public RhinoView[] GetStandardRhinoViews() => new[] { ActiveView };
    public RhinoView[] GetViewList(bool includeStandardViews, bool includePageViews) => includeStandardViews ? GetStandardRhinoViews() : new RhinoView[0];

    /// <summary>Shows the camera icon of the view, or hides it with null.</summary>
    public void EnableCameraIcon(RhinoView view) { m_camera_icon_view = view; }

    /// <summary>Whether the view's camera icon shows; with null, whether any does.</summary>
    public bool IsCameraIconVisible(RhinoView view) => m_camera_icon_view != null && (view == null || view == m_camera_icon_view);
  }
}
