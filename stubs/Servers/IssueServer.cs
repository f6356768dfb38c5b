// Stand-in for the issue tracker's server that 002's GetIssueState asks: on 127.0.0.1, GET
// /issues/committed/{commit}/{id} answers {"id", "state", "committed"} for the issue of that id in the file of issues it
// was given, "committed" telling whether that build's commit holds the issue's fix. The file is read at each request;
// one issue a line: its id, its state (one word), then the commits that hold its fix, separated by spaces ("#" starts a
// comment). An unknown issue or path is answered 404.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers
{
  public class IssueServer : LocalHttpServer
  {
    readonly string m_file;

    /// <summary>Starts on the port (0: a free one), answering from the file of issues.</summary>
    public IssueServer(string issuesFile, int port = 0) : base(port) { m_file = issuesFile; }

    /// <summary>The path of every request, in order.</summary>
    public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

    protected override void Answer(HttpListenerContext context)
    {
      var path = context.Request.Url.AbsolutePath;
      Requests.Enqueue(path);
      var parts = path.Trim('/').Split('/');
      if (context.Request.HttpMethod != "GET" || parts.Length != 4 || parts[0] != "issues" || parts[1] != "committed")
      {
        Send(context, 404, new JObject { ["message"] = "no such path" });
        return;
      }
      string commit = parts[2], id = parts[3];
      var issue = File.ReadAllLines(m_file)
        .Select(line => (line.Contains('#') ? line.Substring(0, line.IndexOf('#')) : line).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
        .FirstOrDefault(words => words.Length >= 2 && string.Equals(words[0], id, StringComparison.OrdinalIgnoreCase));
      if (issue == null)
      {
        Send(context, 404, new JObject { ["message"] = "no issue " + id });
        return;
      }
      Send(context, 200, new JObject
      {
        ["id"] = issue[0],
        ["state"] = issue[1],
        ["committed"] = issue.Skip(2).Any(c => string.Equals(c, commit, StringComparison.OrdinalIgnoreCase))
      });
    }
  }
}
