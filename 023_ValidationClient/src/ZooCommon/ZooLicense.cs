using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Rhino.PlugIns;

namespace ZooCommon
{
  /// <summary>How this computer holds a licence: its own key, a seat from a Zoo server, or a lease.</summary>
  public enum LicenseNodeType
  {
    Standalone,
    NetworkSeat,
    LoanedOutToYou
  }

  /// <summary>Where a network seat stands: not taken, loaned to this computer while it runs, or checked out for days.</summary>
  public enum LicenseStateType
  {
    None,
    LoanedOutToYou,
    CheckedOut
  }

  /// <summary>Which licence of which product, for which plug-in.</summary>
  [DataContract]
  public class ZooLicenseHeader
  {
    [DataMember] public Guid PluginId { get; set; }
    [DataMember] public Guid ProductId { get; set; }
    [DataMember] public Guid LicenseId { get; set; }
    [DataMember] public string ProductTitle { get; set; }
    [DataMember] public LicenseBuildType BuildType { get; set; }
    [DataMember] public int LicenseInstance { get; set; }

    public void Initialize()
    {
      PluginId = ProductId = LicenseId = Guid.Empty;
      ProductTitle = null;
      BuildType = LicenseBuildType.Unsupported;
      LicenseInstance = 0;
    }

    public bool IsValid() => ProductId != Guid.Empty && LicenseId != Guid.Empty;

    /// <summary>The licence file's name on this computer: one file per product and build type.</summary>
    public string ClientFileName() => string.Format("{0}_{1}.lic", ProductId.ToString("N"), (int)BuildType);
  }

  /// <summary>What the licence says: the key, who owns it, when it expires, and its online validation.</summary>
  public class ZooLicenseData
  {
    public string ProductLicense { get; set; }
    public string SerialNumber { get; set; }
    public string LicenseTitle { get; set; }
    public int LicenseCount { get; set; }
    public string RegisteredOwner { get; set; }
    public string RegisteredOrganization { get; set; }
    public string RegisteredEmail { get; set; }
    public DateTime? DateToExpire { get; set; }
    public DateTime DateAdded { get; set; }
    [JsonIgnore] public Icon ProductIcon { get; set; }
    public bool RequiresOnlineValidation { get; set; }
    public DateTime OnlineValidationRequiredBefore { get; set; }
    public string ValidationCode { get; set; }
    public DateTime ValidationCodeInstallDate { get; set; }
    public List<string> ClusterSerialNumbers { get; set; } = new List<string>();
    public bool IsUpgradeFromPreviousVersion { get; set; }
    internal ExtensionMethods.LicenseCapabilities Capabilities { get; set; }

    public bool LicenseExpires() => DateToExpire.HasValue;

    public bool IsLicenseExpired() => DateToExpire.HasValue && DateToExpire.Value <= Time.NtpDateTimeNow();

    /// <summary>Whole days left before the licence expires (0 once expired); false when it never expires.</summary>
    public bool DaysToLicenseExpire(ref int days)
    {
      if (!DateToExpire.HasValue)
        return false;
      days = Math.Max(0, (int)Math.Ceiling((DateToExpire.Value - Time.NtpDateTimeNow()).TotalDays));
      return true;
    }
  }

  /// <summary>The Zoo server's record of a network seat held by this computer.</summary>
  [DataContract]
  public class ZooLicenseStatus
  {
    [DataMember] public LicenseStateType StateType { get; set; }
    [DataMember] public DateTime DateUpdated { get; set; }
    [DataMember] public DateTime? DateToExpireCheckOut { get; set; }
    [DataMember] public List<string> Sessions { get; set; } = new List<string>();

    public void Initialize()
    {
      StateType = LicenseStateType.None;
      DateUpdated = DateTime.MinValue;
      DateToExpireCheckOut = null;
      Sessions = new List<string>();
    }

    public bool IsValid() => Enum.IsDefined(typeof(LicenseStateType), StateType);

    public bool CheckOutExpires() => DateToExpireCheckOut.HasValue;

    public bool IsCheckOutExpired() => DateToExpireCheckOut.HasValue && DateToExpireCheckOut.Value <= DateTime.UtcNow;

