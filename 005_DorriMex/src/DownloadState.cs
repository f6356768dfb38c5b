using System;
using System.Threading;

namespace DorriMex
{
    /// <summary>
    /// One download job of the download manager: a remote file on its way to a local path.
    /// </summary>
    public class DownloadState
    {
        public DownloadState(string remoteUrl, string localPath, int retryCount, TimeSpan retryInterval, bool validateDigitalSignature)
        {
            RemoteUrl = remoteUrl;
            LocalPath = localPath;
            RetryCount = retryCount;
            RetryInterval = retryInterval;
            ValidateDigitalSignature = validateDigitalSignature;
            DateLastUpated = DateTime.Now;
        }

        public string RemoteUrl { get; private set; }
        public string LocalPath { get; private set; }
        public DownloadStatus DownloadStatus { get; internal set; }

        /// <summary>
        /// When the status last changed: the time a download completed, or failed.
        /// </summary>
        public DateTime DateLastUpated { get; internal set; }
        public DateTime DownloadLastAttempted { get; internal set; }

        /// <summary>
        /// Fraction of the file received, 0 to 1.
        /// </summary>
        public double PercentComplete { get; internal set; }
        public bool ValidateDigitalSignature { get; private set; }
        public DigitalSignatureStatus DigitalSignatureStatus { get; internal set; }

        internal int RetryCount { get; private set; }
        internal TimeSpan RetryInterval { get; private set; }
        internal int Attempts { get; set; }
        internal CancellationTokenSource Cancel { get; set; }

        /// <summary>
        /// True when the state last changed longer ago than maximumAge.
        /// </summary>
        public bool IsStale(TimeSpan maximumAge)
        {
            return DateTime.Now - DateLastUpated > maximumAge;
        }
    }
}
