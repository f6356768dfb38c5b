// Stand-in for the host's command-name lookup (Rhino.UI.LOC.COMMANDNAME): the English name is the answer.
namespace Rhino.UI
{
  public static partial class LOC
  {
    public static string COMMANDNAME(string english) => english;
  }
}
