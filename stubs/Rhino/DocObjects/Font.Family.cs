// Stand-in for more of the host's font (Rhino.DocObjects.Font): family and face names, weight, and the fonts installed
// on the machine (by family, regular and bold).
using System.Linq;

namespace Rhino.DocObjects
{
  public partial class Font
  {
    public string FamilyName => LogfontName;
    public string FaceName => Bold ? (Italic ? "Bold Italic" : "Bold") : Italic ? "Italic" : "Regular";
    public string FamilyPlusFaceName => FamilyName + " " + FaceName;
    public FontWeight Weight => Bold ? FontWeight.Bold : FontWeight.Normal;

    public static Font[] InstalledFonts() =>
      System.Drawing.FontFamily.Families.SelectMany(f => new[] { new Font(f.Name), new Font(f.Name, FontWeight.Bold, FontStyle.Upright, false, false) }).ToArray();
  }
}
