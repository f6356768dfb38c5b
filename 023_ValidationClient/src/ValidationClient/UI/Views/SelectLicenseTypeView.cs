/*
 * Builds the license-type choice step and lists only the options whose LicenseCapabilities flags
 * are set on ZooClientParameters. Each option either records a LicenseUiModelResult on the shared
 * UiModel and closes the controller, or pushes another step (EnterLicenseKey or SetZooServer) onto
 * the controller. The evaluate option checks the stored product license itself and copies the
 * resulting data into the model before closing.
 */
using System;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using ZooCommon;

namespace ValidationClient.UI.Views
{
  /// <summary>Licensing step view.</summary>
  class SelectLicenseTypeView : Panel
  {
    /// <summary>
    /// Kept for the click handlers, which reach UiModel and Controller through it.
    /// </summary>
    private SelectLicense m_step; 
      
    public SelectLicenseTypeView(SelectLicense step)
    {
      m_step = step;

      var layout = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Left,
        Spacing = 10,
        Items =
        {
          new StackLayoutItem(step.UiModel.ErrorMessage, HorizontalAlignment.Left)
        }
      };

      if (step.UiModel?.ZooClientParameters?.Capabilities == null)
        return;

      // Each capability is tested as its own bit, so several sections can show at once. For
      // example, CanBeSpecified plus CanBeEvaluated gives the key, Zoo, evaluate and help links
      // but no login button.
      if ((step.UiModel.ZooClientParameters.Capabilities & LicenseCapabilities.SupportsRhinoAccounts) != 0)
      {
        // If we know who is logged in the Zoo, use that user name
        string userName = step.UiModel.GetCloudZooLoggedInUserName?.Invoke();

        // The button names the logged-in user when the lookup returns a name. If the delegate is
        // null or returns null, it shows plain Login.
        var loginButton = new Button
        {
          Text = userName != null ? string.Format(Localization.LocalizeString("Login as {0}", 420), userName) : Localization.LocalizeString("Login", 463)
        };
        loginButton.Click += OnLoginButtonClicked;

        layout.Items.Add(new StackLayoutItem(loginButton, HorizontalAlignment.Left));

        Label or = new Label {Text = Localization.LocalizeString("or", 464)};
        layout.Items.Add(new StackLayoutItem(or, HorizontalAlignment.Left));

        // The logout link appears only when a user name is known and a logout action exists. When
        // that action returns true, the link hides itself and the login button loses the user
        // name.
        if (userName != null && step.UiModel.CloudZooLogoutAction != null)
        {
          var loginAsSomeoneElseButton = new WrappingLinkLabel { Text = Localization.LocalizeString("Logout", 465) };
          loginAsSomeoneElseButton.Click += (sender, e) =>
          {
            if (step.UiModel.CloudZooLogoutAction())
            {
              // Changed to logout state
              loginAsSomeoneElseButton.Visible = false;
              loginButton.Text = Localization.LocalizeString("Login", 468);
            }
          };
          layout.Items.Add(loginAsSomeoneElseButton);
        }
      }

      if ((step.UiModel.ZooClientParameters.Capabilities & LicenseCapabilities.CanBeSpecified) != 0)
      {
        var licenseKeyButton = new WrappingLinkLabel { Text = Localization.LocalizeString("Enter your license key", 466) };
        licenseKeyButton.Click += OnEnterLicenseClicked;
        layout.Items.Add(licenseKeyButton);

        var zooServerButton = new WrappingLinkLabel { Text = Localization.LocalizeString("Use the Zoo", 467) };
        zooServerButton.Click += OnUseTheZooClicked;
        layout.Items.Add(zooServerButton);
      }

      if ((step.UiModel.ZooClientParameters.Capabilities & LicenseCapabilities.CanBePurchased) != 0)
      {
        var buyLicenseButton = new WrappingLinkLabel { Text = Localization.LocalizeString("Buy a license key", 469) };
        buyLicenseButton.Click += OnBuyLicenseClicked;
        layout.Items.Add(buyLicenseButton);
      }

