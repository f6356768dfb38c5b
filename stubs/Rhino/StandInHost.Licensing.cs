// Stand-in only: the host's side of licensing. The host finds its licence client (ZooClient.dll beside it) and asks it
// for its own licence at start; its own key check knows the key format and nothing more: a well-formed key is "Valid"
// (readable) but never "Good" (usable), and no validation code is ever accepted, since only the validation server gives
// them and its stand-in refuses every request. So no key, date or setting makes the host licensed.
using System;
using System.Linq;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    static IZooClientUtilities g_zoo_client;
    static bool g_zoo_client_looked_for;

    /// <summary>The host product's licence id and the form of its keys.</summary>
    public static Guid HostLicenseId { get; } = new Guid("6f0c1e52-93d8-4b7a-a41e-2c5b8d7e9f13");
    public const string HostKeyMask = ">AAAAA-AAAAA-AAAAA-AAAAA";

    /// <summary>The licence client from ZooClient.dll beside the host (as the Mac host: from its platform's locator), or null.</summary>
    public static IZooClientUtilities ZooClient
    {
      get
      {
        if (!g_zoo_client_looked_for)
        {
          g_zoo_client_looked_for = true;
          g_zoo_client = ActAsMac ? HostUtils.GetPlatformService<IZooClientUtilities>() : CreateFromAssemblyBeside<IZooClientUtilities>("ZooClient.dll");
        }
        return g_zoo_client;
      }
    }

    /// <summary>What the host hands its licence client when it asks for its own licence.</summary>
    public static ZooClientParameters HostLicenseParameters => LicenseParameters(HostLicenseId, "Host", LicenseBuildType.Release);

    /// <summary>What the host hands its licence client for a licence of its own kind (id, title, build type).</summary>
    public static ZooClientParameters LicenseParameters(Guid licenseId, string title, LicenseBuildType buildType) => new ZooClientParameters(RhinoApp.CurrentRhinoId, licenseId, title, (int)buildType,
      HostKeyMask, typeof(StandInHost).Assembly.Location, null,
      LicenseCapabilities.SupportsStandalone | LicenseCapabilities.CanBeSpecified | LicenseCapabilities.CanBePurchased |
      LicenseCapabilities.SupportsZooPerUser | LicenseCapabilities.SupportsRhinoAccounts,
      VerifyHostKey, VerifyPreviousHostKey, OnHostLeaseChanged);

    /// <summary>What the host does at start: asks its licence client for its own licence and says what came of it.</summary>
    public static bool GetLicense()
    {
      var client = ZooClient;
      if (client == null)
      {
        RhinoApp.WriteLine("No licence client beside the host.");
        return false;
      }
      var licensed = client.GetLicense(HostLicenseParameters);
      RhinoApp.WriteLine(licensed ? "The host is licensed." : "The host has no licence.");
      return licensed;
    }

    /// <summary>The host's ValidateLicense command: online validation of its stored licence through the licence client.</summary>
    class ValidateLicenseCommand : Commands.Command
    {
      public override string EnglishName => "ValidateLicense";
      protected override Commands.Result RunCommand(RhinoDoc doc, Commands.RunMode mode)
      {
        if (ZooClient == null)
        {
          RhinoApp.WriteLine("No licence client beside the host.");
          return Commands.Result.Failure;
        }
        var validated = ZooClient.ValidateLicense(HostLicenseParameters);
        RhinoApp.WriteLine(validated ? "The host's licence is validated." : "The host's licence was not validated.");
        return validated ? Commands.Result.Success : Commands.Result.Failure;
      }
    }

    static ValidateResult VerifyHostKey(string licenseKey, string validationCode, DateTime validationCodeInstallDate, bool gracePeriodExpired, out LicenseData licenseData)
    {
      licenseData = new LicenseData
      {
        ProductLicense = licenseKey,
        SerialNumber = licenseKey,
        LicenseTitle = "Host",
        BuildType = LicenseBuildType.Release,
        RequiresOnlineValidation = true
      };
      if (!FitsMask(licenseKey, HostKeyMask))
      {
        licenseData.ErrorMessage = "This is not a licence key for the host.";
        return ValidateResult.Invalid;
      }
      if (!string.IsNullOrEmpty(validationCode))
      {
        licenseData.ErrorMessage = "The validation code is not valid for this key.";
        return ValidateResult.Invalid;
      }
      return ValidateResult.Valid;
    }

    static bool VerifyPreviousHostKey(string license, string previousVersionLicense, out string errorMessage)
    {
      errorMessage = "No earlier licence of the host can be upgraded.";
      return false;
    }

    static void OnHostLeaseChanged(LicenseLeaseChangedEventArgs args, out System.Drawing.Icon icon)
    {
      icon = null;
      RhinoApp.WriteLine(args.Lease == null ? "The host's licence lease was voided." : "The host's licence lease changed.");
    }

    /// <summary>
    /// A key fits a mask of A (letter or digit), L (letter), 0 (digit) and literal characters; the case-shift marks
    /// (&gt;, &lt;) take no place. Letters must already be upper case after "&gt;".
    /// </summary>
    internal static bool FitsMask(string key, string mask)
    {
      if (key == null) return false;
      var places = mask.Where(c => c != '>' && c != '<').ToArray();
      if (key.Length != places.Length) return false;
      var upper = mask.StartsWith(">");
      for (var i = 0; i < places.Length; i++)
      {
        var c = key[i];
        var ok = places[i] == 'A' ? char.IsLetterOrDigit(c) : places[i] == 'L' ? char.IsLetter(c) : places[i] == '0' ? char.IsDigit(c) : c == places[i];
        if (!ok || (upper && char.IsLower(c)) || c > 127) return false;
      }
      return true;
    }
  }
}
