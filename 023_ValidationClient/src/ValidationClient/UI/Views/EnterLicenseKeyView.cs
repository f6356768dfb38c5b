/*
 * Shows a masked license-key entry in the wizard and checks the key when the step advances. The
 * text box writes into the model's ProductLicense through the data context. Validate then hands
 * that key to the client parameters for verification. On success, it fills the license with the
 * parsed data, the plugin id, the registration name and organization loaded in the constructor,
 * and the host name.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using System;
using ValidationClient.Text;
using ValidationClient.UI.Enums;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ZooCommon;

namespace ValidationClient.UI.Views
{
  class EnterLicenseKeyView : Panel
  {
    private MaskedTextBox m_license_key_textbox;
    private EnterLicenseKey m_step;
    private ValidatingTableLayout m_table;
    public EnterLicenseKeyView(EnterLicenseKey step)
    {
      m_step = step;

      m_table = new ValidatingTableLayout
      {
        Padding = new Eto.Drawing.Padding(5),
        Spacing = new Eto.Drawing.Size(5,5),
      };

      Content = new Scrollable
      {
        Border = BorderType.None,
        Content = m_table
      };
      m_license_key_textbox = new MaskedTextBox();
      // OneWayToSource only pushes typed text into the model, so the box never displays a key
      // already stored there. The lambdas expect the DataContext to be a BaseValidationStep.
      m_license_key_textbox.TextBinding.BindDataContext((BaseValidationStep baseValidationStep) => baseValidationStep.UiModel.License.Data.ProductLicense, (baseValidationStep, val) => { baseValidationStep.UiModel.License.Data.ProductLicense = val; }, mode: DualBindingMode.OneWayToSource);
      // The mask from the client parameters fixes the layout and length of a key.
      m_license_key_textbox.Provider = new FixedMaskedTextProvider(m_step.UiModel.ZooClientParameters.LicenseEntryTextMask);
      m_license_key_textbox.TextChanging += licenseKeyTextChanging;

      m_table.AddRow(Localization.LocalizeString("License Key:", 458), m_license_key_textbox);
      m_table.Rows.Add((TableRow)null);
      // Loads registration details now so that Validate can copy the name and organization into
      // the license.
      m_step.UiModel.Registration.Load();
    }

    private void licenseKeyTextChanging(object sender, TextChangingEventArgs e)
    {
      MaskedTextBox textBox = sender as MaskedTextBox;
      if (textBox == null) return; // this shouldn't happen

      // Catches user input that would run past the mask. For example, with a 29-character mask,
      // the caret at 25 and 10 pasted characters, 35 exceeds 29, so the box text is replaced by
      // the trimmed pasted text and the normal change is cancelled.
      if (e.FromUser && (e.Text.Length + textBox.CaretIndex) > m_step.UiModel.ZooClientParameters.LicenseEntryTextMask.Length)
      {
        textBox.Text = e.Text.Trim();
        e.Cancel = true;
      }
    }

    public bool Validate()
    {
      if (!m_table.Validate())
        return false;

      LicenseData parsedData;
      // Verification gets the entered key, no extra text, the minimum date, and whether the
      // validation grace period has run out by network time. It returns the parsed license data
      // through the out parameter.
      ValidateResult result = m_step.UiModel.ZooClientParameters.VerifyLicenseKey(m_step.UiModel.License.Data.ProductLicense, null, DateTime.MinValue, m_step.UiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out parsedData);
      switch (result)
      {
        // Cancel and Invalid both keep the wizard on this step; only Invalid tells the user why.
        case ValidateResult.Cancel:
          return false;

        case ValidateResult.Invalid:
          MessageBox.Show("License is not valid.", MessageBoxType.Information);
          return false;

        case ValidateResult.Valid:
          m_step.UiModel.SetLicenseData(parsedData);
          m_step.UiModel.License.Header.PluginId = m_step.UiModel.ZooClientParameters.ProductGuid;
          m_step.UiModel.License.Data.RegisteredOwner = m_step.UiModel.Registration.Name;
          m_step.UiModel.License.Data.RegisteredOrganization = m_step.UiModel.Registration.Organization;
          m_step.UiModel.License.Owner = ZooClientSettings.LocalHostName();
          m_step.UiModel.License.CopyPluginLicenseData(parsedData, m_step.UiModel.ZooClientParameters);
          break;
      }
      // Any result not handled above leaves the model as it is and still lets the step advance.
      return true;
    }
  }
}
