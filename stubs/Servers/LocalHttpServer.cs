// The stand-in servers' common part: an HTTP listener on 127.0.0.1 (a given port, or a free one) whose requests are
// answered one at a time on a thread of its own; an answer that throws is sent as 500 with its message.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers
{
  public abstract class LocalHttpServer : IDisposable
  {
    readonly HttpListener m_listener = new HttpListener();

    /// <summary>Starts on the port (0: a free one).</summary>
    protected LocalHttpServer(int port)
    {
      Port = port == 0 ? FreePort() : port;
      m_listener.Prefixes.Add(Address + "/");
      m_listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    public int Port { get; }
    public string Address => "http://127.0.0.1:" + Port;

    public static int FreePort()
    {
      var l = new TcpListener(IPAddress.Loopback, 0);
      l.Start();
      var port = ((IPEndPoint)l.LocalEndpoint).Port;
      l.Stop();
      return port;
    }

    void Serve()
    {
      while (m_listener.IsListening)
      {
        HttpListenerContext context;
        try { context = m_listener.GetContext(); }
        catch (Exception) { return; }
        try { Answer(context); }
        catch (Exception e) { Send(context, 500, new JObject { ["message"] = e.Message }); }
      }
    }

    protected abstract void Answer(HttpListenerContext context);

    protected static void Send(HttpListenerContext context, int status, JObject json) => SendText(context, status, "application/json", json.ToString(Formatting.None));

    protected static void SendText(HttpListenerContext context, int status, string type, string text)
    {
      var bytes = Encoding.UTF8.GetBytes(text);
      context.Response.StatusCode = status;
      context.Response.ContentType = type;
      context.Response.ContentLength64 = bytes.Length;
      context.Response.OutputStream.Write(bytes, 0, bytes.Length);
      context.Response.Close();
    }

    public void Dispose()
    {
      try { m_listener.Stop(); m_listener.Close(); } catch (ObjectDisposedException) { }
    }
  }
}
