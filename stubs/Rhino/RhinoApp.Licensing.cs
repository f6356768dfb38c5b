// Stand-in for the host application's members that the licence side reads (Rhino.RhinoApp): the host's own id, its
// closing event (raised by the stand-in's Close), headless state and the internet switch (on).
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    /// <summary>The host product's own id, under which it keeps its settings and asks for its licence.</summary>
    public static Guid CurrentRhinoId { get; } = new Guid("b3a1c2d4-7e0f-4a51-9c62-5d8e3f7a1b20");

    public static event EventHandler Closing;

    public static bool IsRunningHeadless => false;

    public static bool IsInternetAccessAllowed => true;

    /// <summary>Stand-in only: what the host does when it closes (raises Closing).</summary>
    public static void Close() => Closing?.Invoke(null, EventArgs.Empty);
  }
}

namespace Rhino
{
  public static partial class RhinoApp
  {
    static PlugIns.LicenseStatus HostLicense => Runtime.StandInHost.ZooClient?.GetOneLicenseStatus(Runtime.StandInHost.HostLicenseId);

    /// <summary>Opens the licence client's wizard for the host's licence; true when a new licence was taken.</summary>
    public static bool AskUserForRhinoLicense(bool standAlone, object parent) =>
      Runtime.StandInHost.ZooClient?.AskUserForLicense(Runtime.StandInHost.HostLicenseParameters) ?? false;

    public static bool ChangeLicenseKey(Guid pluginId) => AskUserForRhinoLicense(true, null);

    public static bool IsCloudZooNode => HostLicense?.LicenseType == PlugIns.LicenseType.CloudZoo;
    public static bool LicenseExpires => HostLicense?.ExpirationDate != null;
    public static int DaysUntilExpiration => HostLicense?.ExpirationDate is DateTime d ? Math.Max(0, (int)(d - DateTime.Now).TotalDays) : 0;
    public static string LicenseUserName => HostLicense?.RegisteredOwner;
    public static string LicenseUserOrganization => HostLicense?.RegisteredOrganization;
    public static string SerialNumber => HostLicense?.SerialNumber;
  }
}
