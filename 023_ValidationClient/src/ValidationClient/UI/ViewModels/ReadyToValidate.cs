/*
 * Confirmation step that asks the user to continue and, through GetNextStep, always hands over to
 * server validation.
 */
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  class ReadyToValidate : BaseValidationStep
  {
    public ReadyToValidate(LicenseUiModel uiModel) : base(uiModel)
    {
      this.Title = Rhino.UI.Localization.LocalizeString("Ready to Validate", 45);
      this.Text = Rhino.UI.Localization.LocalizeString("Click continue to validate now.", 46);
      this.NextButtonText = DefaultNextButtonText;
      this.BackButtonText = DefaultBackButtonText;
    }

    public override BaseValidationStep GetNextStep()
    {
      return new ValidateWithServer(UiModel);
    }
  }
}
