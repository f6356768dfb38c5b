using System;
using System.IO;
using Rhino;
using Rhino.PlugIns;
using StandIn.Servers;
using TelteRa.Network;
using Xunit;

namespace ZooClient.Tests
{
  /// <summary>A fresh host data folder, the stand-in licence servers, and the settings that point the licence side at them.</summary>
  public class LicenceFixture : IDisposable
  {
    public LicenceFixture()
    {
      Folder = Path.Combine(Path.GetTempPath(), "zooclient-tests-" + Guid.NewGuid().ToString("N"));
      ApplicationSettings.FileSettings.DataFolder = Folder;
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
      Server = new LicenceServer();
      ServerSettings.SetAddress("*", Server.Address);
      Licensing.SetString("ZooServerPort", Server.Port.ToString());
      StandInBrowser.InstallOnPath();
    }

    public string Folder { get; }
    public LicenceServer Server { get; }
    public static PersistentSettings Licensing => PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).AddChild("LicensingSettings");

    public void Dispose()
    {
      Server.Dispose();
      try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
  }

  [CollectionDefinition("Licensing")]
  public class LicensingCollection : ICollectionFixture<LicenceFixture> { }
}
