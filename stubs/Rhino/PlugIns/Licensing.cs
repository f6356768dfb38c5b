// Stand-in for the host's licence types shared with plug-ins and the licence client (Rhino.PlugIns): what a key check
// answers, the licence data it reads from a key, capabilities, build types, statuses and cloud leases.
using System;
using System.Drawing;

namespace Rhino.PlugIns
{
  /// <summary>Answer of a product's key check. Valid: the key is well formed; Good: the licence may be used.</summary>
  public enum ValidateResult
  {
    Cancel,
    Good,
    Valid,
    Invalid,
    Corrupt,
    Certificate,
    Error
  }

  public enum LicenseBuildType
  {
    Unsupported = 0,
    Release = 100,
    Trial = 200,
    Evaluation = Trial,
    Developer = 300
  }

  [Flags]
  public enum LicenseCapabilities
  {
    NoCapabilities = 0,
    CanBePurchased = 1,
    CanBeSpecified = 2,
    CanBeEvaluated = 4,
    EvaluationIsExpired = 8,
    SupportsRhinoAccounts = 16,
    SupportsStandalone = 32,
    SupportsZooPerUser = 64,
    SupportsZooPerCore = 128,
    CanUseWithExistingZooServer = 256
  }

  public enum LicenseType
  {
    Standalone,
    Network,
    NetworkLoanedOut,
    NetworkCheckedOut,
    CloudZoo
  }

  /// <summary>What a product's key check read from a key.</summary>
  public class LicenseData
  {
    public string ProductLicense { get; set; }
    public string SerialNumber { get; set; }
    public string LicenseTitle { get; set; }
    public LicenseBuildType BuildType { get; set; }
    public int LicenseCount { get; set; } = 1;
    public DateTime? DateToExpire { get; set; }
    public bool LicenseExpires => DateToExpire.HasValue;
    public Icon ProductIcon { get; set; }
    public bool RequiresOnlineValidation { get; set; }
    public bool IsUpgradeFromPreviousVersion { get; set; }
    public string ErrorMessage { get; set; }

    /// <summary>Data with a licence string and a title; with <paramref name="ignoreExpirationDate"/> false it must not have expired.</summary>
    public bool IsValid(bool ignoreExpirationDate) =>
      !string.IsNullOrWhiteSpace(ProductLicense) && !string.IsNullOrWhiteSpace(LicenseTitle) &&
      (ignoreExpirationDate || !DateToExpire.HasValue || DateToExpire.Value > DateTime.UtcNow);
  }

  public class LicenseStatus
  {
    public Guid PluginId { get; set; }
    public Guid ProductId { get; set; }
    public LicenseBuildType BuildType { get; set; }
    public string LicenseTitle { get; set; }
    public string SerialNumber { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public DateTime? CheckOutExpirationDate { get; set; }
    public LicenseType LicenseType { get; set; }
    public bool CloudZooLeaseIsValid { get; set; }
    public DateTime? CloudZooLeaseExpiration { get; set; }
    public string RegisteredOwner { get; set; }
    public string RegisteredOrganization { get; set; }
    public Icon ProductIcon { get; set; }
  }

  public class LicenseLease
  {
    public LicenseLease(string productId, string registeredOrganization, string groupId, string email, string borrowerId, string productName,
      string productVersion, string productType, string leaseTokenId, DateTime IAT, DateTime EXP, DateTime renewableUntil)
    {
      ProductId = productId; RegisteredOrganization = registeredOrganization; GroupId = groupId; Email = email; BorrowerId = borrowerId;
      ProductName = productName; ProductVersion = productVersion; ProductType = productType; LeaseTokenId = leaseTokenId;
      IssuedAt = IAT; Expiration = EXP; RenewableUntil = renewableUntil;
    }
    public string ProductId { get; }
    public string RegisteredOrganization { get; }
    public string GroupId { get; }
    public string Email { get; }
    public string BorrowerId { get; }
    public string ProductName { get; }
    public string ProductVersion { get; }
    public string ProductType { get; }
    public string LeaseTokenId { get; }
    public DateTime IssuedAt { get; }
    public DateTime Expiration { get; }
    public DateTime RenewableUntil { get; }
  }

  public class LicenseLeaseChangedEventArgs : EventArgs
  {
    public LicenseLeaseChangedEventArgs(LicenseLease lease) { Lease = lease; }
    /// <summary>The new lease, or null when the lease was voided.</summary>
    public LicenseLease Lease { get; }
  }

  public delegate void OnLeaseChangedDelegate(LicenseLeaseChangedEventArgs args, out Icon icon);

  public delegate ValidateResult VerifyLicenseKeyDelegate(string licenseKey, string validationCode, DateTime validationCodeInstallDate,
    bool gracePeriodExpired, out LicenseData licenseData);

  public delegate bool VerifyPreviousVersionLicenseDelegate(string license, string previousVersionLicense, out string errorMessage);

  public abstract partial class PlugIn
  {
    static readonly System.Collections.Generic.Dictionary<Guid, PersistentSettings> g_settings = new System.Collections.Generic.Dictionary<Guid, PersistentSettings>();

    /// <summary>The settings the host keeps for a plug-in (or for itself, by its own id), for the session.</summary>
    public static PersistentSettings GetPluginSettings(Guid plugInId, bool load)
    {
      lock (g_settings)
      {
        if (!g_settings.TryGetValue(plugInId, out var settings))
          g_settings[plugInId] = settings = new PersistentSettings();
        return settings;
      }
    }
  }
}
