/*
 * Runs downloads as background tasks, with one shared DownloadState for each pair of remote URL
 * and full local path. BeginDownload registers a state under a lock and hands it to Start, which
 * gives it a fresh cancellation source, marks it in transit and launches Download on the thread
 * pool. Download streams the body into a temp file, can check its embedded signature, copies the
 * file to the local path and deletes the temp file; the outcome becomes the state's status. After
 * a retryable failure it waits, then goes back through RetryDownload, so retries reuse the same
 * state and attempt count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DorriMex
{
    /// <summary>
    /// Downloads files over HTTP into the download cache in the background. A job is known by its
    /// remote and local path; a failed job waits and is tried again until its retries are spent.
    /// Partial files are kept in the cache's Temp folder and moved into place once complete (and,
    /// where asked, once their digital signature is found valid).
    /// </summary>
    class BitsDownloadManager : IDownloadManager
    {
        static readonly BitsDownloadManager m_instance = new BitsDownloadManager();
        static readonly HttpClient m_client = new HttpClient();
        /// <summary>
        /// Guarded by a lock on itself. A state leaves only through CancelDownload or Reset, so
        /// finished jobs stay in the table and BeginDownload returns them again.
        /// </summary>
        readonly Dictionary<string, DownloadState> m_jobs = new Dictionary<string, DownloadState>();

        public static BitsDownloadManager Instance { get { return m_instance; } }

        public string DownloadCacheRoot
        {
            // Creates the cache folder when it is missing, so the root returned always exists.
            get { return Directory.CreateDirectory(Directories.DownloadCache).FullName; }
        }

        static string Key(string remotePath, string localPath)
        {
            // The local path is made absolute, so two spellings of one file share a key; the
            // newline separates the two parts.
            return remotePath + "\n" + Path.GetFullPath(localPath);
        }

        public DownloadState GetDownloadState(string remotePath, string localPath)
        {
            lock (m_jobs)
            {
                DownloadState state;
                return m_jobs.TryGetValue(Key(remotePath, localPath), out state) ? state : null;
            }
        }

        public DownloadState BeginDownload(string remotePath, string localPath, bool validateDigitalSignature = false)
        {
            // No retries: any failure other than file-not-found ends as ErrorOnDownload.
            return BeginDownload(remotePath, localPath, 0, TimeSpan.Zero, validateDigitalSignature);
        }

        /// <summary>
        /// Starts a job, or returns the job already known for these paths.
        /// </summary>
        public DownloadState BeginDownload(string remotePath, string localPath, int retryCount, TimeSpan retryInterval, bool validateDigitalSignature = false)
        {
            DownloadState state;
            lock (m_jobs)
            {
                string key = Key(remotePath, localPath);
                // A known job is returned as it is, whatever its status and whatever retry or
                // signature settings this call asks for.
                if (m_jobs.TryGetValue(key, out state))
                    return state;
                state = new DownloadState(remotePath, localPath, retryCount, retryInterval, validateDigitalSignature);
                m_jobs[key] = state;
            }
            // Start runs outside the lock. The state is already in the table, so a concurrent call
            // for the same paths gets this state instead of starting another.
            Start(state);
            return state;
        }

        public DownloadState RetryDownload(string remotePath, string localPath)
        {
            DownloadState state = GetDownloadState(remotePath, localPath);
            // A job in transit is left alone, so one state never runs two downloads. Any other
            // status, Downloaded included, starts the job again and counts another attempt.
            if (null != state && state.DownloadStatus != DownloadStatus.InTransit)
                Start(state);
            return state;
        }

        public void CancelDownload(string remotePath, string localPath, CancelDownloadOptions options)
        {
            DownloadState state;
            lock (m_jobs)
            {
                string key = Key(remotePath, localPath);
                if (m_jobs.TryGetValue(key, out state))
                    m_jobs.Remove(key);
            }
            if (null != state)
            {
                // Cancelling the token stops the task's reads and writes. Download sees the
                // request and leaves the Cancelled status in place.
                state.Cancel.Cancel();
                state.DownloadStatus = DownloadStatus.Cancelled;
            }
            // The payload is deleted even when no job was known for these paths.
            if (options == CancelDownloadOptions.DeletePayload && File.Exists(localPath))
                File.Delete(localPath);
        }

        /// <summary>
        /// Cancels every job; downloaded files stay.
        /// </summary>
        public void Reset()
        {
            List<DownloadState> jobs;
            lock (m_jobs)
            {
                jobs = new List<DownloadState>(m_jobs.Values);
                m_jobs.Clear();
            }
            foreach (var state in jobs)
            {
                state.Cancel.Cancel();
                state.DownloadStatus = DownloadStatus.Cancelled;
            }
        }

        void Start(DownloadState state)
        {
            // Each start gets its own source. An earlier attempt still waiting out its delay keeps
            // the old token and rechecks the status before retrying.
            state.Cancel = new CancellationTokenSource();
            state.DownloadStatus = DownloadStatus.InTransit;
            state.DownloadLastAttempted = DateTime.Now;
            // Attempts counts starts, the first one included; Download compares it with
            // RetryCount.
            state.Attempts++;
            var token = state.Cancel.Token;
            // Not awaited: Download handles its own errors, and callers see the outcome only
            // through the state.
            Task.Run(() => Download(state, token));
        }

        async Task Download(DownloadState state, CancellationToken token)
        {
            // The temp file name is a hash of the job key, so each job has one fixed temp file in
            // the cache's temp folder.
            string tempPath = Path.Combine(Directory.CreateDirectory(Directories.DownloadCacheTemp).FullName, Globals.Hash(Key(state.RemoteUrl, state.LocalPath)));
            DownloadStatus status;
            try
            {
                using (var response = await m_client.GetAsync(state.RemoteUrl, HttpCompletionOption.ResponseHeadersRead, token))
                {
                    // A 404 becomes FileNotFoundException, which the catch maps to FileNotFound
                    // with no retry.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                        throw new FileNotFoundException(state.RemoteUrl);
                    // Other non-success codes throw here and count as ordinary, retryable
                    // failures.
                    response.EnsureSuccessStatusCode();
                    long? length = response.Content.Headers.ContentLength;
                    using (var source = await response.Content.ReadAsStreamAsync())
                    using (var target = File.Create(tempPath))
                    {
                        var buffer = new byte[81920];
                        long received = 0;
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read, token);
                            received += read;
                            // Progress is updated only when the server sent a length; 40960 of
                            // 163840 bytes gives 0.25.
                            if (length > 0)
                                state.PercentComplete = (double)received / length.Value;
                        }
                    }
                }
                // Set to 1 after the loop, even when no length was known.
                state.PercentComplete = 1;
                status = DownloadStatus.Downloaded;
                if (state.ValidateDigitalSignature)
                {
                    var result = Security.WinTrust.WinTrust.VerifyEmbeddedSignature(tempPath);
                    Log.Debug("Digital signature of '{0}': {1}", state.RemoteUrl, result);
                    // Any result other than Success counts as NotValid, and the file then never
                    // reaches the local path.
                    state.DigitalSignatureStatus = result == Security.WinTrust.WinVerifyTrustResult.Success ? DigitalSignatureStatus.Valid : DigitalSignatureStatus.NotValid;
                    if (state.DigitalSignatureStatus != DigitalSignatureStatus.Valid)
                        status = DownloadStatus.DigitalSignatureNotValid;
                }
                if (status == DownloadStatus.Downloaded)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(state.LocalPath));
                    // The local folder is created as needed, and an existing file is overwritten.
                    File.Copy(tempPath, state.LocalPath, true);
                }
            }
            catch (Exception e)
            {
                // A cancelled job ends quietly, with no log and no status change, so the Cancelled
                // status set by the caller stays.
                if (token.IsCancellationRequested)
                    return;
                Log.Warning("Download of '{0}' failed (attempt {1}): {2}", state.RemoteUrl, state.Attempts, e.Message);
                // Checked in this order: file not found, then no retries configured, then retries
                // spent, otherwise wait. With RetryCount 2, attempts 1 and 2 wait and retry, and a
                // failed attempt 3 ends as MaximumRetriesReached.
                if (e is FileNotFoundException)
                    status = DownloadStatus.FileNotFound;
                else if (state.RetryCount == 0)
                    status = DownloadStatus.ErrorOnDownload;
                else if (state.Attempts > state.RetryCount)
                    status = DownloadStatus.MaximumRetriesReached;
                else
                    status = DownloadStatus.WaitingToRetry;
            }
            finally
            {
                // The temp file is removed in every case; a failure to delete it is ignored, so it
                // cannot replace the download's result.
                try { File.Delete(tempPath); }
                catch { }
            }
            // Checked again because a cancel can arrive while the signature check or copy runs,
            // after the try has succeeded.
            if (token.IsCancellationRequested)
                return;
            state.DateLastUpated = DateTime.Now;
            state.DownloadStatus = status;
            if (status == DownloadStatus.WaitingToRetry)
            {
                // The wait ignores the token. Status and token are checked after it, so a cancel
                // or a manual retry during the wait stops this retry.
                await Task.Delay(state.RetryInterval);
                if (state.DownloadStatus == DownloadStatus.WaitingToRetry && !token.IsCancellationRequested)
                    RetryDownload(state.RemoteUrl, state.LocalPath);
            }
        }
    }
}
