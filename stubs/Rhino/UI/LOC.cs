// Stand-in for the host's string lookups (Rhino.UI.LOC): the English text is the answer.
namespace Rhino.UI
{
  public static partial class LOC
  {
    public static string STR(string english) => english;
    public static string COMMANDNAME(string english) => english;
  }
}
