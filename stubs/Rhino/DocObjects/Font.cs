// Stand-in for the host's text font (Rhino.DocObjects.Font): a family name, weight, style and the line flags.
namespace Rhino.DocObjects
{
  public partial class Font
  {
    public enum FontWeight { Normal = 4, Bold = 7 }
    public enum FontStyle { Upright = 0, Italic = 1 }

    public Font(string familyName) : this(familyName, FontWeight.Normal, FontStyle.Upright, false, false) { }

    public Font(string familyName, FontWeight weight, FontStyle style, bool underlined, bool strikethrough)
    {
      LogfontName = familyName;
      Bold = weight == FontWeight.Bold;
      Italic = style == FontStyle.Italic;
      Underlined = underlined;
      Strikeout = strikethrough;
    }

    public string LogfontName { get; }
    public bool Bold { get; }
    public bool Italic { get; }
    public bool Underlined { get; }
    public bool Strikeout { get; }
  }
}
