// Stand-in for the host's script engine entry (RhinoWindows.Runtime.HostUtils.RunRhinoScript). The stand-in host has
// no VBScript engine: it runs nothing and reports on the command line the script it was handed. What a script's
// Rhino.GetPlugInObject(id) would give is here for a caller that makes a script's calls.
using System;
using System.Linq;
using Rhino;
using Rhino.Runtime;

namespace RhinoWindows.Runtime
{
  public static class HostUtils
  {
    /// <summary>Takes the script; true when it was handed over.</summary>
    public static bool RunRhinoScript(string script)
    {
      var lines = (script ?? "").Replace("\r\n", "\n").Split('\n');
      RhinoApp.WriteLine("Script engine (stand-in, runs nothing) was handed {0} line(s):", lines.Length);
      foreach (var line in lines)
        RhinoApp.WriteLine("  | {0}", line);
      return true;
    }

    /// <summary>A script's Rhino.GetPlugInObject(id): the object the loaded plug-in with that id offers, or null.</summary>
    public static object GetPlugInObject(string id) => StandInHost.PlugIns.FirstOrDefault(p => p.Id == new Guid(id))?.GetPlugInObject();
  }
}
