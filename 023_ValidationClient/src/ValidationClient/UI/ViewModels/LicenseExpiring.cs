/*
 * Wizard step that tells the user how many days remain on the license, or that it has expired, and
 * closes the wizard on Continue.
 */
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class LicenseExpiring : BaseValidationStep
  {
    #region ctor
    public LicenseExpiring(LicenseUiModel uiModel): base(uiModel)
    {
      int daysUntilExpired = 0;
      // daysUntilExpired starts at 0, so if the call leaves it unchanged the title reads as
      // expired; a value of 5 gives "License Expires in 5 Days".
      uiModel.License.Data.DaysToLicenseExpire(ref daysUntilExpired);
      if (daysUntilExpired <= 0) {
        Title = Rhino.UI.Localization.LocalizeString("License Expired", 11);
      }
      else
      {
        Title = string.Format(Rhino.UI.Localization.LocalizeString("License Expires in {0} Days", 12), daysUntilExpired);
      }
      NextButtonText = Rhino.UI.Localization.LocalizeString("Continue", 13);
    }
    #endregion

    public override bool OnNextButtonClicked()
    {
      Controller.Close();
      return false; // we are handling it
    }

    public override Control GetMainContent()
    {
      return new LicenseExpiringView(this);
    }
  }
}
