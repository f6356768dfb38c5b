// Stand-in for the host's plug-in registry (Rhino.PlugIns.PlugIn's static members, PlugInInfo): the installed
// plug-ins are the ones the stand-in host has loaded (all .NET, none shipped with the host), each with its commands
// and file types; load protection is kept per plug-in for the session; loading a plug-in file loads its assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.FileIO;
using Rhino.Runtime;

namespace Rhino.PlugIns
{
  public enum LoadPlugInResult { Success = 0, SuccessAlreadyLoaded = 1, ErrorUnknown = 2 }

  public class PlugInInfo
  {
    readonly PlugIn m_plugin;
    internal PlugInInfo(PlugIn plugin) { m_plugin = plugin; }

    public string Name => m_plugin.Name;
    public Guid Id => m_plugin.Id;
    public string FileName => m_plugin.Assembly.Location;
    public string Version => m_plugin.Assembly.GetName().Version.ToString();
    public string Description => m_plugin.Assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? "";
    public string Organization => m_plugin.Assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "";
    /// <summary>
    /// This is always true in this stub, because only loaded plug-ins are listed; the host reports
    /// the actual load state.
    /// </summary>
    public bool IsLoaded => true;
    public bool IsDotNet => true;
    public bool ShipsWithRhino => false;

    /// <summary>The file types of an import or export plug-in, as "Description (*.ext)".</summary>
    public string[] FileTypeDescriptions
    {
      get
      {
        FileTypeList types = null;
        if (m_plugin is FileExportPlugIn export) types = export.FileTypes(new FileWriteOptions());
        else if (m_plugin is FileImportPlugIn import) types = import.FileTypes(new FileReadOptions());
        return types?.Types.Select(t => t.Description).ToArray() ?? new string[0];
      }
    }

    public bool IsLoadProtected(out bool loadSilently) => PlugIn.GetLoadProtection(Id, out loadSilently);

    /// <summary>The plug-in's icon; the plug-ins here carry none.</summary>
    public System.Drawing.Bitmap Icon(System.Drawing.Size size) => null;
  }

  public abstract partial class PlugIn
  {
    static readonly Dictionary<Guid, bool> g_load_protection = new Dictionary<Guid, bool>();

    public static bool AskOnLoadProtection { get; set; } = true;

    static PlugIn Loaded(Guid id) => StandInHost.PlugIns.FirstOrDefault(p => p.Id == id);

    /// <summary>
    /// The stub lists only loaded plug-ins: the list is empty when loaded is false, and unloaded is
    /// ignored. The host also lists installed plug-ins that are not loaded when unloaded is true.
    /// </summary>
    public static string[] GetInstalledPlugInNames(PlugInType typeFilter, bool loaded, bool unloaded) =>
      loaded ? StandInHost.PlugIns.Where(p => (p.PlugInType & typeFilter) != 0).Select(p => p.Name).ToArray() : new string[0];

    PlugInType PlugInType => this is FileExportPlugIn ? PlugInType.FileExport : this is FileImportPlugIn ? PlugInType.FileImport : PlugInType.Utility;

    public static Guid IdFromName(string pluginName) => StandInHost.PlugIns.FirstOrDefault(p => p.Name == pluginName)?.Id ?? Guid.Empty;

    public static bool PlugInExists(Guid id, out bool loaded, out bool loadProtected)
    {
      loaded = Loaded(id) != null;
      GetLoadProtection(id, out loadProtected);
      return loaded;
    }

    public static bool GetLoadProtection(Guid pluginId, out bool loadSilently)
    {
      loadSilently = g_load_protection.TryGetValue(pluginId, out var on) && on;
      return true;
    }

    public static void SetLoadProtection(Guid pluginId, bool loadSilently) { g_load_protection[pluginId] = loadSilently; }

    public static PlugInInfo GetPlugInInfo(Guid pluginId)
    {
      var plugin = Loaded(pluginId);
      return plugin == null ? null : new PlugInInfo(plugin);
    }

    public static string[] GetEnglishCommandNames(Guid pluginId) => StandInHost.CommandNames(Loaded(pluginId));

    public static LoadPlugInResult LoadPlugIn(string path, out Guid plugInId)
    {
      plugInId = Guid.Empty;
      try
      {
        var assembly = Assembly.LoadFrom(path);
        var already = StandInHost.PlugIns.Any(p => p.Assembly == assembly);
        var plugin = StandInHost.LoadPlugIn(assembly);
        if (plugin == null) return LoadPlugInResult.ErrorUnknown;
        plugInId = plugin.Id;
        return already ? LoadPlugInResult.SuccessAlreadyLoaded : LoadPlugInResult.Success;
      }
      catch (Exception)
      {
        return LoadPlugInResult.ErrorUnknown;
      }
    }

    /// <summary>
    /// The stub loads nothing and only reports whether the plug-in is already loaded, while the
    /// host loads the plug-in.
    /// </summary>
    public static bool LoadPlugIn(Guid pluginId, bool loadQuietly, bool forceLoad) => Loaded(pluginId) != null;
  }
}

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    internal static string[] CommandNames(PlugIns.PlugIn plugin) =>
      plugin == null ? new string[0] : g_commands.Where(c => c.PlugIn == plugin).Select(c => c.EnglishName).ToArray();
  }
}
