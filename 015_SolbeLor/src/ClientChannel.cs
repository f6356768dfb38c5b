/*
 * Gives callers a typed client for the update service. Each public method hands its arguments
 * straight to the proxy that Create built and returns its result. Only DownloadFile turns errors
 * into a result; every other method lets WCF exceptions reach the caller. GetServicePath and
 * CreateBinding are static, so any code that hosts or calls the service can build the same address
 * and binding.
 */
using System;
using System.ServiceModel;
using System.Globalization;

namespace SolbeLor
{
  public partial class ClientChannel : IDisposable
  {
    string m_host_name;
    ChannelFactory<IClientService> m_factory;
    IClientService m_channel;
    NetTcpBinding m_binding;
    EndpointAddress m_endpoint;
    /// <summary>
    /// Guards only the teardown in Dispose. The forwarding methods use m_channel without taking it.
    /// </summary>
    object m_locker;
    bool m_disposed;

    /// <summary>
    /// The address and binding below serve both the service and its clients. Mono's WCF cannot open
    /// a NetNamedPipeBinding channel ("Channel type IDuplexSessionChannel is not supported"), so
    /// both sides talk over TCP on a loopback port.
    /// </summary>
    static public string GetServicePath(string hostname)
    {
      return string.Format("net.tcp://{0}:8715/teltera/mcneelupdate/5/", hostname);
    }

    static public NetTcpBinding CreateBinding()
    {
      // Uses the default NetTcpBinding settings, so both ends must build it here for their
      // security and transfer settings to match.
      return new NetTcpBinding();
    }

    /// <summary>
    /// The contract's Echo returns a string, which is discarded here.
    /// </summary>
    public void Echo(string message)
    {
      // m_channel is null before Create and after Dispose, so a call here at those times throws
      // NullReferenceException.
      m_channel.Echo(message);
    }

    public void SetAppStoreHostname(string hostname)
    {
      m_channel.SetAppStoreHostname(hostname);
    }

    public void RegisterProduct(CallerId userId, Guid productID, Version installedVersion, Platform platform, Edition edition, CultureInfo LocaleID, StabilityLevel stabilityLevel)
    {
      m_channel.RegisterProduct(userId, productID, installedVersion, platform, edition, LocaleID, stabilityLevel);
    }

    public ProductUpdateStatus GetUpdateStatus(CallerId userId, Guid productID, Version currentVersion, Platform platform, Edition edition, CultureInfo LocaleID, StabilityLevel stabilityLevel)
    {
      return m_channel.GetUpdateStatus(userId, productID, currentVersion, platform, edition, LocaleID, stabilityLevel);
    }

    /// <summary>
    /// Returns null on a service fault, a timeout or an unreachable endpoint. Any other
    /// communication error still propagates.
    /// </summary>
    public string DownloadFile(string remoteUrl, TimeSpan cacheExpiration)
    {
      try
      {
        return m_channel.DownloadFile(remoteUrl, cacheExpiration);
      }
      catch (FaultException)
      {
        return null;
      }
      catch (TimeoutException)
      {
        return null;
      }
      catch (EndpointNotFoundException)
      {
        return null;
      }
    }

    public void SetCacheExpirationTime(TimeSpan expiredFileAge)
    {
      m_channel.SetCacheExpirationTime(expiredFileAge);
    }

    public void StartDownloadLoop()
    {
      m_channel.StartDownloadLoop();
    }

    public Version GetServiceVersion()
    {
      return m_channel.GetServiceVersion();
    }

    public void UploadEventLog()
    {
      m_channel.UploadEventLog();
    }

    public void UploadAnalyticsLog(string logSource)
    {
      m_channel.UploadAnalyticsLog(logSource);
    }

    public void ResetDownloadManager()
    {
      m_channel.ResetDownloadManager();
    }
    public EventLogCollection GetEventLogs()
    {
      return m_channel.GetEventLogs();
    }
  }
}
