using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Forms;
using Rhino.Runtime;
using Xunit;
using ZooCommon;

namespace ZooClient.Tests
{
  /// <summary>The host's start with no licence: it asks its licence client, the user goes through the wizard.</summary>
  [Collection("Licensing")]
  public class StartUpTests
  {
    readonly LicenceFixture m_fixture;
    public StartUpTests(LicenceFixture fixture) { m_fixture = fixture; }

    [Fact]
    public void WellFormedKeyIsRefusedByTheValidationServer()
    {
      var seen = new List<string>();
      var messages = new List<string>();
      var keyEntered = false;
      using (Ui.Driving(w =>
      {
        seen.Add(Ui.Page(w));
        // keyEntered makes sure the key is typed on only the first choice page; later choice pages
        // are just recorded.
        if (Ui.Page(w) == "SelectLicense" && !keyEntered)
        {
          keyEntered = true;
          Ui.Click(w, "Enter your license key");
          // The key is typed in lower case with no dashes; the stored key is checked below as
          // "ABCDE-12345-FGHIJ-67890".
          Ui.Type(w, 0, "abcde12345fghij67890");
          Ui.Next(w);
          Ui.WaitFor(w, "OfferRhinoAccount");
          Ui.Click(w, "Use Only on This Computer");
        }
        else if (Ui.Page(w) != "SelectLicense")
          seen.Add(Ui.ValidateOnline(w));
      }, text => { messages.Add(text); return DialogResult.Yes; }))
      {
        Assert.False(StandInHost.GetLicense());
      }

      Assert.Equal("SelectLicense", seen.First());
      Assert.Contains("ErrorStep", seen);
      Assert.Contains("POST /license/validate", m_fixture.Server.Requests);
      Assert.Null(RhinoAppLicence());
      Assert.All(LicenceFiles(), l => Assert.True(string.IsNullOrEmpty(l.Data.ValidationCode)));

      // The key is kept as the mask wrote it, awaiting validation, with 15 days to validate it online.
      var pending = LicenceFixture.Stored(StandInHost.HostLicenseId, Rhino.PlugIns.LicenseBuildType.Release);
      Assert.Equal("ABCDE-12345-FGHIJ-67890", pending.Data.ProductLicense);
      // The lower bound of 14.9 allows for the time that passed since the key was stored.
      Assert.InRange((pending.Data.OnlineValidationRequiredBefore - System.DateTime.Now).TotalDays, 14.9, 15.0);
      // The grace period has not expired at day 14 but has expired at day 16.
      Assert.False(pending.IsLicenseValidationGracePeriodExpired(System.DateTime.Now.AddDays(14)));
      Assert.True(pending.IsLicenseValidationGracePeriodExpired(System.DateTime.Now.AddDays(16)));
    }

    static Rhino.PlugIns.LicenseStatus RhinoAppLicence() => LicenseUtils.GetOneLicenseStatus(StandInHost.HostLicenseId);

    /// <summary>
    /// Gives no licences when the licence folder does not exist.
    /// </summary>
    static IEnumerable<ZooLicense> LicenceFiles() =>
      Directory.Exists(ZooClientSettings.LicenseFolder()) ? Directory.GetFiles(ZooClientSettings.LicenseFolder(), "*.lic").Select(ZooLicense.Read) : Enumerable.Empty<ZooLicense>();
  }
}
