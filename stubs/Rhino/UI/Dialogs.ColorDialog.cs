// Stand-in for the host's colour dialog (Rhino.UI.Dialogs.ShowColorDialog): shown by the platform's dialog service;
// without one there is no colour dialog and the colour stays as it was.
using Rhino.Display;
using Rhino.Runtime;

namespace Rhino.UI
{
  public static partial class Dialogs
  {
    public delegate void OnColorChangedEvent(Color4f color);

    public static bool ShowColorDialog(object parent, ref Color4f color, bool allowAlpha, OnColorChangedEvent colorCallback)
    {
      var service = HostUtils.GetPlatformService<IDialogService>();
      return service != null && service.ShowColorDialog(parent, ref color, allowAlpha, colorCallback);
    }
  }

  public static partial class EtoExtensions
  {
    public static Eto.Drawing.Color ToEto(this Color4f color) => new Eto.Drawing.Color(color.R, color.G, color.B, color.A);
  }
}

namespace Rhino.Display
{
  public partial struct Color4f
  {
    public Color4f(float red, float green, float blue, float alpha)
    {
      R = red;
      G = green;
      B = blue;
      A = alpha;
    }

    public float R { get; }
    public float G { get; }
    public float B { get; }
    public float A { get; }
  }
}
