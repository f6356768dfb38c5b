/*
 * Final success page; its Close button shuts the wizard and returns false so the wizard does not
 * try to move on to a next step.
 */
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
	internal class CompleteStep : BaseValidationStep
	{
		public CompleteStep(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Validation Completed Successfully", 51);
			Text = Localization.LocalizeString("Thank you. Your license has been successfully validated.", 52);
			NextButtonText = Localization.LocalizeString("Close", 53);
		}

		public override bool OnNextButtonClicked()
		{
			Controller.Close();
			return false;
		}
	}
}
