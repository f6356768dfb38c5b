// Stand-in for the host's localization of command-line option names and values (Rhino.UI.Localization): the English
// name paired with itself (LocalizeStringPair turns into its English text where a string is wanted).
namespace Rhino.UI
{
  public static partial class Localization
  {
    public static LocalizeStringPair LocalizeCommandOptionName(string english, int contextId) => new LocalizeStringPair(english, english);
    public static LocalizeStringPair LocalizeCommandOptionValue(string english, int contextId) => new LocalizeStringPair(english, english);
  }
}
