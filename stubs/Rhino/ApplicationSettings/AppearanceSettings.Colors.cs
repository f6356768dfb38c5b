// Stand-in for the host's appearance settings (Rhino.ApplicationSettings.AppearanceSettings): the object colours,
// kept for the session.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
  public static partial class AppearanceSettings
  {
    public static Color DefaultObjectColor { get; set; } = Color.Black;
    public static Color SelectedObjectColor { get; set; } = Color.Yellow;
  }
}
