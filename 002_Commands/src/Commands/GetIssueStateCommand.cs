using System;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;

namespace Commands.Commands
{
  public class GetIssueStateCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("GetIssueState");

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      // The build's revision is part of the lookup path, so without it the query has nothing to
      // ask about.
      string commit = RhinoApp.VersionControlRevision;
      if (string.IsNullOrWhiteSpace(commit))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Error: No git commit hash set for this build", 1760));
        return Result.Failure;
      }
      string issue = "";
      var rc = RhinoGet.GetString(Localization.LocalizeString("Issue Id", 361), false, ref issue);
      if (rc != Result.Success)
        return rc;
      // Issue ids are uppercased before use, so lowercase input gives the same path.
      issue = issue.ToUpperInvariant();
      var url = $"{Settings.GetString("IssueServer", "https://api.issues.example")}/issues/committed/{commit}/{issue}";
      var request = HttpWebRequest.CreateHttp(url);
      var network_error = Localization.LocalizeString("Error occured communicating with server", 384);

      try
      {
        using (var response = request.GetResponse() as HttpWebResponse)
        {
          // Any status other than 200 reports the same network error as an exception.
          if (response.StatusCode != HttpStatusCode.OK)
          {
            RhinoApp.WriteLine(network_error);
            return Result.Failure;
          }

          var stream = response.GetResponseStream();
          var stream_reader = new StreamReader(stream);

          var response_text = stream_reader.ReadToEnd();
          var serializer = new JavaScriptSerializer();
          var dict = serializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(response_text);

          // Throws KeyNotFoundException if the reply lacks id, state or committed; only
          // WebException is caught.
          RhinoApp.WriteLine(Localization.LocalizeString ("{0} ({1}): git commit in this build = {2}", 437), dict["id"], dict["state"], dict["committed"]);
        }
      }
      catch (WebException)
      {
        RhinoApp.WriteLine(network_error);
        return Result.Failure;
      }
      return Result.Success;
    }
  }
}
