/*
 * Shows the license or build-expiry status on the splash screen: a title, a subtitle, a fill-level
 * clock and several buttons whose handlers hand off to SplashController or the Rhino license API.
 * On Load, fonts are assigned and then Init runs. Init reads the days until expiration and the
 * cloud-lease state from Rhino.RhinoApp. It colours the clock and title through InitColorsByDays,
 * then builds the title and subtitle text. The license-request button calls Init again afterwards,
 * so the panel shows the new license state.
 */
using System;
using RhinoWindows;
using RhinoWindows.Forms;
using System.Windows.Forms;
using System.Drawing;
using Rhino.UI;

namespace RhinoSplash
{
  public sealed partial class LicensePanel : UserControl
  {
    /// <summary>
    /// Status colours chosen by InitColorsByDays and by the invalid-lease branch of Init; the
    /// designer starts the title label green.
    /// </summary>
    readonly Color m_color_red = Color.DarkRed;
    readonly Color m_color_orange = Color.DarkOrange;
    readonly Color m_color_green = Color.Green;

    public LicensePanel()
    {
      FormUtilities.InitializeUserControl(this);
      InitializeComponent();
    }

    public string Title
    {
      get { return labelTitle.Text; }
      set { labelTitle.Text = value; }
    }

    public Color TitleColor
    {
      get { return labelTitle.ForeColor; }
      set
      {
        labelTitle.ForeColor = value;
      }
    }

    public string Subtitle
    {
      get { return labelSubtitle.Text; }
      set { labelSubtitle.Text = value; }
    }


    void InitClock(int percentFilled, Color color)
    {
      clock1.PercentFull = percentFilled;
      clock1.ForeColor = color;
    }

    /// <summary>
    /// Maps remaining days to a clock fill and a colour. The percentage uses integer division
    /// capped at 100: with 30 of 45 days left, 3000 / 45 gives 66. Green holds from 15 days up,
    /// orange below 15 and red below 4. The checks run in that order, so the stricter one wins.
    /// </summary>
    void InitColorsByDays(int daysLeft, int totalDays = 30)
    {
      var percent = Math.Min(100, 100 * daysLeft / totalDays);
      var color = m_color_green;
      if (daysLeft < 15)
      {
        color = m_color_orange;
      }

      if (daysLeft < 4)
      {
        color = m_color_red;
      }

      // At zero days the clock is hidden and the picture box shows the expired image instead. The
      // title still turns red, because the colour was already chosen above.
      if (daysLeft == 0)
      {
        clock1.Visible = false;
        imgGreenCheck.Visible = true;
        imgGreenCheck.Image = Properties.Resources.LicenseExpired;
      }
      else
      {
        clock1.Visible = true;
        InitClock(percent, color);
      }
      TitleColor = color;
    }

    void LicensePanel_Load(object sender, EventArgs e)
    {


      Font titleFont;
      Font headingFont;
      Font smallFont;

      if (DesignMode)
      {
        titleFont = SystemFonts.CaptionFont;
        headingFont = SystemFonts.CaptionFont;
        smallFont = SystemFonts.MessageBoxFont;
      }
      else
      {
        titleFont = Rhino.UI.Fonts.TitleFont;
        headingFont = Rhino.UI.Fonts.BoldHeadingFont;
        smallFont = Rhino.UI.Fonts.NormalFont;
      }

      labelTitle.Font = titleFont;
      labelSubtitle.Font = headingFont;
      labelTrademark.Font = smallFont;
      linkOpenSource.Font = smallFont;
      btnEnterLicense.Font = smallFont;
      btnEvaluateRhino.Font = smallFont;
      btnILoveRhino.Font = smallFont;
      btnValidateNow.Font = smallFont;
      // Init runs here and again after the license dialog in btnUseTheZoo_Click.
      Init();
    }

