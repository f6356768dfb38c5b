using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Rhino;
using Rhino.PlugIns;
using TelteRa.Network;

namespace ZooCommon
{
  /// <summary>
  /// The licence client's settings: the licence folder, the Zoo server to ask for seats, and where the store and the
  /// time server are. They are kept in the host's own settings, section "LicensingSettings".
  /// </summary>
  public static class ZooClientSettings
  {
    static PersistentSettings Settings => PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false).AddChild("LicensingSettings");

    /// <summary>The folder holding this computer's licence files, under the host's data folder.</summary>
    public static string LicenseFolder() => Path.Combine(Rhino.ApplicationSettings.FileSettings.GetDataFolder(false), "Licenses");

    /// <summary>Makes sure the licence folder exists; false when it cannot be made.</summary>
    public static bool ElevateAndCreateLicenseFolder(bool forceElevation)
    {
      try
      {
        Directory.CreateDirectory(LicenseFolder());
        return true;
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        return false;
      }
    }

    public static string LicensePath(ZooLicenseHeader header, bool isNetwork = false, bool forceLocalPath = false) =>
      Path.Combine(LicenseFolder(), (isNetwork ? "network_" : "") + header.ClientFileName());

    public static string LicenseCheckoutPath(ZooLicenseHeader header) => Path.Combine(LicenseFolder(), "checkout_" + header.ClientFileName());

    /// <summary>Where a licence key is bought; the product id is added to the end.</summary>
    public static string LicenseUrl() => ServerSettings.Address("http://store.example") + "/licenses/buy/";

    /// <summary>The time server asked for the date (a setting; by default this computer, which gives its own clock).</summary>
    public static string NtpServerName() => Settings.GetString("NtpServer", "127.0.0.1");

    public static string LocalHostName() => Environment.MachineName;

    public static ZooLicenseUser LocalLicenseUser() => new ZooLicenseUser { UserName = Environment.UserName, ComputerName = Environment.MachineName };

    /// <summary>Milliseconds between the reports of loaned and checked-out seats to the Zoo server.</summary>
    public static double UpdateInterval() => TimeSpan.FromMinutes(5).TotalMilliseconds;

    /// <summary>The Zoo server's port on its host.</summary>
    public static int ChannelPort() => int.TryParse(Settings.GetString("ZooServerPort", "8571"), out var port) ? port : 8571;

    /// <summary>The Zoo server to use: the one named by the user, else the one recorded for this computer, else the detected one.</summary>
    public static string ChannelHostName()
    {
      var name = Settings.GetString("ZooServerName", "");
      if (string.IsNullOrEmpty(name))
        name = Settings.GetString("ZooServerKey", "");
      return string.IsNullOrEmpty(name) ? DefaultHostName() : name;
    }

    public static string ChannelIpAddress()
    {
      var host = ChannelHostName();
      return string.IsNullOrEmpty(host) ? null : LookupAddress(host)?.ToString();
    }

    /// <summary>The Zoo server found without a name from the user: the one the network announces (a setting), if any.</summary>
    public static string DefaultHostName() => Settings.GetString("ZooDefaultHostName", "");

    /// <summary>The name when it can be found on the network, else null.</summary>
    public static string LookupHostName(string serverName) => LookupAddress(serverName) == null ? null : serverName;

    public static void SetZooServerName(string serverName) => Settings.SetString("ZooServerName", serverName ?? "");

    public static void WriteZooServerKey(string serverName) => Settings.SetString("ZooServerKey", serverName ?? "");

    public static void RemoveZooServerKey() => Settings.SetString("ZooServerKey", "");

    static IPAddress LookupAddress(string host)
    {
      if (IPAddress.TryParse(host, out var address))
        return address;
      try
      {
        return Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
      }
      catch (SocketException)
      {
        return null;
      }
    }
  }
}
