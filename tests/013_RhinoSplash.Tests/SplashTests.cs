using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.Runtime;
using RhinoSplash;
using StandIn.Servers;
using TelteRa.Network;
using Xunit;

/// <summary>The host's own thread: it starts the host and runs its commands, as the host's UI thread does.</summary>
static class HostThread
{
  static readonly BlockingCollection<Action> g_work = new BlockingCollection<Action>();

  static HostThread()
  {
    var thread = new Thread(() => { foreach (var action in g_work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
    thread.SetApartmentState(ApartmentState.STA);
    thread.Start();
  }

  public static Task Post(Action action)
  {
    var done = new TaskCompletionSource<bool>();
    g_work.Add(() => { try { action(); done.SetResult(true); } catch (Exception e) { done.SetException(e); } });
    return done.Task;
  }

  public static void Run(Action action)
  {
    try { Post(action).Wait(); }
    catch (AggregateException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
  }
}

/// <summary>A plug-in of the test, so the host has one to load while the splash is up, and the host's New command.</summary>
public class TestPlugIn : Rhino.PlugIns.PlugIn { }

public class NewCommand : Command
{
  public static readonly List<string> Templates = new List<string>();
  public override string EnglishName => "New";
  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    var gs = new GetString();
    if (gs.Get() != Rhino.Input.GetResult.String) return Result.Cancel;
    Templates.Add(gs.StringResult());
    return Result.Success;
  }
}

/// <summary>A host data folder with two templates and a stray file, and the feed server the splash reads its feeds from.</summary>
public class SplashFixture : IDisposable
{
  public SplashFixture()
  {
    Folder = Path.Combine(Path.GetTempPath(), "splash-tests-" + Guid.NewGuid().ToString("N"));
    FileSettings.DataFolder = Folder;
    Directory.CreateDirectory(FileSettings.TemplateFolder);
    Small = Template("Small Objects", "  // Millimetres.\nFor rings.");
    Template("Large Objects", "Metres.");
    File.WriteAllText(Path.Combine(FileSettings.TemplateFolder, "Old.3dmbak"), "");
    FileSettings.TemplateFile = Small;
    FileSettings.RecentFiles = new List<string>();
    // The usage-statistics notice is not part of these jobs.
    using (var notice = new UsageStatsEnabledDialog()) notice.HasBeenShown = true;

    // English in Britain: the English feeds are still the ones read.
    AppearanceSettings.LanguageIdentifier = 2057;
    Directory.CreateDirectory(Path.Combine(Folder, "feeds", "tags"));
    Directory.CreateDirectory(Path.Combine(Folder, "feeds", "feeds", "posts"));
    File.WriteAllText(Path.Combine(Folder, "feeds", "tags", "wip-win-splash.rss"), Feed(Enumerable.Range(1, 18).Select(i =>
      i == 2 ? "file:///etc/passwd" : i == 3 ? "news/3" : (i % 2 == 0 ? "https" : "http") + "://example.com/news/" + i)));
    File.WriteAllText(Path.Combine(Folder, "feeds", "feeds", "posts", "default"), Feed(new[] { "https://example.com/tips/1" }));
    Server = new FolderServer(Path.Combine(Folder, "feeds"), FolderServer.FreePort());
    ServerSettings.SetAddress("*", Server.Url);
  }

  public string Folder { get; }
  public string Small { get; }
  public FolderServer Server { get; }

  string Template(string name, string notes)
  {
    var path = Path.Combine(FileSettings.TemplateFolder, name + ".3dm");
    File.WriteAllText(path, Rhino.FileIO.File3dm.StandInHeader + "\n[Notes]\n" + notes + "\n");
    return path;
  }

  static string Feed(IEnumerable<string> links) =>
    "<rss version=\"2.0\"><channel><title>t</title><link>http://example.com/</link><description>d</description>" +
    string.Concat(links.Select(l => "<item><title>" + l + "</title><link>" + l + "</link></item>")) + "</channel></rss>";

  public void Dispose()
  {
    Server.Dispose();
    try { Directory.Delete(Folder, true); } catch (IOException) { }
  }
}

public class SplashTests : IClassFixture<SplashFixture>
{
  readonly SplashFixture m_fixture;
  public SplashTests(SplashFixture fixture) { m_fixture = fixture; }

  /// <summary>The splash form on the screen, once it is there and fading in.</summary>
  static Splash OpenSplash() => Until(() => Application.OpenForms.OfType<Splash>().FirstOrDefault(f => f.IsHandleCreated && On(f, () => f.Opacity) > 0));

  static T Until<T>(Func<T> value) where T : class
  {
    for (var i = 0; i < 400; i++, Thread.Sleep(25))
    {
      var v = value();
      if (v != null) return v;
    }
    throw new TimeoutException();
  }

  static T On<T>(Control control, Func<T> read) => (T)control.Invoke(read);
  static Control Find(Control parent, string name) => parent.Controls.Find(name, true).First();
  static string Text(Control parent, string name) => On(parent, () => Find(parent, name).Text);

  [Fact]
  public void StartUpShowsProgressLicenceAndTemplatesRunsThePickedTemplateThenHelpOpensOnRecent()
  {
    HostThread.Run(() => StandInHost.StartSkin(typeof(RhinoSplashSkin).Assembly));
    var splash = OpenSplash();
    HostThread.Run(StandInHost.CheckLicense);
    Assert.Equal("Rhino is Starting...", Text(splash, "labelRhinoIsStarting"));
    // No recent file: the New tab, with the templates of the folder and the default one's notes.
    Assert.Equal(Tabs.New, On(splash, () => ((TabPanel)Find(splash, "m_TabPanel")).ActiveTab));
    var panel = Find(splash, "m_TemplatePanel");
    var links = Until(() => On(panel, () => Find(panel, "TemplateList").Controls.Cast<Control>().Reverse().Select(r => r.Controls.OfType<LinkLabel>().First()).ToArray()) is var l && l.Length == 2 ? l : null);
    Assert.Equal(new[] { "Large Objects", "Small Objects" }, links.Select(l => l.Text).OrderBy(t => t));
    Assert.Equal("Small Objects", Text(panel, "labelTitle"));
    Assert.Equal("Your Default Template.\r\n\r\nMillimetres.\r\nFor rings.", Text(panel, "labelNotes"));
    // No licence: the licence pane says the build has expired and the details wait for the licence manager.
    Assert.Equal("Beta Expired", Text(Find(splash, "m_LicensePanel"), "labelTitle"));
    Assert.Contains("Retrieving license from License Manager...", Text(splash, "m_txtLicenseInfo"));

    HostThread.Run(() => StandInHost.LoadPlugIn(typeof(TestPlugIn).Assembly));
    Assert.Equal("Rhino is loading plug-in: 013_RhinoSplash.Tests", Text(splash, "labelRhinoIsStarting"));

    // A template picked while the host starts is opened once it is initialized, and the splash goes.
    var large = links.First(l => l.Text == "Large Objects");
    On(splash, () => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
      .Invoke(large, new object[] { new LinkLabelLinkClickedEventArgs(large.Links[0]) }));
    Assert.False(On(splash, () => Find(splash, "MainBodyPanel").Enabled));
    Assert.Empty(NewCommand.Templates);
    HostThread.Run(StandInHost.EndStart);
    Assert.Equal(new[] { Path.Combine(FileSettings.TemplateFolder, "Large Objects.3dm") }, NewCommand.Templates);
    Until(() => Application.OpenForms.OfType<Splash>().Any() ? null : "closed");

    // Help (the host's about box): the same form, modal on the host's thread, on the Recent tab now that a file was
    // opened; it stays until closed.
    var recent = Path.Combine(m_fixture.Folder, "chair.3dm");
    File.WriteAllText(recent, "");
    FileSettings.RecentFiles.Insert(0, recent);
    var help = HostThread.Post(() => Rhino.UI.Dialogs.ShowAboutDialog(false));
    splash = OpenSplash();
    Assert.Equal(Tabs.Recent, On(splash, () => ((TabPanel)Find(splash, "m_TabPanel")).ActiveTab));
    Assert.Equal(recent, On(splash, () => Find(splash, "m_ThumbnailView").Controls[0].Controls.OfType<Thumbnail>().Single().Filename));
    Assert.False(On(splash, () => Find(splash, "labelRhinoIsStarting").Visible));
    Thread.Sleep(500);
    Assert.False(help.IsCompleted);
    On(splash, () => { ((Button)Find(splash, "m_btnClose")).PerformClick(); return 0; });
    Assert.True(help.Wait(5000));
  }

  [Fact]
  public async Task FeedsKeepTheWebLinksOfTheirFirstSixteenItems()
  {
    var news = await SplashData.Instance.GetNewsItemsAsync();
    var expected = Enumerable.Range(1, 16).Where(i => i != 2 && i != 3).Select(i => (i % 2 == 0 ? "https" : "http") + "://example.com/news/" + i);
    Assert.Equal(expected, news.Select(n => n.Url));
    Assert.Equal(expected, news.Select(n => n.Label));
    Assert.Equal(new[] { "https://example.com/tips/1" }, (await SplashData.Instance.GetTipsItemsAsync()).Select(n => n.Url));
  }
}
