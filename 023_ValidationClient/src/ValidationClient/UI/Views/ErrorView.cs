/*
 * Builds the error panel for an ErrorStep: a centred message, a support instruction, a read-only
 * box of diagnostic details and a button that copies those details. The constructor assembles the
 * details once, through repeated AddDetails calls into one StringBuilder, and puts the result in
 * the text box. The copy handler reads the box at click time, so it copies whatever the box holds
 * then.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Linq;
using System.Text;
using ValidationClient.UI.ViewModels;
using Rhino.UI;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  public class ErrorView : Panel
  {
    const string SupportUrl = "http://www.cadvendor.example/support";

    /// <summary>
    /// Appends one "name: value;" line ending in CRLF. The entry is skipped when the name is blank,
    /// the value is null or its text is blank; for example, a null DetailMessage leaves no "detail"
    /// line at all.
    /// </summary>
    private void AddDetails(ref StringBuilder sb, string name, object value)
    {
      if (string.IsNullOrWhiteSpace(name)) return;
      if (value == null) return;
      var valueString = value.ToString();
      if (string.IsNullOrWhiteSpace(valueString)) return;
      sb.Append(name).Append(": ").Append(valueString).Append(";\r\n");
    }

    internal ErrorView(ErrorStep step)
    {
      var text_color = Colors.DarkGray;
      var support = Localization.LocalizeString("Please send the following information to support@teltera.com for help.", 423);
      // A non-blank SupportContact on the step replaces the localized instruction entirely.
      if (!string.IsNullOrWhiteSpace(step.SupportContact))
        support = step.SupportContact;
      var label1 = new Label { Text = support };

      var clipboard = new Clipboard();
      var details_text = new TextArea { ReadOnly = true, Size = new Size(200, 150), TextColor = text_color };

      var label2 = new Label
      {
        Text = step.Text,
        TextAlignment = TextAlignment.Center
      };
      var button1 = new Button
      {
        Text = Localization.LocalizeString("Copy to clipboard", 424),
      };

      button1.Click += (sender, e) =>
      {
        // Clearing first removes anything else left on the clipboard before the plain text is set.
        clipboard.Clear();
        clipboard.Text = details_text.Text;
      };

      var details = new StringBuilder();
      var license = step.UiModel.License.Data.ProductLicense;
      var upgradeLicense = step.Registration.UpgradeCDKey;
      // The recipient line follows the instruction text. Only when that text mentions the sales
      // address, compared case-insensitively, is the sales address used; any other text, including
      // the default, gives the support address.
      if (support.ToLowerInvariant().Contains("sales@teltera.com"))
      {
        AddDetails(ref details, "to", "sales@teltera.com");
      }
      else
      {
        AddDetails(ref details, "to", "support@teltera.com");
      }
      AddDetails(ref details, "message", step.Text);
      AddDetails(ref details, "detail", step.DetailMessage);
      AddDetails(ref details, "code", step.ErrorCode);
      AddDetails(ref details, "country", step.UiModel.Registration.CountryId);
      AddDetails(ref details, "email", step.UiModel.Registration.EmailAddress);
      AddDetails(ref details, "phone", step.UiModel.Registration.Phone);
      AddDetails(ref details, "license key", license);
      AddDetails(ref details, "upgrade license key", upgradeLicense);
      AddDetails(ref details, "validation code", step.UiModel.License.Data.ValidationCode);
      // Any non-blank text in this setting adds the line, and the line always reads true, whatever
      // the setting holds.
      if (!string.IsNullOrWhiteSpace(Settings.GetSetting("ManualValidationInProgress")))
      {
        AddDetails(ref details, "manual validation", "true");
      }

      details_text.Text = details.ToString();
      Content = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(10, 10),
        Rows =
        {
          label2,
          label1,
          details_text,
          TableLayout.AutoSized(button1),
          null
        }
      };
    }
  }
}
