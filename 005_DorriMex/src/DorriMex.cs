/*
 * A Windows service that keeps product update downloads current. Startup sets the culture,
 * prepares the event log, checks registry switches that can forbid network use, and opens a local
 * WCF host for clients. ProductCollection.Register calls StartDownloadLoop, which starts a timer
 * whose Elapsed handler, DownloadLoop, fetches each unique product's update description and then
 * the installer it names. While downloads are active the timer restarts with a growing delay. Once
 * idle it stops, prunes old cache folders and uploads the event log, rate limited by a registry
 * timestamp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Timers;
using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;

using Microsoft.Win32;

using SolbeLor;
using ICSharpCode.SharpZipLib.Zip;

namespace DorriMex
{
    public class DorriMex : ServiceBase
    {
        /// <summary>
        /// Kept in a field so the opened WCF host stays referenced for the service's lifetime; only
        /// CreateWcfHost assigns it.
        /// </summary>
        private ServiceHost m_client_host;
        /// <summary>
        /// Drives DownloadLoop. Its Interval doubles while downloads are active, and it is stopped
        /// whenever a pass runs or the service goes idle.
        /// </summary>
        private System.Timers.Timer m_download_timer;
        /// <summary>
        /// Set by OnStop and read from the timer thread, hence volatile; DownloadLoop checks it
        /// between products to finish early. Nothing in this class clears it once set.
        /// </summary>
        private volatile bool m_inOnStop;
        /// <summary>
        /// True while a DownloadLoop pass runs. StartDownloadLoop and DownloadLoop both test it so
        /// a second pass doesn't start on top of the first.
        /// </summary>
        private volatile bool m_inDownloadLoop;
        private IContainer components;
        /// <summary>
        /// Captured from Globals when the service object is constructed; the two upload methods
        /// read Globals.DownloadManager directly instead.
        /// </summary>
        private IDownloadManager DownloadManager = Globals.DownloadManager;
        /// <summary>
        /// Serializes analytics log uploads, which all write the same JSON and zip file paths.
        /// </summary>
        private object m_locker = new object();

        public DorriMex()
        {
            InitializeComponent();
            // The timer is created stopped; nothing runs until StartDownloadLoop gives it an
            // interval and starts it.
            m_download_timer = new System.Timers.Timer();
            // Elapsed is raised on a thread-pool thread, so DownloadLoop runs alongside service
            // control calls such as OnStop.
            m_download_timer.Elapsed += new ElapsedEventHandler(this.DownloadLoop);
        }

        protected override void OnStart(string[] args)
        {
            StartService();
        }

        protected override void OnStop()
        {
            Log.Success("Service Stopping");
            // Stopping the timer prevents new passes; a pass already running sees m_inOnStop and
            // leaves its product loops early.
            m_download_timer.Stop();
            m_inOnStop = true;
        }

        /// <summary>
        /// Read access HKEY_LOCAL_MACHINE hives to determine if TelteRa Update checking is disabled.
        /// </summary>
        private bool IsInterenetAccessAllowed()
        {
            // The 64-bit view is opened explicitly so a 32-bit process reads the same keys as a
            // 64-bit one rather than the redirected ones.
            var localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // A missing key or value at any step leaves access allowed; only an explicit setting
            // denies it.
            if( null==localMachine64 )
                return true;

            // [HKEY_LOCAL_MACHINE\SOFTWARE\TelteRa]
            // "DisableInternetAccess"="Yes"
            using (RegistryKey subkey = localMachine64.OpenSubKey("Software\\TelteRa", false))
            {
                if (null!=subkey)
                {
                    string disable = Convert.ToString(subkey.GetValue("DisableInternetAccess"));
                    if (!string.IsNullOrEmpty(disable))
                    {
                        // Only the first character, lower-cased, is tested: "Yes", "TRUE" or "1"
                        // disable access, while "No" or any other text falls through to the second
                        // key.
                        switch(disable.ToLowerInvariant()[0])
                        {
                            case 'y': // yes
                            case 't': // true
                            case '1':
                                return false;
                        }
                    }
                }
            }

            // [HKEY_LOCAL_MACHINE\SOFTWARE\TelteRa\TelteRaUpdate]
            // "Enabled"="yes"
            using (RegistryKey subkey = localMachine64.OpenSubKey("Software\\TelteRa\\TelteRaUpdate", false))
            {
                if (null == subkey)
                    return true;

                string enabled = Convert.ToString(subkey.GetValue("Enabled"));
                if (string.IsNullOrEmpty(enabled))
                    return true;

                // Same first-character test, inverted: "No", "False" or "0" deny access, but "Off"
                // starts with 'o' and so leaves access allowed.
                switch (enabled.ToLowerInvariant()[0])
                {
                    case 'n':   // no
                    case 'f':   // false
                    case '0':
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Each setup stage has its own try block, so a failure is logged and later stages still
        /// run. Any failure sets errors, which triggers a log upload at the end. The method returns
        /// false only when the registry disables network access, and then no WCF host is created.
        /// Otherwise it returns true even when stages failed.
        /// </summary>
        public bool StartService()
        {
            bool errors = false;
            try
            {
                // Set our default culture to be en-US, as much of our code
                // compares strings in a culture-sensitive manner, and
                // leaving the current culture as whatever they've configured will lead
                // to unpredictable/unreliable behavior
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(1033);
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(1033);
            }
            catch (Exception e)
            {
                Log.Exception(e, "Exception setting current thread culture");
                errors = true;
            }

            try
            {
                // The source is registered on the first start only; later starts find it existing
                // and go straight to adjusting the log settings.
                if (!EventLog.SourceExists(Program.EventLogSource))
                    EventLog.CreateEventSource(Program.EventLogSource, "TelteRa");

                // If a TelteRa log already exists, make sure we set the size and overwrite setting
                // to our defaults
                foreach (EventLog l in EventLog.GetEventLogs())
                {
                    if (l.LogDisplayName == "TelteRa")
                    {
                        l.MaximumKilobytes = 4 * 1024; // 4MB
                        l.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 365); // 1 year.
                    }
                }

                Log.Success("Service Starting");
            }
            catch (Exception e)
            {
                Log.Exception(e, "StartService Exception");
                errors = true;
            }

            // Check the offline setting
            try
            {
                // If the registry check throws, access is treated as allowed and startup
                // continues, with the error flagged for upload.
                if (false == IsInterenetAccessAllowed())
                {
                    Log.Error("Internet access is disabled. TelteRa Update Service will not start.");
                    // OnStop stops the timer and sets m_inOnStop, so any later pass skips every
                    // product.
                    this.OnStop();
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Exception(e, "Error checking if internet access is allowed");
                errors = true;
            }

            // Setup local WCF communication
            try 
            {
                CreateWcfHost();
            }
            catch (Exception e)
            {
                Log.Exception(e, "CreateWcfHost Exception");
                errors = true;
            }

            // The upload is rate limited by its own registry timestamp, so repeated failing starts
            // don't upload every time.
            if (errors)
                ExportAndUploadLogfile();

            return true;
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            try
            {
                // After resuming from sleep the timer is stopped and stays stopped until
                // StartDownloadLoop is called again; the base handler runs in every case.
                if (powerStatus == PowerBroadcastStatus.ResumeSuspend)
                {
                    Log.Debug("OnPowerEvent called with ResumeSuspend.");
                    m_download_timer.Stop();
                }
            }
            catch (Exception e)
            {
                Log.Exception(e, "OnPowerEvent Exception");
            }
            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnShutdown()
        {
            // Shutdown runs the same stop steps as a normal stop before the base handling.
            this.OnStop();
            base.OnShutdown();
        }

        /// <summary>
        /// Keeps at most the two most recently written version folders inside each product cache
        /// folder. Only folders whose names are 32 or 64 characters long are treated as product
        /// folders, so a folder such as logs is left alone. A version folder that can't be deleted
        /// is logged and skipped, but an error while listing folders propagates to the caller.
        /// </summary>
        private void Cleanup()
        {
            // All downloads are cached in folders named as MD5 hashes of Product.HashKey().
            // Unless there are errors, we should never have more than "current" and "last"
            foreach (string dir in Directory.GetDirectories(DownloadManager.DownloadCacheRoot))
            {
                if (32 == Path.GetFileName(dir).Length || 64 == Path.GetFileName(dir).Length)
                {
                    string[] subdirs = Directory.GetDirectories(dir);
                    // Comparing b against a sorts newest first, so with five version folders
                    // indexes 2 to 4, the three oldest, are deleted.
                    Array.Sort<string>(subdirs, (string a, string b) => { return Directory.GetLastWriteTimeUtc(b).CompareTo(Directory.GetLastWriteTimeUtc(a)); });

                    // Delete everything after the first two
                    for(int i=2; i < subdirs.Length; i++)
                    {
                        try {
                            Directory.Delete(subdirs[i], true);
                        }
                        catch( Exception e ) {
                            Log.Warning("Cleanup unable to delete folder '{0}'; '{1}'", subdirs[i], e.Message);
                        }
                    }
                }
            }
        }

        /// Will start the download timer when/if it can.
        /// Note: the download timer isn't always running as there may be times where it shouldn't run.
        public void StartDownloadLoop()
        {
            // While a pass runs, the pass itself decides at its end whether to restart the timer,
            // so starting it here could schedule an extra pass.
            if (m_inDownloadLoop)
            {
                Log.Debug("Service currently in download loop; StartDownloadLoop returning without starting timer.");
                return;
            }
            
            // A running timer keeps its current, possibly doubled, interval; only a stopped timer
            // is reset to the minimum.
            if (false==m_download_timer.Enabled)
            {
                m_download_timer.Interval = Program.Settings.MinimumActiveDownloadInterval.TotalMilliseconds;
                m_download_timer.Start();
            }
        }

        /// <summary>
        /// Runs one pass in two stages. Stage one checks each unique product's update description
        /// download and starts, restarts or retries it, queuing those already current. Stage two
        /// reads each queued description and, when the product needs that version, manages the
        /// download of the installer it names. Any step that leaves a download running sets
        /// updateFilesDownloadInProgress, which decides whether the timer restarts with backoff or
        /// stops with cleanup and log upload.
        /// </summary>
        private void DownloadLoop(object sender, ElapsedEventArgs e)
        {
            bool updateFilesDownloadInProgress = false;
            try
            {
                if (m_inDownloadLoop)
                {
                    Log.Error("DownloadLoop() called while m_inDownloadLoop == true; DownloadLoop() returning and performing no action.");
                    return;
                }

                Log.Debug("DownloadLoop Starting");

                m_inDownloadLoop = true;
                // Without this stop the timer would raise Elapsed again on another thread while
                // this pass runs; the end of the pass restarts it when needed.
                this.m_download_timer.Stop();

                // Both lists are filled in the same case below, so index i of each refers to the
                // same product in stage two.
                List<DownloadState> updateDownloadsToProcess = new List<DownloadState>();
                List<Product> productsToProcess = new List<Product>();
                foreach (var product in ProductCollection.UniqueProducts)
                {
                    if (m_inOnStop)
                        break;

                    // State is looked up by remote URL and local path. UpdateUrl contains the
                    // installed version, so after a product is updated its description is looked
                    // up under a new key.
                    DownloadState downloadState = DownloadManager.GetDownloadState(product.UpdateUrl, product.LocalFilePath);
                    // Expiration depends on the product's stability level, so each level can be
                    // rechecked on its own schedule.
                    var cacheExpiration = Program.Settings.GetCacheExpiration(product.StabilityLevel);

                    #region Download the product's update description

                    if (null==downloadState)
                    {
                        // Start downloading the update description - it contains the URL where the available update file is hosted.
                        Log.Debug("DownloadInfo missing for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);
                        // With no state recorded, any leftover payload is deleted before a fresh
                        // download starts.
                        DownloadManager.CancelDownload(product.UpdateUrl, product.LocalFilePath, CancelDownloadOptions.DeletePayload);
                        DownloadManager.BeginDownload(product.UpdateUrl, product.LocalFilePath, 5, Program.Settings.DownloadRetryInterval);
                        updateFilesDownloadInProgress = true;
                    }
                    else if (downloadState.IsStale(cacheExpiration))
                    {
                        // Download old - try fetching a new DownloadInfo:
                        Log.Debug("DownloadInfo stale for '{0}' -> '{1}' (more than {2} old, written {3})", product.UpdateUrl, product.LocalFilePath, cacheExpiration.ToString(), downloadState.DateLastUpated.ToString("s"));
                        DownloadManager.CancelDownload(product.UpdateUrl, product.LocalFilePath, CancelDownloadOptions.RetainPayload);
                        DownloadManager.BeginDownload(product.UpdateUrl, product.LocalFilePath, 5, Program.Settings.DownloadRetryInterval);
                        updateFilesDownloadInProgress = true;
                    }
                    else
                    {
                        // Only a description that is Downloaded and not stale is queued; every
                        // other status starts, retries or waits.
                        switch (downloadState.DownloadStatus)
                        {
                            case DownloadStatus.Downloaded:
                                // Already cached - queue up for use below:
                                Log.Debug("DownloadInfo is current for '{0}' -> '{1}' (updated {2} is within {3})", product.UpdateUrl, product.LocalFilePath, downloadState.DateLastUpated.ToString("s"), cacheExpiration.ToString());
                                updateDownloadsToProcess.Add(downloadState);
                                productsToProcess.Add(product);
                                break;
                            case DownloadStatus.WaitingToRetry:
                                // A retry is issued only once DownloadRetryInterval has passed
                                // since the last update, but the product counts as active either
                                // way, so the timer keeps polling.
                                if (DateTime.Now - downloadState.DateLastUpated > Program.Settings.DownloadRetryInterval)
                                    DownloadManager.RetryDownload(downloadState.RemoteUrl, downloadState.LocalPath);
                                updateFilesDownloadInProgress = true;
                                break;
                            // Permanent failures and a missing remote file are only logged. They
                            // neither queue the product nor mark a download active, so on their
                            // own they let the service go idle.
                            case DownloadStatus.MaximumRetriesReached:
                            case DownloadStatus.ErrorOnDownload:
                                Log.Error("Download failed permanently for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);
                                break;
                            case DownloadStatus.FileNotFound:
                                Log.Warning("Remote file not found for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);
                                break;
                            case DownloadStatus.Cancelled:
                                Log.Debug("Download cancelled externally. Starting download for '{0}' -> '{1}'", product.UpdateUrl, product.LocalFilePath);
                                DownloadManager.CancelDownload(product.UpdateUrl, product.LocalFilePath, CancelDownloadOptions.DeletePayload);
                                DownloadManager.BeginDownload(product.UpdateUrl, product.LocalFilePath, 5, Program.Settings.DownloadRetryInterval);
                                updateFilesDownloadInProgress = true;
                                break;
                            case DownloadStatus.InTransit:
                                updateFilesDownloadInProgress = true;
                                break;
                            default:
                                // An unknown status ends the whole pass. The exception is caught
                                // below, and the timer restart logic still runs.
                                throw new TelteRaUpdateException("Unexpected DownloadStatus: " + downloadState.DownloadStatus);
                        }
                    }

                    #endregion
                }

                #region Update description -> download the referenced file

                for(int i=0; i<updateDownloadsToProcess.Count; i++)
                {
                    if (m_inOnStop)
                        return;

                    var product = productsToProcess[i];
                    // A null description skips the product without logging.
                    var description = ProductVersionDescription.Load(updateDownloadsToProcess[i].LocalPath);

                    if (null!=description)
                    {
                        // Installers go in one subfolder per version, for example
                        // DownloadDirectory\2.1.0\setup.exe for version 2.1.0 and a URL ending in
                        // setup.exe. Cleanup later keeps the two newest of these subfolders.
                        string localPath = Path.Combine(product.DownloadDirectory, description.Version.ToString(), Path.GetFileName(description.DownloadUrl));

                        // Check to make sure the FileVersion on the installed binary doesn't match the AvailableVersion and that the binary *should* be updated:
                        if (product.InstalledVersion != description.Version)
                        {
                            // Check to make sure the InstalledVersion is not newer than the AvailableVersion, and Rollback is not specified before processing
                            if (product.InstalledVersion < description.Version || description.Rollback)
                            {
                                var fileState = DownloadManager.GetDownloadState(description.DownloadUrl, localPath);
                                bool validate = false;
                                // Only .msi and .exe files, in any letter case, are downloaded
                                // with validate set to true.
                                if (localPath.EndsWith(".msi", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    validate = true;
                                }
                                else if(localPath.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    validate = true;
                                }
                                if (null == fileState)
                                {
                                    Log.Debug("Starting download: '{0}' -> '{1}'", description.DownloadUrl, localPath);
                                    DownloadManager.BeginDownload(description.DownloadUrl, localPath, 5, Program.Settings.DownloadRetryInterval, validate);
                                    updateFilesDownloadInProgress = true;
                                    // continue moves to the next product, skipping the status
                                    // switch for a download just begun.
                                    continue;
                                }

                                switch (fileState.DownloadStatus)
                                {
                                    case DownloadStatus.Cancelled:
                                        Log.Debug("Download cancelled externally; restarting: '{0}' -> '{1}'", description.DownloadUrl, localPath);
                                        DownloadManager.CancelDownload(description.DownloadUrl, localPath, CancelDownloadOptions.DeletePayload);
                                        DownloadManager.BeginDownload(description.DownloadUrl, localPath, 5, Program.Settings.DownloadRetryInterval, validate);
                                        updateFilesDownloadInProgress = true;
                                        continue;
                                    case DownloadStatus.MaximumRetriesReached:
                                    case DownloadStatus.FileNotFound:
                                    case DownloadStatus.ErrorOnDownload:
                                        // Concept-level products log these failures as warnings
                                        // and others as errors; neither marks a download active.
                                        if (product.StabilityLevel == StabilityLevel.Concept)
                                            Log.Warning("Download failed: '{0}' -> '{1}' ({2})", description.DownloadUrl, localPath, fileState.DownloadStatus);
                                        else
                                            Log.Error("Download failed: '{0}' -> '{1}' ({2})", description.DownloadUrl, localPath, fileState.DownloadStatus);
                                        break;
                                    case DownloadStatus.DigitalSignatureNotValid:
                                        Log.Warning("Download failed; Digital Signature Not Valid: '{0}' -> '{1}' ({2})", description.DownloadUrl, localPath, fileState.DownloadStatus);
                                        // A signature failure is retried like WaitingToRetry, at
                                        // most once per DownloadRetryInterval. Until that interval
                                        // passes the product doesn't keep the timer running.
                                        if (DateTime.Now - fileState.DateLastUpated > Program.Settings.DownloadRetryInterval)
                                        {
                                            DownloadManager.RetryDownload(description.DownloadUrl, localPath);
                                            updateFilesDownloadInProgress = true;
                                        }
                                        break;
                                    case DownloadStatus.WaitingToRetry:
                                        if (DateTime.Now - fileState.DateLastUpated > Program.Settings.DownloadRetryInterval)
                                        {
                                            DownloadManager.RetryDownload(description.DownloadUrl, localPath);
                                            updateFilesDownloadInProgress = true;
                                        }
                                        break;
                                    // A finished installer needs nothing more here;
                                    // Product.GetUpdateStatus is what reports it as available.
                                    case DownloadStatus.Downloaded:
                                        // Already downloaded
                                        Log.Debug("Download complete: '{0}' -> '{1}'", description.DownloadUrl, localPath);
                                        break;
                                    case DownloadStatus.InTransit:
                                        updateFilesDownloadInProgress = true;
                                        break;
                                }
                            }
                            else
                            {
                                Log.Debug("Installed version ({0}) is newer than available version ({1}) and Rollback = {2}", product.InstalledVersion, description.Version, description.Rollback);
                            }
                        }
                    }
                } // for each downloaded update description

                #endregion

                this.m_inDownloadLoop = false;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "DownloadLoop Exception");
            }

            try {
                // Cleared here too, so a pass that threw still lets later passes run.
                m_inDownloadLoop = false;

                // While active, each restart doubles the interval, capped at
                // MaximumActiveDownloadInterval. Example: with a 30 s minimum and a 4 min maximum,
                // successive passes wait 60 s, 120 s, 240 s, then stay at 240 s.
                if( updateFilesDownloadInProgress )
                {
                    // If we have downloads in progress, we're Active - so restart the timer, possibly with a longer delay:
                    if (this.m_download_timer.Interval == 0) // If this is the first download, use the default interval
                        this.m_download_timer.Interval = Program.Settings.MinimumActiveDownloadInterval.TotalMilliseconds;
                    else // If we've already set the interval, double it up to MaximumActiveDownloadInterval until we're inactive
                        this.m_download_timer.Interval = Math.Min(this.m_download_timer.Interval * 2, Program.Settings.MaximumActiveDownloadInterval.TotalMilliseconds);
                    Log.Debug("Service is active; restarting download timer with delay of {0}", TimeSpan.FromMilliseconds(this.m_download_timer.Interval).ToString());
                    this.m_download_timer.Start();
                }
                else
                {
                    // No active downloads - so stop the timer and wait for something else to start it again
                    Log.Debug("Service is inactive; stopping download timer.");
                    this.m_download_timer.Stop();
                    // Pruning and log upload happen only on the idle path, so neither runs while
                    // downloads may still be writing into version folders.
                    Cleanup();
                    ExportAndUploadLogfile();
                }
            } catch (Exception ex)
            {
                Log.Exception(ex, "DownloadLoop Timer Restart Exception");
            }

            Log.Debug("DownloadLoop Complete");
        }

        public EventLogCollection GetEventLogs()
        {
            return Log.GetLogLines();
        }

        /// <summary>
        /// Uploads an analytics log to the server on a background worker thread.
        /// </summary>
        /// <param name="logSource">Path of the log to upload</param>
        internal void ExportAndUploadAnalyticsLog(string logSource)
        {
            // A background thread doesn't keep the process alive at shutdown, and the caller
            // returns at once; errors are only logged inside the worker.
            Thread t = new Thread(new ParameterizedThreadStart(_ExportAndUploadAnalyticsLog)) { IsBackground = true };
            t.Start(logSource);
        }

        /// <summary>
        /// Rate limits uploads for each log source. The last upload time is stored in a registry
        /// value named after the source with "-LastUploaded" appended. A missing or unparsable
        /// value counts as never uploaded. Example: with a one-day LogUploadInterval and a stored
        /// time six hours ago, the upload is skipped.
        /// </summary>
        private void _ExportAndUploadAnalyticsLog(object data)
        {
            lock (m_locker)
            {
                try
                {
                    string logSource = data as String;
                    if (string.IsNullOrEmpty(logSource))
                        return;

                    // CreateSubKey opens the key, or creates it if absent, with write access, so
                    // the timestamp can be stored after the upload.
                    RegistryKey updateKey = Registry.LocalMachine.CreateSubKey("Software\\TelteRa\\TelteRaUpdate\\5");
                    string regValue = logSource + "-LastUploaded";

                    DateTime lastUploaded = DateTime.MinValue;

                    if (null != updateKey)
                    {
                        string lastUploadRegValue = updateKey.GetValue(regValue) as string;
                        if (!string.IsNullOrWhiteSpace(lastUploadRegValue))
                        {
                            if (!DateTime.TryParse(lastUploadRegValue, out lastUploaded))
                                lastUploaded = DateTime.MinValue;
                        }
                    }

                    // DateTime.MinValue makes this span about two thousand years, so a first
                    // upload passes any realistic interval.
                    TimeSpan sinceLastUpload = DateTime.Now - lastUploaded;

                    if (sinceLastUpload < Program.Settings.LogUploadInterval)
                    {
                        Log.Debug("Log '{0}' was uploaded {1} ago; skipping upload", logSource, sinceLastUpload.ToString());
                        return;
                    }

                    // The same file names under the cache's logs folder are reused for every log
                    // source, which is why the worker holds m_locker.
                    string jsonPath = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "analyticslog.json");
                    string zipPath = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "analyticslog.zip");

                    Log.Debug("Saving event log to file '{0}'", jsonPath);
                    // If the log can't be saved, the method returns without touching the
                    // timestamp, so the next call tries again.
                    if (!Log.SaveToJson(jsonPath, logSource))
                        return;

                    BitsUploadManager u = new BitsUploadManager();
                    u.ZipAndUploadFile(jsonPath, zipPath, Program.Settings.UploadHostname + "/analytics/analyticslog.zip");

                    Log.Success("Uploaded {0}", zipPath);

                    DateTime newLastUploaded = System.DateTime.Now;
                    // This is written only after ZipAndUploadFile returns without throwing, so a
                    // failed upload leaves the old time and the next call retries. The "s" format
                    // is local time without a zone, which TryParse reads back as the same clock
                    // time.
                    updateKey.SetValue(regValue, newLastUploaded.ToString("s")); // 2003-02-01T09:45:00
                }
                catch (Exception e)
                {
                    Log.Exception(e, "_ExportAndUploadAnalyticsLog Worker Thread Exception");
                }
            }
        }

        /// <summary>
        /// Not really a general purpose function - but sends the event log to our servers
        /// </summary>
        internal void ExportAndUploadLogfile()
        {
            // Follows the same rate-limited pattern as the analytics upload, but runs
            // synchronously, takes no lock, exports CSV and uses the fixed registry value "Log
            // last uploaded". StartService calls it after a failed stage, and DownloadLoop calls
            // it when idle.
            try
            {
                RegistryKey updateKey = Registry.LocalMachine.CreateSubKey("Software\\TelteRa\\TelteRaUpdate\\5");

                DateTime lastUploaded = DateTime.MinValue;

                if (null != updateKey)
                {
                    string lastUploadRegValue = updateKey.GetValue("Log last uploaded") as string;
                    if (!string.IsNullOrWhiteSpace(lastUploadRegValue))
                    {
                        if (!DateTime.TryParse(lastUploadRegValue, out lastUploaded))
                            lastUploaded = DateTime.MinValue;
                    }
                }

                TimeSpan sinceLastUpload = DateTime.Now - lastUploaded;

                if (sinceLastUpload < Program.Settings.LogUploadInterval)
                {
                    Log.Debug("Log was uploaded {0} ago; skipping upload", sinceLastUpload.ToString());
                    return;
                }

                string csvPath = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "eventlog.csv");
                string zipPath = Path.Combine(Globals.DownloadManager.DownloadCacheRoot, "logs", "eventlog.zip");

                Log.Debug("Saving event log to file '{0}'", csvPath);
                Log.SaveToCsv(csvPath);

                BitsUploadManager u = new BitsUploadManager();
                u.ZipAndUploadFile(csvPath, zipPath, Program.Settings.UploadHostname + "/eventlog/eventlog.zip");

                Log.Success("Uploaded {0}", zipPath);

                DateTime newLastUploaded = System.DateTime.Now;
                // Stamped only after a successful upload, so an exception leaves the previous time
                // and the next call retries.
                updateKey.SetValue("Log last uploaded", newLastUploaded.ToString("s")); // 2003-02-01T09:45:00
            }
            catch (Exception e)
            {
                Log.Exception(e, "ExportAndUploadLogFile Exception");
            }
        }

        /// <summary>
        /// Builds the local client-facing WCF host in a fixed order: create the host with its base
        /// address, add the IClientService endpoint, adjust the behaviors, then open it. Each step
        /// logs and throws a new Exception with a step-specific message, which StartService catches
        /// and flags. The later steps pass the original error as the inner exception.
        /// </summary>
        private void CreateWcfHost()
        {
            // Host service object that will respond to client commands.
            try
            {
                m_client_host = new ServiceHost(typeof(ClientService),
                    new Uri[] { new Uri(ClientChannel.GetServicePath("localhost")) });
            }
            catch
            {
                Log.Error("Failed to create TelteRa Update WCF Client Service.");
                throw new Exception("Failed to create TelteRa Update WCF Client Service.");
            }

            try
            {
                // The relative address "pipe" is resolved against the base address from
                // ClientChannel.GetServicePath.
                m_client_host.AddServiceEndpoint(typeof(IClientService), ClientChannel.CreateBinding(), "pipe");
            }
            catch
            {
                Log.Error("Failed to add TelteRa Update WCF Client Service endpoint.");
                throw new Exception("Failed to add TelteRa Update WCF Client Service endpoint.");
            }

            try
            {
                // get the current behavior
                var debugBehavior = m_client_host.Description.Behaviors.Find<ServiceDebugBehavior>();

                // flip the flag in the behavior
                if (debugBehavior == null)
                {
                    debugBehavior = new ServiceDebugBehavior();
                    debugBehavior.IncludeExceptionDetailInFaults = true;
                    m_client_host.Description.Behaviors.Add(debugBehavior);
                }
                else
                {
                    debugBehavior.IncludeExceptionDetailInFaults = true;
                }
            }
            catch (Exception e)
            {
                Log.Exception(e, "Failed to add TelteRa Update WCF Client Service debug behavior.");
                throw new Exception("Failed to add TelteRa Update WCF Client Service debug behavior.", e);
            }

            try
            {
                // get the current behavior
                var metadataBehavior = m_client_host.Description.Behaviors.Find<ServiceMetadataBehavior>();

                // If not, add one
                if (metadataBehavior == null)
                {
                    metadataBehavior = new ServiceMetadataBehavior();
                    m_client_host.Description.Behaviors.Add(metadataBehavior);
                }

                // disable metadata get
                metadataBehavior.HttpGetEnabled = false;
            }
            catch (Exception e)
            {
                Log.Exception(e, "Failed to modify ServiceMetadataBehavior");
                throw new Exception("Failed to modify ServiceMetadataBehavior", e);
            }

            try
            {
                // Open comes last, because behaviors and endpoints changed after the host opens
                // are not applied.
                m_client_host.Open();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                throw new Exception("Failed to open TelteRa Update WCF Client Service endpoint.", e);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }

        #endregion
    }
}
