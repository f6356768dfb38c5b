/*
 * Second registration page shown through Registration2View; Next saves the registration details
 * before the base handling runs and leads to Registration3.
 */
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class Registration2 : BaseValidationStep
  {
    #region ctor
    public Registration2(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Rhino.UI.Localization.LocalizeString("About You", 39);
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
      return new Registration2View(this);
    }
    public override BaseValidationStep GetNextStep()
    {
      return new Registration3(UiModel);
    }
  }
}
