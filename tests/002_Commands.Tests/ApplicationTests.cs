using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Runtime;
using StandIn.Servers;
using Xunit;
using static CommandsTests;

public class ApplicationTests
{
  static ApplicationTests() => StandInHost.LoadPlugIn(typeof(Commands.CommandsPlugIn).Assembly);

  /// <summary>Runs the script; gives the result of the command it names.</summary>
  static Rhino.Commands.Result ResultOf(string script)
  {
    // The command name is the first word with leading underscores and dashes removed:
    // "_-GetIssueState RH-999" gives "GetIssueState".
    var name = script.Split(' ')[0].TrimStart('_', '-');
    var result = (Rhino.Commands.Result?)null;
    // Only the named command's end is recorded. If it never ends, result stays null and the
    // assertion after the run fails.
    EventHandler<Rhino.Commands.CommandEventArgs> ended = (s, e) => { if (e.CommandEnglishName == name) result = e.CommandResult; };
    Rhino.Commands.Command.EndCommand += ended;
    try { RhinoApp.RunScript(script, false); }
    finally { Rhino.Commands.Command.EndCommand -= ended; }
    Assert.NotNull(result);
    return result.Value;
  }

  /// <summary>
  /// Single throws when the plug-in has no command of that type or more than one.
  /// </summary>
  static T CommandOf<T>() where T : Rhino.Commands.Command => Commands.CommandsPlugIn.Instance.GetCommands().OfType<T>().Single();

  [Fact]
  public void AboutShowsTheHostsAboutBoxWithItsPlugInsAndAboutRhinoThePlainOne()
  {
    var about = Printed("_About");
    Assert.Contains("Stand-in host " + RhinoApp.Version, about);
    Assert.Contains("(build " + RhinoApp.VersionControlRevision + ")", about);
    Assert.Contains("plug-ins: ", about);
    // The search starts at "plug-ins: ", so the assembly name has to be in the plug-in list, not
    // elsewhere in the box.
    Assert.Contains(typeof(Commands.CommandsPlugIn).Assembly.GetName().Name, about.Substring(about.IndexOf("plug-ins: ")));
    Assert.DoesNotContain("plug-ins", Printed("_AboutRhino"));
  }

  [Fact]
  public void LoginAndLogoutFailWhenTheLicenceSideSignsNoOneIn()
  {
    // No licence client answers beside the test host: the licence utilities sign no one in.
    Assert.Null(LicenseUtils.LoggedInUserName);
    Assert.Equal(Rhino.Commands.Result.Failure, ResultOf("_Login"));
    Assert.Equal(Rhino.Commands.Result.Failure, ResultOf("_Logout"));
  }

  [Fact]
  public void GetIssueStateAsksTheIssueServerAboutThisBuildsCommit()
  {
    var file = Path.Combine(Path.GetTempPath(), "issues-" + Guid.NewGuid().ToString("N") + ".txt");
    // The first line is a comment. RH-100's commits include this build's revision and RH-200's do
    // not, which gives True and False below.
    File.WriteAllText(file, "# id state commits holding the fix\n" +
                            $"RH-100 Released 0123abcd {RhinoApp.VersionControlRevision}\n" +
                            "RH-200 Open 0123abcd\n");
    var command = CommandOf<Commands.Commands.GetIssueStateCommand>();
    try
    {
      using (var server = new IssueServer(file))
      {
        // This setting sends the command to the local server; the finally deletes it so later runs
        // go back to the default.
        command.Settings.SetString("IssueServer", server.Address);
        // Ids are asked in capitals.
        Assert.Contains("RH-100 (Released): git commit in this build = True", Printed("_-GetIssueState rh-100"));
        Assert.Contains("RH-200 (Open): git commit in this build = False", Printed("_-GetIssueState RH-200"));
        // The first request shows the id typed as rh-100 sent as RH-100, under this build's
        // revision.
        Assert.Equal($"/issues/committed/{RhinoApp.VersionControlRevision}/RH-100", server.Requests.First());
        // An issue the server does not know is answered 404: the command reports the network error.
        Assert.Contains("Error occured communicating with server", Printed("_-GetIssueState RH-999"));
        Assert.Equal(Rhino.Commands.Result.Failure, ResultOf("_-GetIssueState RH-999"));
      }
      // Nothing answers at all.
      Assert.Contains("Error occured communicating with server", Printed("_-GetIssueState RH-100"));
      var revision = RhinoApp.VersionControlRevision;
      // A blank revision gives an error before any request; the revision is restored in the
      // finally for the tests after this one.
      RhinoApp.VersionControlRevision = "";
      try { Assert.Contains("Error: No git commit hash set for this build", Printed("_-GetIssueState RH-100")); }
      finally { RhinoApp.VersionControlRevision = revision; }
    }
    finally
    {
      command.Settings.DeleteItem("IssueServer");
      File.Delete(file);
    }
  }

  [Fact]
  public void TestStatisticsCountsOpenedDocumentsAndSendsTheCountOnClosing()
  {
    var command = CommandOf<Commands.Commands.TestStatisticsCommand>();
    // The count is kept in the command's settings, so the test checks that it grows by 2 rather
    // than reading an absolute value.
    var before = command.Settings.GetInteger("DocumentOpenCount", 0);
    var file = Path.Combine(Path.GetTempPath(), "statistics-" + Guid.NewGuid().ToString("N") + ".unknown");
    // The count is taken as the host begins to open a file, whether or not it can read it.
    RhinoDoc.Open(file, out _);
    // The file does not exist and its extension is not a known one, yet each call adds one to the
    // count.
    RhinoDoc.Open(file, out _);
    Assert.Equal(before + 2, command.Settings.GetInteger("DocumentOpenCount", 0));
    Assert.Contains($"DocumentOpenCount: {before + 2}", Printed("_TestStatistics"));
    // Closing the application sends the count as the last analytics entry.
    RhinoApp.Close();
    Assert.Equal($"app/file/lifetime_opened={before + 2}", Analytics.Sent.Last());
  }
}
