using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Text: places an annotation text.
  /// </summary>
  public class TextCommand : RTextBaseCommand
  {
    public TextCommand() : base(false)
    {
    }

    public override string EnglishName => LOC.COMMANDNAME("Text");
  }

  /// <summary>
  /// TextObject: turns a text into curves, surfaces or solids.
  /// </summary>
  public class TextObjectCommand : RTextBaseCommand
  {
    public TextObjectCommand() : base(true)
    {
    }

    public override string EnglishName => LOC.COMMANDNAME("TextObject");
  }
}
