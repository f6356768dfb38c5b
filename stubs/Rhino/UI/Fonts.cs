// Stand-in for the host's UI fonts (Rhino.UI.Fonts): the system's sans-serif face in the host's sizes.
using System.Drawing;

namespace Rhino.UI
{
  public static partial class Fonts
  {
    public static Font TitleFont => new Font(FontFamily.GenericSansSerif, 16);
    public static Font NormalFont => new Font(FontFamily.GenericSansSerif, 9);
    public static Font SmallFont => new Font(FontFamily.GenericSansSerif, 8);
  }
}
