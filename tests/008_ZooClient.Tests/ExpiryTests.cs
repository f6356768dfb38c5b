using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Xunit;

namespace ZooClient.Tests
{
  /// <summary>Trial expiry (the expiring page from 14 days, the expired page), the expired box, and the store link.</summary>
  [Collection("Licensing")]
  public class ExpiryTests
  {
    readonly LicenceFixture m_fixture;
    public ExpiryTests(LicenceFixture fixture) { m_fixture = fixture; }

    /// <summary>
    /// Returns the pages in the order they were shown; any page other than the expiring one is
    /// recorded and then left alone by the handler.
    /// </summary>
    static List<string> PagesOfGetLicense(Guid trial)
    {
      var titles = new List<string>();
      using (Ui.Driving(w =>
      {
        titles.Add(Ui.Page(w) + ": " + Ui.Title(w));
        if (Ui.Page(w) == "LicenseExpiring")
          Ui.Next(w);
      }))
      {
        Assert.False(StandInHost.ZooClient.GetLicense(StandInHost.LicenseParameters(trial, "Host", LicenseBuildType.Trial)));
      }
      Assert.Null(LicenseUtils.GetOneLicenseStatus(trial));
      return titles;
    }

    [Fact]
    public void TrialExpiringWithinFourteenDaysShowsTheExpiringPageAndIsStillRefused()
    {
      // With 10 days left the trial is inside the 14-day window, so the expiring page comes first;
      // with 20 days left it is outside, so the licence choice page comes first.
      Assert.Equal("LicenseExpiring: License Expires in 10 Days", PagesOfGetLicense(LicenceFixture.TrialIn10Days).First());
      Assert.Equal("SelectLicense: Host Needs a License", PagesOfGetLicense(LicenceFixture.TrialIn20Days).First());
    }

    [Fact]
    public void ExpiredTrialShowsTheExpiredPageAndIsRefused()
    {
      var pages = PagesOfGetLicense(LicenceFixture.TrialExpired);
      Assert.Equal("LicenseExpiring: License Expired", pages.First());
      // The expiring page may be shown only once, at the start.
      Assert.DoesNotContain(pages.Skip(1), p => p.StartsWith("LicenseExpiring"));
    }

    [Fact]
    public void ExpiredBoxOffersAKeyChangeThatIsRefused()
    {
      var seen = new List<string>();
      using (Ui.Driving(w =>
      {
        seen.Add(Ui.Page(w));
        if (w.GetType().Name == "RhinoExpiredMessage")
          Ui.Click(w, "Change your license key");
      }))
      {
        Assert.True(StandInHost.ZooClient.ShowLicenseExpired(StandInHost.HostLicenseParameters, Mode.Rhino));
      }
      // The expired box is followed by exactly three licence choice pages after the key change is
      // pressed.
      Assert.Equal(new[] { "RhinoExpiredMessage", "SelectLicense", "SelectLicense", "SelectLicense" }, seen);
      Assert.Null(LicenseUtils.GetOneLicenseStatus(StandInHost.HostLicenseId));
    }

    [Fact]
    public void BuyingOpensTheStorePageAndNothingIsLicensed()
    {
      LicenseUtils.ShowBuyLicenseUi(StandInHost.HostLicenseId);
      Assert.Contains("GET /licenses/buy/" + StandInHost.HostLicenseId, m_fixture.Server.Requests);
      Assert.Null(LicenseUtils.GetOneLicenseStatus(StandInHost.HostLicenseId));
    }
  }
}
