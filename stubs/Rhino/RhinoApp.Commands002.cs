// Stand-in for more of the host application (Rhino.RhinoApp.VersionControlRevision, Runtime.Analytics.Send): the
// build's revision is that of the stand-in host's own build (STANDIN_HOST_REVISION when set); usage statistics are
// kept in a list, not sent anywhere.
using System;
using System.Collections.Generic;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static string VersionControlRevision { get; set; } =
      Environment.GetEnvironmentVariable("STANDIN_HOST_REVISION") ?? typeof(RhinoApp).Assembly.ManifestModule.ModuleVersionId.ToString("N");
  }
}

namespace Rhino.Runtime
{
  public static partial class Analytics
  {
    /// <summary>Stand-in only: the events "sent", in order.</summary>
    public static List<string> Sent { get; } = new List<string>();

    public static void Send(string category, string action) => Sent.Add(category + "/" + action);
    public static void Send(string category, string action, string label, uint value) => Sent.Add(category + "/" + action + "/" + label + "=" + value);
  }
}

namespace Rhino
{
  public partial class PersistentSettings
  {
    public IEnumerable<string> Keys => new List<string>(Settings.Keys);
    public string GetString(string key) => GetString(key, null);
  }
}
