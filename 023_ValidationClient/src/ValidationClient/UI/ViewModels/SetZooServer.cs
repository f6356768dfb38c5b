/*
 * Wizard step where the user picks automatic or manual Zoo server detection. Next runs Validate,
 * which gets a host name either from the default host name or by looking up the typed server name.
 * It then tests that host through the model's CanPingZooServer delegate, and on success stores or
 * clears the server name in the Zoo settings. Only after that does it set the model's result to
 * the matching detect mode and close the controller. The link instead sets SkipRegistration and
 * pushes the license selection step.
 */
using System;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
	internal class SetZooServer : BaseValidationStep
	{
		#region Constructors

		public SetZooServer(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Set Zoo Server", 425);
			NextButtonText = DefaultNextButtonText;
			BackButtonText = DefaultBackButtonText;
			LinkText = Localization.LocalizeString("Change my license...", 15);
		}

		#endregion

		#region override BaseValidationStep

		public override Control GetMainContent()
		{
			return new SetZooServerView(this);
		}

		public override void OnLinkClicked()
		{
			UiModel.SkipRegistration = true;
			Controller.Push(new SelectLicense(UiModel));
		}

		public override bool OnNextButtonClicked()
		{
			if (!Validate())
			{
				// Don't go to the next page if the data isn't valid
				return false;
			}

			// Validation has passed here; a detection method other than these two leaves Result
			// unchanged, but the controller still closes.
			if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
			{
				UiModel.Result = LicenseUiModelResult.ZooAutoDetect;
			}
			else if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Manual)
			{
				UiModel.Result = LicenseUiModelResult.ZooManualDetect;
			}

			Controller.Close();
			return true;
		}

		#endregion

		public bool Validate()
		{
			var hostName = "";

			if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
			{
				hostName = ZooClientSettings.DefaultHostName();
				if (string.IsNullOrEmpty(hostName))
				{
					var msg = Localization.LocalizeString("Unable to detect Zoo server automatically.", 180);
				    Dialogs.MessageBoxWarning(UiModel.Controller, msg);
				    // After the warning the step switches itself to manual mode and stays open, so
				    // the user can type a server name.
				    UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
                    return false;
				}
			}
			else
			{
				// A null, empty or all-whitespace name stops here with a prompt; the trimmed name
				// is used only for the lookup and the not-found message.
				var serverName = UiModel.ZooServerName?.Trim();
				if (string.IsNullOrEmpty(serverName))
				{
					Dialogs.MessageBoxWarning(UiModel.Controller, Localization.LocalizeString("Please enter the host name or IP address of your Zoo server.", 430));
					return false;
				}

				hostName = ZooClientSettings.LookupHostName(serverName);
				if (string.IsNullOrEmpty(hostName))
				{
					var notFoundMessage = string.Format(Localization.LocalizeString("Unable to find the Zoo server \"{0}\".", 181), serverName);
					Dialogs.MessageBoxWarning(UiModel.Controller, notFoundMessage);
					return false;
				}
			}

			const string generalWarningMessage = "CanPingZooServer delegate not implemented.";
		    string warningMessage = Localization.LocalizeString(generalWarningMessage, 150);
			// With no delegate set, the generic warning below is shown and validation fails.
			if (UiModel.CanPingZooServer != null)
			{
				if (UiModel.CanPingZooServer(hostName))
				{
					// Write server name to the Zoo settings
					if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Manual)
					{
						// Stores UiModel.ZooServerName as typed, not the trimmed lookup name.
						ZooClientSettings.SetZooServerName(UiModel.ZooServerName);
						ZooClientSettings.WriteZooServerKey(UiModel.ZooServerName);
					}
					else
					{
						// Automatic mode clears any stored server name and key.
						ZooClientSettings.SetZooServerName("");
						ZooClientSettings.RemoveZooServerKey();
					}
					return true;
				}
				 
				if (UiModel.ZooDetectionMethod == ZooDetectionMethod.Automatic)
				{
				    warningMessage = Localization.LocalizeString("Connectivity test with Zoo server failed.", 184);
				    
				}
				else
				{
				    warningMessage = String.Format(Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" failed.", 185), UiModel.ZooServerName);
				}
			}

		    Dialogs.MessageBoxWarning(UiModel.Controller, warningMessage);
		    return false;
		}
	}
}
