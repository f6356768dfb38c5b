using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Eto.Drawing;
using Eto.Forms;
using EtoUI.Model;
using Newtonsoft.Json;
using Rhino;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.Properties;
using ValidationClient.UI.ViewModels;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.Models
{
	/// <summary>
	/// Shared state for one run of the validation wizard; every step reads and writes this one
	/// instance, so changes made by one step are seen by the steps pushed after it.
	/// </summary>
	public class LicenseUiModel : INotifyPropertyChanged
	{
		public CanPingZooServerDelegate CanPingZooServer;

		public LicenseUiModel(ZooClientParameters parameters) : this(parameters, null)
		{
		}

		/// <summary>
		/// A null license is replaced by an empty one, so License is never null after construction.
		/// </summary>
		public LicenseUiModel(ZooClientParameters parameters, ZooCommon.ZooLicense license)
		{
			ZooClientParameters = parameters;
			if (license == null)
				License = new ZooCommon.ZooLicense();
			else
				License = license;
		}

		/// <summary>
		/// Parameters passed in from Rhino that contain information about the license we are trying to validate
		/// </summary>		
		public ZooClientParameters ZooClientParameters { get; private set; }

		/// <summary>
		/// Parent window that the validation window should be modal to. 
		/// </summary>
		public Control ParentWindow { get; set; }

		/// <summary>
		/// If displaying a license in Zoo's self-service portal, what is the name of the zoo that the license lives in?
		/// </summary>
		public string ZooServerName { get; set; }

		/// <summary>
		/// Event that fires when a property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		ZooDetectionMethod m_ZooDetectionMethod;

		/// <summary>
		/// Setting how the license was detected (Cloud Zoo or network zoo)
		/// </summary>
		public ZooDetectionMethod ZooDetectionMethod
		{
			get { return m_ZooDetectionMethod; }
			// Only this property raises PropertyChanged; setting any other property notifies no
			// one.
			set
			{
				m_ZooDetectionMethod = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(nameof(ZooDetectionMethod)));
			}
		}

		/// <summary>
		/// [Optional] Model that we want to use as the first step
		/// </summary>
		public object InitialStep { get; set; }

		/// <summary>
		/// [Optional] Error message that we want to display on the initial step
		/// </summary>
		public string InitialErrorMessage { get; set; }

		/// <summary>
		/// [Optional] When set to true, the license string will be saved to a load.lic file in the Rhino.exe directory
		/// </summary>
		public bool SaveLicenseToFile { get; set; }

		/// <summary>
		/// If starting the validation wizard, skip the first step (registration) if possible
		/// </summary>
		public bool SkipRegistration { get; set; }

		/// <summary>
		/// Let the wizard logic know that it was called from Zoo so that we don't clear email, etc for setup under Zoo management
		/// </summary>
		public bool CalledFromZoo { get; set; }
		/// <summary>
		/// Null until the wizard sets an outcome, so callers must treat null as "no status
		/// reported".
		/// </summary>
		public ValidationStatus? ExitCode { get; set; }

		/// <summary>
		/// Uint locale id of the OS we are running under
		/// </summary>
		public uint Locale { get; set; }

		/// <summary>
		/// Proxy information
		/// </summary>
		public IWebProxy Proxy { get; set; }

		DbContext context;
		/// <summary>
		/// Created on first read and reused afterwards, so all steps share a single context.
		/// </summary>
		public DbContext DbContext
		{
			get
			{
				if (context == null)
					context = new DbContext();
				return context;
			}
		}

		public string ValidationServer { get; set; }

		public string PingUrl
		{
			get { return $"{ValidationServer}/ping"; }
		}

		public string ValidationUrl
		{
			get { return $"{ValidationServer}/license/validate"; }
		}

		/// <summary>
		/// If user is already logged in, don't prompt if they would like to use the logged in zoo account when
		/// trying to validate the license
		/// </summary>
		public bool SkipLoginPrompt { get; set; }

		/// <summary>
		/// Getter into rhino.exe c++ code to query the current username the user is logged in as
		/// </summary>
		public Func<string> GetCloudZooLoggedInUserName { get; set; }

		/// <summary>
		/// Logout the current user
		/// </summary>
		public Func<bool> CloudZooLogoutAction { get; set; }

		/// <summary>
		/// Call into c++ rhino.exe code to login the user
		/// </summary>
		public Func<System.Threading.CancellationToken, IProgress<Tuple<string, string>>, System.Threading.Tasks.Task> CloudZooLoginAsync { get; set; }

		public bool ShowRemoveLicenseButton { get; set; }

		internal string ErrorMessage { get; set; }
		/// <summary>
		/// Created on first read, so every step sees the same Registration and the email entered on
		/// one page carries over to the next.
		/// </summary>
		public Registration Registration
		{
			get
			{
				if (registration == null)
					registration = new Registration();
				return registration;
			}
		}

		public ZooCommon.ZooLicense License { get; set; } = new ZooCommon.ZooLicense();

		internal IValidationWizardController Controller { get; set; }
		/// <summary>
		/// The data required to launch Rhino after a successful validation
		/// </summary>
		public LicenseUiModelResult Result { get; set; }

		Registration registration;

		/// <summary>
		/// DateToExpire is copied only when the license expires, so an earlier value stays in place
		/// for licenses that do not expire.
		/// </summary>
		public void SetLicenseData(LicenseData licenseData)
		{
			License.Header.BuildType = licenseData.BuildType;

			if (licenseData.LicenseExpires)
				License.Data.DateToExpire = licenseData.DateToExpire;

			ErrorMessage = licenseData.ErrorMessage;

			License.Data.IsUpgradeFromPreviousVersion = licenseData.IsUpgradeFromPreviousVersion;
			License.Data.LicenseCount = licenseData.LicenseCount;
			License.Data.LicenseTitle = licenseData.LicenseTitle;
			License.Data.ProductIcon = licenseData.ProductIcon;
			License.Data.ProductLicense = licenseData.ProductLicense;
			License.Data.RequiresOnlineValidation = licenseData.RequiresOnlineValidation;
			License.Data.SerialNumber = licenseData.SerialNumber;
		}
		/// <summary>
		/// Order of precedence: an explicit step, then an error page, then resuming manual
		/// validation, then the welcome page.
		/// </summary>
		internal BaseValidationStep GetInitialStep()
		{
			var step = InitialStep as BaseValidationStep;
			if (step != null)
				return step;
			if (!string.IsNullOrWhiteSpace(InitialErrorMessage))
				return new ErrorStep(this, InitialErrorMessage, ErrorStep.DefaultSupportContact);
			// If manual validation is currently in progress when this wizard is started, jump right to entering validate code
			if (!string.IsNullOrWhiteSpace(Settings.GetSetting("ManualValidationInProgress")))
			{
				// ValidateManually is pushed before the code entry step is returned, so going back
				// from code entry leads to it; Controller must already be set here.
				Controller.Push(new ValidateManually(this));
				return new EnterValidationCode(this);
			}
			return new Welcome(this);
		}

	}
}
