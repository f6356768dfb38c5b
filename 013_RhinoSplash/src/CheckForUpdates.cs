using RhinoSplash;

namespace Toolbars.Updates
{
  /// <summary>Whether the update service reports a newer version for this installation.</summary>
  internal static class CheckForUpdates
  {
    public static bool IsUpdateAvailable
    {
      get
      {
        var status = SplashController.Data.GetUpdateStatus();
        return status != null && status.IsUpdateAvailable;
      }
    }
  }
}
