/*
 * Wizard step shown when the validation server cannot be reached. Try Again pushes the server
 * connection step, and the relabelled Back button pushes the manual validation step. Both handlers
 * return false after pushing.
 */
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  class ServerNotFoundStep : BaseValidationStep
  {
    #region ctor
    public ServerNotFoundStep(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Rhino.UI.Localization.LocalizeString("Unable to connect to the Validation Server", 29);
      // string.Format ignores the server name unless the localized text contains {0}.
      var msg = string.Format(Rhino.UI.Localization.LocalizeString("Please verify that your computer is connected to the Internet, and that a firewall is not preventing access to the Internet, then try again.\r\n\r\nContact your system administrator for help.", 30), uiModel.ValidationServer);
      // The startup error follows after a blank line; a null message appends nothing.
      msg += "\r\n\r\n" + UiModel.InitialErrorMessage;
      Text = msg;
      BackButtonText = Rhino.UI.Localization.LocalizeString("Get Validation Code Manually", 31);
      NextButtonText = Rhino.UI.Localization.LocalizeString("Try Again", 32);
    }
    #endregion

    public override bool OnBackButtonClicked()
    {
      this.Controller.Push(new ValidateManually(this.UiModel));
      return false; // Don't go back just yet
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Push(new ConnectToServer(UiModel));
      return false;
    }
  }
}