    internal void Init()
    {
      // Localization runs even in design mode, before the early return; everything below reads
      // live Rhino state.
      RhinoWindows.WindowsLocalization.WinFormExtensions.LocalizeControl(this);

      if (DesignMode) { return; }

      var licenseType = Rhino.RhinoApp.InstallationType;
      {
        linkOpenSource.Visible = true;
        btnEvaluateRhino.Visible = true;
        btnILoveRhino.Visible = false;
        btnEvaluateRhino.Visible = false;
        var daysLeft = Rhino.RhinoApp.DaysUntilExpiration;
        btnEnterLicense.Visible = false;
        // The clock scale here is 45 days rather than the default 30.
        InitColorsByDays(daysLeft, 45);
        string sub;
        // The wording has three cases: zero days, one day, and any other count, which is formatted
        // into both strings.
        if (daysLeft == 0)
        {
          Title = string.Format(Localization.LocalizeString("Beta Expired", 53));
          sub = Localization.LocalizeString("This WIP build has expired.\r\nRhino will not save.", 54);
        }
        else if (daysLeft == 1)
        {
          Title = Localization.LocalizeString("Expires Tomorrow", 55);
          sub = Localization.LocalizeString("This WIP build expires tomorrow.\r\nTomorrow, Rhino will not save your work.", 56);
        }
        else
        {
          Title = string.Format(Localization.LocalizeString("{0} days left", 57), daysLeft);
          sub = string.Format(Localization.LocalizeString("This WIP build expires in {0} days.\r\nAfter {0} days, Rhino will not save your work.", 59), daysLeft);
        }
        // On a cloud lease node, an empty serial number replaces the expiry text with an
        // invalid-lease message in red and hides the clock. Otherwise the lease details are
        // appended to the expiry text.
        if (Rhino.RhinoApp.IsCloudZooNode)
        {
          if (string.IsNullOrEmpty(Rhino.RhinoApp.SerialNumber))
          {
            Title = Localization.LocalizeString("License is Invalid", 35);
            sub = Localization.LocalizeString("Your license lease is not valid. Rhino will not save your work.", 38);
            TitleColor = m_color_red;
            clock1.Visible = false;
          }
          else
          {
            sub = sub + "\n\n" + Localization.LocalizeString("You are currently using a license from Rhino Accounts.", 19);
            if (!string.IsNullOrWhiteSpace(Rhino.RhinoApp.LicenseUserName))
            {
              sub = sub + "\n" + string.Format(Localization.LocalizeString("License leased to: {0}", 40), Rhino.RhinoApp.LicenseUserName);
            }
            // The organization is appended in parentheses only when a user name was also added,
            // giving a name line followed by " (Org)".
            if (!string.IsNullOrWhiteSpace(Rhino.RhinoApp.LicenseUserOrganization) && !string.IsNullOrWhiteSpace(Rhino.RhinoApp.LicenseUserName))
            {
              sub += string.Format(Localization.LocalizeString(" ({0})", 41), Rhino.RhinoApp.LicenseUserOrganization);
            }

          }
        }

        Subtitle = sub;
      }
    }

    void btnEnterLicense_Click(object sender, EventArgs e)
    {
      SplashController.Commands.ChangeLicenseKey();
    }

    void btnUseTheZoo_Click(object sender, EventArgs e)
    {
      // ChildDialogVisible is raised around the modal license request. It is cleared only after
      // Init and Invalidate have refreshed the panel with the new state.
      SplashController.ChildDialogVisible = true;
      Rhino.RhinoApp.AskUserForRhinoLicense(false, this);
      Init();
      Invalidate();
      SplashController.ChildDialogVisible = false;
    }

    void btnILoveRhino_Click(object sender, EventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.vendor.example/sales");
    }

    void btnValidateNow_Click(object sender, EventArgs e)
    {
      SplashController.Commands.RunScript("ValidateLicense");
    }

    void btnEvaluateRhino_Click(object sender, EventArgs e)
    {
      // Switches the splash to the recent-files tab when a recent file exists, else to the
      // new-file tab.
      SplashController.SetActiveTab(SplashController.RecentFileExists ? Tabs.Recent : Tabs.New);
    }

    void linkLicenseAgreement_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) { System.Diagnostics.Process.Start("http://www.vendor.example/eula/rhino/6"); }
    void openSource_LinkClicked(object sender, EventArgs e) { System.Diagnostics.Process.Start("http://www.vendor.example/opensource"); }
  }
}
