/*
 * Exposes the WCF operations that a client process calls on this update service. Each operation
 * hands the work to shared program state: `ProductCollection` and `Product` for update checks,
 * `Globals.DownloadManager` for cached downloads, `Program.Settings` for configuration, and
 * `Program.m_service` for service-level actions. Every operation except `Echo` and `DownloadFile`
 * catches all exceptions and logs them. After a caught exception, value-returning operations give
 * the client null and void operations return normally. Because calls may run concurrently, the
 * shared statics they touch can be reached from several threads at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using SolbeLor;

namespace DorriMex
{
    /// <summary>
    /// With `ConcurrencyMode.Multiple`, WCF does not serialize calls, so these methods can run in
    /// parallel with one another.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ClientService : IClientService
    {
        public string Echo(string message)
        {
            return message;
        }

        /// <summary>
        /// Records the caller's installed product in `ProductCollection`. A failure is only logged,
        /// so the client gets no error back.
        /// </summary>
        public void RegisterProduct(CallerId userId, Guid productID, Version installedVersion, Platform platform, Edition edition, CultureInfo locale, StabilityLevel stabilityLevel)
        {
            try
            {
                Log.CallerId = userId;
                Log.Success("WCF Client Calling RegisterProduct (userID={0}; productID={1}; installedVersion={2}; platform={3}; edition={4}; locale={5}; stabilityLevel={6})", userId, productID, installedVersion, platform, edition, locale, stabilityLevel);
                ProductCollection.Register(new Product(productID, userId, platform, edition, locale, installedVersion, stabilityLevel));
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "RegisterProduct Exception");
            }
        }

        public ProductUpdateStatus GetUpdateStatus(CallerId userId, Guid productID, Version installedVersion, Platform platform, Edition edition, CultureInfo locale, StabilityLevel stabilityLevel)
        {
            try
            {
                Log.CallerId = userId;
                Log.Debug("WCF Client Calling GetUpdateStatus\r\n  userID: {0}\r\n  productID: {1}\r\n  installedVersion: {2}\r\n  platform: {3}\r\n  edition: {4}\r\n  locale: {5}\r\n  stabilityLevel: {6}", userId, productID, installedVersion, platform, edition, locale, stabilityLevel);
                // This `Product` is built only to compute a status and is not added to
                // `ProductCollection`, unlike in `RegisterProduct`.
                var product = new Product(productID, userId, platform, edition, locale, installedVersion, stabilityLevel);
                var status = product.GetUpdateStatus();
                Log.Success("WCF GetUpdateStatus returning ({0})", status.ToString());
                return status;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "GetUpdateStatus Exception");
                // Returning null instead of rethrowing means the client sees a null status rather
                // than a WCF fault.
                return null;
            }
        }

        /// <summary>
        /// Mirrors the URL into a local cache path and starts or reuses a download, returning the
        /// local file path or null if the manager returns no state.
        /// </summary>
        public string DownloadFile(string remoteUrl, TimeSpan cacheExpiration)
        {
            var uri = new Uri(remoteUrl);
            var pathParts = new List<string>();
            pathParts.Add(Globals.DownloadManager.DownloadCacheRoot);
            pathParts.Add("Files");
            pathParts.Add(uri.Scheme);
            pathParts.Add(uri.Host);

            DownloadState downloadState;
            for (int i = 1; i < uri.Segments.Length; i++)
            {
                // Stripping "/" keeps each segment a single path component for `Path.Combine`.
                pathParts.Add(uri.Segments[i].Replace("/", ""));
            }

            string localPath = Path.Combine(pathParts.ToArray());
            downloadState = Globals.DownloadManager.BeginDownload(remoteUrl, localPath, false);

            if (downloadState == null)
            {
                return null;
            }

            // A stale cached state is cancelled while keeping its payload, then a fresh download
            // is started for the same pair.
            if (downloadState.IsStale(cacheExpiration))
            {
                Globals.DownloadManager.CancelDownload(remoteUrl, localPath, CancelDownloadOptions.RetainPayload);
                downloadState = Globals.DownloadManager.BeginDownload(remoteUrl, localPath, false);
            }

            return downloadState.LocalPath;
        }

        public void SetAppStoreHostname(string hostname)
        {
            try
            {
                Log.Debug("WCF Client Calling SetAppStoreHostname\r\n  hostname: {0}", hostname);
                Program.Settings.AppStoreHostname = hostname;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "SetAppStoreHostname Exception");
            }
        }

        public void SetCacheExpirationTime(TimeSpan cacheExpirationTime)
        {
            try
            {
                Log.Debug("WCF Client Calling SetCacheExpirationTime\r\n  cacheExpirationTime: {0}", cacheExpirationTime);
                // The one value overrides all four per-stability expirations, so
                // `GetCacheExpiration` then returns it for every level.
                Program.Settings.CacheExpirationDaily = cacheExpirationTime;
                Program.Settings.CacheExpirationWeekly = cacheExpirationTime;
                Program.Settings.CacheExpirationReleaseCandidate = cacheExpirationTime;
                Program.Settings.CacheExpirationStable = cacheExpirationTime;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "SetCacheExpirationTime Exception");
            }
        }

        public void StartDownloadLoop()
        {
            try
            {
                Log.Debug("WCF Client Calling StartDownloadLoop");
                // `m_service` is the service instance created in `Program.Main` before the service
                // runs.
                Program.m_service.StartDownloadLoop();
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "StartDownloadLoop Exception");
            }
        }


        public Version GetServiceVersion()
        {
            try
            {
                Log.Debug("WCF Client Calling GetServiceVersion");
                return Program.TelteRaUpdateVersion;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "GetServiceVersion Exception");
                return null;
            }
        }


        public void UploadEventLog()
        {
            try
            {
                Log.Debug("WCF Client Calling UploadEventLog");
                Program.m_service.ExportAndUploadLogfile();
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "UploadEventLog Exception");
            }
        }

        public void UploadAnalyticsLog(string logSource)
        {
            try
            {
                Log.Debug("WCF Client Calling UploadEventLog with logSource" + logSource);
                Program.m_service.ExportAndUploadAnalyticsLog(logSource);
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "UploadAnalyticsLog Exception");
            }
        }

        public void ResetDownloadManager()
        {
            try
            {
                Log.Debug("WCF Client Calling ResetDownloadManager");
                Globals.DownloadManager.Reset();
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "ResetDownloadManager Exception");
            }
        }

        public EventLogCollection GetEventLogs()
        {
            try
            {
                Log.Debug("WCF Client Calling GetEventLogs");
                return Program.m_service.GetEventLogs();
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "EventLogCollection Exception");
                return null;
            }
        }
    }
}
