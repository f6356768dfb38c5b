/*
 * Shows a topmost expired-license dialog whose content and buttons depend on the Mode passed in.
 * It reports the user's choice through the public Result field. Every click handler sets Result
 * before calling Close, so the caller reads Result after the dialog has closed.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  /// <summary>Displayed to warn the user the license has expired.</summary>
  class RhinoExpiredMessage : CustomMessageBox
  {
    /// <summary>
    /// Stays Ok unless the user clicks Close Rhino in work-in-progress mode, which is the only
    /// handler that sets Cancel.
    /// </summary>
    public DialogResult Result = DialogResult.Ok;

    public RhinoExpiredMessage(Mode mode)
    {
      Topmost = true;

      var buttons = new List<TextControl>();
      switch (mode)
      {
        // Work-in-progress mode offers a Close Rhino link and a Download button, and Download is
        // the default button.
        case Mode.WorkInProgress:
        {
          Title = Localization.LocalizeString("WIP Expired", 451);
          Content = new Label { Text = Localization.LocalizeString("This build of Rhino WIP is expired.\r\n\r\nPlease download and install the latest build.", 452) };

          var quitButton = new WrappingLinkLabel { Text = Localization.LocalizeString("Close Rhino", 453) };
          quitButton.Click += QuitButton_Click;
          buttons.Add(quitButton);

          var download = new Button { Text = Localization.LocalizeString("Download", 454) };
          download.Click += DownloadButton_Click;
          buttons.Add(download);

          SetButtons(buttons, download);
          break;
        }
        // Rhino mode offers a link to change the license key and a Run Without Saving default
        // button. No handler reachable in this mode sets Cancel, so Result ends as Ok.
        case Mode.Rhino:
        {
          Title = Localization.LocalizeString("License Expired", 433);
          Content = new StackLayout()
          {
            Items =
            {
              new Label { Text = Localization.LocalizeString("Your Rhino license has expired.\r\n\r\nRhino will no longer save or load third-party plug-ins.", 434)},
              new WrappingLinkLabel { Text = Localization.LocalizeString("Change your license key", 435), Click = EnterLicenseButton_Click },
            }
          };

          var rhinoLicense = new Button { Text = Localization.LocalizeString("Run Without Saving", 450) };
          rhinoLicense.Click += ContinueButton_Click;
          buttons.Add(rhinoLicense);

          SetButtons(buttons, rhinoLicense);
          break;
        }
        // Any other Mode value throws, so the dialog is never built without buttons.
        default:
          throw new NotImplementedException();
      }
    }

    #region Event Handlers

    // ReSharper disable once InconsistentNaming
    private void EnterLicenseButton_Click(object sender, EventArgs e)
    {
      // Opens the license prompt first. Result is Ok no matter what the user does in that prompt.
      RhinoApp.AskUserForRhinoLicense(true, this);
      Result = DialogResult.Ok;
      Close();
    }

    private void QuitButton_Click(object sender, EventArgs e)
    {
      Result = DialogResult.Cancel;
      Close();
    }

    // ReSharper disable once InconsistentNaming
    private void ContinueButton_Click(object sender, EventArgs e)
    {
      Result = DialogResult.Ok;
      Close();
    }

    // ReSharper disable once InconsistentNaming
    private void DownloadButton_Click(object sender, EventArgs e)
    {
      // Opens a download page chosen by platform, one for Windows and one for everything else,
      // then closes with Ok.
      if (HostUtils.RunningOnWindows)
        System.Diagnostics.Process.Start("https://downloads.example/wip/windows");
      else
        System.Diagnostics.Process.Start("https://downloads.example/wip/mac/latest");
      Result = DialogResult.Ok;
      Close();
    }
    #endregion
  }
}
