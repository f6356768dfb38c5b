/*
 * Wizard step that asks for a license key from an earlier product version and checks it before
 * validation goes on. GetMainContent builds the page and binds its text box two-way to
 * Registration.UpgradeCDKey, and OnNextButtonClicked reads the typed key from that property. A
 * failed check shows the message and keeps the user on this page. A passing one goes through
 * GetNextStep to either server validation or the first registration page.
 */
using System;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace ValidationClient.UI.ViewModels
{
  class EnterUpgradeKey : BaseValidationStep
  {
    /// <summary>
    /// Only assigned in GetMainContent, and OnNextButtonClicked dereferences it, so the content
    /// must be built before Next is handled.
    /// </summary>
    TextBox m_upgrade_key_textbox;

    public EnterUpgradeKey(LicenseUiModel uiModel) : base(uiModel)
    {
      this.Title = Localization.LocalizeString("Enter Previous Version License Key", 148);
      this.NextButtonText = DefaultNextButtonText;
    }

    public override bool OnNextButtonClicked()
    {
      string message;
      // The previous-version key is checked against this license's product key; on failure the out
      // message holds the text shown to the user.
      if (UiModel.ZooClientParameters.VerifyPreviousVersionLicense(UiModel.License.Data.ProductLicense, Registration.UpgradeCDKey, out message) == false)
      {
        MessageBox.Show(Application.Instance.MainForm, message, MessageBoxType.Error);
        // Returning false after clearing the box leaves the user on this page to type another key.
        m_upgrade_key_textbox.Text = "";
        
        return false;
      }


      return true;
    }

    public override Control GetMainContent()
    {
      m_upgrade_key_textbox = new TextBox()
      {
        Size = new Eto.Drawing.Size(280,-1)
      };

      // Two-way binding: edits are written to Registration.UpgradeCDKey on the step used as data
      // context, which is the value the verification call reads.
      m_upgrade_key_textbox.TextBinding.BindDataContext<EnterUpgradeKey>(r => r.Registration.UpgradeCDKey, (r, val) => {  r.Registration.UpgradeCDKey = val; });
      m_upgrade_key_textbox.Focus();

      string productName = UiModel.ZooClientParameters.ProductTitle;
      // Trailing digits and spaces go, e.g. "Modeler 7" becomes "Modeler", while a title with no
      // trailing digits is left unchanged.
      productName = System.Text.RegularExpressions.Regex.Replace(productName, @"[0-9 ]+$", ""); // remove any trailing numbers for version number

      
      string message = string.Format(Localization.LocalizeString("Enter a license key from a previous version of {0} to prove upgrade eligibility:", 421), productName);
      // Any startup error is appended below the prompt after a blank line; null or whitespace-only
      // text adds nothing.
      if (!string.IsNullOrWhiteSpace(UiModel.InitialErrorMessage))
        message += "\r\n\r\n" + UiModel.InitialErrorMessage;

      string keyLabel = Localization.LocalizeString("License key:", 422);

      Label lbl = new Label()
      {
        Text = keyLabel,
        Font = new Eto.Drawing.Font(Eto.Drawing.SystemFont.Bold)
      };

      return new StackLayout()
      {
        Orientation = Orientation.Vertical,
        Spacing = 6,
        Items = {
          message,
          new Panel() { Width = 10, Height = 12},
          lbl,
          m_upgrade_key_textbox
        }
      };
    }

    public override BaseValidationStep GetNextStep()
    {
      // Registration pages are skipped when the user opted out or a name is already on file;
      // otherwise the first registration page comes next.
      if (UiModel.SkipRegistration || !string.IsNullOrEmpty(UiModel.Registration.Name))
        return new ValidateWithServer(UiModel);
      return new Registration1(UiModel);
    }

  }
}
