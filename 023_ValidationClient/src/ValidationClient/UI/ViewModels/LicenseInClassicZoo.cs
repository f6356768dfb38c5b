/*
 * Wizard step shown when the entered license key already belongs to a license server. The page
 * names that server from ExistingServerName. When the capabilities allow it, the page also offers
 * a button to use that server. Close and the button both close the wizard, leaving Undefined or
 * ZooAutoDetect in UiModel.Result.
 */
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class LicenseInClassicZoo : BaseValidationStep
  {
    /// <summary>
    /// Must be set before GetMainContent runs, because it fills the [SERVER_NAME] placeholder; the
    /// empty default leaves a blank name.
    /// </summary>
    public string ExistingServerName = "";
    public LicenseInClassicZoo(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = string.Format(Localization.LocalizeString("Use the Zoo", 149), uiModel.ZooClientParameters.ProductTitle);
      NextButtonText = Localization.LocalizeString("Close", 5);
    }

    public override bool OnNextButtonClicked()
    {
      UiModel.Result = LicenseUiModelResult.Undefined;
      Controller.Close();
      return false; // we are handling it         
    }

    public override Control GetMainContent()
    {
      StackLayout layout = new StackLayout() { Spacing = 10 };

      // No content is built when the model, its client parameters or the capabilities are null.
      if (UiModel?.ZooClientParameters?.Capabilities is LicenseCapabilities cap)
      {
        string msg = Localization.LocalizeString("The license key you entered has been added to a Zoo server: [SERVER_NAME].", 8);
        msg = msg.Replace("[SERVER_NAME]", ExistingServerName);
        layout.Items.Add(new Label { Font = Rhino.UI.Fonts.BoldHeadingFont.ToEto(), Text = msg });
        layout.Items.Add(new Panel { Height = 20 });
        // The button is added only if the CanUseWithExistingZooServer flag is set in the
        // capabilities.
        if (!((cap & LicenseCapabilities.CanUseWithExistingZooServer) == 0))
        {
          var btn = new Button { Text = Localization.LocalizeString("Use The Zoo", 9) };
          btn.Click += OnLoginButtonClicked;
          layout.Items.Add(new StackLayoutItem(btn, HorizontalAlignment.Center));
        }
      }
      else
      {
        return null;
      }

      return layout;
    }

    /// <summary>
    /// Records the choice to use the existing server, then closes the wizard.
    /// </summary>
    void OnLoginButtonClicked(object sender, EventArgs e)
    {
      UiModel.Result = LicenseUiModelResult.ZooAutoDetect;
      Controller.Close();
    }
  }
}
