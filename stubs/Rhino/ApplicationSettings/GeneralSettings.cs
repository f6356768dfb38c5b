// Stand-in for the host's general settings (Rhino.ApplicationSettings.GeneralSettings): new cylinders and boxes are
// made as extrusions, as the host does by default.
namespace Rhino.ApplicationSettings
{
  public static partial class GeneralSettings
  {
    public static bool UseExtrusions { get; set; } = true;
  }
}
