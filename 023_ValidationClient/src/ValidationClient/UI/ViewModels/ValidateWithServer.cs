/*
 * Posts the model's registration data to the validation URL and moves the wizard on according to
 * the JSON reply. The reply is read into ValidationResponse, which carries either a success or an
 * error object. Error codes lead to steps for an upgrade key, an email address, or a license held
 * elsewhere, and otherwise to a generic error step. A success reply stores the validation code,
 * checks it locally, and pushes a completion or error step. Exceptions from the request are turned
 * into a server-not-found or error step by HandleWebException, on the UI thread.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Eto.Forms;
using TelteRa.Network;
using Newtonsoft.Json;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
	/// <summary>
	/// Field names match the JSON keys of a successful reply; Json.NET binds them by name.
	/// </summary>
	internal class ValidationSuccessResponse
	{
		public int code;
		public string description;
		public string version;
		public string key;
		public string validation_code;
		public string expiration_date;
		public System.Collections.Generic.List<string> cluster_serial_numbers;
	}

	internal class ValidationErrorResponse
	{
		// ReSharper disable InconsistentNaming
		public int code;
		public string description;
		public string contact;
		public string existing_device_name;
		public bool email_has_license_in_cloud_zoo;
		public string existing_email_hint;
		public string existing_device_hint;
		// ReSharper restore InconsistentNaming
	}

	/// <summary>
	/// OnShown checks error first, then success, and treats a reply with both null as an invalid
	/// response with code 700.
	/// </summary>
	internal class ValidationResponse
	{
		public ValidationSuccessResponse success; // null if there was an error
		public ValidationErrorResponse error; // null if there was no error 
	}

	internal class ValidateWithServer : BaseValidationStep
	{
		public ValidateWithServer(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Retrieving Validation Code", 49);
			Text = Localization.LocalizeString("Retrieving your validation code... Please wait.", 50);
		}

		/// <summary>
		/// Runs when the step is shown; as async void it is not awaited, so every failure from the
		/// request must be caught inside.
		/// </summary>
		public override async void OnShown()
		{
			var url = UiModel.ValidationUrl;
			var postData = Registration.GetPostData(UiModel);
			try
			{
				using (var m_client = Proxy.CreateHttpClient())
				{
					// After 15 seconds the request is cancelled; that exception is not a
					// WebException, so the catch block leads to ServerNotFoundStep.
					m_client.Timeout = new TimeSpan(0, 0, 15);
					Util.Log("Posting to {0}", url);
					var content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
					m_client.DefaultRequestHeaders.Add("x-response-format", "application/json");
					var response = await m_client.PostAsync(url, content);
					var responseContent = await response.Content.ReadAsStringAsync();
					// An empty body pushes no step and leaves this progress page in place.
					if (!string.IsNullOrEmpty(responseContent))
					{
						ValidationResponse achallenge = JsonConvert.DeserializeObject<ValidationResponse>(responseContent);
						if (achallenge.error != null)
						{
							var err = achallenge.error;
							var code = err.code;
							// save the exit code if it's one we know about
							if (Enum.IsDefined(typeof(ValidationStatus), code))
							{
								UiModel.ExitCode = (ValidationStatus)code;
							}
							var message = err.description;
							string contact = null;
							if (err.contact != null)
							{
								contact = err.contact;
							}
							switch (code)
							{
							// These codes go to upgrade key entry only while no upgrade key has
							// been entered; otherwise break leads to the generic ErrorStep.
							case 913: //  MISSING_CD_KEY_FIELD
							case 925: // UPGRADE_KEY_MISSING
								if( string.IsNullOrEmpty(UiModel.Registration.UpgradeCDKey) )
								{
									Controller.Push(new EnterUpgradeKey(UiModel));
									return;
								}
								break;
							case 914: //  MISSING_EMAIL "Email address not specified. Please enter your email address."
							case 917: // NO_SHOWING_EMAIL
							case 922: // PERPETUAL_NEEDS_SHOWING
							case 928: // BAD_EMAIL
								// With no confirmed email yet, the email step opens without an
								// error message; with one, the server's message is shown.
								if (string.IsNullOrWhiteSpace(UiModel.Registration.ConfirmEmailAddress))
								{
									UiModel.InitialErrorMessage = "";
								}
								else
								{
									UiModel.InitialErrorMessage = message;
								}
								Controller.Push(new EnterEmail(UiModel));
								return;
							case 916: //  INVALID_CD_KEY_ERROR
							case 920: // UPGRADE_KEY_ERROR
							case 929: // CD_KEY_REVOKED
								UiModel.InitialErrorMessage = message;
								Controller.Push(new EnterUpgradeKey(UiModel));
								return;
							// Codes 932 to 934 open their own steps only when not called from Zoo;
							// otherwise they end at the generic ErrorStep.
							case 932:
								if (!UiModel.CalledFromZoo)
								{
									var licenseInClassicZoo = new LicenseInClassicZoo(UiModel);
									licenseInClassicZoo.ExistingServerName = err.existing_device_name;
									Controller.Push(licenseInClassicZoo);
									return;
								}
								break;
							case 933:
								if (!UiModel.CalledFromZoo)
								{
									var deviceName = err.existing_device_name;
									// A blank device name, or one containing "Personal: ", goes to
									// the personal cloud step; any other name goes to the team
									// step.
									if (string.IsNullOrWhiteSpace(deviceName) ||
										deviceName.Contains("Personal: "))
									{
										Controller.Push(new LicenseInCloudZoo(UiModel, err));
									}
									else
									{
										Controller.Push(new LicenseInCloudZooTeam(UiModel, err));
									}
									return;
								}
								break;
							case 934:
								if (!UiModel.CalledFromZoo)
								{
									var licenseInOtherStandaloneDevice = new LicenseInOtherStandaloneDevice(UiModel, err);
									licenseInOtherStandaloneDevice.ExistingDeviceName = err.existing_device_name;
									Controller.Push(licenseInOtherStandaloneDevice);
									return;
								}
								break;
							}

							// Reached by unlisted codes and by the cases above that break; code
							// and contact are passed on for display.
							Controller.Push(new ErrorStep(UiModel, message, null, code, contact));
						}
						else if (achallenge.success != null)
						{
							// fill out validation code and date received
							UiModel.License.Data.ValidationCode = achallenge.success.validation_code;
							UiModel.License.Data.ValidationCodeInstallDate = DateTime.UtcNow;
							UiModel.License.Data.ClusterSerialNumbers.AddRange(achallenge.success.cluster_serial_numbers);
							// confirm the validationcode is good
							LicenseData pluginData;
							// A certificate is required while the online-validation deadline is
							// still ahead; with a deadline three days away this is true.
							var requiresCertificate = UiModel.License.Data.OnlineValidationRequiredBefore > Time.NtpDateTimeNow();
							var vr = UiModel.ZooClientParameters.VerifyLicenseKey(UiModel.License.Data.ProductLicense, UiModel.License.Data.ValidationCode, UiModel.License.Data.ValidationCodeInstallDate, requiresCertificate, out pluginData);
							// Both failures report code 700, and a non-blank plug-in error message
							// replaces the default text.
							if (vr == ValidateResult.Invalid || vr == ValidateResult.Certificate)
							{
                                string errorMsg = String.Format(Localization.LocalizeString("The validation code received from the server is not valid: {0}", 432), UiModel.License.Data.ValidationCode);
								if (!string.IsNullOrWhiteSpace(pluginData.ErrorMessage))
								{
								    errorMsg = pluginData.ErrorMessage;
								}

								UiModel.ExitCode = ValidationStatus.InvalidResponse;
								Controller.Push(new ErrorStep(UiModel, errorMsg, null, 700, ErrorStep.DefaultSupportContact));
							}
							else if (vr == ValidateResult.Good)
							{
								UiModel.Result = LicenseUiModelResult.Standalone;
								Controller.Push(new CompleteStep(UiModel));
							}
						}
						else
						{
							UiModel.ExitCode = ValidationStatus.InvalidResponse;
							Controller.Push(new ErrorStep(UiModel, Localization.LocalizeString("An error occurred while retrieving your validation code.", 58), responseContent, 700, ErrorStep.DefaultSupportContact));
						}
					}
					return;
				}
			}
			catch (Exception ex)
			{
				// AsyncInvoke queues the error handling and navigation on the UI thread.
				Application.Instance.AsyncInvoke(() =>
				{
					UiModel.InitialErrorMessage = ex.GetType() + ": " + ex.Message;
					var step = HandleWebException(ex);
					Controller.Push(step);
				});
			}
		}

		/// <summary>
		/// Maps a request exception to the next step. A non-WebException, a proxy-authentication
		/// 407, any other web status, or a protocol error without an HTTP response leads to
		/// ServerNotFoundStep. A 500 leads to an error step with code 500, and any other HTTP
		/// status, such as 404, to an error step carrying that status code.
		/// </summary>
		BaseValidationStep HandleWebException(Exception exception)
		{
			UiModel.InitialErrorMessage = exception.GetType() + ": " + exception.Message;

			var webException = exception as WebException;
			if (webException == null)
			{
				return new ServerNotFoundStep(UiModel);
			}
			switch (webException.Status)
			{
				case WebExceptionStatus.ProtocolError:
					var httpResponse = webException.Response as HttpWebResponse;
					if (httpResponse != null)
					{
						switch (httpResponse.StatusCode)
						{
							case HttpStatusCode.ProxyAuthenticationRequired:
								return new ServerNotFoundStep(UiModel);
							case HttpStatusCode.InternalServerError:
								return new ErrorStep(UiModel, Localization.LocalizeString("We're sorry, our validation server isn't working properly right now.\r\n\r\nPlease try again tomorrow.\r\n\r\nIf you continue to experience errors validating, please contact Rhino Support at http://www.vendor.example/support", 47), UiModel.InitialErrorMessage, 500, ErrorStep.DefaultSupportContact);
						}
						// The URL is appended to the detail text; "WebException: msg" becomes
						// "WebException: msg " followed by the validation URL.
						if (string.IsNullOrWhiteSpace(UiModel.InitialErrorMessage))
						{
							UiModel.InitialErrorMessage = "";
						}
						UiModel.InitialErrorMessage += " " + UiModel.ValidationUrl;
						return new ErrorStep(UiModel, Localization.LocalizeString("The validation server encountered an error while generating your validation code.", 55), UiModel.InitialErrorMessage, (int)httpResponse.StatusCode, ErrorStep.DefaultSupportContact);
					}
					break;
				default:
					return new ServerNotFoundStep(UiModel);
			}
			return new ServerNotFoundStep(UiModel);
		}

		public override Control GetMainContent()
		{
			// An indeterminate progress bar is shown while OnShown waits for the server.
			return new TableLayout(
				new TableRow(new Label {Text = Text, TextAlignment = TextAlignment.Center }),
				null,
				new TableRow(new ProgressBar { Indeterminate = true })
			);
		}
	}
}