      if ((step.UiModel.ZooClientParameters.Capabilities & LicenseCapabilities.CanBeEvaluated) != 0)
      {
        // A null expiry date leaves the evaluate link enabled. A date at or before the time from
        // Time.NtpDateTimeNow disables it.
        var expireDate = step.UiModel.License.Data.DateToExpire;

        var evaluateButton = new WrappingLinkLabel { Text = Localization.LocalizeString("Evaluate", 470) };
        evaluateButton.Click += OnEvaluateClicked;
        layout.Items.Add(evaluateButton);

        // Disable button if the license secure-token has expired
        if (expireDate != null && expireDate <= Time.NtpDateTimeNow())
          evaluateButton.Enabled = false;
      }

      {
        // The help link is added for every combination of flags.
        var helpLink = new WrappingLinkLabel { Text = Localization.LocalizeString("Help me decide...", 505) };
        helpLink.Click += OnHelpLinkClicked;
        layout.Items.Add(helpLink);
      }

      Content = layout;
    }


    /// <summary>
    /// Records CloudZoo as the outcome and sets SkipLoginPrompt, then closes the controller instead
    /// of pushing another step.
    /// </summary>
    private void OnLoginButtonClicked(object sender, EventArgs e)
    {
      // User clicked on the 'Login' button so Zoo is the LicenseLevel link type
      m_step.UiModel.Result = LicenseUiModelResult.CloudZoo;
      m_step.UiModel.SkipLoginPrompt = true;
      m_step.Controller.Close();
    }

    private void OnHelpLinkClicked(object sender, EventArgs e)
    {
      System.Diagnostics.Process.Start("https://help.example/install/wizard/start");
    }

    private void OnEnterLicenseClicked(object sender, EventArgs e)
    {
      m_step.Controller.Push(new EnterLicenseKey(m_step.UiModel));
    }

    private void OnUseTheZooClicked(object sender, EventArgs e)
    { 
      m_step.Controller.Push(new SetZooServer(m_step.UiModel));
    }

    private void OnBuyLicenseClicked(object sender, EventArgs e)
    {
      // The purchase address is LicenseUrl followed by the product's LicenseGuid. The step stays
      // open, and Result is set to Undefined because buying does not produce license data here.
      TelteRa.Utilities.OpenResourceWithSystem(ZooClientSettings.LicenseUrl() + m_step.UiModel.ZooClientParameters.LicenseGuid);
      // User didn't enter a valid license key, set result code to Undefined so the code knows we didn't succeed.
      m_step.UiModel.Result = LicenseUiModelResult.Undefined;
    }

    private void OnEvaluateClicked(object sender, EventArgs e)
    {
      var license = m_step.UiModel;

      // Validates the product license already stored in the model. It passes null and
      // DateTime.MinValue as the second and third arguments, plus whether the grace period has
      // expired at the current time.
      var validation = license.ZooClientParameters.VerifyLicenseKey(license.License.Data.ProductLicense, null,
        DateTime.MinValue, license.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()),
        out LicenseData licenseData);

      // For Invalid or Corrupt, shows the error message from licenseData and leaves the step open.
      // Any other non-Valid result does nothing.
      switch (validation)
      {
        case ValidateResult.Invalid:
        case ValidateResult.Corrupt:
          Eto.Forms.MessageBox.Show(licenseData.ErrorMessage, MessageBoxType.Information);
          break;
        // On success, fills in the plug-in id, the registered owner and organization from
        // Registration, and the local host name as Owner. It then copies the plug-in data and sets
        // the result to Standalone.
        case ValidateResult.Valid:
          // User entered a valid license key, set the LicenseData and LexType.
          license.SetLicenseData(licenseData);
          license.License.Header.PluginId = license.ZooClientParameters.ProductGuid;
          license.License.Data.RegisteredOwner = license.Registration.Name;
          license.License.Data.RegisteredOrganization = license.Registration.Organization;
          license.License.Owner = ZooClientSettings.LocalHostName();
          license.License.CopyPluginLicenseData(licenseData, license.ZooClientParameters);
          license.Result = LicenseUiModelResult.Standalone;
          m_step.Controller.Close();
          break;
      }
    }

    private void OnQuitClicked(object sender, EventArgs e)
    {
      m_step.UiModel.Result = LicenseUiModelResult.Undefined;
      m_step.Controller.Close();
    }
  }
}
