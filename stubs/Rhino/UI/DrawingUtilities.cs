// Stand-in for the host's bitmap helper (Rhino.UI.DrawingUtilities): an icon embedded in the calling assembly under
// the given name, at the given size; a blank bitmap of that size when the assembly holds no such icon.
using System.Drawing;
using System.Reflection;

namespace Rhino.UI
{
  public static partial class DrawingUtilities
  {
    public static Bitmap LoadBitmapWithScaleDown(string iconName, int bitmapSize)
    {
      var assembly = Assembly.GetCallingAssembly();
      using (var stream = assembly.GetManifestResourceStream(iconName))
      {
        if (stream == null)
          return new Bitmap(bitmapSize, bitmapSize);
        using (var icon = new Icon(stream, bitmapSize, bitmapSize))
          return new Bitmap(icon.ToBitmap(), bitmapSize, bitmapSize);
      }
    }
  }
}
