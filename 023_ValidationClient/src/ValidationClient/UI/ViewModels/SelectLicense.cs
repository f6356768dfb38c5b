/*
 * Wizard step telling the user the product needs a license. Next records CloudZoo as the result
 * and closes the wizard. The optional Remove License link records StandaloneRemoveValidation,
 * marks registration as skipped and closes the wizard.
 */
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  class SelectLicense : BaseValidationStep
  {
    public SelectLicense(LicenseUiModel uiModel): base(uiModel)
    {
      Title = string.Format(Rhino.UI.Localization.LocalizeString("{0} Needs a License", 149), uiModel.ZooClientParameters.ProductTitle);

      // LinkText is set only when the model allows removing the license.
      if (uiModel.ShowRemoveLicenseButton)
        LinkText = Rhino.UI.Localization.LocalizeString("Remove License", 38);

    }

    public override bool OnNextButtonClicked()
    {
      UiModel.Result = LicenseUiModelResult.CloudZoo;
      Controller.Close();

      return false;
    }

    public override void OnLinkClicked()
    {
      UiModel.SkipRegistration = true;
      UiModel.Result = LicenseUiModelResult.StandaloneRemoveValidation;
      Controller.Close();
    }


    public override Control GetMainContent()
    {
      return new  SelectLicenseTypeView(this);
    }
  }
}
