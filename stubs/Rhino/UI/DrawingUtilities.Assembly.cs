// Stand-in for the host's icon loading from a named assembly (Rhino.UI.DrawingUtilities): the icon embedded there
// under that name, else a blank image of the asked size.
using System.Drawing;
using System.Reflection;

namespace Rhino.UI
{
  public static partial class DrawingUtilities
  {
    public static Bitmap LoadBitmapWithScaleDown(string iconName, int sizeDesired, Assembly assembly) =>
      Load(assembly, iconName, sizeDesired)?.ToBitmap() ?? new Bitmap(sizeDesired, sizeDesired);
  }
}
