// Stand-in for more of the host's UI fonts (Rhino.UI.Fonts.GetUiFont) and their Eto form: plain sans-serif
// fonts of the asked style and size.
namespace Rhino.UI
{
  public static partial class Fonts
  {
    public enum Style { Regular, Bold, Italic }
    public enum Size { XSmall, Small, Normal, Medium, Large, XLarge }

    public static System.Drawing.Font GetUiFont(Style style, Size size)
    {
      float[] points = { 7, 8, 9, 10, 12, 14 };
      var fontStyle = style == Style.Bold ? System.Drawing.FontStyle.Bold : style == Style.Italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular;
      return new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, points[(int)size], fontStyle);
    }
  }

  public static partial class EtoExtensions
  {
    public static Eto.Drawing.Font ToEto(this System.Drawing.Font font) =>
      new Eto.Drawing.Font(font.FontFamily.Name, font.SizeInPoints, font.Bold ? Eto.Drawing.FontStyle.Bold : font.Italic ? Eto.Drawing.FontStyle.Italic : Eto.Drawing.FontStyle.None);
  }
}
