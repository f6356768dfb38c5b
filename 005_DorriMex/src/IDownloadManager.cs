/*
 * Defines the cancel options, signature results and status values for downloads, and the contract
 * of a download manager. The manager tracks each download by its remote path and local path pair.
 */
using System;

namespace DorriMex
{
    public enum CancelDownloadOptions
    {
        DeletePayload,
        RetainPayload
    }

    public enum DigitalSignatureStatus
    {
        Unknown,
        Valid,
        NotValid
    }

    public enum DownloadStatus
    {
        InTransit,
        WaitingToRetry,
        Downloaded,
        Cancelled,
        MaximumRetriesReached,
        FileNotFound,
        ErrorOnDownload,
        DigitalSignatureNotValid,
    }

    interface IDownloadManager
    {
        DownloadState GetDownloadState(string remotePath, string localPath);
        DownloadState BeginDownload(string remotePath, string localPath, bool validateDigitalSignature = false);
        /// <summary>
        /// Overload that also takes a retry count and an interval between retries.
        /// </summary>
        DownloadState BeginDownload(string remotePath, string localPath, int retryCount, TimeSpan retryInterval, bool validateDigitalSignature = false);
        DownloadState RetryDownload(string remotePath, string localPath);
        void CancelDownload(string remotePath, string localPath, CancelDownloadOptions options);
        void Reset();
        string DownloadCacheRoot { get; }
    }
}
