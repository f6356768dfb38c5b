/*
 * Failure page for a key already owned by a team: it names the team and, when the host supports
 * Rhino accounts, offers a help link about joining, a login link and a way back to key entry.
 */
using EtoUI.Model;
using Rhino.UI;
using ValidationClient.Views;

namespace ValidationClient.UI.ViewModels
{
	internal class LicenseInCloudZooTeam : ValidationFailedViewModelBase
	{
		#region Built-in wizard stuff
		/// <summary>
		/// Strips both label prefixes from the device name the server reported, so "Team: Design"
		/// becomes "Design".
		/// </summary>
		string TeamName => ErrorResponse.existing_device_name.Replace("Team: ", "").Replace("CloudZoo: ", "");
		public LicenseInCloudZooTeam(Models.LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel, errorResponse)
		{
		}

		public override Eto.Forms.Control GetMainContent()
		{
			var p = new Eto.Forms.StackLayout { Spacing = 10, HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch };

			var capabilities = UiModel?.ZooClientParameters?.Capabilities;
			// Without a model or client parameters there are no capabilities to check, and null is
			// returned instead of any content.
			if (capabilities == null)
				return null;

			p.Items.Add(new Eto.Forms.Label() { Font = Util.ToEto(Fonts.BoldHeadingFont), Text = Localization.LocalizeString("The license key you entered belongs to the team '" + TeamName + "'.\n\n" + "Choose one of the following options:", 17) });


			if ((capabilities & Rhino.PlugIns.LicenseCapabilities.SupportsRhinoAccounts) != 0)
			{
				var panel = new BulletListLayout
				{
					Padding = 5,
					Spacing = new Eto.Drawing.Size(5, 5)
				};

				panel.AddItem(Localization.LocalizeString("Learn how to join the team '" + TeamName + "'", 99), "https://www.support-site.example/6/validation/cloud-zoo-join-team?" + "team=" + TeamName + "&device=" + ErrorResponse.existing_device_name + "&device_hint=" + ErrorResponse.existing_device_hint + "&email_hint=" + ErrorResponse.existing_email_hint);

				// The login text names the current account only when the host supplied a name
				// getter and it returned a name; the click is handled by the inherited
				// OnLoginButtonClicked.
				var loginName = UiModel.GetCloudZooLoggedInUserName == null ? null : UiModel.GetCloudZooLoggedInUserName();
				WrappingLinkLabel loginLabel = new WrappingLinkLabel() { Text = (loginName == null ? Localization.LocalizeString("Login to use Rhino now", 463) : string.Format(Localization.LocalizeString("Login as {0} to use Rhino now", 21), loginName)) };
				loginLabel.Click += OnLoginButtonClicked;

				panel.AddItem(loginLabel);

				panel.AddItem(Localization.LocalizeString("Enter a different license key", 491), (sender, e) => {
					var wiz = Controller;
					wiz.Push(new EnterLicenseKey(UiModel));
				});

				p.Items.Add(panel);
			}

			return p;

		}

		#endregion
	}
}
