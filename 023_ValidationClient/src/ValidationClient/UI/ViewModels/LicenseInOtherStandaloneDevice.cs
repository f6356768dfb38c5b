/*
 * Failure page for a key already in use as a single-computer license elsewhere. It names that
 * computer when the server reported one. When Rhino accounts are supported it also offers another
 * key, login, a retry, and help links that carry the server's device and email hints.
 */
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.Views;

namespace ValidationClient.UI.ViewModels
{
	internal class LicenseInOtherStandaloneDevice : ValidationFailedViewModelBase
	{
		#region Built-in wizard stuff
		public string ExistingDeviceName = "";

		public LicenseInOtherStandaloneDevice(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel, errorResponse)
		{
		}

		public override Eto.Forms.Control GetMainContent()
		{
			var p = new Eto.Forms.StackLayout { Spacing = 10, HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch };

			// Returns null when the model or its client parameters are missing.
			var capabilities = UiModel?.ZooClientParameters?.Capabilities;
			if (capabilities == null)
				return null;

			string device_name = "";
			string text2 = "";

			// The reported device name is preferred over the hint; for example, a blank name with
			// a hint of "LAB-PC" gives a message naming "LAB-PC", and with both blank the generic
			// sentence is used.
			if (!string.IsNullOrWhiteSpace(ErrorResponse.existing_device_name))
			{
				device_name = ErrorResponse.existing_device_name;
			}
			else if (!string.IsNullOrWhiteSpace(ErrorResponse.existing_device_hint))
			{
				device_name = ErrorResponse.existing_device_hint;
			}

			if (!string.IsNullOrWhiteSpace(device_name))
			{
				text2 = Localization.LocalizeString("The license you entered is in use as a single-computer license on '" + device_name + "' and cannot be used here!", 493);
			}
			else
			{
				text2 = Localization.LocalizeString("The license you entered is in use as a single-computer license on another computer and cannot be used here!", 494);
			}

			p.Items.Add(new Eto.Forms.Label() { Font = Util.ToEto(Fonts.BoldHeadingFont), Text = text2 });


			// Every action below requires the SupportsRhinoAccounts flag; without it only the
			// heading is shown.
			if ((capabilities & Rhino.PlugIns.LicenseCapabilities.SupportsRhinoAccounts) != 0)
			{
				var panel = CreateBulletListLayout();

				panel.AddItem(Localization.LocalizeString("Enter a different license key", 496), (sender, e) => {
					var wiz = Controller;
					wiz.Push(new EnterLicenseKey(UiModel));
				});

				// The login text falls back to a generic prompt when no name getter is set or it
				// returns null.
				var loginName = UiModel.GetCloudZooLoggedInUserName == null ? null : UiModel.GetCloudZooLoggedInUserName();
				WrappingLinkLabel loginLabel = new WrappingLinkLabel() { Text = (loginName == null ? Localization.LocalizeString("Login to use Rhino now", 463) : string.Format(Localization.LocalizeString("Login as {0} to use Rhino now", 21), loginName)) };
				loginLabel.Click += OnLoginButtonClicked;
				panel.AddItem(loginLabel);

				// Retrying restarts from the connection check, which probes the servers again and
				// also clears any pending manual validation.
				panel.AddItem(Localization.LocalizeString("Try validating this license again...", 497), (sender, e) => {
					var wiz = Controller;
					wiz.Push(new ConnectToServer(UiModel));
				});

				p.Items.Add(panel);

				p.Items.Add(Localization.LocalizeString("Learn how to:", 498));

				var panel2 = CreateBulletListLayout();

				// Each help link appends the reported device name, device hint and email hint as
				// query values.
				panel2.AddItem(Localization.LocalizeString("Remove this license key from the other computer...", 499), "https://www.support-site.example/6/validation/single-computer-to-single-computer?" + "device=" + ErrorResponse.existing_device_name + "&device_hint=" + ErrorResponse.existing_device_hint + "&email_hint=" + ErrorResponse.existing_email_hint);
				panel2.AddItem(Localization.LocalizeString("Use this license on multiple computers...", 500), "https://www.support-site.example/6/validation/single-computer-to-cloud-zoo?" + "device=" + ErrorResponse.existing_device_name + "&device_hint=" + ErrorResponse.existing_device_hint + "&email_hint=" + ErrorResponse.existing_email_hint);
				// This link also carries the serial number; a null License adds an empty value.
				panel2.AddItem(Localization.LocalizeString("Share this license with a team of people...", 501), "https://www.support-site.example/6/validation/cloud-zoo-share-with-team?" + "device=" + ErrorResponse.existing_device_name + "&device_hint=" + ErrorResponse.existing_device_hint + "&email_hint=" + ErrorResponse.existing_email_hint + "&sn=" + UiModel.License?.SerialNo);

				p.Items.Add(panel2);

			}
			return p;

		}

		#endregion
	}

}
