// Stand-in for the host's text alignments (Rhino.DocObjects).
namespace Rhino.DocObjects
{
  public enum TextHorizontalAlignment
  {
    Left = 0,
    Center = 1,
    Right = 2
  }

  public enum TextVerticalAlignment
  {
    Top = 0,
    Middle = 3,
    Bottom = 5
  }
}
