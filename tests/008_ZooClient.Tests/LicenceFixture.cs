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
      // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder.
      Folder = Path.Combine(Path.GetTempPath(), "zooclient-tests-" + Guid.NewGuid().ToString("N"));
      Rhino.ApplicationSettings.FileSettings.DataFolder = Folder;
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
      Server = new LicenceServer();
      ServerSettings.SetAddress("*", Server.Address);
      Licensing.SetString("ZooServerPort", Server.Port.ToString());
      StandInBrowser.InstallOnPath();
      // Trial licences on this computer before the licence client starts (it reads its folder once).
      StoreKey(TrialIn10Days, LicenseBuildType.Trial, DateTime.Now.AddDays(10));
      StoreKey(TrialIn20Days, LicenseBuildType.Trial, DateTime.Now.AddDays(20));
      StoreKey(TrialExpired, LicenseBuildType.Trial, DateTime.Now.AddDays(-1));
    }

    public static readonly Guid TrialIn10Days = new Guid("1a9d6c1e-0b55-4d7b-8f3c-2e4a6b8c0d11");
    public static readonly Guid TrialIn20Days = new Guid("2b8e7d2f-1c66-4e8c-9a4d-3f5b7c9d1e22");
    public static readonly Guid TrialExpired = new Guid("3c7f8e3a-2d77-4f9d-8b5e-4a6c8dae2f33");

    public string Folder { get; }
    public LicenceServer Server { get; }
    /// <summary>
    /// Each access fetches the "LicensingSettings" child again; ZooServerPort and ZooServerName are
    /// read and written here.
    /// </summary>
    public static PersistentSettings Licensing => PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).AddChild("LicensingSettings");

    /// <summary>A key of the host's kind kept on this computer, awaiting online validation (as a key entry leaves it).</summary>
    public static ZooCommon.ZooLicense StoreKey(Guid licenseId, LicenseBuildType buildType, DateTime? expires = null)
    {
      var license = new ZooCommon.ZooLicense();
      license.Header.ProductId = licenseId;
      license.Header.LicenseId = Guid.NewGuid();
      license.Header.BuildType = buildType;
      license.Header.ProductTitle = "Host";
      license.Data.ProductLicense = "ABCDE-12345-FGHIJ-67890";
      license.Data.RequiresOnlineValidation = true;
      // This gives a 15-day grace window for online validation, which StartUpTests checks as 14.9
      // to 15 days.
      license.Data.OnlineValidationRequiredBefore = DateTime.Now.AddDays(15);
      // When expires is null, the key gets no expiry date.
      license.Data.DateToExpire = expires;
      // Asserting the write makes a failed write fail here, not in a later read.
      Assert.True(license.Write());
      return license;
    }

    /// <summary>
    /// The file path comes from a header holding only the product id and the build type, the same
    /// pair StoreKey sets.
    /// </summary>
    public static ZooCommon.ZooLicense Stored(Guid licenseId, LicenseBuildType buildType) =>
      ZooCommon.ZooLicense.Read(ZooCommon.ZooClientSettings.LicensePath(new ZooCommon.ZooLicenseHeader { ProductId = licenseId, BuildType = buildType }));

    public void Dispose()
    {
      Server.Dispose();
      // Only IOException is caught; any other failure to delete still propagates.
      try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
  }

  /// <summary>
  /// Binds the fixture to the collection name that the test classes use; xUnit runs the tests
  /// within one collection one after another.
  /// </summary>
  [CollectionDefinition("Licensing")]
  public class LicensingCollection : ICollectionFixture<LicenceFixture> { }
}
