using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime;

namespace Commands.Commands
{
  /// <summary>
  /// Lists the loaded plug-ins that were built for an older major version of the host than the
  /// one running, which may have updates. Its settings hold the start-up prompt's ShowOnStartup.
  /// </summary>
  public class UpdatePluginsCommand : Command
  {
    public UpdatePluginsCommand()
    {
      TheUpdatePluginsCommand = this;
    }

    public static UpdatePluginsCommand TheUpdatePluginsCommand { get; private set; } = new UpdatePluginsCommand();

    public override string EnglishName => "UpdatePlugins";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var plugins = GetPluginsThatNeedToUpdate();
      if (plugins.Count == 0)
      {
        RhinoApp.WriteLine("All plug-ins are up to date.");
        return Result.Nothing;
      }
      OpenUpdatePluginsPage(plugins);
      return Result.Success;
    }

    /// <summary>
    /// Loaded plug-ins whose host reference is of an older major version than the running host.
    /// </summary>
    public static List<PlugIn> GetPluginsThatNeedToUpdate()
    {
      var major = RhinoApp.Version.Major;
      return StandInHost.PlugIns
        .Where(p => p.Assembly.GetReferencedAssemblies().Any(a => a.Name == "Rhino" && a.Version.Major < major))
        .ToList();
    }

    public static void OpenUpdatePluginsPage(List<PlugIn> plugins)
    {
      RhinoApp.WriteLine("Plug-ins that may have updates: {0}", string.Join(", ", plugins.Select(p => p.Name)));
    }
  }
}
