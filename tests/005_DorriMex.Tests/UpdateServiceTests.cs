/*
 * Tests the update service end to end. Each test makes a product with its own GUID, writes an
 * update description and installer into the store folder, registers the product and polls the
 * service status until the expected change shows. One service, one channel and one caller are set
 * up in the static constructor and shared by every test. Products differ by the two digits ending
 * their GUID, keeping their cache folders apart; only the rollback test uses 04 twice, for one
 * product at two versions. Polling goes through Wait, which also starts the download loop on each
 * pass.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using DorriMex;
using Microsoft.Win32;
using SolbeLor;
using StandIn.Servers;
using Xunit;

// The update service is hosted in this process on its own binding and driven through ClientChannel, with the
// app store and the upload server stand-ins on 127.0.0.1.
public class UpdateServiceTests
{
  /// <summary>
  /// One fresh folder per run holds the store and upload files, the event log and the registry.
  /// </summary>
  static readonly string Root = Path.Combine(Path.GetTempPath(), "update-service-" + Guid.NewGuid().ToString("N"));
  static readonly FolderServer Store, Uploads;
  static readonly ClientChannel Channel = new ClientChannel();
  /// <summary>
  /// Every channel call passes this caller; it is set once in the static constructor.
  /// </summary>
  static readonly CallerId Caller;

  static UpdateServiceTests()
  {
    // The event log and the machine registry through Mono's emulation, kept in this run's folder.
    Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Root, "eventlog"));
    Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
    // Each server serves its folder on a free local port; its Url is handed to the service or the
    // channel.
    Store = new FolderServer(Path.Combine(Root, "store"), FolderServer.FreePort());
    Uploads = new FolderServer(Path.Combine(Root, "uploads"), FolderServer.FreePort());
    Program.Settings.UploadHostname = Uploads.Url;
    // Intervals of 200 to 500 ms let the download loop come round again well within one Wait.
    Program.Settings.MinimumActiveDownloadInterval = TimeSpan.FromMilliseconds(200);
    Program.Settings.MaximumActiveDownloadInterval = TimeSpan.FromMilliseconds(500);
    Program.m_service = new global::DorriMex.DorriMex();
    // The same call returns false when internet access is disabled, as the last test checks.
    Assert.True(Program.m_service.StartService());
    Assert.True(Channel.Create("localhost"));
    Channel.SetAppStoreHostname(Store.Url);
    Caller = CallerId.ForCurrentUser();
  }

  // A product of this test, with nothing left in the download cache from an earlier run.
  static Product Product(string n, string installed, StabilityLevel level = StabilityLevel.Stable)
  {
    // The GUID's last group is ten zeros plus n, so n must be two hex digits to make a valid GUID.
    var p = new Product(new Guid("1a000000-0000-4000-8000-0000000000" + n), Caller, Platform.Win64, Edition.Release, new CultureInfo("en-US"), new Version(installed), level);
    // A cached download from an earlier run would show an update before the service fetched
    // anything.
    if (Directory.Exists(p.DownloadDirectory))
      Directory.Delete(p.DownloadDirectory, true);
    return p;
  }

  static void Register(Product p) =>
    Channel.RegisterProduct(Caller, p.ID, p.InstalledVersion, p.Platform, p.Edition, p.Locale, p.StabilityLevel);

  static ProductUpdateStatus Status(Product p) =>
    Channel.GetUpdateStatus(Caller, p.ID, p.InstalledVersion, p.Platform, p.Edition, p.Locale, p.StabilityLevel);

  // The store's update.xml for the product (every installed version) and the installer it names.
  static void Publish(Product p, string version, string installer, bool rollback = false)
  {
    string path = new Uri(p.UpdateUrl).AbsolutePath;
    // Keeps the URL path up to and including the product GUID, without the leading slash. With the
    // GUID at index 3, Substring(1, 38) ends at index 38, the GUID's last character. One
    // update.xml there serves every installed version.
    string dir = Directory.CreateDirectory(Path.Combine(Root, "store", path.Substring(1, path.IndexOf(p.ID.ToString()) + 35))).FullName;
    File.WriteAllText(Path.Combine(dir, "update.xml"), $"<ProductVersionDescription RecordVersion=\"1.0\"><ProductId>{p.ID}</ProductId>" +
      $"<DownloadUrl>{Store.Url}/files/{installer}</DownloadUrl><Version>{version}</Version><Rollback>{rollback}</Rollback></ProductVersionDescription>");
    // The installer's content, "installer " plus the version, lets tests check which file was
    // downloaded.
    File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Root, "store", "files")).FullName, installer), "installer " + version);
  }

  static bool Wait(Func<bool> done)
  {
    // At most 300 passes 100 ms apart, about half a minute, each one starting the download loop so
    // the service needn't wait on its own timer.
    for (int i = 0; i < 300 && !done(); i++)
    {
      Channel.StartDownloadLoop();
      Thread.Sleep(100);
    }
    // The last check is returned so the caller asserts on it; a timeout fails the test instead of
    // hanging.
    return done();
  }

  static ProductUpdateStatus WaitFor(Product p, Func<ProductUpdateStatus, bool> done)
  {
    ProductUpdateStatus status = null;
    // The closure keeps the latest status, so on a timeout the caller's assertion sees the
    // service's actual state.
    Wait(() => done(status = Status(p)));
    return status;
  }

  static string Read(string path, string zipEntry = null)
  {
    // Any failure reads as null, including a missing file, a half-written zip or an absent entry,
    // and Wait treats null as not done yet.
    try
    {
      if (zipEntry == null)
        return File.ReadAllText(path);
      using (var zip = ZipFile.OpenRead(path))
      using (var reader = new StreamReader(zip.GetEntry(zipEntry).Open()))
        return reader.ReadToEnd();
    }
    catch (Exception) { return null; }
  }

  [Fact]
  public void ServiceAnswersOnItsBinding()
  {
    Channel.Echo("hello");
    // The service reports its own version constant back over the channel.
    Assert.Equal(Program.TelteRaUpdateVersion, Channel.GetServiceVersion());
  }

  [Fact]
  public void RegisteredProductGetsTheNewerInstaller()
  {
    var p = Product("01", "1.0");
    Publish(p, "2.0", "setup-2.0.pkg");
    Register(p);
    var status = WaitFor(p, s => s.IsUpdateAvailable);
    Assert.True(status.IsUpdateAvailable);
    Assert.Equal(new Version(2, 0), status.AvailableVersion);
    // Installers are kept under the product's download directory in a folder named by version.
    Assert.Equal(Path.Combine(p.DownloadDirectory, "2.0", "setup-2.0.pkg"), status.InstallerPath);
    Assert.Equal("installer 2.0", File.ReadAllText(status.InstallerPath));
  }

  [Fact]
  public void SameOrNewerInstalledVersionGetsNothingUnlessRolledBack()
  {
    var same = Product("02", "2.0");
    var newer = Product("03", "3.0");
    var back = Product("04", "3.0");
    // Same GUID as back: the same product registered again, now at 2.0.
    var rolledBack = Product("04", "2.0");
    Publish(same, "2.0", "same-2.0.pkg");
    Publish(newer, "2.0", "newer-2.0.pkg");
    // With rollback flagged, 2.0 is offered to the 3.0 install.
    Publish(back, "2.0", "back-2.0.pkg", rollback: true);
    foreach (var p in new[] { same, newer, back })
      Register(p);
    Assert.Equal(new Version(2, 0), WaitFor(back, s => s.IsUpdateAvailable).AvailableVersion);
    Register(rolledBack);
    // A set DownloadingVersion shows the service has handled the registration; with 2.0 both
    // installed and published, nothing is offered.
    Assert.False(WaitFor(rolledBack, s => s.DownloadingVersion != null).IsUpdateAvailable);
    foreach (var p in new[] { same, newer })
    {
      var status = WaitFor(p, s => s.DownloadingVersion != null);
      // The service records 2.0 as its downloading version but offers neither an update nor an
      // installer path.
      Assert.Equal(new Version(2, 0), status.DownloadingVersion);
      Assert.False(status.IsUpdateAvailable);
      Assert.Null(status.InstallerPath);
    }
  }

  [Fact]
  public void UnsignedExeInstallerIsNotOffered()
  {
    var p = Product("05", "1.0");
    Publish(p, "2.0", "setup-2.0.exe");
    Register(p);
    // An exe installer without a valid signature is rejected with this LastCheckResult string.
    var status = WaitFor(p, s => s.LastCheckResult == "DigitalSignatureNotValid");
    Assert.Equal("DigitalSignatureNotValid", status.LastCheckResult);
    Assert.False(status.IsUpdateAvailable);
    Assert.False(File.Exists(status.InstallerPath));
  }

  [Fact]
  public void DownloadFileKeepsTheCachedCopyUntilItExpires()
  {
    string url = Store.Url + "/files/notes.txt";
    // Downloads are cached under the root by scheme, host and URL path.
    string local = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "Files", "http", "127.0.0.1", "files", "notes.txt");
    File.Delete(local);
    // Publishing writes files/notes.txt with "installer 1.0"; product 00 serves only for that.
    Publish(Product("00", "1.0"), "1.0", "notes.txt");
    // DownloadFile returns the local path at once; the content arrives later, so it is polled.
    Assert.Equal(local, Channel.DownloadFile(url, TimeSpan.FromDays(1)));
    Assert.True(Wait(() => Read(local) == "installer 1.0"));

    File.WriteAllText(Path.Combine(Root, "store", "files", "notes.txt"), "changed");
    Channel.DownloadFile(url, TimeSpan.FromDays(1));
    // Half a second gives a refetch time to land; with a day's maximum age the cached text stays.
    Thread.Sleep(500);
    Assert.Equal("installer 1.0", Read(local));
    // A zero maximum age makes the changed file come down.
    Channel.DownloadFile(url, TimeSpan.Zero);
    Assert.True(Wait(() => Read(local) == "changed"));
  }

  [Fact]
  public void SetCacheExpirationTimeMakesTheServiceFetchTheDescriptionAgain()
  {
    var p = Product("06", "1.0", StabilityLevel.Weekly);
    Publish(p, "2.0", "weekly-2.0.pkg");
    Register(p);
    Assert.True(WaitFor(p, s => s.IsUpdateAvailable).IsUpdateAvailable);
    Publish(p, "3.0", "weekly-3.0.pkg");
    int passes = 0;
    // Eleven predicate calls, ten loop passes of 100 ms, during which the cached description still
    // says 2.0.
    Wait(() => ++passes > 10);
    Assert.Equal(new Version(2, 0), Status(p).AvailableVersion);
    // A one-second expiry makes the service read update.xml again and see 3.0.
    Channel.SetCacheExpirationTime(TimeSpan.FromSeconds(1));
    try
    {
      Assert.Equal(new Version(3, 0), WaitFor(p, s => s.AvailableVersion == new Version(3, 0)).AvailableVersion);
    }
    finally
    {
      // Restored to a day so later tests run with the longer cache time.
      Channel.SetCacheExpirationTime(TimeSpan.FromDays(1));
    }
  }

  [Fact]
  public void EventLogLinesComeBackThroughTheChannelAndTheUpload()
  {
    var p = Product("07", "1.0");
    Publish(p, "1.0", "log-1.0.pkg");
    Register(p);
    // The last matching line is this test's registration.
    var line = Channel.GetEventLogs().Last(l => l.Message.Contains("WCF Client Calling RegisterProduct"));
    Assert.Equal(LogLevel.Success, line.LogLevel);
    Assert.Contains("productID={" + p.ID + "}", line.Message);
    Assert.Equal(Caller.UserId, line.UserId);
    Assert.Equal(Program.TelteRaUpdateVersion, line.ServiceVersion);

    // The last upload was at start; the hour between uploads is let go by.
    Registry.LocalMachine.CreateSubKey(@"Software\TelteRa\TelteRaUpdate\5").DeleteValue("Log last uploaded", false);
    Channel.UploadEventLog();
    string csv = null;
    // The service sends the log as a csv inside eventlog.zip, which lands in the upload server's
    // folder.
    Assert.True(Wait(() => (csv = Read(Path.Combine(Root, "uploads", "eventlog", "eventlog.zip"), "eventlog.csv")) != null));
    Assert.StartsWith("Timestamp,EventType,Message,Version,HostId,UserId,UserEmail", csv);
    Assert.Contains("productID={" + p.ID + "}", csv);
  }

  [Fact]
  public void UploadAnalyticsLogSendsTheSourceEntriesAsJson()
  {
    const string source = "Analytics test source";
    // WriteEntry needs an existing source; creating it only when missing keeps later runs from
    // failing on a duplicate.
    if (!EventLog.SourceExists(source))
      EventLog.CreateEventSource(source, "TelteRa");
    EventLog.WriteEntry(source, "{\"UxEvent\":\"Opened\",\"Data\":{\"Value\":1}}");
    Channel.UploadAnalyticsLog(source);
    string json = null;
    Assert.True(Wait(() => (json = Read(Path.Combine(Root, "uploads", "analytics", "analyticslog.zip"), "analyticslog.json")) != null));
    // The entry's JSON comes back inside AnalyticsData, with a TimeUtc added to its Data.
    Assert.StartsWith("{\"AnalyticsData\":[{\"UxEvent\":\"Opened\",\"Data\":{\"Value\":1,\"TimeUtc\":\"", json);
    Assert.Contains("\"HostId\":", json);
  }

  [Fact]
  public void CleanupKeepsTheTwoNewestVersionFoldersOfEachProduct()
  {
    var p = Product("08", "1.0");
    // A cache folder named by 64 hex characters, the length of a SHA-256 digest in hex.
    string sha256Named = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, new string('a', 64));
    foreach (var dir in new[] { p.DownloadDirectory, sha256Named })
      for (int i = 1; i <= 3; i++)
        Directory.SetLastWriteTime(Directory.CreateDirectory(Path.Combine(dir, "0." + i)).FullName, DateTime.Now.AddDays(-i));
    Publish(p, "2.0", "cleanup-2.0.pkg");
    Register(p);
    // Cleanup has run once 0.2 is gone from the product's folder.
    Assert.True(Wait(() => !Directory.Exists(Path.Combine(p.DownloadDirectory, "0.2"))));
    // The product keeps 0.1, its newest old folder, and the 2.0 download: two in all.
    Assert.Equal(new[] { "0.1", "2.0" }, Directory.GetDirectories(p.DownloadDirectory).Select(Path.GetFileName).OrderBy(n => n));
    // The digest-named folder also keeps its two newest, 0.1 and 0.2.
    Assert.Equal(new[] { "0.1", "0.2" }, Directory.GetDirectories(sha256Named).Select(Path.GetFileName).OrderBy(n => n));
  }

  [Fact]
  public void DisabledInternetAccessKeepsTheServiceFromStarting()
  {
    using (var key = Registry.LocalMachine.CreateSubKey(@"Software\TelteRa"))
    {
      // A string value and an integer value both disable access.
      foreach (object disable in new object[] { "Yes", 1 })
      {
        key.SetValue("DisableInternetAccess", disable);
        // A new service instance is used, so the shared one keeps running; the value is deleted in
        // finally so later tests see access enabled.
        try { Assert.False(new global::DorriMex.DorriMex().StartService()); }
        finally { key.DeleteValue("DisableInternetAccess"); }
      }
    }
  }
}
