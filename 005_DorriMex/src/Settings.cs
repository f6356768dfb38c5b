/*
 * Holds the service's tunable values: store and upload hostnames, cache expiry per stability
 * level, download retry and polling intervals, and the log upload interval. The constructor fills
 * in defaults, and `ClientService` may overwrite them at run time. `GetCacheExpiration` picks one
 * expiry from the stability level.
 */
using System;
using SolbeLor;

namespace DorriMex
{
    class Settings
    {
        string m_hostname;

        public Settings()
        {
            AppStoreHostname = "http://store.example";
            // The log upload server; the environment may point it elsewhere (a local server).
            UploadHostname = Environment.GetEnvironmentVariable("UPDATE_UPLOAD_HOSTNAME") ?? "http://uploads.example";
            // The three-argument `TimeSpan` constructor takes hours, minutes and seconds; the
            // four-argument one takes days, hours, minutes and seconds.
            CacheExpirationDaily = new TimeSpan(1, 0, 0);    // 1 hour
            CacheExpirationWeekly = new TimeSpan(1, 0, 0, 0);    // 1 day
            CacheExpirationReleaseCandidate = new TimeSpan(1, 0, 0, 0); // 1 day
            CacheExpirationStable = new TimeSpan(7, 0, 0, 0); // 7 days
            DownloadRetryInterval = new TimeSpan(2, 0, 0);    // 2 hours
            MinimumActiveDownloadInterval = new TimeSpan(0, 0, 10);   // 10 seconds
            MaximumActiveDownloadInterval = new TimeSpan(0, 10, 0);   // 10 minutes
            LogUploadInterval = new TimeSpan(1, 0, 0);    // 1 hour
        }

        public string AppStoreHostname {
            get
            {
                return m_hostname;
            }
            set{
                m_hostname = value.Trim("/\\".ToCharArray());
            }
        }

        public string UploadHostname { get; set; }

        /// <summary>
        /// `CustomerRequested` shares the daily expiry. `Stable` and any unlisted level get the
        /// stable expiry; for example, `Weekly` gives one day under the defaults.
        /// </summary>
        public TimeSpan GetCacheExpiration(StabilityLevel stabilityLevel)
        {
            var expiration = Program.Settings.CacheExpirationStable;
            switch (stabilityLevel)
            {
                case StabilityLevel.CustomerRequested:
                case StabilityLevel.Daily:
                    expiration = Program.Settings.CacheExpirationDaily;
                    break;

                case StabilityLevel.Weekly:
                    expiration = Program.Settings.CacheExpirationWeekly;
                    break;

                case StabilityLevel.ReleaseCandidate:
                    expiration = Program.Settings.CacheExpirationReleaseCandidate;
                    break;

                case StabilityLevel.Stable:
                default:
                    expiration = Program.Settings.CacheExpirationStable;
                    break;
            }
            return expiration;
        }

        public TimeSpan CacheExpirationDaily
        {
            get;
            set;
        }

        public TimeSpan CacheExpirationWeekly
        {
            get;
            set;
        }

        public TimeSpan CacheExpirationReleaseCandidate
        {
            get;
            set;
        }

        public TimeSpan CacheExpirationStable
        {
            get;
            set;
        }

        public TimeSpan DownloadRetryInterval
        {
            get;
            set;
        }

        public TimeSpan MinimumActiveDownloadInterval
        {
            get;
            set;
        }

        public TimeSpan MaximumActiveDownloadInterval
        {
            get;
            set;
        }

        public TimeSpan LogUploadInterval
        {
            get;
            set;
        }
    }
}
