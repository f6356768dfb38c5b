/*
 * Wizard step that reports a failed validation. It shows a friendly message, optional detail and
 * error code, the license serial number and a support line supplied by the caller. Close ends the
 * wizard. Try Again first clears some email fields for one error code, then pushes the server
 * connection step.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class ErrorStep : BaseValidationStep
  {
    #region properties
    public string DetailMessage { get; set; }
    public int ErrorCode { get; set; }
    public string SerialNumber { get; set; }
    public string SupportContact { get; set; }

    /// <summary>
    /// Localized support line that callers can pass as supportMessage.
    /// </summary>
    public static string DefaultSupportContact
    {
      get
      {
        return Localization.LocalizeString("Send the following information to support@vendor.example", 20);
      }
    }
    #endregion

    public ErrorStep(LicenseUiModel uiModel, string friendlyMessage, string supportMessage) : base(uiModel)
    {
      Title = Localization.LocalizeString("Validation Failed", 57);
      NextButtonText = Localization.LocalizeString("Close", 59);
      BackButtonText = Localization.LocalizeString("Try Again", 59);
      Text = friendlyMessage;
      // Any exception while reading the product license is swallowed, leaving SerialNumber null so
      // the page can still be built.
      try
      {
        SerialNumber = uiModel.License.Data.ProductLicense;
      }
      catch
      {
      }
      SupportContact = supportMessage;
    }

    /// <summary>
    /// With the shorter constructor ErrorCode keeps its default 0, so only this overload or the
    /// public setter can trigger the email reset in OnBackButtonClicked.
    /// </summary>
    public ErrorStep(LicenseUiModel uiModel, string friendlyMessage, string detailMessage, int errorCode, string supportMessage) : base(uiModel)
    {
      Title = Localization.LocalizeString("Validation Failed", 57);
      NextButtonText = Localization.LocalizeString("Close", 59);
      BackButtonText = Localization.LocalizeString("Try Again", 14);
      Text = friendlyMessage;
      DetailMessage = detailMessage;
      ErrorCode = errorCode;
      try
      {
        SerialNumber = uiModel.License.Data.ProductLicense;
      }
      catch
      {
      }
      SupportContact = supportMessage;
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Close();

      return false;
    }

    public override bool OnBackButtonClicked()
    {
      // For error code 919 the registration and confirmation email addresses and the license's
      // registered email are blanked before the retry.
      if (ErrorCode == 919)
      {
        UiModel.Registration.ConfirmEmailAddress = "";
        UiModel.Registration.EmailAddress = "";
        UiModel.License.Data.RegisteredEmail = "";
      }
      Controller.Push(new ConnectToServer(UiModel));

      return true;
    }

    public override Control GetMainContent()
    {
      return new ErrorView(this);
    }
  }
}
