// Stand-in for the host's string lookups (Rhino.UI.Localization overloads, LOC.STR): the English text is the answer.
using System.Reflection;

namespace Rhino.UI
{
  public static partial class Localization
  {
    public static string LocalizeString(string english, object assemblyOrObject, int contextId) => english;
    public static string LocalizeString(string english, Assembly assembly, int contextId) => english;
  }

  public static partial class LOC
  {
    public static string STR(string english) => english;
  }
}
