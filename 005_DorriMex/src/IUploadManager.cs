/*
 * Contract for zipping local files, uploading them remotely, and uploading a log file.
 */
namespace DorriMex
{
    interface IUploadManager
    {
        void ZipAndUploadFiles(string[] localFiles, string zipFileName, string remotePath);
        void ZipAndUploadFile(string localFile, string zipFileName, string remotePath);
        void UploadLogfile(string localPath);
    }
}
