using System;
using Rhino;
using Rhino.PlugIns;

namespace TelteRa.Network
{
  /// <summary>
  /// Where each server that the code names is reached. The addresses are host settings (the "Servers" section of the
  /// host's own settings), keyed by the name the code gives; a name with no setting is reached at the address set
  /// under "*", else at the local stand-in address, so the names in the code are never called.
  /// </summary>
  public static class ServerSettings
  {
    public const string LocalAddress = "http://127.0.0.1:8571";

    static PersistentSettings Settings => PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).AddChild("Servers");

    /// <summary>The base address (scheme, host and port, no trailing slash) to use for the server named in the code.</summary>
    public static string Address(string nameInCode) => Settings.GetString(nameInCode, Settings.GetString("*", LocalAddress)).TrimEnd('/');

    public static void SetAddress(string nameInCode, string address) => Settings.SetString(nameInCode, address);
  }
}
