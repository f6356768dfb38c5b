/*
 * Chooses the Zoo network licence server in the wizard by host name, answers every message box
 * with No, and checks each refusal. UseTheZoo drives only the first modal and returns what
 * AskUserForRhinoLicense returned. The first test points the Zoo port at a free port so the
 * connectivity test fails. The second uses the fixture's server, which answers the echo but
 * refuses the loan, and then refuses check-out, check-in and return.
 */
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using StandIn.Servers;
using Xunit;
using ZooCommon;

namespace ZooClient.Tests
{
  /// <summary>The network licence (Zoo) server: choosing one in the wizard, and its refusals.</summary>
  [Collection("Licensing")]
  public class ZooServerTests
  {
    readonly LicenceFixture m_fixture;
    public ZooServerTests(LicenceFixture fixture) { m_fixture = fixture; }

    static bool UseTheZoo(string host, List<string> messages, List<string> pagesAfterNext)
    {
      var shown = 0;
      using (Ui.Driving(w =>
      {
        if (shown++ > 0) return;
        Ui.Click(w, "Use the Zoo");
        Ui.Type(w, 0, host);
        Ui.Next(w);
        pagesAfterNext.Add(Ui.Page(w));
      }, text => { messages.Add(text); return DialogResult.No; }))
      {
        return RhinoApp.AskUserForRhinoLicense(false, null);
      }
    }

    [Fact]
    public void SilentZooServerIsNotTaken()
    {
      var messages = new List<string>();
      var pages = new List<string>();
      // The port is put back in finally because the fixture's settings are shared by the
      // collection.
      LicenceFixture.Licensing.SetString("ZooServerPort", LicenceServer.FreePort().ToString());
      try
      {
        Assert.False(UseTheZoo("127.0.0.1", messages, pages));
      }
      finally
      {
        LicenceFixture.Licensing.SetString("ZooServerPort", m_fixture.Server.Port.ToString());
      }
      Assert.Equal(new[] { "SetZooServer" }, pages);
      Assert.Contains("Connectivity test with the Zoo server \"127.0.0.1\" failed.", messages);
      // An empty ZooServerName means the failing server was not saved.
      Assert.Equal("", LicenceFixture.Licensing.GetString("ZooServerName", ""));
    }

    [Fact]
    public void ZooServerRefusesTheLoanTheCheckOutAndTheReturn()
    {
      var messages = new List<string>();
      Assert.False(UseTheZoo("127.0.0.1", messages, new List<string>()));
      Assert.Contains("POST /zoo/echo", m_fixture.Server.Requests);
      Assert.Contains("POST /zoo/loanout", m_fixture.Server.Requests);
      Assert.Contains(messages, m => m.StartsWith("The Zoo server has no license for you"));
      // Unlike the silent case, the host name is kept after the echo succeeds, even though the
      // loan is refused.
      Assert.Equal("127.0.0.1", ZooClientSettings.ChannelHostName());
      Assert.Null(LicenseUtils.GetOneLicenseStatus(StandInHost.HostLicenseId));

      Assert.False(LicenseUtils.IsCheckOutEnabled());
      Assert.False(LicenseUtils.CheckOutLicense(StandInHost.HostLicenseId));
      Assert.False(LicenseUtils.CheckInLicense(StandInHost.HostLicenseId));
      Assert.False(LicenseUtils.ReturnLicense(typeof(StandInHost).Assembly.Location, StandInHost.HostLicenseId));
      Assert.Contains("POST /zoo/checkoutenabled", m_fixture.Server.Requests);
    }
  }
}
