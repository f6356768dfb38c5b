using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using TelteRa.Network;
using Xunit;

namespace ZooClient.Tests
{
  /// <summary>The wizard's key page, online and manual validation, and the expiry pages, each ending refused.</summary>
  [Collection("Licensing")]
  public class ValidationTests
  {
    readonly LicenceFixture m_fixture;
    public ValidationTests(LicenceFixture fixture) { m_fixture = fixture; }

    [Fact]
    public void MalformedKeyIsRejectedByTheKeyPage()
    {
      var messages = new List<string>();
      string pageAfterNext = null;
      var shown = 0;
      using (Ui.Driving(w =>
      {
        // Only the first modal is driven; any later modal returns at once.
        if (shown++ > 0) return;
        Ui.Click(w, "Enter your license key");
        Ui.Type(w, 0, "ABC-123");
        Ui.Next(w);
        // The page is read right after Next, so "EnterLicenseKey" here means the key was not
        // accepted.
        pageAfterNext = Ui.Page(w);
      }, text => { messages.Add(text); return DialogResult.Ok; }))
      {
        Assert.False(RhinoApp.AskUserForRhinoLicense(true, null));
      }
      Assert.Equal("EnterLicenseKey", pageAfterNext);
      Assert.Contains("License is not valid.", messages);
      Assert.Null(LicenseUtils.GetOneLicenseStatus(StandInHost.HostLicenseId));
    }

    [Fact]
    public void OnlineValidationIsRefused()
    {
      // Stores a release key awaiting online validation before ValidateLicense runs.
      LicenceFixture.StoreKey(StandInHost.HostLicenseId, LicenseBuildType.Release);
      var pages = new List<string>();
      using (Ui.Driving(w => pages.Add(Ui.ValidateOnline(w))))
        RhinoApp.RunScript("ValidateLicense", false);
      Assert.Equal(new[] { "ErrorStep" }, pages);
      Assert.Contains("POST /license/validate", m_fixture.Server.Requests);
      Assert.False(Validated());
    }

    [Fact]
    public void ManualValidationCodeIsRefused()
    {
      LicenceFixture.StoreKey(StandInHost.HostLicenseId, LicenseBuildType.Release);
      var pages = new List<string>();
      // Nothing listens on a free port, so the client reaches ServerNotFoundStep.
      ServerSettings.SetAddress("*", "http://127.0.0.1:" + StandIn.Servers.LicenceServer.FreePort());
      try
      {
        using (Ui.Driving(w =>
        {
          Ui.GiveEmailIfAsked(w);
          Ui.WaitFor(w, "ServerNotFoundStep");
          Ui.Click(w, "Get Validation Code Manually");
          Ui.WaitFor(w, "ValidateManually");
          Ui.Next(w);
          Ui.WaitFor(w, "EnterValidationCode");
          Ui.Type(w, 0, "1234-5678-9012");
          Ui.Next(w);
          Ui.WaitFor(w, "ErrorStep");
          pages.Add(Ui.Page(w));
          Ui.Next(w);
        }))
        {
          RhinoApp.RunScript("ValidateLicense", false);
        }
      }
      finally
      {
        // The finally block restores the shared address and deletes ManualValidationInProgress so
        // later tests in the collection start clean.
        ServerSettings.SetAddress("*", m_fixture.Server.Address);
        ValidationClient.UI.Settings.DeleteSetting("ManualValidationInProgress");
      }
      Assert.Equal(new[] { "ErrorStep" }, pages);
      Assert.False(Validated());
    }

    /// <summary>
    /// False when no licence file is found (the ?. gives null) or when its validation code is
    /// empty.
    /// </summary>
    static bool Validated() => !string.IsNullOrEmpty(LicenceFixture.Stored(StandInHost.HostLicenseId, LicenseBuildType.Release)?.Data.ValidationCode);
  }
}
