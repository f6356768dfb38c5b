// Stand-in for an HTTP proxy that asks for a user name and password (407 Proxy Authentication Required) until it gets
// the pair it was made with; then it answers the request itself ("through the proxy") and forwards nothing.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn.Servers
{
  public class ProxyServer : IDisposable
  {
    readonly TcpListener m_listener;
    readonly string m_expected;
    readonly ConcurrentBag<TcpClient> m_clients = new ConcurrentBag<TcpClient>();

    public ProxyServer(string userName, string password, int port = 0)
    {
      m_expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
      m_listener = new TcpListener(IPAddress.Loopback, port);
      m_listener.Start();
      Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
      new Thread(Serve) { IsBackground = true }.Start();
    }

    public int Port { get; }
    public Uri Address => new Uri("http://127.0.0.1:" + Port + "/");

    /// <summary>"407" or "200" for each request answered, in order.</summary>
    public ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

    void Serve()
    {
      while (true)
      {
        TcpClient client;
        try { client = m_listener.AcceptTcpClient(); }
        catch (Exception) { return; }
        m_clients.Add(client);
        new Thread(() => Handle(client)) { IsBackground = true }.Start();
      }
    }

    void Handle(TcpClient client)
    {
      try
      {
        Answer(client);
      }
      catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
      {
      }
    }

    void Answer(TcpClient client)
    {
      using (client)
      using (var stream = client.GetStream())
      {
        var reader = new System.IO.StreamReader(stream, Encoding.ASCII);
        while (true)
        {
          string line, authorization = null;
          var contentLength = 0;
          if ((line = reader.ReadLine()) == null) return;
          while (!string.IsNullOrEmpty(line = reader.ReadLine()))
          {
            if (line.StartsWith("Proxy-Authorization:", StringComparison.OrdinalIgnoreCase)) authorization = line.Substring(20).Trim();
            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) int.TryParse(line.Substring(15).Trim(), out contentLength);
          }
          if (contentLength > 0) reader.ReadBlock(new char[contentLength], 0, contentLength);
          var ok = authorization == m_expected;
          Answers.Enqueue(ok ? "200" : "407");
          var body = ok ? "through the proxy" : "proxy authentication required";
          var head = ok ? "HTTP/1.1 200 OK\r\n" : "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"stand-in\"\r\n";
          var bytes = Encoding.ASCII.GetBytes(head + "Content-Type: text/plain\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
          stream.Write(bytes, 0, bytes.Length);
          stream.Flush();
        }
      }
    }

    /// <summary>Stops listening and closes the connections clients keep open.</summary>
    public void Dispose()
    {
      m_listener.Stop();
      foreach (var client in m_clients)
        client.Close();
    }
  }
}
