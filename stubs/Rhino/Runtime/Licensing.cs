// Stand-in for the host's licensing API (Rhino.Runtime): what a product hands the licence client (ZooClientParameters),
// the licence client's contract (IZooClientUtilities, implemented in ZooClient.dll beside the host), and the host's
// entry points that route into it (LicenseUtils, RhinoApp's licence members).
using System;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
  public enum Mode
  {
    Rhino,
    WorkInProgress
  }

  /// <summary>A product asking for a licence: its ids and title, what it can be licensed by, and its own key checks.</summary>
  public class ZooClientParameters
  {
    readonly VerifyLicenseKeyDelegate m_verify_key;
    readonly VerifyPreviousVersionLicenseDelegate m_verify_previous;

    public ZooClientParameters(Guid productGuid, Guid licenseGuid, string productTitle, int productBuildType, string licenseEntryTextMask,
      string productPath, object parentWindow, LicenseCapabilities capabilities, VerifyLicenseKeyDelegate verifyLicenseKey,
      VerifyPreviousVersionLicenseDelegate verifyPreviousVersionLicense, OnLeaseChangedDelegate onLeaseChanged)
    {
      ProductGuid = productGuid;
      LicenseGuid = licenseGuid;
      ProductTitle = productTitle;
      ProductBuildType = productBuildType;
      LicenseEntryTextMask = licenseEntryTextMask;
      ProductPath = productPath;
      ParentWindow = parentWindow;
      Capabilities = capabilities;
      m_verify_key = verifyLicenseKey;
      m_verify_previous = verifyPreviousVersionLicense;
      OnLeaseChanged = onLeaseChanged;
    }

    public Guid ProductGuid { get; }
    public Guid LicenseGuid { get; }
    public string ProductTitle { get; }
    public int ProductBuildType { get; }
    public string LicenseEntryTextMask { get; }
    public string ProductPath { get; }
    public object ParentWindow { get; }
    public LicenseCapabilities Capabilities { get; set; }
    public OnLeaseChangedDelegate OnLeaseChanged { get; }

    public ValidateResult VerifyLicenseKey(string licenseKey, string validationCode, DateTime validationCodeInstallDate, bool gracePeriodExpired, out LicenseData licenseData)
    {
      licenseData = new LicenseData();
      return m_verify_key == null ? ValidateResult.Invalid : m_verify_key(licenseKey, validationCode, validationCodeInstallDate, gracePeriodExpired, out licenseData);
    }

    public bool VerifyPreviousVersionLicense(string license, string previousVersionLicense, out string errorMessage)
    {
      errorMessage = null;
      return m_verify_previous != null && m_verify_previous(license, previousVersionLicense, out errorMessage);
    }
  }

  /// <summary>The licence client the host loads from ZooClient.dll.</summary>
  public interface IZooClientUtilities
  {
    bool GetLicense(ZooClientParameters parameters);
    bool AskUserForLicense(ZooClientParameters parameters);
    bool ValidateLicense(ZooClientParameters parameters);
    bool ShowExpiringLicense(ZooClientParameters parameters);
    bool ShowLicenseExpired(ZooClientParameters parameters, Mode mode);
    void ShowBuyLicenseUi(Guid productId);
    bool ReturnLicense(string productPath, Guid productId);
    bool CheckOutLicense(Guid productId);
    bool CheckInLicense(Guid productId);
    bool ConvertLicense(Guid productId);
    bool DeleteLicense(Guid productId);
    bool IsCheckOutEnabled();
    int GetLicenseType(Guid productId);
    LicenseStatus[] GetLicenseStatus();
    LicenseStatus GetOneLicenseStatus(Guid productId);
    bool GetRegisteredOwnerInfo(Guid productId, ref string registeredOwner, ref string registeredOrganization);
    bool LoginToCloudZoo();
    bool LogoutOfCloudZoo();
    string LoggedInUserName { get; }
  }

  /// <summary>The host's licence calls for plug-ins; each goes to the licence client (false or nothing without one).</summary>
  public static class LicenseUtils
  {
    static IZooClientUtilities Client => StandInHost.ZooClient;

    public static LicenseStatus[] GetLicenseStatus() => Client?.GetLicenseStatus();
    public static LicenseStatus GetOneLicenseStatus(Guid productId) => Client?.GetOneLicenseStatus(productId);
    public static void ShowBuyLicenseUi(Guid productId) => Client?.ShowBuyLicenseUi(productId);
    public static bool CheckOutLicense(Guid productId) => Client?.CheckOutLicense(productId) ?? false;
    public static bool CheckInLicense(Guid productId) => Client?.CheckInLicense(productId) ?? false;
    public static bool ReturnLicense(string productPath, Guid productId) => Client?.ReturnLicense(productPath, productId) ?? false;
    public static bool ConvertLicense(Guid productId) => Client?.ConvertLicense(productId) ?? false;
    public static bool DeleteLicense(Guid productId) => Client?.DeleteLicense(productId) ?? false;
    public static bool IsCheckOutEnabled() => Client?.IsCheckOutEnabled() ?? false;
    public static int GetLicenseType(Guid productId) => Client?.GetLicenseType(productId) ?? -1;
    public static bool LoginToCloudZoo() => Client?.LoginToCloudZoo() ?? false;
    public static bool LogoutOfCloudZoo() => Client?.LogoutOfCloudZoo() ?? false;
    public static string LoggedInUserName => Client?.LoggedInUserName;
  }
}
