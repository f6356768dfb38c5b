/*
 * Doubles each '$' so Regex.Replace inserts replacement text literally.
 */
namespace FindReplace
{
  internal static class StringUtils
  {
    public static string LiteralToReplacementString(string replacement)
    {
      return replacement.Replace(@"$", @"$$");
    }
  }
}
