// Stand-in for the app store and the log upload server of the update service: a small HTTP server on
// 127.0.0.1 over one folder. GET answers with the file at the path; a path that names no file is answered
// with the update.xml of the nearest folder above it (so one update.xml serves every installed version of a
// product). PUT and POST store the body at the path. Usage: UpdateServers.exe <folder> <port>
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace StandIn.Servers
{
  public class FolderServer : LocalHttpServer
  {
    readonly string m_folder;
    static bool m_trace;

    public FolderServer(string folder, int port) : base(port)
    {
      m_folder = Path.GetFullPath(folder);
    }

    public string Url => Address;

    protected override void Answer(HttpListenerContext context)
    {
      try { AnswerFromFolder(context); }
      finally { context.Response.Close(); }
    }

    void AnswerFromFolder(HttpListenerContext context)
    {
      var request = context.Request;
      string path = Path.GetFullPath(Path.Combine(m_folder, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
      if (m_trace)
        Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.AbsolutePath);
      if (!path.StartsWith(m_folder))
      {
        context.Response.StatusCode = 403;
        return;
      }
      if (request.HttpMethod == "PUT" || request.HttpMethod == "POST")
      {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var file = File.Create(path))
          request.InputStream.CopyTo(file);
        context.Response.StatusCode = 201;
        return;
      }
      for (string dir = path; !File.Exists(path) && dir.Length > m_folder.Length; dir = Path.GetDirectoryName(dir))
        path = Path.Combine(dir, "update.xml");
      if (!File.Exists(path))
      {
        context.Response.StatusCode = 404;
        return;
      }
      byte[] body = File.ReadAllBytes(path);
      context.Response.ContentLength64 = body.Length;
      context.Response.OutputStream.Write(body, 0, body.Length);
    }

    static void Main(string[] args)
    {
      m_trace = true;
      using (var server = new FolderServer(args[0], int.Parse(args[1])))
      {
        Console.WriteLine("Serving {0} at {1}", server.m_folder, server.Url);
        Thread.Sleep(Timeout.Infinite);
      }
    }
  }
}