    /// <summary>Whole days left before the check-out expires (0 once expired); false when it never expires.</summary>
    public bool DaysToCheckOutExpire(ref int days)
    {
      if (!DateToExpireCheckOut.HasValue)
        return false;
      days = Math.Max(0, (int)Math.Ceiling((DateToExpireCheckOut.Value - DateTime.UtcNow).TotalDays));
      return true;
    }
  }

  /// <summary>The user and computer asking a Zoo server for a seat.</summary>
  [DataContract]
  public class ZooLicenseUser
  {
    [DataMember] public string UserName { get; set; }
    [DataMember] public string ComputerName { get; set; }
    [DataMember] public int ProcessorCount { get; set; } = 1;
  }

  /// <summary>
  /// One licence on this computer, kept as a file in the licence folder (network seats that are checked out keep
  /// their check-out beside it).
  /// </summary>
  public class ZooLicense
  {
    public ZooLicense() { Initialize(); }

    /// <summary>A deep copy; a null licence gives an empty one.</summary>
    public ZooLicense(ZooLicense other) : this()
    {
      if (other == null)
        return;
      JsonConvert.PopulateObject(JsonConvert.SerializeObject(other), this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
      Data.ProductIcon = other.Data.ProductIcon;
    }

    public ZooLicenseHeader Header { get; set; }
    public ZooLicenseData Data { get; set; }
    public ZooLicenseStatus Status { get; set; }
    public LicenseNodeType NodeType { get; set; }
    public string Owner { get; set; }
    [JsonIgnore] public string Product => Header.ProductTitle;
    [JsonIgnore] public string SerialNo => Data.SerialNumber;

    public void Initialize()
    {
      Header = new ZooLicenseHeader();
      Header.Initialize();
      Data = new ZooLicenseData();
      Status = new ZooLicenseStatus();
      Status.Initialize();
      NodeType = LicenseNodeType.Standalone;
      Owner = null;
    }

    public bool IsStandalone() => NodeType == LicenseNodeType.Standalone;
    public bool IsNetwork() => NodeType == LicenseNodeType.NetworkSeat && Status.StateType == LicenseStateType.None;
    public bool IsNetworkLoanedOut() => NodeType == LicenseNodeType.NetworkSeat && Status.StateType == LicenseStateType.LoanedOutToYou;
    public bool IsNetworkCheckedOut() => NodeType == LicenseNodeType.NetworkSeat && Status.StateType == LicenseStateType.CheckedOut;
    public bool IsCloudZoo() => NodeType == LicenseNodeType.LoanedOutToYou;

    /// <summary>A licence names its product and itself; a standalone licence also holds a key.</summary>
    public bool IsValid() => Header.IsValid() && Status.IsValid() && (!IsStandalone() || !string.IsNullOrWhiteSpace(Data.ProductLicense));

    public static bool IsNotValid(ZooLicense license) => license == null || !license.IsValid();

    /// <summary>True once a licence that needs online validation has no code and its validation date has passed.</summary>
    public bool IsLicenseValidationGracePeriodExpired(DateTime now) =>
      Data.RequiresOnlineValidation && string.IsNullOrEmpty(Data.ValidationCode) && Data.OnlineValidationRequiredBefore < now;

    /// <summary>Writes the licence file (a checked-out seat to its check-out file); false when it cannot.</summary>
    public bool Write()
    {
      try
      {
        var path = IsNetworkCheckedOut() ? ZooClientSettings.LicenseCheckoutPath(Header) : ZooClientSettings.LicensePath(Header, !IsStandalone());
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        return true;
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        return false;
      }
    }

    /// <summary>The licence in a file, or null when it is missing or cannot be read.</summary>
    public static ZooLicense Read(string path)
    {
      try
      {
        return JsonConvert.DeserializeObject<ZooLicense>(File.ReadAllText(path), new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
      }
      catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException)
      {
        return null;
      }
    }

    public static bool FileExists(string path) => !string.IsNullOrEmpty(path) && File.Exists(path);

    public static bool Delete(string path)
    {
      try
      {
        if (!FileExists(path))
          return false;
        File.Delete(path);
        return true;
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        return false;
      }
    }
  }
}
