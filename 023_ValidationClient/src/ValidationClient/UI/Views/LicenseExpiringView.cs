/*
 * Shows whether the current license has expired or when it will, with a link that sends the wizard
 * to license selection. The constructor reads the remaining days and the expiry date from the
 * step's model. The link handler uses the stored step to push a new SelectLicense step onto the
 * same controller.
 */
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  class LicenseExpiringView : Panel
  {
    LicenseExpiring m_step;

    public LicenseExpiringView(LicenseExpiring step)
    {
      m_step = step;
      StackLayout text_panel = null;
      {
        int r = 0;
        // The day count comes back through r, and zero or negative is worded as already expired: r
        // = 0 gives the past-tense message, r = 3 the future one.
        step.UiModel.License.Data.DaysToLicenseExpire(ref r);
        var expire = step.UiModel.License.Data.DateToExpire;

        string text2;
        if (r <= 0)
          text2 = string.Format(Localization.LocalizeString("Your {0} license expired on {1}.", 460), step.UiModel.License.Product, step.UiModel.License.Data.DateToExpire?.ToString("d"));
        else
          text2 = string.Format(Localization.LocalizeString("Your {0} license expires on {1}.", 461), step.UiModel.License.Product, step.UiModel.License.Data.DateToExpire?.ToString("d"));

        text_panel = new StackLayout
        {
          HorizontalContentAlignment = HorizontalAlignment.Center,
          Spacing = 10
        };
        text_panel.Items.Add(new StackLayoutItem(text2, HorizontalAlignment.Center));

        var enterLicenseButton = new WrappingLinkLabel
        {
          Text = Localization.LocalizeString("Change your license key", 462)
        };
        enterLicenseButton.Click += EnterLicenseButton_Click;

        text_panel.Items.Add(enterLicenseButton);
      }

      Content = text_panel;
    }

    private void EnterLicenseButton_Click(object sender, System.EventArgs e)
    {
      m_step.Controller.Push(new SelectLicense(m_step.UiModel));
    }
  }
}
