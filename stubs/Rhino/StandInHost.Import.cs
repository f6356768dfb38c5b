// Stand-in only: the Options button beside a file type in the host's Import dialog.
using System.Linq;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    public static void ShowImportOptions(string extension)
    {
      var options = new FileReadOptions();
      foreach (var p in g_plugins.OfType<FileImportPlugIn>())
      {
        var types = p.FileTypes(options);
        var index = types.IndexOf(extension);
        if (index >= 0) { p.OptionsDialog(types.Types[index].Description, extension); return; }
      }
    }
  }
}
