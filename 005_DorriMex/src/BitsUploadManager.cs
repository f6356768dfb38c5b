using System.IO;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;

namespace DorriMex
{
    /// <summary>
    /// Zips files and sends them to the upload server with an HTTP PUT; returns once the server
    /// has taken them (a failure is thrown to the caller).
    /// </summary>
    class BitsUploadManager : IUploadManager
    {
        public void ZipAndUploadFiles(string[] localFiles, string zipFileName, string remotePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(zipFileName)));
            using (var zip = ZipFile.Create(zipFileName))
            {
                zip.BeginUpdate();
                foreach (var file in localFiles)
                    zip.Add(file, Path.GetFileName(file));
                zip.CommitUpdate();
            }
            Upload(zipFileName, remotePath);
        }

        public void ZipAndUploadFile(string localFile, string zipFileName, string remotePath)
        {
            ZipAndUploadFiles(new[] { localFile }, zipFileName, remotePath);
        }

        /// <summary>
        /// Sends a log file as it is, beside the event log uploads.
        /// </summary>
        public void UploadLogfile(string localPath)
        {
            Upload(localPath, Program.Settings.UploadHostname + "/eventlog/" + Path.GetFileName(localPath));
        }

        static void Upload(string localPath, string remotePath)
        {
            using (var client = new WebClient())
                client.UploadFile(remotePath, "PUT", localPath);
        }
    }
}
