/*
 * First registration page, which collects name and organization through Registration1View and then
 * continues to Registration2. A link lets the user skip registration and go straight to the
 * ready-to-validate step.
 */
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class Registration1 : BaseValidationStep
  {
    #region ctor
    public Registration1(LicenseUiModel uiModel): base(uiModel)
    {
      Title = string.Format(Rhino.UI.Localization.LocalizeString("Validate Your {0} License", 35), uiModel.ZooClientParameters.ProductTitle);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
      LinkText = Rhino.UI.Localization.LocalizeString("Skip Registration", 38);
    }
    #endregion

    /// <summary>
    /// Clears the skip flag each time this page is shown, so coming back here after skipping turns
    /// registration on again.
    /// </summary>
    public override void OnShown()
    {
      UiModel.SkipRegistration = false;
      base.OnShown();
    }

    public override void OnLinkClicked()
    {
      UiModel.SkipRegistration = true;
      Controller.Push(new ReadyToValidate(UiModel));
    }

    public override bool OnNextButtonClicked()
    {
      // The form is validated only when the controller's current content is this step's view;
      // otherwise the base handling decides.
      Registration1View view = Controller.MainContent as Registration1View;
      if (view != null)
      {
        if (view.Validate())
        {
          // Copies the validated name and organization into the license data and saves the
          // registration before moving on.
          UiModel.License.Data.RegisteredOwner = UiModel.Registration.Name;
          UiModel.License.Data.RegisteredOrganization = UiModel.Registration.Organization;

          UiModel.Registration.Save();
          return true;
        }
        return false;
      }
      return base.OnNextButtonClicked();
    }

    public override Control GetMainContent()
    {
      return new Registration1View(this);
    }

    public override BaseValidationStep GetNextStep()
    {
      return new Registration2(UiModel);
    }
  }
}
