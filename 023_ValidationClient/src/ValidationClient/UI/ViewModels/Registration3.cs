/*
 * Third registration page shown through Registration3View; Next saves the registration details and
 * hands over to server validation.
 */
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class Registration3 : BaseValidationStep
  {
    #region ctor
    public Registration3(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Rhino.UI.Localization.LocalizeString("About You", 42);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }
    #endregion

    public override bool OnNextButtonClicked()
    {
      // Saved before delegating, so the entries are stored whatever the base handling returns.
      UiModel.Registration.Save();
      return base.OnNextButtonClicked();
    }

    public override Control GetMainContent()
    {
      return new Registration3View(this);
    }
    public override BaseValidationStep GetNextStep()
    {
      return new ValidateWithServer(UiModel);
    }
  }
}
