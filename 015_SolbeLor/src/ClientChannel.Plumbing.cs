/*
 * Sets up and tears down the WCF client objects. Create has to succeed before any forwarding call
 * can work. Dispose aborts the channel first and then the factory, under m_locker.
 */
using System;
using System.ServiceModel;

namespace SolbeLor
{
  public partial class ClientChannel
  {
    public ClientChannel()
    {
      m_host_name = string.Empty;
      m_locker = new object();
      m_disposed = false;
    }

    /// <summary>
    /// Returns false, with nothing built, when host is null or empty. Any failure while building
    /// tears down the partial state and rethrows, so false never means an exception.
    /// </summary>
    public bool Create(string host)
    {
      m_host_name = host;
      if (string.IsNullOrEmpty(m_host_name))
        return false;

      bool rc = false;
      try
      {
        m_binding = CreateBinding();
        // With host "localhost", the address ends in ":8715/…/5/pipe".
        m_endpoint = new EndpointAddress(GetServicePath(m_host_name) + "pipe");
        m_factory = new ChannelFactory<IClientService>(m_binding, m_endpoint);
        m_channel = m_factory.CreateChannel();
        rc = true;
      }
      catch (Exception)
      {
        // Failed to create the channel.
        Dispose();
        throw;
      }

      return rc;
    }

    // Implementation of IDisposable pattern.

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Abort drops the objects at once, even when they are faulted, where Close could throw.
    /// Dispose(false) changes nothing, because m_disposed is set only on the disposing path.
    /// </summary>
    public void Dispose(bool disposing)
    {
      if (!m_disposed)
      {
        if (disposing)
        {
          lock (m_locker)
          {
            if (m_channel != null)
            {
              ((IClientChannel)m_channel).Abort();
              m_channel = null;
            }
            if (m_factory != null)
            {
              m_factory.Abort();
              m_factory = null;
            }
            m_endpoint = null;
            m_binding = null;
          }

          m_disposed = true;
        }
      }
    }

    public bool IsDisposed()
    {
      return m_disposed;
    }
  }
}
