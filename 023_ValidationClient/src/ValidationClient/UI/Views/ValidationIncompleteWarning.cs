/*
 * Modal reminder that the license must be validated online, offering "Ask me later" and "Validate
 * Now". Each button sets Result and closes the dialog. Result starts as Ok, so closing the dialog
 * any other way reads the same as "Validate Now". The message names the product and, while time
 * remains, the number of days left.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.Views;
using ZooCommon;

namespace ValidationClient.UI.Views
{
  class ValidationIncompleteWarning : CustomMessageBox
  {

    public DialogResult Result = DialogResult.Ok;

    public ValidationIncompleteWarning(LicenseUiModel uiModel)
    {
      Topmost = true;

      Title = Localization.LocalizeString("Validation Required", 473);
      
      var buttons = new List<TextControl>();

      var quitButton = new WrappingLinkLabel
      {
        Text = Localization.LocalizeString("Ask me later", 474)
      };
      // this cannot be an action, ValidationControllerTests breaks
      quitButton.Click += QuitButton_Click;
      buttons.Add(quitButton);
      var continueButton = new Button
      {
        Text = Localization.LocalizeString("Validate Now", 475)
      };

      continueButton.Click += ContinueButton_Click;
      buttons.Add(continueButton);
      // The continue button becomes the default and focused button, so pressing Enter chooses to
      // validate.
      SetButtons(buttons, continueButton);

      // Whole days until the deadline, measured against NTP time. The int cast truncates and
      // negative values clamp to zero. For example, 2.7 days shows "in the next 2 days", while 0.6
      // days or a passed deadline gives the "now" message.
      var daysLeft = (uiModel.License.Data.OnlineValidationRequiredBefore - Time.NtpDateTimeNow()).TotalDays;

      // should never happen, a dialog wouldn't get registered
      daysLeft = Math.Max(0, (int) daysLeft);

      var text = string.Format(Localization.LocalizeString("You must validate your {0} license now.", 476), uiModel.License.Header.ProductTitle);

      if (daysLeft > 0)
      {
        text = string.Format(Localization.LocalizeString("You must validate your {0} license in the next {1} days.", 477), uiModel.License.Header.ProductTitle, daysLeft);
      }

      Content = new Label
      {
        Text = text
      };
    }

    private void QuitButton_Click(object sender, EventArgs e)
    {
      Result = DialogResult.Cancel;
      Close();
    }

    private void ContinueButton_Click(object sender, EventArgs e)
    {
      Result = DialogResult.Ok;
      Close();
    }
  }
}
