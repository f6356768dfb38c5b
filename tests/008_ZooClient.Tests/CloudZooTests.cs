/*
 * Logs in to the online account, asks for a host licence and logs out. Meanwhile a lambda handles
 * each window it is given: it collects the message of any lease error modal and presses the login
 * button once on the SelectLicense page. The fixture server's request log shows the lease and
 * revoke calls.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Xunit;

namespace ZooClient.Tests
{
  /// <summary>Logging in to the online account (the stand-in browser answers the sign-in), then asking it for a lease.</summary>
  [Collection("Licensing")]
  public class CloudZooTests
  {
    readonly LicenceFixture m_fixture;
    /// <summary>
    /// The fixture is shared across the Licensing collection and holds the server whose Requests
    /// log is checked.
    /// </summary>
    public CloudZooTests(LicenceFixture fixture) { m_fixture = fixture; }

    [Fact]
    public void LoginSucceedsTheLeaseIsRefusedAndLogoutForgetsTheAccount()
    {
      var errors = new List<string>();
      var loginPressed = false;
      using (Ui.Driving(w =>
      {
        if (w.GetType().Name == "CloudZooLeaseErrorModal")
          errors.Add(((Label)w.GetType().GetProperty("Message").GetValue(w)).Text);
        else if (Ui.Page(w) == "SelectLicense" && !loginPressed)
        {
          // Set before clicking so the button is pressed only once.
          loginPressed = true;
          Ui.Click(w, "Login as " + LicenseUtils.LoggedInUserName);
        }
      }))
      {
        Assert.True(LicenseUtils.LoginToCloudZoo());
        Assert.Equal("Stand-in User - user@example.com", LicenseUtils.LoggedInUserName);

        // Refused because the account holds no licence for the host, as the one collected error
        // says.
        Assert.False(RhinoApp.AskUserForRhinoLicense(false, null));
        Assert.True(loginPressed);
        Assert.Contains("POST /v1/leases", m_fixture.Server.Requests);
        Assert.Equal(new[] { "There are no licenses for Host in your Rhino account (Stand-in User - user@example.com)." }, errors);
        Assert.Null(LicenseUtils.GetOneLicenseStatus(StandInHost.HostLicenseId));

        Assert.True(LicenseUtils.LogoutOfCloudZoo());
      }
      // Checked after the using block has ended.
      Assert.Null(LicenseUtils.LoggedInUserName);
      Assert.Contains("POST /oauth2/revoke", m_fixture.Server.Requests);
    }
  }
}
