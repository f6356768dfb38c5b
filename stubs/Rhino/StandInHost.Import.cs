// Stand-in only: the Options button beside a file type in the host's Import dialog.
using Rhino.PlugIns;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    public static void ShowImportOptions(string extension) =>
      FindImporter(extension, new FileReadOptions(), out var types, out var index)?.OptionsDialog(types.Types[index].Description, extension);
  }
}
