// Stand-in for the host's icon loading (Rhino.UI.DrawingUtilities): an icon embedded in the calling assembly under
// that name, else a blank image of the asked size.
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Rhino.UI
{
  public static partial class DrawingUtilities
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Bitmap LoadBitmapWithScaleDown(string iconName, int sizeDesired) =>
      Load(Assembly.GetCallingAssembly(), iconName, sizeDesired)?.ToBitmap() ?? new Bitmap(sizeDesired, sizeDesired);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Icon LoadIconWithScaleDown(string iconName, int sizeDesired) =>
      Load(Assembly.GetCallingAssembly(), iconName, sizeDesired) ?? Icon.FromHandle(new Bitmap(sizeDesired, sizeDesired).GetHicon());

    static Icon Load(Assembly assembly, string iconName, int size)
    {
      using (var stream = assembly.GetManifestResourceStream(iconName))
        return stream == null ? null : new Icon(stream, size, size);
    }
  }
}
