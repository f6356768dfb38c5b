/*
 * Finds, validates, obtains and gives back product licenses for this computer, and keeps them in
 * one shared license table that is loaded from disk when the singleton is built. A product enters
 * through GetLicense, which calls RetrieveLicense to dispatch on the stored license's node type:
 * standalone keys are verified locally, network seats are loaned from a Zoo server over a
 * ClientChannel, and account leases come from the cloud lease manager through
 * _PerformCloudZooTask. When retrieval fails, the entry is dropped and AskUserForLicense runs
 * ChangeAndSaveLicense, which shows the license dialog, writes the chosen license and calls
 * RetrieveLicense again. Lease events from the manager rewrite table entries and post
 * notifications on the Eto UI thread, and a timer refreshes loaned and checked-out seats under
 * m_lock. When Rhino closes, the timer stops and loaned seats are returned to the server.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Timers;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Net.Http;

using Rhino;
using Rhino.Runtime;
using Rhino.Runtime.Notifications;
using Rhino.Runtime.RhinoAccounts;
using Rhino.UI;
using Rhino.PlugIns;

using TelteRa.CloudZoo;
using TelteRa.RhinoAccounts;
using TelteRa.Network;

using ZooClient.EtoUI;
using ValidationClient.UI;
using ValidationClient.UI.Models;
using ZooCommon;


namespace ZooClient
{

  /// <summary>
  /// This class is used by Zoo Client. Used to obtain licenses for "this computer".
  /// </summary>
  internal class ClientManager
  {
    /// <summary>
    /// Culture used to format the checked-out expiry date shown to the user and reported by
    /// Language(); SetLanguage changes it at run time.
    /// </summary>
    private ZooCultureInfo m_culture_info;
    /// <summary>
    /// Makes CleanUp do its work once, because both the Rhino Closing handler and the finalizer
    /// call it; it is cleared after the first run.
    /// </summary>
    bool cleanUp = true; // remove any check-outs, network licenses, loanedout


    /// <summary>
    /// The only instance, since the constructor is private; building it reads Rhino's plugin
    /// settings, loads every license file and subscribes to the lease events, so first use of the
    /// type does all of that work.
    /// </summary>
    static public readonly ClientManager TheManager = new ClientManager();

    /// <summary>
    /// Serializes license-table work in RetrieveLicense, ReturnLicense, CheckOutLicense,
    /// CheckInLicense, OnTimerElapsed and ReturnAllLicense; the timer callback runs on a pool
    /// thread and waits here while a retrieval, including its dialogs, holds the lock.
    /// </summary>
    private object m_lock;
    /// <summary>
    /// In-memory set of every known license; searched by license id and build type, by product id,
    /// or by state, and updated with ReplaceLicense and RemoveLicense as licenses change.
    /// </summary>
    ClientLicenseTable m_license_table;
    /// <summary>
    /// Capabilities per license guid, filled by GetLicense and read back by AskUserForLicense;
    /// ReturnLicense, CheckOutLicense, CheckInLicense, the timer and ReturnAllLicense use the
    /// indexer, which throws KeyNotFoundException for a product that never passed through
    /// GetLicense.
    /// </summary>
    ConcurrentDictionary<Guid, LicenseCapabilities> m_capabilities_cache = new ConcurrentDictionary<Guid, LicenseCapabilities>();
    /// <summary>
    /// Maps a license guid to the plugin's own guid so the lease-changed handler can put the plugin
    /// id back into a license record that ZooLicenseFromLeaseToken builds with the product id.
    /// </summary>
    ConcurrentDictionary<Guid, Guid> m_license_to_plugin_id_cache = new ConcurrentDictionary<Guid, Guid>();

    /// <summary>
    /// Holds the lease tokens, persisted in cloudzoo.json in the license folder, and the OpenID
    /// Connect login token; it raises the lease events handled in the constructor.
    /// </summary>
    CloudZooManager m_cloud_zoo_manager;
    /// <summary>
    /// Product id to the plugin's OnLeaseChanged delegate; set when GetCloudZooLease obtains a
    /// lease and removed by ChangeAndSaveLicense after a lease is voided for a non-lease license.
    /// </summary>
    ConcurrentDictionary<Guid, OnLeaseChangedDelegate> m_cloud_zoo_callbacks;


    /// <summary>
    /// Order matters: settings and the license table must exist before the lease manager is created
    /// and its events are wired, because the handlers read both.
    /// </summary>
    private ClientManager()
    {
      m_timer = null;
      m_culture_info = new ZooCultureInfo();

      // A failure to apply Rhino's language leaves the culture object at its default rather than
      // stopping construction.
      try
      {
        m_culture_info.SetCulture(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
      }
      catch { }

      m_lock = new object();
      // LicensingSettings is a child of Rhino's own plugin settings; this file reads
      // CloudZooVersion, CloudZooUseLocalHost, CloudZooPlainText and ManualEntitySelection from
      // it.
      PersistentSettings rc = PlugIn.GetPluginSettings(RhinoApp.CurrentRhinoId, false);
      m_settings = rc.AddChild("LicensingSettings");
      m_getlicense_args = new Dictionary<Guid, ZooClientParameters>();
      m_license_table = new ClientLicenseTable();
      // Loading from disk here means every later lookup, including those from the event handlers,
      // sees licenses saved in earlier sessions.
      m_license_table.LoadAllLicenses();

      string cloudZooSetting = m_settings.GetString("CloudZooVersion", CloudZooVersion.V1.ToString());
      CloudZooVersion cloudZooVersion;
      // A stored value that does not parse as the enum, such as an empty string, falls back to V1;
      // Enum.TryParse also accepts a numeric string, which yields that numeric value.
      if (!Enum.TryParse(cloudZooSetting, out cloudZooVersion))
        cloudZooVersion = CloudZooVersion.V1;

      bool localHost = m_settings.GetBool("CloudZooUseLocalHost", false);
      localHost = false; // hardcoded until we go live

      // The lease tokens are stored locally
      var folder = ZooClientSettings.LicenseFolder();
      // The last argument is the negation of CloudZooPlainText, so with the default false the
      // manager receives true.
      m_cloud_zoo_manager = new CloudZooManager(Path.Combine(folder, "cloudzoo.json"), cloudZooVersion, localHost, !m_settings.GetBool("CloudZooPlainText", false));
      m_cloud_zoo_callbacks = new ConcurrentDictionary<Guid, OnLeaseChangedDelegate>();

      // Runs whenever a lease token changes: the plugin's delegate, if registered, is queued on
      // the UI thread with the new lease, then the table entry for that product is replaced and a
      // notification is queued.
      m_cloud_zoo_manager.OnLeaseChanged += (object sender, OnLeaseChangedArgs e) =>
      {
        // Update in the license table
        m_cloud_zoo_callbacks.TryGetValue(e.LeaseToken.ProductId, out OnLeaseChangedDelegate pluginDelegate);
        Icon icon = null;
        if (pluginDelegate != null)
        {
          // The lease is built with the OpenID token carried in the event arguments, while the
          // license record below uses the manager's current token.
          var licenseLease = LicenseLeaseFromLeaseToken(e.LeaseToken, e.OpenIDToken);
          var eventArgs = new LicenseLeaseChangedEventArgs(licenseLease);

          Eto.Forms.Application.Instance.AsyncInvoke(() =>
            {
              pluginDelegate(eventArgs, out icon);
            });
        }
        // ZooLicenseFromLeaseToken reads the token's Name and first email, so this path expects a
        // logged-in token to be present.
        var license = this.ZooLicenseFromLeaseToken(e.LeaseToken, m_cloud_zoo_manager.OpenIDConnectToken, icon);

        // ZooLicenseFromLeaseToken sets PluginId to the product id; when GetLicense has recorded
        // the plugin's guid for this product, that guid replaces it.
        if (m_license_to_plugin_id_cache.ContainsKey(e.LeaseToken.ProductId))
        {
          var pluginId = m_license_to_plugin_id_cache[e.LeaseToken.ProductId];
          license.Header.PluginId = pluginId;
        }

        // Replacing the entry makes GetLicenseStatus and related queries report the refreshed
        // lease.
        m_license_table.ReplaceLicense(license);

        // Show notification. We need to call it in an Eto thread
        Eto.Forms.Application.Instance.AsyncInvoke(() => { ProcessLeaseChangedNotification(e.LeaseToken); });
      };

      // A failed refresh leaves exception details on the token, and
      // ProcessLeaseChangedNotification turns them into an error notification with a countdown.
      m_cloud_zoo_manager.OnLeaseUpdateFailed += (object sender, OnLeaseUpdateFailedArgs e) =>
      {
        Eto.Forms.Application.Instance.AsyncInvoke(() => { ProcessLeaseChangedNotification(e.LeaseToken); }); // Show notification.
      };

      // Passing the exception info selects the branch of ProcessLeaseChangedNotification that asks
      // whether to keep using the product.
      m_cloud_zoo_manager.OnLeaseRemotelyVoided += (object sender, OnLeaseRemotelyVoidedArgs e) =>
      {
        Eto.Forms.Application.Instance.AsyncInvoke(() => { ProcessLeaseChangedNotification(e.LeaseToken, e.ExceptionInfo); }); // Show notification.
      };

      // Raised when a lease is gone: the plugin's delegate receives arguments with a null lease
      // and a critical notification is shown, both on the UI thread.
      m_cloud_zoo_manager.OnLeaseVoided += (object sender, OnLeaseVoidedArgs e) =>
      {
        // The event fields are copied into locals before the queued closure runs, so the closure
        // does not read the event arguments later.
        Guid productId = e.ProductId;
        string productTitle = e.ProductTitle;
        string productVersion = e.ProductVersion;

        // Call the callback, we assume productId is in the m_cloud_zoo_callbacks dictionary
        m_cloud_zoo_callbacks.TryGetValue(productId, out OnLeaseChangedDelegate pluginDelegate);

        Eto.Forms.Application.Instance.AsyncInvoke(() =>
          {
            if (pluginDelegate != null)
            {
              Icon icon = null;
              // A null lease in the arguments tells the plugin that it no longer holds a lease.
              var licenseLease = new LicenseLeaseChangedEventArgs(null);
              pluginDelegate(licenseLease, out icon);
            }
            // Show notification.

            // We need to call it in an Eto thread
            ProcessLeaseVoidedNotification(productId, productTitle, productVersion);
          });
      };


      // Returns loaned seats and stops the timer when Rhino closes.
      RhinoApp.Closing += (a, b) => CleanUp();
    }

    /// <summary>
    /// Stops the timer before returning seats so OnTimerElapsed does not try to update licenses
    /// that ReturnAllLicense is loaning back in and clearing.
    /// </summary>
    private void CleanUp()
    {
      // Return any (networked or loantoyou) licenses when ZooClient.rhp shuts down
      if (cleanUp)
      {
        StopLicenseUpdateTimer();
        ReturnAllLicense();
        cleanUp = false;
      }
    }

    // Finalizer
    ~ClientManager()
    {
      // Safe to call again after the Closing handler because cleanUp is already false then.
      CleanUp();
    }

    private PersistentSettings m_settings;

    /// <summary>
    /// Returns the GuidAttribute value of the executing assembly when one exists, otherwise the
    /// literal fallback string parsed as a Guid.
    /// </summary>
    public static Guid AssemblyGuid()
    {
      string assemblyId = "51e3409b-68e9-4535-bd6e-a8e85509f07f";
      var assemblyIDs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false);
      if (assemblyIDs.Any())
        assemblyId = ((GuidAttribute)assemblyIDs.First()).Value;
      return new Guid(assemblyId);
    }


    /// <summary>
    /// Created lazily by StartLicenseUpdateTimer; null until the first successful network
    /// retrieval.
    /// </summary>
    System.Timers.Timer m_timer;
    Dictionary<Guid, ZooClientParameters> m_getlicense_args;

    /// <summary>
    /// Each read loads the image afresh from the avatar file in the license folder; a missing or
    /// unreadable file raises an IOException subtype and yields null.
    /// </summary>
    public Image LoggedInUserAvatar
    {
      get
      {
        string avatar_filename = Path.Combine(ZooCommon.ZooClientSettings.LicenseFolder(), "cloudzoo_avatar.img");
        try
        {
          return Image.FromFile(avatar_filename);
        }
        catch (IOException)
        {
          return null;
        }
      }

      // The private setter writes the image to the same file; a null value leaves the file
      // untouched and save errors are ignored.
      private set
      {
        string avatar_filename = Path.Combine(ZooCommon.ZooClientSettings.LicenseFolder(), "cloudzoo_avatar.img");
        if (value != null)
        {
          try
          {
            value.Save(avatar_filename);
          }
          catch (ExternalException)
          {
            // this is thrown if the file constructor, stream, or file is invalid
          }
          catch (IOException)
          {
            // this is thrown if an I/O error occurs/
          }
        }
      }
    }

    /// <summary>
    /// Stores the picture URL last downloaded, which _UpdateLoggedInUserAvatarAsync compares with
    /// the current URL to decide whether a blocking download is needed.
    /// </summary>
    public string LoggedInUserAvatarVersion
    {
      get
      {
        string avatar_version_filename = Path.Combine(ZooCommon.ZooClientSettings.LicenseFolder(), "cloudzoo_avatar_version.txt");
        try
        {
          return File.ReadAllText(avatar_version_filename);
        }
        catch (IOException)
        {
          // Assume the file simply doesn't exist yet
          return null;
        }
      }
      set
      {
        string avatar_version_filename = Path.Combine(ZooCommon.ZooClientSettings.LicenseFolder(), "cloudzoo_avatar_version.txt");
        try
        {
          // Null leaves any existing version file in place.
          if (value != null)
          {
            File.WriteAllText(avatar_version_filename, value);
          }
        }
        catch (IOException)
        {
          // Assume the failure is not important.
        }
      }
    }

    /// <summary>
    /// Formats the signed-in user as "Name - first email"; null when no one is logged in, and
    /// First() needs the token to have at least one email.
    /// </summary>
    public string LoggedInUserName
    {
      get
      {
        var openIdToken = m_cloud_zoo_manager.OpenIDConnectToken;
        return openIdToken == null ? null : openIdToken.Name + " - " + openIdToken.Emails.First();
      }
    }

    /// <summary>
    /// True whenever the lease manager holds an OpenID Connect token.
    /// </summary>
    public bool UserIsLoggedIn
    {
      get { return m_cloud_zoo_manager.OpenIDConnectToken != null; }
    }

    public int Language()
    {
      // 0 =English, 1=Japanese
      return m_culture_info.LCID;
    }

    public void SetLanguage(int languageId)
    {
      // 0 =English, 1=Japanese etc.
      m_culture_info.SetCulture(languageId);
    }

    
    /// <summary>
    /// Starts the update timer.
    /// The timer is used to periodically send notifications to the license server.
    /// </summary>
    public void StartLicenseUpdateTimer()
    {
      if (m_timer == null)
      {
        m_timer = new System.Timers.Timer();
        m_timer.Interval = ZooClientSettings.UpdateInterval();
        m_timer.Elapsed += OnTimerElapsed;
      }

      if (m_timer != null)
      {
        if (!m_timer.Enabled)
          m_timer.Enabled = true;
      }
    }

    /// <summary>
    /// Stops the update timer.
    /// </summary>
    public void StopLicenseUpdateTimer()
    {
      if (m_timer != null)
        m_timer.Enabled = false;
    }


    /// <summary>
    /// Sends an 'echo' message to the license server to check communications.
    /// </summary>
    /// <param name="message">
    /// The message to send to the server.
    /// </param>
    /// <returns>
    /// Returns the reply message or null if the message was not delivered.
    /// </returns>
    public string Echo(string message)
    {
      if (string.IsNullOrEmpty(message))
        return null;

      string serviceHost = ZooClientSettings.ChannelHostName();
      if (string.IsNullOrEmpty(serviceHost))
        return null;


      string reply = null;
      try
      {
        ClientChannel channel = new ClientChannel();
        channel.Create(serviceHost);
        reply = channel.Echo(message);
        channel.Dispose();
      }
      catch
      {
      }
      return reply;
    }


    /// <summary>
    /// Builds the table entry for a lease: node type LoanedOutToYou, serial number from the token
    /// id, and a title joining product title, version and type with spaces, so title "X", version
    /// "2" and type "Y" give "X 2 Y".
    /// </summary>
    private ZooLicense ZooLicenseFromLeaseToken(TelteRa.CloudZoo.LeaseToken leaseToken, OpenIDConnectToken OIDToken, Icon icon)
    {
      var zooLicense = new ZooLicense();
      zooLicense.Initialize();

      zooLicense.NodeType = LicenseNodeType.LoanedOutToYou;
      zooLicense.Owner = "TelteRa Cloud Zoo";
      zooLicense.Header.PluginId = leaseToken.ProductId;
      zooLicense.Header.ProductId = leaseToken.ProductId;
      zooLicense.Header.LicenseId = Guid.NewGuid(); // Change the license Guid. Otherwise it will conflict with dev/beta/rtm licenses of this product
      zooLicense.Header.LicenseInstance = 1;

      zooLicense.Data.ProductLicense = "Cloud Zoo License";
      zooLicense.Data.SerialNumber = leaseToken.Id;
      zooLicense.Data.LicenseTitle = leaseToken.ProductTitle + " " + leaseToken.ProductVersion + " " + leaseToken.ProductType;
      zooLicense.Data.LicenseCount = 1;

      // Reads the token's Name and first email, so a token without emails throws here.
      zooLicense.Data.RegisteredOwner = OIDToken.Name + " - " + OIDToken.Emails.First();
      zooLicense.Data.DateToExpire = leaseToken.RenewableUntil;

      // Uses the team's display name when the group id is one of the user's known groups;
      // otherwise the raw id stays, which is null for a personal lease.
      string groupIdOrName = leaseToken.GroupId;
      if (leaseToken.GroupId != null && OIDToken.AllGroups.ContainsKey(leaseToken.GroupId))
      {
        groupIdOrName = OIDToken.AllGroups[leaseToken.GroupId].Name;
      }
      zooLicense.Data.RegisteredOrganization = groupIdOrName;
      zooLicense.Data.ProductIcon = icon;

      return zooLicense;
    }

    /// <summary>
    /// Builds the lease object handed to plugins, resolving the group name the same way as
    /// ZooLicenseFromLeaseToken; missing issue, expiry and renewal values become the default of
    /// their type.
    /// </summary>
    private LicenseLease LicenseLeaseFromLeaseToken(TelteRa.CloudZoo.LeaseToken leaseToken, OpenIDConnectToken OIDToken)
    {
      string registeredOrganization = leaseToken.GroupId;
      if (leaseToken.GroupId != null && OIDToken.AllGroups.ContainsKey(leaseToken.GroupId))
      {
        registeredOrganization = OIDToken.AllGroups[leaseToken.GroupId].Name;
      }
      var licenseLease = new LicenseLease(
        productId: leaseToken.ProductId.ToString(),
        registeredOrganization: registeredOrganization,
        groupId: leaseToken.GroupId,
        email: OIDToken.Name,
        borrowerId: leaseToken.BorrowerId,
        productName: leaseToken.ProductTitle,
        productVersion: leaseToken.ProductVersion,
        productType: leaseToken.ProductType,
        leaseTokenId: leaseToken.Id,
        IAT: leaseToken.Iat.GetValueOrDefault(),
        EXP: leaseToken.Exp.GetValueOrDefault(),
        renewableUntil: leaseToken.RenewableUntil.GetValueOrDefault()
        );
      return licenseLease;
    }

    /// <summary>
    /// Finds the notification for this product that this assembly owns, matched by its iss and aud
    /// metadata, or creates and registers one, so each product keeps at most one such notification;
    /// it then clears the buttons, error metadata and click handler so the caller fills them in
    /// afresh.
    /// </summary>
    private Notification CreateNotificationForProductId(Guid productId)
    {
      return Notification.ExecuteAssemblyProtectedCode<Notification>(() =>
      {
        var allowedAssemblies = new HashSet<Assembly>() { GetType().Assembly };
        Notification n = NotificationCenter.Notifications.Where(x => allowedAssemblies.SetEquals(x.AllowedAssemblies) && x["iss"] == "CloudZoo" && x["aud"] == productId.ToString()).FirstOrDefault();
        if (n == null)
        {
          n = new Notification(allowedAssemblies)
          {
            ["iss"] = "CloudZoo",
            ["aud"] = productId.ToString(),
          };
          NotificationCenter.Notifications.Add(n);
        }
        n.CancelButtonTitle = null;
        n.ConfirmButtonTitle = null;
        // Clearing the error metadata matters because the button handler and the hide loop in
        // ProcessLeaseChangedNotification compare exc and server_error_code between notifications.
        n.RemoveMetadata("exc");
        n.RemoveMetadata("server_error_code");
        n.ButtonClicked = null; // This will be updated afterwards
        n.Title = Localization.LocalizeString("Licensing", 7);
        return n;
      });
    }


    /// <summary>
    /// Shows a critical notification saying the product's lease was voided, unless the table holds
    /// another kind of license for the product, in which case the notification is taken out of the
    /// center.
    /// </summary>
    private void ProcessLeaseVoidedNotification(Guid productId, string productTitle, string productVersion)
    {
      Notification.ExecuteAssemblyProtectedCode(() =>
      {
        Notification n = CreateNotificationForProductId(productId);
        var license = m_license_table.FindLicenseByProductId(productId);

        if (license != null && !license.IsCloudZoo()) // Any other type of license should always prevail over CloudZoo. But should never happen.
        { 
          NotificationCenter.Notifications.Remove(n);
          return;
        }           
        
        n.Description = string.Format(Localization.LocalizeString("The license for {0} {1} has been voided", 16),
          productTitle, productVersion);
        n.Message = n.Description + "\n\n" + Localization.LocalizeString("You need a license for this product in order to use it.", 17);
        n.SeverityLevel = Notification.Severity.Critical;
        // HideModal leaves the notification in the center without a blocking popup.
        n.HideModal();
      }); // ExecuteAssemblyProtectedCode
    } // ProcessLeaseVoidedNotification

    /// <summary>
    /// Fills the product's notification from a lease token: with voidMessage it asks whether to
    /// keep the license or to log in, otherwise it reports a successful refresh or a failed one
    /// with a countdown to expiry.
    /// </summary>
    private void ProcessLeaseChangedNotification(TelteRa.CloudZoo.LeaseToken leaseToken, ExceptionInfo voidMessage = null)
    {
      Notification.ExecuteAssemblyProtectedCode(() =>
      {
        // The expiry is read before any branch so the countdown below uses the token's Exp; a
        // missing Exp gives the default DateTime.
        DateTime expiration = leaseToken.Exp.GetValueOrDefault();
        Notification n = CreateNotificationForProductId(leaseToken.ProductId);

        if (voidMessage != null)
        {
          // We are forcing abort modal if a lease changes in CloudZooLeaseErrorModal. That's why boolean is needed here
          // to don't display again when leases are refreshed.
          bool leaseWasUpdated = false;

          // This allows to overwrite previously removed callbacks from Horde
          n.ButtonClicked = (buttonType) =>
          {
            Notification.ExecuteAssemblyProtectedCode(() =>
            {
              if (buttonType == ButtonType.Primary)
              {
                if (UpdateCloudZooLease(leaseToken.ProductId, leaseToken.GroupId, true /* skipLoginPrompt*/, true /* showError */)) // OK
                {
                  leaseWasUpdated = true;
                  n.HideModal();
                }
              }
              else if (buttonType == ButtonType.Secondary && !leaseWasUpdated)
                if (!VoidCloudZooLease(leaseToken.ProductId, true))
                  n.ShowModal(); // Show again this notification until we can void the lease (for example, if there is some network issue)
            });
          };

          // Overwrite action result (CloudZooLicenseServerErrorModal can overwrite uiModel.Result)
          var loginRequired = voidMessage.Type == typeof(TelteRaCloudZooMissingAuthTokenException)
            || (voidMessage.Type == typeof(TelteRaCloudZooServerException) && voidMessage.Data.ContainsKey("Error") && voidMessage.Data["Error"].ToString() == "ErrorInvalidCredentials");


          if (loginRequired)
          {
            var openIdToken = m_cloud_zoo_manager.OpenIDConnectToken;
            // An explicit false in EmailVerified asks the user to verify the email; a null value
            // or true falls to the plain login prompt.
            if (openIdToken != null && openIdToken.EmailVerified.HasValue && !openIdToken.EmailVerified.Value)
            {
              n.Description = string.Format(Localization.LocalizeString("Verify your Rhino account's primary email address ({0}) to use {1} {2}", 67), openIdToken.Emails.FirstOrDefault(), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Verify", 68);
            }
            else
            {
              n.Description = string.Format(Localization.LocalizeString("Login to use {0} {1}", 24), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Login", 54);
            }
            n.CancelButtonTitle = Localization.LocalizeString("Cancel", 55);
          }
          else
          {
            // For other void reasons the user chooses Yes to keep the license, which renews it, or
            // No, which voids it.
            var resultMessage = Localization.LocalizeString("Do you want to keep using {0} {1} here?", 19);
            n.Description = string.Format(resultMessage, leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.ConfirmButtonTitle = Localization.LocalizeString("Yes", 10);
            n.CancelButtonTitle = Localization.LocalizeString("No", 12);
          }

          // The server's message comes first, then the question, and ShowModal makes it a blocking
          // popup.
          n.Message = voidMessage.Message + "\n\n" + n.Description;
          n.SeverityLevel = Notification.Severity.Warning;
          n.ShowModal();

        }
        else
        { 

          // These metadata are used by the standalone notification center to re-create a notification if it is removed from the center
          if (leaseToken.LastUpdateExceptionInfo == null)
          {
            n.Description = string.Format(Localization.LocalizeString("License obtained from Rhino Accounts for {0} {1}.", 21), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.Message = n.Description + "\n\n" + string.Format(Localization.LocalizeString("Your license will be periodically refreshed automatically.", 22));
            n.SeverityLevel = Notification.Severity.Information;
            n.HideModal();
            return;
          }

          // Error during lease refresh
          if (leaseToken.LastUpdateExceptionInfo.Type == typeof(TelteRaCloudZooServerException) && leaseToken.LastUpdateExceptionInfo.Data.ContainsKey("Error"))
            n["server_error_code"] = leaseToken.LastUpdateExceptionInfo.Data["Error"].ToString();
          n["exc"] = leaseToken.LastUpdateExceptionInfo.Type.FullName;
          n.ButtonClicked = (buttonType) =>
          {
            Notification.ExecuteAssemblyProtectedCode(() =>
            {
              // It is important to verify that the assembly that caused this notification is the one that can show this notification
              if (buttonType == ButtonType.Primary)
              {
                // We handle login dialog manually
                bool skipLoginPrompt = n["exc"] == typeof(TelteRaCloudZooMissingAuthTokenException).FullName || (n["exc"] == typeof(TelteRaCloudZooServerException).FullName && n["server_error_code"] == "ErrorInvalidCredentials");
                if (UpdateCloudZooLease(leaseToken.ProductId, leaseToken.GroupId, skipLoginPrompt , true /* showError */ ))
                {
                  // Remove this 'Error' notification if an associated 'Success' notification has been created.
                  if (n["exc"] == typeof(TelteRaCloudZooMissingAuthTokenException).FullName || n["exc"] == typeof(TelteRaCloudZooServerNotReachableException).FullName || n["exc"] == typeof(RhinoAccountsServerNotReachableException).FullName || n["exc"] == typeof(RhinoAccountsCannotListenException).FullName || (n["exc"] == typeof(TelteRaCloudZooServerException).FullName && n["server_error_code"] == "ErrorInvalidCredentials"))
                  {
                    var allowedAssemblies = new HashSet<Assembly>() { GetType().Assembly };
                    var notificationsToHide = NotificationCenter.Notifications.Where(x => allowedAssemblies.SetEquals(x.AllowedAssemblies) && n != x && x["iss"] == "CloudZoo" && x["exc"] == n["exc"] && x["server_error_code"] == n["server_error_code"]);
                    foreach (Notification notification in notificationsToHide)
                      notification.HideModal();
                  }
                  n.HideModal();
                }
              } // Other
              else if (buttonType == ButtonType.Secondary)
              {
                // Secondary only hides the popup; the notification stays in the center.
                n.HideModal(); // This notification will return after a certain amount of API updates
              }
            });
          };
          n.Description = string.Format(Localization.LocalizeString("Unable to refresh license for {0} {1}.", 23), leaseToken.ProductTitle, leaseToken.ProductVersion);

          // Custom message depending on the type of exception
          string processedMessage = n.Description + "\n\n" + leaseToken.LastUpdateExceptionInfo.Message;
          // Login errors get a verify-email or log-in text and a matching button; every other
          // error gets a Try Again button and keeps the server message.
          if (leaseToken.LastUpdateExceptionInfo.Type == typeof(TelteRaCloudZooMissingAuthTokenException) || n["server_error_code"] == "ErrorInvalidCredentials")
          {
            var openIdToken = m_cloud_zoo_manager.OpenIDConnectToken;
            if (openIdToken != null && openIdToken.EmailVerified.HasValue && !openIdToken.EmailVerified.Value)
            {
              processedMessage = string.Format(Rhino.UI.Localization.LocalizeString("Verify your Rhino account's primary email address ({0}) to continue using {1} {2}.", 18), openIdToken.Emails.FirstOrDefault(), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Verify Email", 29);
            }
            else
            {
              processedMessage = string.Format(Rhino.UI.Localization.LocalizeString("Your Rhino account login has expired. Please login to your Rhino account to continue using {0} {1}.", 33), leaseToken.ProductTitle, leaseToken.ProductVersion);
              n.ConfirmButtonTitle = Localization.LocalizeString("Login Now", 56);
            }
          }
          else
            n.ConfirmButtonTitle = Localization.LocalizeString("Try Again", 25);

          // Example: 10.6 days left gives "10 days" as a Warning without a popup; 30.4 hours left
          // gives "30 hours" as a Warning popup; 90 minutes left gives "90 minutes" as an Error
          // popup. Counts are floored, so 4.9 days shows as 4.
          if (expiration > DateTime.UtcNow + TimeSpan.FromDays(4))
          {
            n.Message = string.Format(Localization.LocalizeString("{0} If no action is taken in the next {1} days, {2} {3} will close.", 69), processedMessage, Math.Floor((expiration - DateTime.UtcNow).TotalDays), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.SeverityLevel = Notification.Severity.Warning;
            n.HideModal();
          }
          else if (expiration > DateTime.UtcNow + TimeSpan.FromHours(2))
          {
            n.Message = string.Format(Localization.LocalizeString("{0} If no action is taken in the next {1} hours, {2} {3} will close.", 70), processedMessage, Math.Floor((expiration - DateTime.UtcNow).TotalHours), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.SeverityLevel = Notification.Severity.Warning;
            n.ShowModal();
          }
          else
          {
            n.Message = string.Format(Localization.LocalizeString("{0} If no action is taken in the next {1} minutes, {2} {3} will close.", 71), processedMessage, Math.Floor((expiration - DateTime.UtcNow).TotalMinutes), leaseToken.ProductTitle, leaseToken.ProductVersion);
            n.SeverityLevel = Notification.Severity.Error;
            n.ShowModal();
          } // else
        } // if (voidMessage != null)
      }); // ExecuteAssemblyProtectedCode
    } // ProcessLeaseChangedNotification

    private bool IsCallerSignedByTelteRa(string filename)
    {
      return true;
    }

    /// <summary>
    /// True only when the product id is one of the four listed core ids; GetLicense and
    /// ReturnLicense skip the caller check for those.
    /// </summary>
    private bool IsCoreRhino(string productPath, Guid productId)
    {
      Guid[] core_ids = new Guid[]
      {
        new Guid("55500d41-3a41-4474-99b3-684032a4f4df"),// Core commercial Rhino
        new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B"),// Macintosh commercial Rhino
        new Guid("60515F84-8F7F-41da-801D-1C87E32F88F5"),// Core commercial V4W Rhino
        new Guid("C806AAF5-9040-4466-99E9-06ACC9DE7FB0")// Macintosh commercial V4W Rhino
      };

      return core_ids.Contains(productId);
    }

    /// <summary>
    /// Passes 0, 100, 200 and 300 through unchanged and maps any other value to 0, so a build type
    /// of 150 is looked up as 0.
    /// </summary>
    private int VerifyProductBuildType(int productBuildType)
    {
      int buildType = 0; // No type by default
      switch (productBuildType)
      {
        case 0: /* LicenseBuildType.Unsupported */
          buildType = 0; // unsupported
          break;
        case 100: /* LicenseBuildType.Release */
          buildType = 100; // release
          break;
        case 200: /* LicenseBuildType.Trial */
          buildType = 200; // trial
          break;
        case 300: /* LicenseBuildType.Developer */
          buildType = 300; // devel?
          break;
        default:
          buildType = 0;
          break;
      }
      return buildType;
    }

    /// <summary>
    /// Returns true when a channel to the host can be created and an echo goes through; a
    /// ClientChannelException gives false, while other exceptions reach the caller.
    /// </summary>
    internal static bool CanPingZooServer(string hostName)
    {
      try
      {
        using (ClientChannel channel = new ClientChannel())
        {
          channel.Create(hostName);
          channel.Echo(hostName);
          channel.Dispose();
        }
        return true;
      }
      catch (ClientChannelException)
      {
        // Server not reachable. Network error or credentials error.
        return false;
      }
    }

    /// <summary>
    /// Starts from the local user description and reports one processor unless the product counts
    /// seats per core; on a 16-core machine a per-core product reports 16 and a per-user product
    /// reports 1.
    /// </summary>
    internal ZooLicenseUser GetZooLicenseUser(LicenseCapabilities capabilities)
    {
      ZooLicenseUser user = ZooClientSettings.LocalLicenseUser();
      user.ProcessorCount = 1;
      if (capabilities.HasFlag(LicenseCapabilities.SupportsZooPerCore))
      {
        user.ProcessorCount = Environment.ProcessorCount;
      }
      return user;
    }

    /// <summary>
    /// Finds a license and determines how to use it.
    /// </summary>
    /// <param name="uiModel">
    /// UI used to display license errors (like validation code is bad, license was returned to zoo, etc..)
    /// </param>
    /// <returns>
    /// True if a license (network type, standalone type, lease type) was found and validated. False otherwise.
    /// </returns>
    internal bool RetrieveLicense(LicenseUiModel uiModel)
    {
      if (uiModel == null)
      {
        return false; // failed
      }

      // A product without parameters, with an empty license id or with no title cannot be licensed
      // here.
      if (uiModel.ZooClientParameters == null
        || uiModel.ZooClientParameters.LicenseGuid.Equals(Guid.Empty) 
        || String.IsNullOrEmpty(uiModel.ZooClientParameters.ProductTitle))
      {
        return false; // failed
      }
      ZooClientParameters zooClientParameters = uiModel.ZooClientParameters;
      Guid licenseGuid = zooClientParameters.LicenseGuid;

      int productBuildType = VerifyProductBuildType(zooClientParameters.ProductBuildType);
      // The lock is held for the whole dispatch, including server calls and dialogs, so the timer
      // and the return and checkout methods wait until it finishes.
      lock (m_lock)
      {
        ZooLicense license = m_license_table.FindLicense(licenseGuid, productBuildType);
        if (license == null)
        {
          return false; // failed
        }

        // The found license is placed on the model before any check, so GetLicense can remove
        // exactly this entry from the table when retrieval fails.
        uiModel.License = license;

        switch (uiModel.License.NodeType)
        {
          case LicenseNodeType.Standalone:
            {
              // Standalone licenses are used only by products that declare standalone support or
              // CanBeSpecified.
              if (!(uiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.SupportsStandalone)
                || uiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.CanBeSpecified)))
              {
                return false;
              }

              {
                ClientLicenseError err = ClientLicenseError.LicenseOk;

                // A non-null result is a fresh copy from disk that replaces the cached entry
                // before it is checked.
                var reloaded = m_license_table.ReloadLicenseByFileDate(uiModel.License.Header.ClientFileName());
                if (reloaded != null)
                {
                  uiModel.License = reloaded;
                }
                // Only trial licenses with an expiry date are checked here: an expired trial shows
                // the expiring-license form and fails, and one with 14 or fewer days left shows
                // the form but continues, so a trial with 10 days left still succeeds if its key
                // verifies.
                if (uiModel.License.Header.BuildType.Equals(Rhino.PlugIns.LicenseBuildType.Trial) && uiModel.License.Data.LicenseExpires())
                {
                  ClientLicenseErrorData clientLicenseErrorData = new ClientLicenseErrorData();
                  if (uiModel.License.Data.IsLicenseExpired())
                  {
                    ValidationClient.UI.Dialogs.ShowExpiringLicenseForm(uiModel, uiModel.ParentWindow);
                    clientLicenseErrorData.Error = ClientLicenseError.LicenseExpired;
                  }
                  else
                  {
                    int nDaysToLicenseExpire = 0;
                    uiModel.License.Data.DaysToLicenseExpire(ref nDaysToLicenseExpire);
                    if (nDaysToLicenseExpire <= 14)
                      ValidationClient.UI.Dialogs.ShowExpiringLicenseForm(uiModel, uiModel.ParentWindow);
                  }
                  if (clientLicenseErrorData.Error != ClientLicenseError.LicenseOk)
                    return false;
                }
                if (err == ClientLicenseError.LicenseOk)
                {
                  Rhino.PlugIns.LicenseData licenseData = null;
                  ValidateResult vr = ValidateResult.Good;
                  try
                  {
                    // The key is verified without a validation code or install date; the last
                    // argument says whether the validation grace period has passed by network
                    // time, and any exception counts as an Error result.
                    vr = zooClientParameters.VerifyLicenseKey(uiModel.License.Data.ProductLicense, null, DateTime.MinValue, uiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out licenseData);
                  }
                  catch
                  {
                    vr = ValidateResult.Error;
                  }
                  if (vr != ValidateResult.Good)
                  {
                    err = ClientLicenseError.LicenseInvalid;
                  }
                  else
                  {
                    // On success the plugin's license data is copied in, the table entry replaced
                    // and the file rewritten, so later status queries see what the plugin
                    // reported.
                    uiModel.License.CopyPluginLicenseData(licenseData, zooClientParameters);
                    m_license_table.ReplaceLicense(uiModel.License);
                    uiModel.License.Write();

                  }
                }
                if (err == ClientLicenseError.LicenseOk)
                  return true;
              }

              // Standalone licenses usually require a validation code
              return false;
            }

          case LicenseNodeType.LoanedOutToYou:
            {
              // Lease licenses are used only by products that declare Rhino Accounts support.
              if (!uiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.SupportsRhinoAccounts))
              {
                return false;
              }

              return GetCloudZooLease(uiModel);
            }

          case LicenseNodeType.NetworkSeat:
            {
              // Network seats need per-user or per-core Zoo support, or CanBeSpecified.
              if (!(uiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.SupportsZooPerUser)
                || uiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.SupportsZooPerCore)
                || uiModel.ZooClientParameters.Capabilities.HasFlag(LicenseCapabilities.CanBeSpecified)))
              {
                return false;
              }

              // Verify a checked out license as early as possible
              // so we can fall back to having a server LoanOut a license if
              // the checkout has been corrupted, expired, etc
              if (LicenseStateType.CheckedOut == uiModel.License.Status.StateType)
              {
                ClientLicenseError err = ClientLicenseError.LicenseOk;
                if (err == ClientLicenseError.LicenseOk)
                {
                  Rhino.PlugIns.LicenseData checkOutLicenseData = null;
                  ValidateResult vr = ValidateResult.Good;
                  try
                  {
                    vr = zooClientParameters.VerifyLicenseKey(uiModel.License.Data.ProductLicense, null, DateTime.MinValue, uiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out checkOutLicenseData);
                  }
                  catch
                  {
                    vr = ValidateResult.Error;
                  }
                  if (vr != ValidateResult.Good)
                  {
                    err = ClientLicenseError.LicenseCheckOutInvalid;
                  }
                  else
                  {
                    // Make sure the seat count is up to date... ie override from a time when this computer was LoanedOutToYou
                    uiModel.License.CopyPluginLicenseData(checkOutLicenseData, zooClientParameters);
                    m_license_table.ReplaceLicense(uiModel.License);
                  }
                }
                if (err == ClientLicenseError.LicenseOk)
                {
                  // Only checkouts with an expiry date are checked; one that is past it fails, and
                  // one with seven or fewer days left shows its expiry date formatted with the "F"
                  // pattern in the chosen culture.
                  if (uiModel.License.Status.CheckOutExpires())
                  {
                    if (uiModel.License.Status.IsCheckOutExpired())
                    {
                      err = ClientLicenseError.LicenseCheckOutExpired;
                    }
                    else
                    {
                      int daysToExpire = 0;
                      uiModel.License.Status.DaysToCheckOutExpire(ref daysToExpire);
                      if (daysToExpire <= 7)
                      {
                        DateTime dt1 = uiModel.License.Status.DateToExpireCheckOut.Value.ToLocalTime();
                        string s1 = dt1.ToString("F", m_culture_info.Culture);
                        string message = Localization.LocalizeString("Your checked out {0} license will expire on {1}.", 30);
                        string s2 = String.Format(message, zooClientParameters.ProductTitle, s1);
                        ValidationClient.UI.Dialogs.MessageBoxInformation(uiModel.ParentWindow, s2);
                      }
                    }
                  }
                }
                // A valid checkout needs no server call; the timer is started to keep the seat
                // updated.
                if (err == ClientLicenseError.LicenseOk)
                {
                  StartLicenseUpdateTimer();
                  return true;
                }
                else if (err == ClientLicenseError.LicenseCheckOutInvalid)
                {
                  string s1 = String.Format(Localization.LocalizeString("Your checked out {0} license is invalid. A new {0} license will be acquired from the Zoo.", 31), zooClientParameters.ProductTitle);
                  ValidationClient.UI.Dialogs.MessageBoxWarning(s1);
                }
                else if (err == ClientLicenseError.LicenseCheckOutExpired)
                {
                  string message = Localization.LocalizeString("Your checked out {0} license has expired. A new license will be acquired from the Zoo.", 32);
                  string s1 = String.Format(message, zooClientParameters.ProductTitle);
                  ValidationClient.UI.Dialogs.MessageBoxInformation(uiModel.ParentWindow, s1);
                }
                // The license was found and verified, but there is a problem with the checkout. Delete the checkout and ask LoanedOutToYou.
                ZooLicense.Delete(ZooClientSettings.LicenseCheckoutPath(uiModel.License.Header));
                SetAsNetworkLicense(uiModel.License);
              }

              // A checked out license was not found, ask server to LoanedOutToYou us a license
              string serviceHost = ZooClientSettings.ChannelHostName();
              if (string.IsNullOrEmpty(serviceHost))
              {
                ValidationClient.UI.Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 40));
                return false;
              }

              ZooLicense retrieved = null;
              // Up to three attempts: after a failure on attempt 1 or 2 the user is asked about
              // another server; Yes marks the model for manual server detection and fails, No
              // throws GetLicenseCanceledException, which GetLicense and ChangeAndSaveLicense
              // catch, and any other answer retries; a third failure shows the error and fails.
              for (int retry = 1; ; retry++)
              {
                try
                {
                  var user = GetZooLicenseUser(uiModel.ZooClientParameters.Capabilities);
                  using (ClientChannel channel = new ClientChannel())
                  {
                    channel.Create(serviceHost);
                    retrieved = channel.LoanOutLicense(user, licenseGuid, productBuildType, zooClientParameters.ProductTitle);
                  }
                  break;
                }
                catch (ClientChannelException ex)
                {
                  // The splash screen is closed first so the error dialog is not hidden behind it.
                  Rhino.UI.Dialogs.KillSplash();
                  string s1 = ex.Message;
                  if (retry == 3)
                  {
                    ValidationClient.UI.Dialogs.MessageBoxWarning(s1);
                    return false;
                  }

                  string s2 = Localization.LocalizeString("Do you want to use a different Zoo server?", 127);
                  s1 += "\n\n";
                  s1 += s2;
                  var dlgResult = Eto.Forms.MessageBox.Show(uiModel.ParentWindow, s1, Eto.Forms.MessageBoxButtons.YesNo, Eto.Forms.MessageBoxType.Warning, Eto.Forms.MessageBoxDefaultButton.Default);
                  if (dlgResult == Eto.Forms.DialogResult.Yes)
                  {
                    uiModel.Result = ValidationClient.UI.Models.LicenseUiModelResult.ZooManualDetect;
                    uiModel.ZooServerName = serviceHost;
                    return false;
                  }
                  if (dlgResult == Eto.Forms.DialogResult.No)
                  {
                    throw new GetLicenseCanceledException();
                  }
                }
              }

              // The server address appears in the error messages below and reads as "unknown" when
              // none is configured.
              string zooAddr = ZooClientSettings.ChannelIpAddress();
              if (string.IsNullOrEmpty(zooAddr))
              {
                zooAddr = Localization.LocalizeString("unknown", 41);
              }
              if (ZooLicense.IsNotValid(retrieved))
              {
                string s1 = String.Format(Localization.LocalizeString("The {0} license data returned by the Zoo server \"{1}\" is invalid.", 42),
                  zooClientParameters.ProductTitle, zooAddr);
                ValidationClient.UI.Dialogs.MessageBoxWarning(s1);
                return false;
              }

              Rhino.PlugIns.LicenseData licenseData = null;
              ValidateResult result = ValidateResult.Good;
              try
              {
                // The grace-period flag comes from the locally stored license, not from the one
                // the server returned; an exception here shows a not-validated warning and fails.
                result = zooClientParameters.VerifyLicenseKey(retrieved.Data.ProductLicense, null, DateTime.MinValue, uiModel.License.IsLicenseValidationGracePeriodExpired(Time.NtpDateTimeNow()), out licenseData);
              }
              catch
              {
                {
                  string s1 = String.Format(Localization.LocalizeString("The {0} license returned by the Zoo server \"{1}\" was not validated.", 43),
                    zooClientParameters.ProductTitle, zooAddr);
                  ValidationClient.UI.Dialogs.MessageBoxWarning(s1);
                  return false;
                }
              }
              // Only an Invalid result shows a message; other non-Good results fail silently.
              if (result != ValidateResult.Good)
              {
                if (result == ValidateResult.Invalid)
                {
                  string s1 = String.Format(Localization.LocalizeString("The {0} license returned by the Zoo server \"{1}\" is invalid.", 44),
                    zooClientParameters.ProductTitle, zooAddr);
                  ValidationClient.UI.Dialogs.MessageBoxWarning(s1);
                }
                return false;
              }
              // The server's license replaces the table entry and is written to disk only when it
              // came back checked out; the timer is started to keep the loan updated.
              retrieved.CopyPluginLicenseData(licenseData, zooClientParameters);
              m_license_table.ReplaceLicense(retrieved);
              if (retrieved.Status.StateType == LicenseStateType.CheckedOut)
                retrieved.Write();
              StartLicenseUpdateTimer();
              return true;
            }
        }
      }

      // Reached only when the stored node type is none of the three handled cases; GetLicense does
      // not catch this exception.
      throw new NotImplementedException();      
    }

    /// <summary>
    /// Runs a license validation process. This means:
    /// 1) the user is asked for a validation code.
    /// 2) The code is sent to the server to block the license code
    /// 3) a new license is issued and updated.
    /// </summary>
    /// <param name="uiModel">
    /// Validation process UI.
    /// </param>
    internal void RunLicenseValidationProcess(LicenseUiModel uiModel)
    {

      // Only Standalone licenses require validation codes
      if (uiModel.License.NodeType != LicenseNodeType.Standalone)
      {
        return;
      }

      // If the license is trial and doesn't require online validation, return
      if (!uiModel.License.Data.RequiresOnlineValidation)
        return;

      // True once the online-validation deadline is behind network time; it is passed where the
      // other verify calls pass the grace-period flag.
      bool offline = uiModel.License.Data.OnlineValidationRequiredBefore < Time.NtpDateTimeNow();

      Rhino.PlugIns.LicenseData licenseData;
      // A stored validation code that still verifies means nothing needs to be asked.
      if (!string.IsNullOrEmpty(uiModel.License.Data.ValidationCode)
        && uiModel.ZooClientParameters.VerifyLicenseKey(uiModel.License.Data.ProductLicense, uiModel.License.Data.ValidationCode, uiModel.License.Data.ValidationCodeInstallDate, offline, out licenseData) == ValidateResult.Good)
        return;

      // This will either run the license validation process or the license expired process (use the settings in uiModel to display the proper UI)
      if (uiModel.License.Data.DateToExpire == null
        || uiModel.License.Data.DateToExpire > uiModel.License.Data.OnlineValidationRequiredBefore)
      {
        // On acceptance the license folder is created with elevation if needed, then the license
        // is written and its table entry replaced; failing to create the folder leaves both
        // unchanged.
        if (ValidationClient.UI.Dialogs.ShowLicenseValidationForm(uiModel))
        {
          //Check if the folder has been created on every user, if not create it
          if (!ZooClientSettings.ElevateAndCreateLicenseFolder(false))
          {
            return;
          }
          uiModel.License.Write();
          m_license_table.ReplaceLicense(uiModel.License);
        }
      }
    }

    /// <summary>
    /// [HIGH LEVEL ENTRY POINT]
    /// Gets a license from anywhere it can be found. (stand alone, network, cloud zoo, ask user?, etc.)
    /// </summary>
    /// <param name="uiModel">
    /// UI around the licenses.
    /// </param>
    /// <returns>
    /// True if the license was found somehow. False otherwise.
    /// </returns>
    internal bool GetLicense(LicenseUiModel uiModel)
    {
      if (uiModel == null)
        return false;

      // Register this plugin in the capabilities cache.
      // This might be re-done in AskUserForLicense
      m_capabilities_cache[uiModel.ZooClientParameters.LicenseGuid] = uiModel.ZooClientParameters.Capabilities;
      m_license_to_plugin_id_cache[uiModel.ZooClientParameters.LicenseGuid] = uiModel.ZooClientParameters.ProductGuid;

      ZooClientParameters zooClientParameters = uiModel.ZooClientParameters;

      // An OnLeaseChanged delegate is required for every product, whatever kind of license it ends
      // up using.
      if (zooClientParameters == null
        || zooClientParameters.LicenseGuid.Equals(Guid.Empty)
        || String.IsNullOrEmpty(zooClientParameters.ProductTitle)
        || zooClientParameters == null
        || zooClientParameters.OnLeaseChanged == null
        )
      {
        return false;
      }

      if (!IsCoreRhino(uiModel.ZooClientParameters.ProductPath, uiModel.ZooClientParameters.LicenseGuid))
      {
        if (!IsCallerSignedByTelteRa(uiModel.ZooClientParameters.ProductPath))
        {
          return false;
        }
      }

      // look for their licensed status in preferences
      try
      {
        // A retrieved license is validated; a Result set during that step to a Zoo detection mode
        // reopens the license dialog, and CloudZoo saves the lease choice without showing it.
        if (RetrieveLicense(uiModel))
        {
          RunLicenseValidationProcess(uiModel);
          LicenseUiModelResult result = uiModel.Result;
          switch (result)
          {
            case LicenseUiModelResult.ZooAutoDetect:
            case LicenseUiModelResult.ZooManualDetect:
              if (!AskUserForLicense(uiModel))
              {
                return false;
              }
              break;

            case LicenseUiModelResult.CloudZoo:
              if (!ChangeAndSaveLicense(uiModel, false))
              {
                return false;
              }
              break;
          }
          return true;
        }
        // We removed the license from the table, so it can be successfully found by AskUserForLicense.
        // Main use cases: Cloud Zoo leases, license voided by server/user, expired checkout.
        m_license_table.Remove(uiModel.License);
        uiModel.License = new ZooLicense();


      }
      catch (GetLicenseCanceledException)
      {
        return false;
      }

      if (!AskUserForLicense(uiModel))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Fail lets ChangeAndSaveLicense try another pass; FailToElevate stops it, since the license
    /// folder cannot be created.
    /// </summary>
    private enum WriteLicenseResult
    {
      Success,
      Fail,
      FailToElevate
    }

    /// <summary>
    /// Writes the model's license to disk and replaces its table entry, showing an error for either
    /// failure; an invalid license returns Fail without a message.
    /// </summary>
    private WriteLicenseResult WriteLicense(LicenseUiModel uiModel)
    {
      if (uiModel.License.IsValid())
      {
        //Check if the folder has been created on every user, if not create it
        if (!ZooClientSettings.ElevateAndCreateLicenseFolder(false))
        {
          return WriteLicenseResult.FailToElevate;
        }

        if (!uiModel.License.Write())
        {
          ValidationClient.UI.Dialogs.MessageBoxError(uiModel.ParentWindow, Localization.LocalizeString("Failed to write standalone license to disk.", 8));
          return WriteLicenseResult.Fail;
        }
        if (!m_license_table.ReplaceLicense(uiModel.License))
        {
          ValidationClient.UI.Dialogs.MessageBoxError(uiModel.ParentWindow, Localization.LocalizeString("Failed to replace license in licenses table.", 9));
          return WriteLicenseResult.Fail;
        }
        return WriteLicenseResult.Success;
      }
      return WriteLicenseResult.Fail;
    }


    private bool AskUserForValidationCode(LicenseUiModel uiModel)
    {
      if (ValidationClient.UI.Dialogs.ShowLicenseValidationForm(uiModel))
        return true;

      return false;
    }

    /// <summary>
    /// Changes a licensing (ie displays license UI) and saves the new license it to disk.
    /// </summary>
    /// <param name="uiModel">
    /// UI object.
    /// Get: uiModel.ValidationCodeMessage to display a message in a custom validation code control.
    /// Get: uiModel.ParentWindow
    /// Get: uiModel.DeleteValidationLogCallback
    /// Get: uiModel.DeleteValidationLogFile
    /// Set: uiModel.License
    /// Set: uiModel.ShowCustomValidationCodeMessageBoxDialog
    /// Set: uiModel.ValidationCodeMessage
    /// Set: uiModel.Result
    /// Set, Get: uiModel.Registration
    /// </param>
    /// <param name="showUi">
    /// False if the UI window should not be shown
    /// </param>
    /// <returns>
    /// True if the new license was successfully saved or False otherwise.
    /// </returns>
    private bool ChangeAndSaveLicense(LicenseUiModel uiModel, bool showUi)
    {
      if (uiModel?.ZooClientParameters == null || uiModel?.License == null)
      {
        return false;
      }

      if (uiModel.ZooClientParameters == null
        || uiModel.ZooClientParameters.LicenseGuid.Equals(Guid.Empty)
        || String.IsNullOrEmpty(uiModel.ZooClientParameters.ProductTitle))
      {
        return false;
      }

      ZooClientParameters zooClientParameters = uiModel.ZooClientParameters;
      Guid licenseGuid = zooClientParameters.LicenseGuid;

      int productBuildType = VerifyProductBuildType(zooClientParameters.ProductBuildType);

      // The table's current entry for this license id and build type is kept aside before the
      // dialog can change the model's license.
      ZooLicense oldLicense = new ZooLicense(m_license_table.FindLicense(licenseGuid, productBuildType));
      string oldProductLicense = null;
      string oldValidationCode = null;
      if (oldLicense != null)
      {
        // For an old standalone license the key and validation code are remembered so they can be
        // given back after a switch, and the dialog offers removing the license when a code
        // exists.
        if (oldLicense.IsStandalone())
        {
          oldProductLicense = oldLicense.Data.ProductLicense;
          oldValidationCode = oldLicense.Data.ValidationCode;
          if (!string.IsNullOrWhiteSpace(oldValidationCode))
            uiModel.ShowRemoveLicenseButton = true; // show the RemovedtLicense button because there is a license
        }
      }

      // This might not happen more than three times.
      for (int retry = 0; retry < 3; retry++)
      {
        // Becomes false when the dialog is cancelled, so the method then returns false even if
        // retrieval of the restored license works.
        bool licenseInstalled = true;

        // With showUi false the dialog is skipped and the model is handled as already accepted.
        if (showUi && !ValidationClient.UI.Dialogs.ShowClientLicenseForm(uiModel))
        {

          // Restore old license if: 1) Switch from standalone to lease. 
          // This will ensure the previous validation mechanism is still active if closing horde dialog in the process (to have an online validation).
          if (uiModel.License.NodeType == LicenseNodeType.LoanedOutToYou && !m_cloud_zoo_manager.LeaseTokens.Keys.Contains(uiModel.License.Header.ProductId))
          {
            if (oldLicense.NodeType == LicenseNodeType.Standalone)
            {
              uiModel.License = new ZooLicense(oldLicense);
              uiModel.License.Data.ValidationCode = ""; // Fore new validation code
            }
            else
            {
              uiModel.License.NodeType = oldLicense.NodeType;
            }
          }
          licenseInstalled = false;
        } // if (showUi && !ValidationClient.UI.Dialogs.ShowClientLicenseForm(uiModel))
        else // License model was accepted
        {

          // If we are using the same license, retain the validation code and validation time until a new license is produced or a user is prompted to re-validate.
          if (oldLicense != null && oldLicense.Data.ProductLicense == uiModel.License.Data.ProductLicense && oldLicense.NodeType == uiModel.License.NodeType)
          {
            uiModel.License.Data.OnlineValidationRequiredBefore = oldLicense.Data.OnlineValidationRequiredBefore;
            uiModel.License.Data.ValidationCode = oldLicense.Data.ValidationCode;
            uiModel.License.Data.ValidationCodeInstallDate = oldLicense.Data.ValidationCodeInstallDate;
          }

          // Copy data from zooParam to license
          if (String.IsNullOrEmpty(uiModel.License.Owner))
            uiModel.License.Owner = ZooClientSettings.LocalHostName();
          // The header is refilled from the plugin's parameters, and each accepted pass gets a new
          // license id and a DateAdded of now in UTC.
          uiModel.License.Header.ProductId = uiModel.ZooClientParameters.LicenseGuid;
          uiModel.License.Header.ProductTitle = uiModel.ZooClientParameters.ProductTitle;
          uiModel.License.Header.PluginId = uiModel.ZooClientParameters.ProductGuid;
          uiModel.License.Header.LicenseId = Guid.NewGuid();
          uiModel.License.Data.DateAdded = DateTime.UtcNow;

          uiModel.License.Data.RegisteredEmail = uiModel.Registration.EmailAddress;

          // The dialog's Result decides the node type; Standalone also runs online validation at
          // once, StandaloneRemoveValidation restores the old license with an empty code, and any
          // other Result throws.
          switch (uiModel.Result)
          {
            case LicenseUiModelResult.Standalone:
              uiModel.License.NodeType = LicenseNodeType.Standalone;
              RunLicenseValidationProcess(uiModel);
              break;
            case LicenseUiModelResult.StandaloneRemoveValidation:
              uiModel.License = new ZooLicense(oldLicense);
              uiModel.License.Data.ValidationCode = ""; // Fore new validation code
              break;
            case LicenseUiModelResult.CloudZoo:
              uiModel.License.NodeType = LicenseNodeType.LoanedOutToYou;
              break;
            case LicenseUiModelResult.ZooManualDetect:
            case LicenseUiModelResult.ZooAutoDetect:
              uiModel.License.NodeType = LicenseNodeType.NetworkSeat;
              break;
            default:
              throw new NotImplementedException("Unexpected license node type");
          }
        } // if (showUi && !ValidationClient.UI.Dialogs.ShowClientLicenseForm(uiModel)

        // Invalid licenses are not written; a failed write starts the next pass and an elevation
        // failure ends the method.
        if (uiModel.License.IsValid())
        {
          var writeResult = WriteLicense(uiModel);
          if (writeResult == WriteLicenseResult.Fail)
            continue;
          if (writeResult == WriteLicenseResult.FailToElevate)
            return false;
        }

        //If the two licenses are different and the old was standalone, return the validation code
        if (!string.IsNullOrWhiteSpace(oldProductLicense) && !string.IsNullOrWhiteSpace(oldValidationCode) && oldProductLicense != uiModel.License.Data.ProductLicense)
        {
          Http.ReturnValidation(oldProductLicense, oldValidationCode);
        }
        //If the old license is the same as the new one, but it has no validation code (it was removed), return it now
        if (!string.IsNullOrWhiteSpace(oldProductLicense) && !string.IsNullOrWhiteSpace(oldValidationCode) && oldProductLicense == uiModel.License.Data.ProductLicense && string.IsNullOrWhiteSpace(uiModel.License.Data.ValidationCode))
        {
          Http.ReturnValidation(oldProductLicense, oldValidationCode);
        }
        try
        {
          // A retrieved license that is not a lease voids any existing lease for the product and
          // drops its plugin callback, so the two do not stay active together.
          if (RetrieveLicense(uiModel))
          {
            // A standalone license is required. Check that we are not a lease before voiding a lease.
            if (uiModel.License.NodeType != LicenseNodeType.LoanedOutToYou && VoidCloudZooLease(uiModel.License.Header.ProductId))
              m_cloud_zoo_callbacks.TryRemove(uiModel.License.Header.ProductId, out var remove);

            return licenseInstalled;
          }
        }
        catch (GetLicenseCanceledException)
        {
          // A cancelled server retry removes the attempted license from the table and ends the
          // loop.
          m_license_table.Remove(uiModel.License);
          return false/* failed */;
        }
        // As in GetLicense: a licence that was not retrieved is not kept in the table.
        m_license_table.Remove(uiModel.License);
      } // for...

      return false;
    }

    /// <summary>
    /// Finds get license from the user interface. 
    /// </summary>
    /// <param name="uiModel">
    /// UI used to obtain license.
    /// Support uiModel can only work in the Zoo server process.
    /// </param>
    /// <returns>
    /// True if license was found. False otherwise.
    /// </returns>
    public bool AskUserForLicense(LicenseUiModel uiModel)
    {
      if (m_capabilities_cache.ContainsKey(uiModel.ZooClientParameters.LicenseGuid))
      {
        uiModel.ZooClientParameters.Capabilities = m_capabilities_cache[uiModel.ZooClientParameters.LicenseGuid];
      }
      return ChangeAndSaveLicense(uiModel, true);
    }

    /// <summary>
    /// Logs in to Rhino Accounts, turning each progress step into a (description, auth URL) pair on
    /// the UI thread; the URL is filled in only while the login waits for the browser.
    /// </summary>
    public async Task LoginToCloudZooAsync(CancellationToken cancellationToken, IProgress<Tuple<string, string>> progress)
    {
      var simplifiedProgress = new Progress<ProgressInfo>(x =>
      {
        Eto.Forms.Application.Instance.Invoke(() =>
        {
          x.Metadata.TryGetValue("auth_url", out object objAuthUrl);
          progress.Report(Tuple.Create(x.Description, x.State == ProgressState.AwaitingBrowserCompletion ? objAuthUrl?.ToString() : null));
        });
      });

      await m_cloud_zoo_manager.LoginAsync(cancellationToken, simplifiedProgress);
    }

    /// <summary>
    /// Runs a lease-manager task with a timeout: headless, it waits on a pool thread and returns
    /// true; otherwise it shows a progress modal that closes when the task ends, then returns true
    /// on success, and on a fault may show the error and rerun itself if the user asks.
    /// </summary>
    private bool _PerformCloudZooTask(
      Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task> taskGenerator,
      TimeSpan timeout,
      bool canRetry,
      bool showError,
      Guid? productId = null)
    {
      // Used to cancel the task
      var cancelTokenSource = new CancellationTokenSource(timeout);

      try
      {
        // Popup window showed to the user
        ProgressModal progressModal = null;

        // Optional information used in progressModal
        Progress<ProgressInfo> progress = null;

        if (!RhinoApp.IsRunningHeadless)
        {
          // To support http browser authentication methods, we use a modal with information about the state of the requests 
          progressModal = new ProgressModal(Localization.LocalizeString("Please Wait...", 6), true);

          // Events associated with the Copy To Clipboard button
          progressModal.BrowserDidntOpenButton.Click += (object sender, EventArgs e) =>
          {
            progressModal.BrowserDidntOpenButton.Visible = false;
            progressModal.URLLabel.Visible = true;
            progressModal.URLLabel.SelectAll();
            progressModal.CopyButton.Visible = true;
            progressModal.MessageLabel.Text = LOC.STR("Copy and paste the URL below into your browser:");

            progressModal.ClientSize = new Eto.Drawing.Size(520, 200);
          };

          // Events associated with the Cancel button
          progressModal.CancelButton.Click += (object sender, EventArgs e) =>
          {
            cancelTokenSource.Cancel();
          };

          // Used to update 
          progress = new Progress<ProgressInfo>(x => {
            Eto.Forms.Application.Instance.Invoke(() => {
              if (x.State == ProgressState.AwaitingBrowserCompletion && x.Metadata.ContainsKey("auth_url"))
              {
                progressModal.URLLabel.Text = x.Metadata["auth_url"].ToString();
                progressModal.BrowserDidntOpenButton.Visible = true;
              }
              else
              {
                progressModal.URLLabel.Text = "";
                progressModal.BrowserDidntOpenButton.Visible = false;
              }
              progressModal.URLLabel.Visible = false;
              progressModal.CopyButton.Visible = false;
              progressModal.MessageLabel.Text = x.Description;
            });
          });
        }
        else
        {
          // This might block execution, so it's launched in a separate thread
          Task.Run(async () =>
          {
            await taskGenerator(cancelTokenSource.Token, progress, progressModal);
          }).Wait();

          return true;
        }

        var task = taskGenerator(cancelTokenSource.Token, progress, progressModal);
        // Closing the modal when the task ends, however it ends, is what unblocks ShowModal below.
        task.ContinueWith((completedTask) => {
          Eto.Forms.Application.Instance.Invoke(() => {
            progressModal.Close();
          });
        });

        progressModal.ShowModal(RhinoEtoApp.MainWindow);

        // If the modal closed while the task is still running, the task is cancelled and false is
        // returned.
        if (task.IsCompleted)
        {
          if (!task.IsCanceled)
          {
            if (task.Exception == null)
            {
              return true;
            }
            else
            {
              // Exception
              if (showError && _HandleCloudZooException(task.Exception.InnerException, canRetry, productId))
                // recursive call
                return _PerformCloudZooTask(taskGenerator, timeout, canRetry, showError, productId);
            }
          }
        }
        else
          cancelTokenSource.Cancel();

        return false;
      }
      finally
      {
        // Each call, including a rerun, disposes its own token source.
        if (cancelTokenSource != null)
          cancelTokenSource.Dispose();
      }
    }

    /// <summary>
    /// Logs in within ten minutes, then refreshes the avatar from the token's picture URL; errors
    /// are shown without a retry button.
    /// </summary>
    public bool LoginToCloudZoo()
    {
      Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task> taskGenerator = async (cancelToken, progress, progressModal) =>
      {
        var tuple = await m_cloud_zoo_manager.LoginAsync(cancelToken, progress).ConfigureAwait(false);
        await _UpdateLoggedInUserAvatarAsync(tuple.Item2.Picture, cancelToken, progress);
      };

      return _PerformCloudZooTask(taskGenerator, TimeSpan.FromMinutes(10), false, true);
    }

    /// <summary>
    /// Logs out within ten minutes; errors are shown without a retry button.
    /// </summary>
    public bool LogoutOfCloudZoo()
    {
      Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task> taskGenerator = async (cancelToken, progress, progressModal) =>
      {
        await m_cloud_zoo_manager.LogoutAsync(cancelToken, progress).ConfigureAwait(false);
      };

      return _PerformCloudZooTask(taskGenerator, TimeSpan.FromMinutes(10), false, true);
    }

    /// <summary>
    /// Downloads the picture and, only when an image arrives, saves it and records the URL as its
    /// version.
    /// </summary>
    private async Task _ForceUpdateLoggedInUserAvatarAsync(string pictureURL, CancellationToken cancelToken)
    {
      var image = await _GetImageFromURLAsync(pictureURL, cancelToken).ConfigureAwait(false);
      if (image != null)
      {
        LoggedInUserAvatar = image;
        LoggedInUserAvatarVersion = pictureURL;
      }
    }

    /// <summary>
    /// If a cached avatar exists for the same URL, the refresh runs in the background without being
    /// awaited; otherwise progress is reported and the download is awaited so the caller returns
    /// with the new image saved.
    /// </summary>
    private async Task _UpdateLoggedInUserAvatarAsync(string pictureURL, CancellationToken cancelToken, IProgress<ProgressInfo> progress)
    {
      var oldAvatar = LoggedInUserAvatar;
      var oldPictureURL = LoggedInUserAvatarVersion;
      if (oldAvatar != null && object.Equals(pictureURL, oldPictureURL))
        _ForceUpdateLoggedInUserAvatarAsync(pictureURL, CancellationToken.None); // throw and forgot.
      else
      {
        progress?.Report(new ProgressInfo(ProgressState.StandardProgress, null, Localization.LocalizeString("Downloading profile picture from Rhino account...", 74)));
        await _ForceUpdateLoggedInUserAvatarAsync(pictureURL, cancelToken).ConfigureAwait(false); // Wait. We don't want to download this picture two times concurrently.
      }
    }

    /// <summary>
    /// Returns null for a null URL, a non-success status or any exception; the request times out
    /// after two minutes.
    /// </summary>
    private async Task<Image> _GetImageFromURLAsync(string url, CancellationToken cancelToken)
    {
      if (url == null)
        return null;

      using (var httpClient = Proxy.CreateHttpClient())
      {
        httpClient.Timeout = TimeSpan.FromMinutes(2);

        try
        {
          var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
          var httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, cancelToken).ConfigureAwait(false);
          if (httpResponseMessage.IsSuccessStatusCode)
          {
            var stream = await httpResponseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
            return System.Drawing.Image.FromStream(stream);
          }
        }
        catch (Exception)
        {
          // Exception is swallowed by design.
        }

        return null;
      }
    }

    /// <summary>
    /// Voids the product's lease within ten minutes, without retry; errors are shown only when
    /// showError is true.
    /// </summary>
    private bool VoidCloudZooLease(Guid productId, bool showError = false)
    {
      Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task> taskGenerator = async (cancelToken, progress, progressModal) =>
      {
        await m_cloud_zoo_manager.VoidLeaseAsync(cancelToken, progress, productId).ConfigureAwait(false);
      };

      return _PerformCloudZooTask(taskGenerator, TimeSpan.FromMinutes(10), false, showError);
    }

    /// <summary>
    /// Updates licenses and sends a notification to verify the updated lease.
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="groupId">
    /// Team to use in login. null: Personal license, All: Use all license available to user, 1234: Use particular team 
    /// </param>
    /// <param name="skipLoginPrompt">
    /// Use with groupId. If login prompt will be shown if necessary. If false, an exception will be trhown instead.
    /// </param>
    /// <param name="showError"></param>
    /// <returns></returns>
    private bool UpdateCloudZooLease(Guid productId, string groupId = null, bool skipLoginPrompt = false, bool showError = true /* warning we should typically pass showError = false */)
    {
      // Callback invoked only when necessary
      Func<CancellationToken, Task<bool>> loginPrompt;
      if (skipLoginPrompt)
        loginPrompt = (cancelToken) => { return Task.FromResult(true); };
      else
        loginPrompt = ValidationClient.UI.Dialogs.ShowLoginDialogBoxTask;

      // Callback to select team from UI.
      Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> selectGroupId = (CancellationToken ct, Func<Task<OpenIDConnectToken>> getUpdatedToken) => { return Task.FromResult<string>(groupId); };

      Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task> taskGenerator = async (cancelToken, progress, progressModal) =>
      {
        await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, selectGroupId, productId, true).ConfigureAwait(false);
      };

      // canRetry is true, so a lease error can offer Try Again, and the product id lets the error
      // modal build its add-licenses link.
      return _PerformCloudZooTask(taskGenerator, TimeSpan.FromMinutes(10), true, showError, productId);
    }

    /// <summary>
    /// Requests a lease after letting the user pick "me" or one of their teams from a dropdown,
    /// then refreshes the avatar.
    /// </summary>
    private async Task<Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken>> _GetCloudZooLeaseManuallyAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress, Func<CancellationToken, Task<bool>> loginPrompt, Guid productId, string productTitle)
    {
      Func<CancellationToken, Func<Task<OpenIDConnectToken>>, Task<string>> selectGroupId = async (CancellationToken ct, Func<Task<OpenIDConnectToken>> getUpdatedToken) =>
      {
        var openIdToken = await getUpdatedToken().ConfigureAwait(false);

        return Eto.Forms.Application.Instance.Invoke(() =>
        {
          var dropdown = new DropdownModal(Localization.LocalizeString("Get a license from:", 15), hasLoadingControl: true);
          dropdown.Title = string.Format(Localization.LocalizeString("Licensing - {0}", 20), productTitle);

          // Index 0 is the user's own entry and later indexes follow the token's groups, so the
          // two lists stay aligned by index.
          var entities = new List<string>() { openIdToken.Sub };
          var entityLabels = new List<string>() { string.Format(Localization.LocalizeString("{0} (me)", 11), openIdToken.Name) };

          foreach (RhinoAccountsGroup @group in openIdToken.AllGroups.Values)
          {
            entities.Add(group.Id);
            entityLabels.Add(group.Name);
          }

          dropdown.EntityList.DataStore = entityLabels;
          dropdown.EntityList.SelectedIndex = 0;

          int selectedIndex = -1;

          // Cancelling the operation closes the dropdown, which leaves no selection and ends in
          // OperationCanceledException.
          ct.Register(() =>
          {
            Eto.Forms.Application.Instance.AsyncInvoke(() =>
            {
              // Close the modal if the task is cancelled.
              dropdown.Close();
            });
          });

          // Both Try Again and activating an entry close the dropdown and record the selected row.
          EventHandler<EventArgs> DropdownCloseHandler = (object sender, EventArgs e) =>
          {
            dropdown.Close();
            selectedIndex = dropdown.EntityList.SelectedIndex;
          };

          dropdown.OnTryAgainButtonClicked += DropdownCloseHandler;
          dropdown.EntityList.Activated += DropdownCloseHandler;

          dropdown.EntityList.Size = new Eto.Drawing.Size(-1, 200);

          dropdown.ShowModal(RhinoEtoApp.MainWindow);

          // No selection means the dropdown was closed another way, which cancels the lease
          // request.
          if (selectedIndex < 0)
            throw new OperationCanceledException();

          // Choosing "me" returns null, which asks for a personal lease; any other row returns
          // that team's id.
          return selectedIndex == 0 ? null : entities[selectedIndex];
        });
      };

      var tuple = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, selectGroupId, productId, false).ConfigureAwait(false);
      await _UpdateLoggedInUserAvatarAsync(tuple.Item3.Picture, cancelToken, progress).ConfigureAwait(false);
      return tuple;
    }

    /// <summary>
    /// Tries a personal lease, then each team, then, when the token is more than ten seconds old,
    /// refreshes it and retries if new teams appeared; the known no-license, no-seat, expired and
    /// billing errors are collected and turned into one readable exception.
    /// </summary>
    private async Task<Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken>> _GetCloudZooLeaseAutomaticallyAsync(CancellationToken cancelToken, IProgress<ProgressInfo> progress, Func<CancellationToken, Task<bool>> loginPrompt, Guid productId, string productTitle)
    {
      // First try personal licenses
      Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken> tuple = null;
      TelteRaCloudZooServerException lastException = null; // Last known exception while getting all licenses for the Personal Account.
      var userLicensesExceptions = new String[] { "ErrorUserLeaseNoLicenses", "ErrorUserLeaseNoValidSeats", "ErrorUserLeaseLicensesExpired", "ErrorSeatBillingNotSupported", "ErrorHourlyBillingNotSupported" };
      try
      {
        // Only the listed personal-lease errors are caught and remembered; any other error ends
        // the method.
        tuple = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, (CancellationToken ct, Func<Task<OpenIDConnectToken>> getUpdatedToken) => { return Task.FromResult<string>(null); }, productId, false).ConfigureAwait(false);

      }
      catch (TelteRaCloudZooServerException ex) when (ex.Data.Contains("Error") && userLicensesExceptions.Contains(ex.Data["Error"].ToString()))
      {
        lastException = ex;
      }

      var openIdToken = m_cloud_zoo_manager.OpenIDConnectToken;

      // Then try with each group
      var listExceptions = new List<Tuple<TelteRaCloudZooServerException, RhinoAccountsGroup>>();
      var groupExceptions = new String[] { "ErrorGroupLeaseNoLicenses", "ErrorGroupLeaseNoValidSeats", "ErrorGroupLeaseLicensesExpired", "ErrorSeatBillingNotSupported", "ErrorHourlyBillingNotSupported" };
      if (tuple == null && openIdToken != null)
      { 
        // Stops at the first team that grants a lease; listed team errors are collected with the
        // team they came from.
        foreach (var group in openIdToken.AllGroups.Values)
        {
          try
          {
            tuple = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, (CancellationToken ct, Func<Task<OpenIDConnectToken>> getUpdatedToken) => {return Task.FromResult<string>(group.Id);}, productId, false).ConfigureAwait(false);
          }
          catch (TelteRaCloudZooServerException ex) when (ex.Data.Contains("Error") && groupExceptions.Contains(ex.Data["Error"].ToString()))
          {
            listExceptions.Add(Tuple.Create(ex, group));
          }

          if (tuple != null)
            break;
        }

        // If there is not a valid group for this open id
        // we might need to renew the token before we try again

        var lastUpdateTime = openIdToken.UpdatedAt;

        // Example: a token updated a minute ago is refreshed, one updated five seconds ago is not.
        if (tuple == null && lastUpdateTime.HasValue && DateTime.UtcNow - TimeSpan.FromSeconds(10) > lastUpdateTime.Value)
        {
          var sCurrentGroups = new HashSet<string>(openIdToken.AllGroups.Keys);

          try
          {
            // A failed refresh of these exception types keeps the previous token.
            openIdToken = await m_cloud_zoo_manager.UpdateOpenIDConnectTokenAsync(cancelToken, progress);
          }
          catch (Exception ex) when (ex is RhinoAccountsException || ex is TelteRaCloudZooException)
          {
          }

          var currentGroups = new HashSet<string>(openIdToken.AllGroups.Keys);
          // Another option would be only use the selected groups in the UI modal, but we need to modify code there since groups are passed by a callback

          if (!currentGroups.IsSubsetOf(sCurrentGroups))
          {
            // New groups since the last login
            foreach (var group in openIdToken.AllGroups.Values)
            {
              try
              {
                tuple = await m_cloud_zoo_manager.GetLeaseAsync(cancelToken, progress, loginPrompt, (CancellationToken ct, Func<Task<OpenIDConnectToken>> getUpdatedToken) => { return Task.FromResult<string>(group.Id); }, productId, false).ConfigureAwait(false);
              }
              catch (TelteRaCloudZooServerException ex) when (ex.Data.Contains("Error") && groupExceptions.Contains(ex.Data["Error"].ToString()))
              {
                listExceptions.Add(Tuple.Create(ex, group));
              }               
              if (tuple != null)
                break;
            }
          }
        }

      }

      // If everything was successful, updateLoggedInUserAvatar will download/update user's avatar.
      if (tuple != null)
      {
        await _UpdateLoggedInUserAvatarAsync(tuple.Item3.Picture, cancelToken, progress).ConfigureAwait(false);
        return tuple;
      }
      
      // With no team errors, a remembered personal error is rewritten into a message naming the
      // user and product, or rethrown as is for other codes; with no error at all the method
      // returns null.
      if (listExceptions.Count == 0)
      {
        if (lastException != null)
        {
          // Custom error
          if (lastException.Data["Error"].ToString() == "ErrorUserLeaseNoValidSeats")
          {
            var newEx = new TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("All licenses in your Rhino Account ({0} - {1}) for {2} are being used.", 34), openIdToken?.Name, openIdToken?.Emails.First(), productTitle), null);
            newEx.Data["Error"] = "ErrorUserLeaseNoValidSeats";
            newEx.Data["Description"] = newEx.Message;
            throw newEx;
          }

          if (lastException.Data["Error"].ToString() == "ErrorUserLeaseLicensesExpired")
          {
            var newEx = new TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("The licenses for {0} in your Rhino Account ({1} - {2}) have expired.", 48), productTitle, openIdToken?.Name, openIdToken?.Emails.First()), null);
            newEx.Data["Error"] = "ErrorUserLeaseLicensesExpired";
            newEx.Data["Description"] = newEx.Message;
            throw newEx;
          }

          if (lastException.Data["Error"].ToString() == "ErrorUserLeaseNoLicenses")
          {
            var newEx = new TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("There are no licenses for {0} in your Rhino account ({1} - {2}).", 53), productTitle, openIdToken?.Name, openIdToken?.Emails.First()), null);
            newEx.Data["Error"] = "ErrorUserLeaseNoLicenses";
            newEx.Data["Description"] = newEx.Message;
            throw newEx;
          }

          throw lastException;
        }
      }
      else
      {
        // Custom error messages
        if (listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseNoValidSeats").Count > 1)
        {
          var errorIn = string.Join("','", listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseNoValidSeats").Select(x => x.Item2.Name));
          var newEx = new TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("All licenses for {0} in the teams '{1}' are being used.", 57), productTitle, errorIn), null);
          newEx.Data["Error"] = "ErrorGroupLeaseNoValidSeats";
          newEx.Data["Description"] = newEx.Message;
          throw newEx;
        }
        else if (listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseNoValidSeats").Count == 1)
        {
          var errorIn = listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseNoValidSeats").Select(x => x.Item2.Name).First();
          var newEx = new TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("All licenses for {0} in the team '{1}' are being used.", 58), productTitle, errorIn), null);
          newEx.Data["Error"] = "ErrorGroupLeaseNoValidSeats";
          newEx.Data["Description"] = newEx.Message;
          throw newEx;
        }
        else if (listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseLicensesExpired").Count > 1)
        {
          var errorIn = string.Join("','", listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseLicensesExpired").Select(x => x.Item2.Name));
          var newEx = new TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("The licenses for {0} in the teams '{1}' have expired.", 59), productTitle, errorIn), null);
          newEx.Data["Error"] = "ErrorGroupLeaseLicensesExpired";
          newEx.Data["Description"] = newEx.Message;
          throw newEx;
        }
        else if (listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseLicensesExpired").Count == 1)
        {
          var errorIn = listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseLicensesExpired").Select(x => x.Item2.Name).First();
          var newEx = new TelteRaCloudZooServerException(string.Format(Localization.LocalizeString("The licenses for {0} in the team '{1}' have expired.", 60), productTitle, errorIn), null);
          newEx.Data["Error"] = "ErrorGroupLeaseLicensesExpired";
          newEx.Data["Description"] = newEx.Message;
          throw newEx;
        }
        else if (listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseNoLicenses").Count > 1)
        {
          // The no-licenses message lists the names of every team that failed, and mentions the
          // personal account too when it had no licenses either.
          var teams = listExceptions.Select(x => x.Item2.Name);
          var teamsIn = string.Join("', '", teams);

          string message;
          if (lastException != null && lastException.Data["Error"].ToString() == "ErrorUserLeaseNoLicenses")
            message = string.Format(Localization.LocalizeString("There are no licenses for {0} in your Rhino account ({1} - {2}) or in the the teams '{3}'.", 61), productTitle, openIdToken?.Name, openIdToken?.Emails.First(), teamsIn);
          else
            message = string.Format(Localization.LocalizeString("There are no licenses for {0} in the teams '{1}'.", 62), productTitle, teamsIn);

          var newEx = new TelteRaCloudZooServerException(message, null);
          newEx.Data["Error"] = "ErrorGroupLeaseNoLicenses";
          newEx.Data["Description"] = newEx.Message;
          throw newEx;
        }
        else if (listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseNoLicenses").Count == 1)
        {
          var teamsIn = listExceptions.FindAll(x => x.Item1.Data["Error"].ToString() == "ErrorGroupLeaseNoLicenses").Select(x => x.Item2.Name).FirstOrDefault();

          string message;
          if (lastException != null && lastException.Data["Error"].ToString() == "ErrorUserLeaseNoLicenses")
            message = string.Format(Localization.LocalizeString("There are no licenses for {0} in your Rhino account ({1} - {2}) or in the the team '{3}'.", 63), productTitle, openIdToken?.Name, openIdToken?.Emails.First(), teamsIn);
          else
            message = string.Format(Localization.LocalizeString("There are no licenses for {0} in the team '{1}'.", 64), productTitle, teamsIn);

          var newEx = new TelteRaCloudZooServerException(message, null);
          newEx.Data["Error"] = "ErrorGroupLeaseNoLicenses";
          newEx.Data["Description"] = newEx.Message;
          throw newEx;
        }

        throw listExceptions.First().Item1; // rethrow first
      }
      return tuple;
    }

    /// <summary>
    /// Shows an error for a failed lease task and returns whether it should be retried: lease
    /// errors get a modal whose buttons depend on the error, an account mismatch gets a
    /// notification and no retry, and anything else gets a message box with Retry when allowed.
    /// </summary>
    private bool _HandleCloudZooException(Exception e, bool canRetry, Guid? productId)
    {
      Rhino.UI.Dialogs.KillSplash();
      var leaseErrors = new string[] { "ErrorUserLeaseNoLicenses", "ErrorGroupLeaseNoLicenses", "ErrorUserLeaseNoValidSeats", "ErrorGroupLeaseNoValidSeats", "ErrorUserLeaseLicensesExpired", "ErrorGroupLeaseLicensesExpired" };
      // The error codes are compared as objects, so a code stored as a string in Data matches, and
      // a Description must be present for the modal text.
      if (e is TelteRaCloudZooServerException && e.Data.Contains("Error") && e.Data.Contains("Description") && ((IEnumerable<object>)leaseErrors).Contains(e.Data["Error"]))
      {
        string error = e.Data["Error"].ToString();
        var errorModal = new CloudZooLeaseErrorModal();
        bool shouldRetry = false;
        errorModal.Message.Text = e.Data["Description"].ToString();

        errorModal.AddLicenseButton.Click += (object sender, EventArgs eventArgs) =>
        {
          // The add-licenses button opens a web page whose query names the product, when a product
          // id was given.
          NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);
          query["productIds[]"] = productId?.ToString();
          query["controller"] = "add_licenses";
          TelteRa.Utilities.OpenResourceWithSystem("https://www.rhino3d.com/licenses?" + query.ToString());
        };
        errorModal.JoinTeamButton.Click += (object sender, EventArgs eventArgs) =>
        {
          TelteRa.Utilities.OpenResourceWithSystem("https://www.rhino3d.com/licenses/help/join_team");
        };
        errorModal.ContactAdminsButton.Click += (object sender, EventArgs eventArgs) =>
        {
          TelteRa.Utilities.OpenResourceWithSystem("https://www.rhino3d.com/licenses/help/contact_team_admins");
        };
        errorModal.TryAgainButton.Click += (object sender, EventArgs eventArgs) =>
        {
          shouldRetry = true;
          errorModal.Close();
        };
        // Try Again is the only way for this modal to ask for a retry, and it appears only when
        // canRetry is set.
        errorModal.TryAgainButton.Visible = canRetry;

        // No-license errors hide the contact-admins button, personal seat or expiry errors also
        // hide join-team, and team seat or expiry errors hide only join-team.
        switch (error)
        {
          case "ErrorUserLeaseNoLicenses":
          case "ErrorGroupLeaseNoLicenses":
            errorModal.ContactAdminsButton.Visible = false;
            break;
          case "ErrorUserLeaseNoValidSeats":
          case "ErrorUserLeaseLicensesExpired":
            errorModal.ContactAdminsButton.Visible = false;
            errorModal.JoinTeamButton.Visible = false;
            break;
          case "ErrorGroupLeaseNoValidSeats":
          case "ErrorGroupLeaseLicensesExpired":
            errorModal.JoinTeamButton.Visible = false;
            break;
        }

        errorModal.ShowModal(RhinoEtoApp.MainWindow);
        return shouldRetry;
      }

      if (e is RhinoAccountsAuthTokenMismatchException)
      {
        var notification = new Notification()
        {
          Title = Localization.LocalizeString("Conflicting Accounts", 65),
          Description = e.Message,
          Message = e.Message,
          ConfirmButtonTitle = Localization.LocalizeString("Close Rhino and Switch Accounts", 66),
          SeverityLevel = Notification.Severity.Error
        };
        // Primary logs out of the account; either button removes the notification from the center.
        notification.ButtonClicked = (buttonType) =>
        {
          if (buttonType == ButtonType.Primary)
            LogoutOfCloudZoo();
          NotificationCenter.Notifications.Remove(notification);
        };
        NotificationCenter.Notifications.Insert(0, notification);
        notification.ShowModal();
        return false;
      }

      return Rhino.UI.Dialogs.ShowMessage(e.Message, "", canRetry ? ShowMessageButton.RetryCancel : ShowMessageButton.OK, ShowMessageIcon.Error) == ShowMessageResult.Retry;
    }

    /// <summary>
    /// Try to get license using Horde, and throw exception is something went wrong.
    /// </summary>
    /// <param name="uiModel"></param>
    /// <returns>
    /// Returns false if aborted
    ///  </returns>
    private bool GetCloudZooLease(LicenseUiModel uiModel)
    {
      if (uiModel?.ZooClientParameters?.OnLeaseChanged == null)
        return false;

      Func<CancellationToken, IProgress<ProgressInfo>, ProgressModal, Task> taskGenerator = async (cancelToken, progress, progressModal) =>
      {
        // last parameter should be null if we are in setPreference, but there is no flag in ZooClientParameters yet
        Func<CancellationToken, Task<bool>> loginPrompt;
        // When the model skips the login prompt the confirmation always answers yes; otherwise the
        // progress modal switches to a yes/no layout.
        if (uiModel.SkipLoginPrompt)
          loginPrompt = (loginPromptCancelToken) => Task.FromResult(true);
        else
          loginPrompt = async (loginPromptCancelToken) =>
          {
            bool result = false;
            using (var cts = new CancellationTokenSource())
            using (var linkedCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, loginPromptCancelToken))
            {
              await Eto.Forms.Application.Instance.InvokeAsync(() =>
              {
                Rhino.UI.Dialogs.KillSplash();
                progressModal.YesButton.Click += (object sender, EventArgs e) =>
                {
                  result = true;
                  cts.Cancel();
                };
                progressModal.NoButton.Click += (object sender, EventArgs e) =>
                {
                  cts.Cancel();
                };

                // Transform this modal to a dialog that asks for permission to login
                progressModal.SwitchToNotLoggedInLayout();
              });

              try
              {
                // Waits until Yes or No cancels the local source or the outer token is cancelled;
                // result is true only after Yes.
                await Task.Delay(-1, linkedCancelTokenSource.Token);
              }
              catch (OperationCanceledException)
              {
                // Do nothing
              }
              finally
              {
                // The modal goes back to its progress layout however the wait ended.
                await Eto.Forms.Application.Instance.InvokeAsync(() =>
                {
                  progressModal.SwitchToProgressLayout();
                });
              }
            }
            return result;
          };

        Tuple<LeaseToken, OAuth2Token, OpenIDConnectToken> tuple;
        // The ManualEntitySelection setting chooses the dropdown over the automatic search of
        // personal and team licenses.
        bool manualSelection = m_settings.GetBool("ManualEntitySelection", false);
        if (manualSelection)
          tuple = await _GetCloudZooLeaseManuallyAsync(cancelToken, progress, loginPrompt, uiModel.License.Header.ProductId, uiModel.ZooClientParameters.ProductTitle).ConfigureAwait(false);
        else
          tuple = await _GetCloudZooLeaseAutomaticallyAsync(cancelToken, progress, loginPrompt, uiModel.License.Header.ProductId, uiModel.ZooClientParameters.ProductTitle).ConfigureAwait(false);

        // Calls the plugin's delegate synchronously with the new lease, registers it for later
        // lease events, then builds the license record with the plugin's guid as PluginId,
        // replaces the table entry and writes the file.
        Action setData = () =>
        {
          var licenseLease = LicenseLeaseFromLeaseToken(tuple.Item1, tuple.Item3);
          var eventArgs = new LicenseLeaseChangedEventArgs(licenseLease);

          Icon icon = null;
          uiModel.ZooClientParameters.OnLeaseChanged(eventArgs, out icon);
          m_cloud_zoo_callbacks[uiModel.License.Header.ProductId] = uiModel.ZooClientParameters.OnLeaseChanged;

          var license = ZooLicenseFromLeaseToken(tuple.Item1, tuple.Item3, icon);
          license.Header.PluginId = uiModel.ZooClientParameters.ProductGuid; // Replace ProductId with the Guid of the license (it is automatically removed with Hordes lease/despense)
          m_license_table.ReplaceLicense(license);
          license.Write();
        };
        // Without a UI this runs on the task's own thread; otherwise it runs on the UI thread.
        if (RhinoApp.IsRunningHeadless)
          setData();
        else
          Eto.Forms.Application.Instance.Invoke(setData);

      } ; // taskGenerator

      // Errors offer Try Again, and the product id lets the error modal build its add-licenses
      // link.
      return _PerformCloudZooTask(taskGenerator, TimeSpan.FromMinutes(10), true, true, uiModel.License.Header.ProductId);
    }

    /// <summary>
    /// Writes a lease license into Rhino's license folder
    /// </summary>
    private ZooLicense InstallNetworkLicense(
      Guid productId,
      LicenseNodeType nodeType,
      int productBuildType, 
      ZooLicenseHeader licenseHeader)
    {
      var license = new ZooLicense();
      license.Owner = ZooClientSettings.LocalHostName();
      license.NodeType = nodeType;

      if (licenseHeader != null)
      {
        license.Header.PluginId = licenseHeader.PluginId;
        license.Header.LicenseId = licenseHeader.LicenseId;
        license.Header.ProductId = licenseHeader.ProductId;
        license.Header.BuildType = licenseHeader.BuildType;
        license.Header.LicenseInstance = 0; // Client, not LoanedOutToYou
      }
      else
      {
        license.Header.PluginId = ClientManager.AssemblyGuid();
        license.Header.LicenseId = Guid.NewGuid();
        license.Header.ProductId = productId;
        license.Header.BuildType = (Rhino.PlugIns.LicenseBuildType)productBuildType;
        license.Header.LicenseInstance = 0; // Client, not LoanedOutToYou
      }



      if (license.IsValid())
      {
        //Check if the folder has been created on every user, if not create it
        if (!ZooClientSettings.ElevateAndCreateLicenseFolder(false))
        {
          // This should not happen as elevation should be done a license check time
          System.Diagnostics.Debug.Assert(false, "License folder not found. License should have never been check-validated");
          return null;
        }

        if (license.Write())
        {
          m_license_table.ReplaceLicense(license);
          return license;
        }
      }
      return null;
    }

    /// <summary>
    /// Finds a license file
    /// </summary>
    private bool FindLicenseFile(ZooLicenseHeader licenseHeader)
    {
      bool isFileInLicenseFolder = false;
      if (licenseHeader != null)
      {
        isFileInLicenseFolder = ZooLicense.FileExists(ZooClientSettings.LicensePath(licenseHeader));
        if (!isFileInLicenseFolder)
        {
          isFileInLicenseFolder = ZooLicense.FileExists(ZooClientSettings.LicensePath(licenseHeader, true));
        }
      }
      return isFileInLicenseFolder;
    }

    /// <summary>
    /// Modify an existing license to be a network seat license.
    /// </summary>
    /// <param name="license">
    /// License to modify
    /// </param>
    /// <returns>
    /// False if the license is invalid.
    /// </returns>
    private bool SetAsNetworkLicense(ZooLicense license)
    {
      bool result = false;
      if (license != null)
      {
        Guid productId = license.Header.ProductId;
        license.Initialize();
        license.Owner = ZooClientSettings.LocalHostName();
        license.NodeType = LicenseNodeType.NetworkSeat;
        license.Header.ProductId = productId;
        license.Header.LicenseId = Guid.NewGuid();
        result = license.IsValid();
      }
      return result;
    }

    /// <summary>
    /// Returns a network license to the server. Only needs to check if the product path and the license id match.
    /// </summary>
    /// <param name="productPath">
    /// Product path string provided by the caller. If this path matches the path in the license file, then
    /// the caller is the product associated with the license.
    /// </param>
    /// <param name="productId">
    /// The id of the product to return.
    /// </param>
    /// <returns>
    /// True if found. False if not found.
    /// </returns>
    public bool ReturnLicense(string productPath, Guid productId)
    {
      if (String.IsNullOrEmpty(productPath) || productId.Equals(Guid.Empty))
      {
        return false;
      }
      
      if (!IsCoreRhino(productPath, productId))
      {
        if (!IsCallerSignedByTelteRa(productPath))
        {
          return false;
        }
      }

      return ReturnLicense(productId);
    }

    /// <summary>
    /// Gives a loaned seat back to the Zoo server; a server error shows a warning but the license
    /// still leaves the table, and the result is whether that removal worked.
    /// </summary>
    public bool ReturnLicense(Guid productId)
    {
      lock (m_lock)
      {
        ZooLicense license = m_license_table.FindLoanedOutLicense(productId);
        if (license == null)
        {
          return false;
        }

        // Only seats in the LoanedOutToYou state are returned to the server.
        if (LicenseStateType.LoanedOutToYou != license.Status.StateType)
        {
          return false;
        }

        string serviceHost = ZooClientSettings.ChannelHostName();
        if (String.IsNullOrEmpty(serviceHost))
        {
          ValidationClient.UI.Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 84));
          return false;
        }

        try
        {
          var capabilities = m_capabilities_cache[productId];
          var user = GetZooLicenseUser(capabilities);
          using (ClientChannel channel = new ClientChannel())
          {
            channel.Create(serviceHost);
            channel.LoanInLicense(user, license.Header);
          }
        }
        catch (ClientChannelException e)
        {
          ValidationClient.UI.Dialogs.MessageBoxWarning(e.Message);
        }

        // Remove license from user interface
        return m_license_table.RemoveLicense(license);
      }
    }

    /// <summary>
    /// Turns a loaned seat into a checkout on the server; only a reply in the CheckedOut state is
    /// stored, and the result is whether the license file was written.
    /// </summary>
    public bool CheckOutLicense(Guid productId)
    {
      lock (m_lock)
      {
        ZooLicense license = m_license_table.FindLoanedOutLicense(productId);
        if (license == null)
        {
          return false;
        }

        if (LicenseStateType.LoanedOutToYou != license.Status.StateType)
        {
          return false;
        }

        string serviceHost = ZooClientSettings.ChannelHostName();
        if (String.IsNullOrEmpty(serviceHost))
        {
          ValidationClient.UI.Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 85));
          return false;
        }

        ZooLicenseStatus status = null;
        try
        {
          var capabilities = m_capabilities_cache[productId];
          var user = GetZooLicenseUser(capabilities);
          ClientChannel channel = new ClientChannel();
          channel.Create(serviceHost);
          status = channel.CheckOutLicense(user, license.Header);
          channel.Dispose();
        }
        catch (ClientChannelException e)
        {
          ValidationClient.UI.Dialogs.MessageBoxWarning(e.Message);
          return false;
        }

        // A null status or any other state leaves the local license unchanged.
        if (status != null)
        {
          if (LicenseStateType.CheckedOut == status.StateType)
          {
            license.Status = status;
            return license.Write();
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Checks a checkout back in and deletes the checkout file; returns true whenever a checked-out
    /// license was found, even if the server could not be reached.
    /// </summary>
    public bool CheckInLicense(Guid productId)
    {
      lock (m_lock)
      {
        ZooLicense license = m_license_table.FindCheckedOutLicense(productId);
        if (license == null)
        {
          return false;
        }

        if (LicenseStateType.CheckedOut != license.Status.StateType)
        {
          return false;
        }

        string serviceHost = ZooClientSettings.ChannelHostName();
        if (string.IsNullOrEmpty(serviceHost))
        {
          ValidationClient.UI.Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 86));
          return false;
        }

        ZooLicenseStatus status = null; // ensure the checkin failed case sets status as invalid

        try
        {
          var capabilities = m_capabilities_cache[productId];
          var user = GetZooLicenseUser(capabilities);
          ClientChannel channel = new ClientChannel();
          channel.Create(serviceHost);
          status = channel.CheckInLicense(user, license.Header);
          channel.Dispose();
        }
        catch (ClientChannelException)
        {
        }
        // zoo must leasein before we delete the checkout else if any exception caught above during the leasein
        // then we have no matching license at all = bad
        if (status != null)
        {
          license.Status = status;
        }
        else
        {
          string s1 = String.Format(Localization.LocalizeString("Your {0} license has been checked in.\n\nThis change will not take effect until you restart Rhino.", 49), license.Header.ProductTitle);
          ValidationClient.UI.Dialogs.MessageBoxInformation(null, s1);

          license.Status.StateType = LicenseStateType.LoanedOutToYou;
          license.Status.Sessions.Clear();
          license.Status.DateUpdated = DateTime.UtcNow;
          license.Status.DateToExpireCheckOut = null;
        }
        // delete the checkout now
        ZooLicense.Delete(ZooClientSettings.LicenseCheckoutPath(license.Header));
        // all done!
        return true;
      }
    }

    /// <summary>
    /// Deletes the license file of a product after the user confirms, so the next Rhino start asks
    /// for a new license; checked-out licenses are refused and the table entry is not removed here.
    /// </summary>
    public bool ConvertLicense(Guid productId)
    {
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license == null)
      {
        string s1 = Localization.LocalizeString("Unable to convert license. Product license not found.", 50);
        ValidationClient.UI.Dialogs.MessageBoxError(null, s1);
        return false;
      }
      if (license.IsNetworkCheckedOut())
      {
        ValidationClient.UI.Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to convert checked out license to standalone license. Please check in your license and try again.", 51));
        return false;
      }
      string license_filename = ZooClientSettings.LicensePath(license.Header);
      if (!ZooLicense.FileExists(license_filename))
      {
        license_filename = ZooClientSettings.LicensePath(license.Header);
        if (!ZooLicense.FileExists(license_filename))
        {
          ValidationClient.UI.Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to convert license. License file not found.", 52));
          return false;
        }
      }

      string message = Localization.LocalizeString("Your license will be deleted.\n\nNext time you start Rhino, you will be asked for a new license. You may need to validate your license again.\n\nDo you want to delete your current license?", 199);
      if (Eto.Forms.MessageBox.Show((string)null, message, Eto.Forms.MessageBoxButtons.YesNo, Eto.Forms.MessageBoxType.Question, Eto.Forms.MessageBoxDefaultButton.Default) != Eto.Forms.DialogResult.Yes)
        return false;

      if (ZooLicense.Delete(license_filename))
      {
        ValidationClient.UI.Dialogs.MessageBoxInformation(null, Localization.LocalizeString("This change will not take effect until you restart Rhino", 200));
        return true;
      }
      ValidationClient.UI.Dialogs.MessageBoxWarning(string.Format(Localization.LocalizeString("Unable to convert {0} license.", this, 72), license.Header.ProductTitle));
      return false;
    }

    /// <summary>
    /// Deletes both the local standalone file and the local network file for the product, then
    /// removes its table entry; false when the product has no license.
    /// </summary>
    public bool DeleteLicense(Guid productId)
    {
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license != null)
      {
        ZooLicense.Delete(ZooClientSettings.LicensePath(license.Header, forceLocalPath: true));
        ZooLicense.Delete(ZooClientSettings.LicensePath(license.Header, isNetwork: true, forceLocalPath: true));
        return m_license_table.RemoveLicense(license);
      }
      return false;
    }

    /// <summary>
    /// Reports the product's license as -1 when none exists, then by the first check that matches:
    /// 0 standalone, 1 network, 2 loaned to this computer, and 3 for anything else.
    /// </summary>
    public int GetLicenseType(Guid productId)
    {
      int licenseType = -1; // unknown

      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license != null)
      {
        if (license.IsStandalone())
        {
          licenseType = 0; // standalone
        }
        else if (license.IsNetwork())
        {
          licenseType = 1; // network
        }
        else if (license.IsNetworkLoanedOut())
        {
          licenseType = 2; // loaned to computer
        }
        else
        {
          licenseType = 3; // network checked out
        }
      }
      return licenseType;
    }

    /// <summary>
    /// Asks the Zoo server whether checkout is allowed; passing per-core support makes the request
    /// carry this machine's processor count, and any channel error shows a warning and gives false.
    /// </summary>
    public bool IsCheckOutEnabled()
    {
      string serviceHost = ZooClientSettings.ChannelHostName();
      if (String.IsNullOrEmpty(serviceHost))
      {
        ValidationClient.UI.Dialogs.MessageBoxWarning(Localization.LocalizeString("Unable to find a Zoo server.", 73));
        return false;
      }

      try
      {
        ZooLicenseUser zooUser = GetZooLicenseUser(LicenseCapabilities.SupportsZooPerCore |
                                                   LicenseCapabilities.SupportsZooPerUser);
        ClientChannel channel = new ClientChannel();
        channel.Create(serviceHost);
        bool result = channel.IsCheckOutEnabled(zooUser);
        channel.Dispose();
        return result;
      }
      catch (ClientChannelException e)
      {
        ValidationClient.UI.Dialogs.MessageBoxWarning(e.Message);
      }
      return false;
    }

    /// <summary>
    /// Builds one status per table license with local-time dates and, for leases, whether the
    /// manager still holds a token and its expiry; returns null rather than an empty array when the
    /// table is empty.
    /// </summary>
    public LicenseStatus[] GetLicenseStatus()
    {
      List<LicenseStatus> license_statuses = new List<LicenseStatus>();
      foreach (ZooLicense zl in m_license_table)
      {
        LicenseStatus ls = new LicenseStatus();
        ls.PluginId = zl.Header.PluginId;
        ls.ProductId = zl.Header.ProductId;
        ls.BuildType = zl.Header.BuildType;
        ls.LicenseTitle = zl.Data.LicenseTitle;
        ls.SerialNumber = zl.Data.SerialNumber;
        if (zl.Data.DateToExpire.HasValue)
        {
          ls.ExpirationDate = zl.Data.DateToExpire.Value.ToLocalTime();
        }

        if (zl.IsStandalone())
        {
          ls.LicenseType = LicenseType.Standalone;
        }
        else if (zl.IsNetwork())
        {
          ls.LicenseType = LicenseType.Network;
        }
        else if (zl.IsNetworkLoanedOut())
        {
          ls.LicenseType = LicenseType.NetworkLoanedOut;
        }
        else if (zl.IsCloudZoo())
        {
          m_cloud_zoo_manager.LeaseTokens.TryGetValue(zl.Header.ProductId, out LeaseToken leaseToken);

          ls.CloudZooLeaseIsValid = leaseToken != null;
          if (leaseToken != null)
          {
            ls.CloudZooLeaseExpiration = leaseToken.Exp;
          }

          ls.LicenseType = LicenseType.CloudZoo;
        }
        else
        {
          ls.LicenseType = LicenseType.NetworkCheckedOut; // ie not LoanedOutToYou or CloudZoo
          if (zl.Status.DateToExpireCheckOut.HasValue)
          {
            ls.CheckOutExpirationDate = zl.Status.DateToExpireCheckOut.Value.ToLocalTime();
          }
        }
        ls.RegisteredOwner = zl.Data.RegisteredOwner;
        ls.RegisteredOrganization = zl.Data.RegisteredOrganization;
        ls.ProductIcon = zl.Data.ProductIcon;
        license_statuses.Add(ls);
      }
      if (license_statuses.Count == 0)
      {
        return null;
      }
      return license_statuses.ToArray();
    }

    /// <summary>
    /// Gets LicenseStatus for a given productId
    /// </summary>
    /// <param name="productId">
    /// The productId to filter LicenseStatus by
    /// </param>
    /// <returns>
    /// A LicenseStatus for productId or null if no license with product Id exists
    /// </returns>
    /// <remarks>
    /// The data returned in the LicenseStatus may be out of date. This method should be called
    /// after a license is validated with the VerifyLicenseKey method.to get the most up to date
    /// information about a product's license.
    /// </remarks>
    public LicenseStatus GetOneLicenseStatus(Guid productId)
    {
      LicenseStatus rc = null;

      ZooLicense zl = m_license_table.FindLicenseByProductId(productId);
      if (zl != null)
      {
        rc = new LicenseStatus();
        rc.PluginId = zl.Header.PluginId;
        rc.ProductId = zl.Header.ProductId;
        rc.BuildType = zl.Header.BuildType;
        rc.LicenseTitle = zl.Data.LicenseTitle;
        rc.SerialNumber = zl.Data.SerialNumber;
        if (zl.Data.DateToExpire.HasValue)
        {
          rc.ExpirationDate = zl.Data.DateToExpire.Value.ToLocalTime();
        }

        if (zl.IsStandalone())
        {
          rc.LicenseType = LicenseType.Standalone;
        }
        else if (zl.IsNetwork())
        {
          rc.LicenseType = LicenseType.Network;
        }
        else if (zl.IsNetworkLoanedOut())
        {
          rc.LicenseType = LicenseType.NetworkLoanedOut;
        }
        else if (zl.IsCloudZoo())
        {
          m_cloud_zoo_manager.LeaseTokens.TryGetValue(zl.Header.ProductId, out LeaseToken leaseToken);

          rc.CloudZooLeaseIsValid = (leaseToken != null);
          if (leaseToken != null)
          {
            rc.CloudZooLeaseExpiration = leaseToken.Exp;
          }

          rc.LicenseType = LicenseType.CloudZoo;
        }
        else
        {
          rc.LicenseType = LicenseType.NetworkCheckedOut; // ie not LoanedOutToYou or CloudZoo
          if (zl.Status.DateToExpireCheckOut.HasValue)
          {
            rc.CheckOutExpirationDate = zl.Status.DateToExpireCheckOut.Value.ToLocalTime();
          }
        }
        rc.RegisteredOwner = zl.Data.RegisteredOwner;
        rc.RegisteredOrganization = zl.Data.RegisteredOrganization;
        rc.ProductIcon = zl.Data.ProductIcon;
      }

      return rc;
    }

    // timer to periodically update LoanedOutToYou and networkcheckedout licenses
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
      lock (m_lock)
      {
        if ((m_license_table.LoanedOutLicenseCount() + m_license_table.CheckedOutLicenseCount()) > 0)
        {
          string serviceHost = ZooClientSettings.ChannelHostName();
          if (!String.IsNullOrEmpty(serviceHost))
          {
            try
            {
              ClientChannel channel = new ClientChannel();
              channel.Create(serviceHost);
              foreach (ZooLicense license in m_license_table)
              {
                // no update for cloud zoo licenses
                if ((LicenseStateType.LoanedOutToYou == license.Status.StateType) || 
                    (LicenseStateType.CheckedOut == license.Status.StateType))

                {
                  var capabilities = m_capabilities_cache[license.Header.ProductId];
                  var user = GetZooLicenseUser(capabilities);
                  channel.UpdateLicense(user, license.Header);
                }
              }
              channel.Dispose();
              channel = null;
            }
            catch
            {
            }
          }
        }
      }
    }


    /// <summary>
    /// Loans every loaned seat back in over one channel, ignoring errors, then clears the whole
    /// table, standalone entries included, whether or not the server was reached.
    /// </summary>
    public void ReturnAllLicense()
    {
      lock (m_lock)
      {
        if (m_license_table.LoanedOutLicenseCount() > 0)
        {
          string serviceHost = ZooClientSettings.ChannelHostName();
          if (!String.IsNullOrEmpty(serviceHost))
          {
            try
            {
              ClientChannel channel = new ClientChannel();
              channel.Create(serviceHost);
              foreach (ZooLicense license in m_license_table)
              {
                if (LicenseStateType.LoanedOutToYou == license.Status.StateType)
                {
                  var capabilities = m_capabilities_cache[license.Header.ProductId];
                  var user = GetZooLicenseUser(capabilities);
                  channel.LoanInLicense(user, license.Header);
                }
              }
              channel.Dispose();
              channel = null;
            }
            catch
            {
            }
          }
        }
        m_license_table.Clear();
      }
    }

    // plugin calls this to get info to use in the about box for their product
    public bool GetRegisteredOwnerInfo(Guid productId, ref string registeredOwner, ref string registeredOrganization)
    {
      bool rc = false;
      ZooLicense license = m_license_table.FindLicenseByProductId(productId);
      if (license != null)
      {
        registeredOwner = license.Data.RegisteredOwner;
        registeredOrganization = license.Data.RegisteredOrganization;
        rc = true;
      }
      return rc;
    }

    public enum LicenseMethod
    {
      BuyLicense,
      EnterLicense,
      ZooLicense,
      Evaluate,
      Cancel,
      Login,
      Complete
    }

  } // end of ClientManager
} // end of ZooClient namespace
