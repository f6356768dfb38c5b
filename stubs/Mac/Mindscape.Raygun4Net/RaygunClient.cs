// Stand-in for the crash-report service client (Mindscape.Raygun4Net.RaygunClient): no report service is reached;
// each report is written to standard error.
using System;

namespace Mindscape.Raygun4Net
{
  public class RaygunClient
  {
    public RaygunClient(string apiKey) { }
    public string ApplicationVersion { get; set; }
    public string User { get; set; }
    public void SendInBackground(Exception exception) => Console.Error.WriteLine("Crash report ({0}, {1}): {2}", ApplicationVersion, User, exception);
  }
}
