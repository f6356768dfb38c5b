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
        if (Ui.Page(w) == "SelectLicense" && !keyEntered)
        {
          keyEntered = true;
          Ui.Click(w, "Enter your license key");
          Ui.Type(w, 0, "ABCDE-12345-FGHIJ-67890");
          Ui.Next(w);
          Ui.WaitFor(w, "OfferRhinoAccount");
          Ui.Click(w, "Use Only on This Computer");
        }
        else if (Ui.Page(w) == "EnterEmail" || Ui.Page(w) == "ConnectToServer")
        {
          if (Ui.Page(w) == "EnterEmail")
          {
            Ui.Type(w, 0, "user@example.com");
            Ui.Type(w, 1, "user@example.com");
            Ui.Next(w);
          }
          Ui.WaitFor(w, "Registration1");
          Ui.Click(w, "Skip Registration");
          Ui.WaitFor(w, "ReadyToValidate");
          Ui.Next(w);
          Ui.WaitFor(w, "ErrorStep");
          seen.Add("ErrorStep");
          Ui.Next(w);
        }
      }, text => { messages.Add(text); return DialogResult.Yes; }))
      {
        Assert.False(StandInHost.GetLicense());
      }

      Assert.Equal("SelectLicense", seen.First());
      Assert.Contains("ErrorStep", seen);
      Assert.Contains("POST /license/validate", m_fixture.Server.Requests);
      Assert.Null(RhinoAppLicence());
      Assert.All(LicenceFiles(), l => Assert.True(string.IsNullOrEmpty(l.Data.ValidationCode)));
    }

    static Rhino.PlugIns.LicenseStatus RhinoAppLicence() => LicenseUtils.GetOneLicenseStatus(StandInHost.HostLicenseId);

    static IEnumerable<ZooLicense> LicenceFiles() =>
      Directory.Exists(ZooClientSettings.LicenseFolder()) ? Directory.GetFiles(ZooClientSettings.LicenseFolder()).Select(ZooLicense.Read) : Enumerable.Empty<ZooLicense>();
  }
}
