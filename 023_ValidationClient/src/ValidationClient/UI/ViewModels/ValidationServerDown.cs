/*
 * Step shown when the validation servers cannot be reached. The Back button is relabelled Close
 * and closes the wizard, and Next is relabelled Try Again and pushes a new ConnectToServer step.
 * Both return false, so navigation comes only from these calls.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
	internal class ValidationServerDown : BaseValidationStep
	{
		public ValidationServerDown(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Validation Server Not Responding", 41);
			Text =
				Localization.LocalizeString("Unable to reach TelteRa validation servers. Either our servers are down (and we're working to fix them), or a firewall is blocking access.\n\nIf you cannot see https://api.vendor.example from your web browser, please open your firewall.", 44);
			BackButtonText = Localization.LocalizeString("Close", 48);
			NextButtonText = Localization.LocalizeString("Try Again", 60);
		}

		public override bool OnBackButtonClicked()
		{
			Controller.Close();
			return false;
		}

		public override bool OnNextButtonClicked()
		{
			Controller.Push(new ConnectToServer(UiModel));
			return false;
		}
	}
}
