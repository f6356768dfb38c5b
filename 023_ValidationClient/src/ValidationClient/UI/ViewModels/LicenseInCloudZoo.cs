/*
 * Failure page shown when the entered license key is already held in an account, built from the
 * server's error response. The heading depends on whether the key sits in the user's own account.
 * If the capabilities permit use with an existing server, the page also lists actions: sign in as
 * the matching account, enter a different key, or open two help pages. The help links carry device
 * and email hints from the response and the license serial number as query parameters.
 */
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class LicenseInCloudZoo : ValidationFailedViewModelBase
  {
    public LicenseInCloudZoo(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel, errorResponse)
    {

    }

    public override Control GetMainContent()
    {
      StackLayout layout = new StackLayout() { Spacing = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch };

      System.Diagnostics.Debug.Assert(UiModel?.ZooClientParameters?.Capabilities != null);
      if (UiModel?.ZooClientParameters?.Capabilities is LicenseCapabilities cap)
      {
        // email_has_license_in_cloud_zoo separates the user's own account from another one; it
        // chooses both the heading and which email the login item shows.
        if (ErrorResponse.email_has_license_in_cloud_zoo)
          layout.Items.Add(new Label { Font = Fonts.BoldHeadingFont.ToEto(), Text = Localization.LocalizeString("The license key you entered is already in your Rhino Account.", 17) });
        else
          layout.Items.Add(new Label { Font = Fonts.BoldHeadingFont.ToEto(), Text = Localization.LocalizeString("The license key you entered is already in use in a Rhino Account.", 17) });
        // Without the CanUseWithExistingZooServer flag, only the heading is shown.
        if (!((cap & LicenseCapabilities.CanUseWithExistingZooServer) == 0))
        {
          var bulletItems = CreateBulletListLayout();

          // Both login entries use the same handler; only the email shown differs, either the
          // registration address or the hint from the response.
          if (ErrorResponse.email_has_license_in_cloud_zoo)
            bulletItems.AddItem(Localization.LocalizeString("Login as " + UiModel.Registration?.EmailAddress + " to use Rhino now", 16), new EventHandler<EventArgs>(OnLoginAsSomeoneElseClicked));
          else
            bulletItems.AddItem(Localization.LocalizeString("Login as " + ErrorResponse.existing_email_hint + " to use Rhino now", 36), new EventHandler<EventArgs>(OnLoginAsSomeoneElseClicked));

          // Pushes the license key entry step so the user can start over with another key.
          bulletItems.AddItem(Localization.LocalizeString("Enter a different license key", 40), (sender, e) => { Controller.Push(new EnterLicenseKey(UiModel)); });
          layout.Items.Add(bulletItems);
          layout.Items.Add(Localization.LocalizeString("Learn how to:", 44));
          var bulletItems2 = CreateBulletListLayout();
          // Each link concatenates the device name, device hint, email hint and serial number; a
          // null value adds nothing, because string concatenation treats null as empty.
          bulletItems2.AddItem(Localization.LocalizeString("Share this license with a team of people...", 61), "https://www.vendor.example/6/validation/cloud-zoo-share-with-team?device=" + ErrorResponse.existing_device_name + "&device_hint=" + ErrorResponse.existing_device_hint + "&email_hint=" + ErrorResponse.existing_email_hint + "&sn=" + UiModel.License?.SerialNo);
          
          bulletItems2.AddItem(Localization.LocalizeString("Disable sharing and use this license only on this computer...", 72), "https://www.vendor.example/6/validation/cloud-zoo-to-standalone?device=" + ErrorResponse.existing_device_name + "&device_hint=" + ErrorResponse.existing_device_hint + "&email_hint=" + ErrorResponse.existing_email_hint + "&sn=" + UiModel.License?.SerialNo);
          layout.Items.Add(bulletItems2);
        }
      }
      else
      {
        // Null content when the capabilities are unavailable; the Debug.Assert above flags this in
        // debug builds.
        return null;
      }

      return layout;
    }
  }
}
