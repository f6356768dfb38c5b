// Stand-in for the host's text font (Rhino.DocObjects.Font): a family name and the style flags.
namespace Rhino.DocObjects
{
  public partial class Font
  {
    public Font(string familyName) { LogfontName = familyName; }

    public string LogfontName { get; }
    public bool Bold { get; }
    public bool Italic { get; }
    public bool Underlined { get; }
    public bool Strikeout { get; }
  }
}
