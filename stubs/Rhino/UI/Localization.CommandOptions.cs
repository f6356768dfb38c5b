// Stand-in for the host's localization of command-line option names and values (Rhino.UI.Localization): English.
namespace Rhino.UI
{
  public static partial class Localization
  {
    public static string LocalizeCommandOptionName(string english, int contextId) => english;
    public static string LocalizeCommandOptionValue(string english, int contextId) => english;
  }
}
