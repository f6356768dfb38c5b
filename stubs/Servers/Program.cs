// Starts the stand-in licence servers on 127.0.0.1 (the address the licence side reaches by default) until standard
// input ends. "Servers open <url>" is the stand-in browser: it fetches the page, following redirects, and says so.
// "Servers issues <file> [port]" runs the issue tracker's stand-in instead (IssueServer.cs), on port 8571 by default.
using System;
using System.Net.Http;

namespace StandIn.Servers
{
  static class Program
  {
    static int Main(string[] args)
    {
      if (args.Length == 2 && args[0] == "open")
      {
        using (var client = new HttpClient())
        {
          var response = client.GetAsync(args[1]).Result;
          Console.WriteLine("Browser opened {0}: {1}", args[1], (int)response.StatusCode);
        }
        return 0;
      }
      if (args.Length >= 2 && args[0] == "issues")
      {
        using (var issues = new IssueServer(args[1], args.Length > 2 ? int.Parse(args[2]) : LicenceServer.DefaultPort))
        {
          Console.WriteLine("Issue server at {0}, answering from {1}. Close standard input to stop.", issues.Address, args[1]);
          while (Console.ReadLine() != null) { }
        }
        return 0;
      }
      using (var server = new LicenceServer(LicenceServer.DefaultPort))
      {
        Console.WriteLine("Licence servers at {0}; they refuse every licence. Close standard input to stop.", server.Address);
        while (Console.ReadLine() != null) { }
      }
      return 0;
    }
  }
}
