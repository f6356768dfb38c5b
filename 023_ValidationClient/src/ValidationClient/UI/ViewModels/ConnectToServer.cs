/*
 * Probes the network while showing an indeterminate progress bar, then routes the wizard by the
 * outcome. It goes on to registration against the validation server that answered, to a
 * server-down page when only general sites answer, or to a not-found page when nothing answers.
 */
using System.Threading.Tasks;
using TelteRa.Network;
using Rhino.UI;
using ValidationClient.UI.Models;
using System.Net.Http;
using System.Net;
using Eto.Forms;

namespace ValidationClient.UI.ViewModels
{
	internal class ConnectToServer : BaseValidationStep
	{
		public ConnectToServer(LicenseUiModel uiModel) : base(uiModel)
		{
			Title = Localization.LocalizeString("Connecting to Validation Server", 27);
			Text = Localization.LocalizeString("Please wait...", 28);
			// Clearing this setting means a later wizard start no longer jumps straight to manual
			// code entry, since the license model's choice of initial step checks it.
			Settings.DeleteSetting("ManualValidationInProgress");
		}

		async Task<bool> IsServerReachable(string url, HttpClient client)
		{
			try
			{
				var request = new HttpRequestMessage(HttpMethod.Head, url);
				var response = await client.SendAsync(request);
				// Only a 200 answer counts; any other status, a timeout or a network exception
				// yields false.
				if (response.StatusCode == HttpStatusCode.OK)
					return true;
				return false;
			}
			catch { }
			return false;
		}

		async Task<string> HitServers()
		{
			using (var httpclient = Proxy.CreateHttpClient())
			{
				int timeout = 10;
				// Proxied requests get 45 seconds instead of 10, set once on the shared client for
				// all four probes.
				if (Proxy.RequestIsProxied(ServerSettings.Address("https://api.teltera.com")))
					timeout = 45;

				httpclient.Timeout = new System.TimeSpan(0, 0, timeout);
				// All four HEAD requests start before any is awaited, so they run concurrently and
				// the total wait is about the slowest probe, not the sum.
				var google_ping = IsServerReachable(ServerSettings.Address("http://www.google.com"), httpclient);
				var baidu_ping = IsServerReachable(ServerSettings.Address("http://www.baidu.com"), httpclient);
				var api_https_ping = IsServerReachable(ServerSettings.Address("https://api.teltera.com") + "/ping", httpclient);
				var api_http_ping = IsServerReachable(ServerSettings.Address("http://api.teltera.com") + "/ping", httpclient);

				bool google_available = await google_ping;
				bool baidu_available = await baidu_ping;
				bool api_https_available = await api_https_ping;
				bool api_http_available = await api_http_ping;

				// HTTPS is preferred over HTTP; the "online" marker tells OnShown that the
				// internet works but neither validation address answered.
				if (api_https_available)
				{
					return ServerSettings.Address("https://api.teltera.com");
				}
				else if (api_http_available)
				{
					return ServerSettings.Address("http://api.teltera.com");
				}

				if (google_available)
				{
					return "online";
				}

				if (baidu_available)
				{
					return "online";
				}
			}
			return null;
		}

		public async override void OnShown()
		{
			string host = await HitServers();

			if (string.IsNullOrEmpty(host))
			{
				Controller.Push(new ServerNotFoundStep(UiModel));
				return;
			}

			// you are online, but the validation server ping failed
			if (host == "online")
			{
				Controller.Push(new ValidationServerDown(UiModel));
				return;
			}

			UiModel.ValidationServer = host;
			Controller.Push(new Registration1(UiModel));
		}

		public override Control GetMainContent()
		{
			return new TableLayout
			{
				Rows =
				{
					new Label { Text = Text, TextAlignment = Eto.Forms.TextAlignment.Center},
					null,
					new ProgressBar { Indeterminate = true },
				}
			};
		}

		public override BaseValidationStep GetNextStep()
		{
			return new Registration1(UiModel);
		}
	}
}
