/*
 * Wizard step where the user types a validation code and it is checked locally.
 * OnNextButtonClicked stamps the install time, verifies the code against the license key and
 * pushes either the completion step or an error step. Back returns to the manual validation step.
 */
using Eto.Forms;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  class EnterValidationCode : BaseValidationStep
  {
    public EnterValidationCode(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Enter your Validation Code", 25);
      NextButtonText = DefaultNextButtonText;
      BackButtonText = DefaultBackButtonText;
    }

    public override bool OnNextButtonClicked()
    {
      // Blank or whitespace-only codes are rejected before any verification or change to the
      // license data.
      if (string.IsNullOrWhiteSpace(UiModel.License.Data.ValidationCode))
      {
        Dialogs.MessageBoxError(UiModel.Controller, Localization.LocalizeString("Please enter your validation code.", 6));
        return false;
      }
      LicenseData licenseData;
      var now = Time.NtpDateTimeNow();
      // True while the online-validation deadline still lies after the NTP-based current time.
      var onlineValidationRequired = UiModel.License.Data.OnlineValidationRequiredBefore > now;

      // Stamped before verifying because the install date is one of the values passed to
      // VerifyLicenseKey.
      UiModel.License.Data.ValidationCodeInstallDate = now;

      if (UiModel.ZooClientParameters.VerifyLicenseKey(
        UiModel.License.Data.ProductLicense,
        UiModel.License.Data.ValidationCode,
        UiModel.License.Data.ValidationCodeInstallDate,
        onlineValidationRequired,
        out licenseData) == ValidateResult.Good)
      {
        Controller.Push(new CompleteStep(UiModel));
        return true;
      }
      // On any result other than Good, the code and its install date are reset so a rejected code
      // is not kept in the license data.
      UiModel.License.Data.ValidationCode = null;
      UiModel.License.Data.ValidationCodeInstallDate = DateTime.MinValue;
      Controller.Push(new ErrorStep(UiModel, licenseData.ErrorMessage, ErrorStep.DefaultSupportContact));
      return true;
    }

    public override bool OnBackButtonClicked()
    {
      Controller.Push(new ValidateManually(UiModel));
      return false; // we are handling it
    }

    public override Control GetMainContent()
    {
      return new EnterValidationCodeView(this);
    }
  }
}
