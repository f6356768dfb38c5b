/*
 * Declares the operations that ClientChannel forwards over the TCP channel. Every argument and
 * result crosses the wire, so each type must be serializable: CallerId through [Serializable], and
 * the status and log types through [DataContract]. Changing a signature here changes both ends of
 * the channel.
 */
using System;
using System.ServiceModel;
using System.Globalization;

namespace SolbeLor
{
  [ServiceContract]
  public interface IClientService
  {
    [OperationContract]
    string Echo(string message);

    [OperationContract]
    void RegisterProduct(CallerId userId, Guid productID, Version installedVersion, Platform platform, Edition edition, CultureInfo LocaleID, StabilityLevel stabilityLevel);

    [OperationContract]
    ProductUpdateStatus GetUpdateStatus(CallerId userId, Guid ProductID, Version installedVersion, Platform platform, Edition edition, CultureInfo LocaleID, StabilityLevel stabilityLevel);

    /// <summary>
    /// Returns a string that ClientChannel passes back unchanged, or replaces with null when the
    /// call fails.
    /// </summary>
    [OperationContract]
    string DownloadFile(string remoteUrl, TimeSpan cacheExpiration);

    [OperationContract]
    void SetAppStoreHostname(string hostname);

    [OperationContract]
    void SetCacheExpirationTime(TimeSpan expiredFileAge);

    [OperationContract]
    void StartDownloadLoop();

    [OperationContract]
    Version GetServiceVersion();

    [OperationContract]
    void ResetDownloadManager();

    [OperationContract]
    void UploadEventLog();
    [OperationContract]
    void UploadAnalyticsLog(string logSource);

    [OperationContract]
    EventLogCollection GetEventLogs();
  }
}
