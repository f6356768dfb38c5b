using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
	internal class ValidateManually : BaseValidationStep
	{
		public ValidateManually(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Get Validation Code Manually", 54);
			NextButtonText = DefaultNextButtonText;
		}

		public override bool OnNextButtonClicked()
		{
			UiModel.Result = LicenseUiModelResult.Standalone;
			// The flag is saved before moving on so the manual validation can be picked up again
			// later; Back deletes it.
			Settings.SaveSetting("ManualValidationInProgress", "true");
			Controller.Push(new EnterValidationCode(UiModel));
			// Returning false keeps the wizard open, because navigation is done by Push.
			return false;
		}

		public override bool OnBackButtonClicked()
		{
			Settings.DeleteSetting("ManualValidationInProgress");
			Controller.Pop();
			return false;
		}

		public override Control GetMainContent()
		{
			return new ValidateManuallyView(this);
		}
	}
}
