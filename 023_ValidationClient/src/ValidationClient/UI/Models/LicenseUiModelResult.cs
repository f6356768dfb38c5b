using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Models
{
  /// <summary>What the user chose in the wizard, for the licence client to act on.</summary>
  public enum LicenseUiModelResult
  {
    Undefined,
    StartZooServer,
    VerifyZooServer,
    CloudZoo,
    Standalone,
    StandaloneRemoveValidation,
    ZooAutoDetect,
    ZooManualDetect
  }

  /// <summary>How the Zoo server is found: by the network, or by the name the user gives.</summary>
  public enum ZooDetectionMethod
  {
    Automatic,
    Manual
  }

  /// <summary>Answers whether a Zoo server answers at the host name.</summary>
  public delegate bool CanPingZooServerDelegate(string hostName);

  /// <summary>
  /// How the validation wizard ended: InvalidResponse when the server's answer could not be used, else the code the
  /// validation server gave with its refusal.
  /// </summary>
  public enum ValidationStatus
  {
    InvalidResponse = 700,
    MissingCdKeyField = 913,
    MissingEmail = 914,
    InvalidCdKey = 916,
    NoShowingEmail = 917,
    UpgradeKeyError = 920,
    PerpetualNeedsShowing = 922,
    UpgradeKeyMissing = 925,
    BadEmail = 928,
    CdKeyRevoked = 929,
    LicenseInClassicZoo = 932,
    LicenseInCloudZoo = 933,
    LicenseInOtherStandaloneDevice = 934
  }

  /// <summary>The wizard window as its steps see it.</summary>
  internal interface IValidationWizardController
  {
    void Push(BaseValidationStep step);
    void Pop();
    void Close();
    Eto.Forms.Control MainContent { get; }
  }

  /// <summary>A licence as the wizard's licence utilities name it.</summary>
  internal class LicenseEntry : ZooCommon.ZooLicense { }
}
