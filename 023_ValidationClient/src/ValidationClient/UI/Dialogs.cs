using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ValidationClient.ClientProxy;
using ValidationClient.Text;
using ValidationClient.UI.Models;
using ZooCommon;
using ValidationClient.UI.ViewModels;
using ValidationClient.UI.Views;

namespace ValidationClient.UI
{
  /// <summary>
  /// Static class that handles various dialog boxes and prompts for the License Manager UI.
  /// </summary>
  public static class Dialogs
  {
    /// <summary>
    /// Shows the login dialog box when a network license is required but the user is not logged
    /// into their Rhino Account.
    /// </summary>
    public static bool ShowLoginDialogBox()
    {
      // Runs on the UI thread through Invoke so the message box can be shown from a background
      // task, and the Yes/No answer is passed back to the caller.
      return Application.Instance.Invoke(() =>
      {
        // Kill the splash screen
        Rhino.UI.Dialogs.KillSplash();

        // The splash screen is closed first so that it cannot sit over this prompt.
        DialogResult result = MessageBox.Show(Localization.LocalizeString("You are not currently logged in to your Rhino Account. Would you like to log in now?", 455),
                                                 Localization.LocalizeString("Login Required", 106),
                                                 MessageBoxButtons.YesNo,
                                                 MessageBoxType.Question,
                                                 MessageBoxDefaultButton.OK);
        return result == DialogResult.Yes ? true : false;

      }
      );
    }

    /// <summary>
    /// Wraps the prompt in a Task. The token only stops the task before it starts; once the prompt
    /// is open, cancelling does not close it.
    /// </summary>
    public static Task<bool> ShowLoginDialogBoxTask(CancellationToken cancelToken)
    {
      return System.Threading.Tasks.Task.Run(() => { return ShowLoginDialogBox(); }, cancelToken);
    }

    private static void ShowDialog(Dialog dialog, Control parentControl)
    {
      // Kill the splash screen
      Rhino.UI.Dialogs.KillSplash();      
      dialog.ShowModal(parentControl);
    }

    /// <summary>
    /// Centres the dialog on the primary screen, not on the screen the dialog is on. For example, a
    /// 1920x1080 screen and a 400x200 dialog give a location of (760, 440).
    /// </summary>
    private static void CenterDialogOnScreen(object sender, EventArgs e)
    {
    
      Dialog form = sender as Dialog;
      if (form == null) return;
    
      RectangleF screenRect = Eto.Forms.Screen.PrimaryScreen.Bounds;
      var x = (screenRect.Width / 2d) - (form.Width / 2d);
      var y = (screenRect.Height / 2d) - (form.Height / 2d);
      form.Location = new Eto.Drawing.Point((int)x, (int)y);
    }

    // Used when life goes well and we are not evaluated or expired.
    public static bool ShowClientLicenseForm(LicenseUiModel uiModel)
    {
      BaseValidationStep initialStep;
      // Server start and verify results open the wizard at the server step. Every other result
      // starts with license selection.
      switch (uiModel.Result)
      {
        case LicenseUiModelResult.StartZooServer:
        case LicenseUiModelResult.VerifyZooServer:
          initialStep = new SetZooServer(uiModel);
          break;

        default:
          initialStep = new SelectLicense(uiModel);
          break;
      }

      return ShowValidationWizard(initialStep, uiModel.ParentWindow);
    }

    public static bool ShowValidationFormConfirmEmail(LicenseUiModel uiModel)
    {
      var step = new EnterEmail(uiModel)
      {
        NextStep = new ConnectToServer(uiModel)
      };
     return ShowValidationWizard(step, uiModel.ParentWindow);
    }

    public static bool ShowLicenseValidationForm(LicenseUiModel uiModel)
    {
      // A saved manual validation still in progress opens the wizard straight at code entry, with
      // no email or server steps.
      if (!string.IsNullOrWhiteSpace(Settings.GetSetting("ManualValidationInProgress")))
      {
        return ShowValidationWizard(new EnterValidationCode(uiModel), uiModel.ParentWindow);
      }

      BaseValidationStep initialStep;
      // The email step is only inserted when no registered email is on file. Either way the wizard
      // goes on to connect to the server.
      if (String.IsNullOrEmpty(uiModel.License.Data.RegisteredEmail))
      {
        initialStep = new EnterEmail(uiModel, new ConnectToServer(uiModel));

      }
      else
      {
        initialStep = new ConnectToServer(uiModel);
      }

      return ShowValidationWizard(initialStep, uiModel.ParentWindow);
    }
  
    public static bool ShowExpiringLicenseForm(LicenseUiModel uiModel, Control parentControl)
    {
      return ShowValidationWizard(new LicenseExpiring(uiModel), parentControl);
    }

    /// <summary>
    /// Result is reset to Undefined just before the dialog is shown. The wizard counts as completed
    /// only if a step sets Result to something else before it closes, so a cancelled dialog returns
    /// false.
    /// </summary>
    private static bool ShowValidationWizard(BaseValidationStep firstStep, Control parentControl)
    {
      var uiModel = firstStep.UiModel;
      uiModel.InitialStep = firstStep;
      var form = new ValidationWizardForm(uiModel);
      uiModel.Result = LicenseUiModelResult.Undefined;
      ShowDialog(form, parentControl);
      return (uiModel.Result != LicenseUiModelResult.Undefined);
    }

    public static void ShowBuyLicenseUi(Guid productId)
    {
      // The product GUID is appended straight onto the license URL, with no separator added.
      TelteRa.Utilities.OpenResourceWithSystem(String.Format("{0}{1}",ZooClientSettings.LicenseUrl(), productId));
    }
    public static bool ShowRhinoExpiredMessage(Rhino.Runtime.Mode mode, Control parentWindow, ref int result)
    {
      var form = new RhinoExpiredMessage(mode);
      ShowDialog(form, parentWindow);
      return form.Result == DialogResult.Ok;
    }

    public static void MessageBoxInformation(object owner, string message)
    {
      // We need to kill splash screen on Windows to show our Eto Message box.
      Rhino.UI.Dialogs.KillSplash();

      MessageBox.Show(owner as Dialog, message, Dialogs.AppTitle(), 
        MessageBoxButtons.OK,
        MessageBoxType.Information,
        MessageBoxDefaultButton.Default);
    }

    public static void MessageBoxWarning(string message)
    {
      MessageBoxWarning(null, message);
    }

    public static void MessageBoxWarning(object owner, string message)
    {
      // We need to kill splash screen on Windows to show our Eto Message box.
      Rhino.UI.Dialogs.KillSplash();

      MessageBox.Show(owner as Dialog, message, Dialogs.AppTitle(),
        MessageBoxButtons.OK,
        MessageBoxType.Warning,
        MessageBoxDefaultButton.Default);
    }
    
    public static void MessageBoxError(object owner, string message)
    {
      // We need to kill splash screen on Windows to show our Eto Message box.
      Rhino.UI.Dialogs.KillSplash();

      MessageBox.Show(owner as Dialog, message, Dialogs.AppTitle(),
        MessageBoxButtons.OK,
        MessageBoxType.Error,
        MessageBoxDefaultButton.Default);
    }

    /// <summary>
    /// Localized title for License Manager dialogs.
    /// </summary>
    /// <returns>"License Manager" in other Languages</returns>
    public static string AppTitle()
    {
      return Localization.LocalizeString("License Manager", 492);
    }
  }
}
