/*
 * Asks for a license key, then either offers a Rhino account or, when accounts are unsupported or
 * the wizard came from Zoo, saves the registration and closes with a standalone result.
 */
using Rhino.PlugIns;
using ValidationClient.Properties;
using Rhino.UI;
using ValidationClient.UI.Models;
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
	internal class EnterLicenseKey : BaseValidationStep
	{
		public EnterLicenseKey(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Enter your license key", 10);
			NextButtonText = DefaultNextButtonText;
			BackButtonText = DefaultBackButtonText;
		}

		public override bool OnNextButtonClicked()
		{
			// The key view is read back from the controller's current content; if it is missing or
			// fails validation, false keeps this page open.
			var view = Controller.MainContent as EnterLicenseKeyView;
			if (view == null)
				return false;
			if (!view.Validate())
				return false;

			// Only show 'do you want to log into your cloud zoo account' 
			if (UiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.SupportsRhinoAccounts) && !UiModel.CalledFromZoo)
			{
				Controller.Push(new OfferRhinoAccount(UiModel));
				return true;
			}

			UiModel.Registration.Save();
			UiModel.Result = LicenseUiModelResult.Standalone;
			Controller.Close();
			return true;
		}

		public override Control GetMainContent()
		{
			return new EnterLicenseKeyView(this);
		}
	}
}
