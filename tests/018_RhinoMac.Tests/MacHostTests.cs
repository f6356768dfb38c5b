/*
 * Tests platform services while the host acts as the Mac platform. Plug-in settings are kept in
 * NSUserDefaults under keys of the form "User.Plug-Ins.<plug-in id>.Settings.<name>", and child
 * groups add a dotted prefix. The other tests cover the colour panel, panel type checks, operating
 * system strings and loading of the licence client. The static constructor sets ActAsMac before
 * loading the PLY exporter, and it adds one triangle mesh so that exports have something to write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AppKit;
using Eto.Forms;
using Foundation;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Xunit;

// The host stand-in acts as the Mac host: it runs the Mac platform's start and takes every platform service from its
// service locator.
public class MacHostTests
{
  /// <summary>
  /// The PLY exporter; its Id and Settings make up the user-defaults keys checked below.
  /// </summary>
  static readonly PlugIn g_ply;

  static MacHostTests()
  {
    // Must be set before LoadPlugIn, so that the plug-in is loaded under the Mac platform.
    StandInHost.ActAsMac = true;
    g_ply = StandInHost.LoadPlugIn(typeof(export_PLY.ExportPlyPlugIn).Assembly);
    var mesh = new Mesh();
    mesh.Vertices.Add(0, 0, 0);
    mesh.Vertices.Add(1, 0, 0);
    mesh.Vertices.Add(1, 1, 0);
    mesh.Faces.AddFace(0, 1, 2);
    RhinoDoc.ActiveDoc.Objects.AddMesh(mesh);
  }

  static NSUserDefaults Defaults => NSUserDefaults.StandardUserDefaults;
  /// <summary>
  /// For example, Key("Window.Width") is the key of Width in the child group Window.
  /// </summary>
  static string Key(string name) => $"User.Plug-Ins.{g_ply.Id}.Settings.{name}";
  static string Temp(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name);

  [Fact]
  public void PlugInSettingsAreReadFromAndStoredInUserDefaults()
  {
    // An earlier session chose binary export.
    Defaults.SetBool(false, Key("ExportASCII"));
    var binary = Temp("b.ply");
    // A default export reads the stored false, so it writes binary. Only the first 100 bytes, the
    // header, are decoded as ASCII.
    RhinoApp.RunScript($"_-Export \"{binary}\" _Enter", false);
    Assert.Contains("format binary_little_endian", Encoding.ASCII.GetString(File.ReadAllBytes(binary).Take(100).ToArray()));

    // The options chosen on the command line are written back to user defaults.
    RhinoApp.RunScript($"_-Export \"{Temp("a.ply")}\" ExportType=ASCII ExportColors=No _Enter", false);
    var ascii = (NSNumber)Defaults[Key("ExportASCII")];
    Assert.True(ascii.BoolValue);
    // The value is stored as a true boolean NSNumber, not as an integer 1.
    Assert.Equal("__NSCFBoolean", ascii.Class.Name);
    Assert.False(((NSNumber)Defaults[Key("ExportColors")]).BoolValue);
  }

  [Fact]
  public void DeletingAnItemOrAChildRemovesItFromItsOwnGroupOnly()
  {
    // Both groups hold a Width: the root under "Width", the child under "Window.Width".
    var window = g_ply.Settings.AddChild("Window");
    g_ply.Settings.SetInteger("Width", 3);
    window.SetInteger("Width", 7);
    Assert.Equal(7, ((NSNumber)Defaults[Key("Window.Width")]).Int32Value);

    // Deleting the child's Width removes only "Window.Width"; the root's 3 is untouched.
    window.DeleteItem("Width");
    Assert.Null(Defaults[Key("Window.Width")]);
    Assert.Equal(3, ((NSNumber)Defaults[Key("Width")]).Int32Value);

    window.SetInteger("Height", 5);
    // DeleteChild also removes keys the child still holds, such as Height.
    g_ply.Settings.DeleteChild("Window");
    Assert.Null(Defaults[Key("Window.Height")]);
  }

  [Fact]
  public void ColorDialogGivesThePickedColorOnAcceptAndKeepsTheColorWhenClosed()
  {
    var panel = NSColorPanel.SharedColorPanel;
    // UserTurn fires while the dialog waits for the user. The posted event sets the panel's colour
    // and clicks Accept in its accessory view.
    Action<NSApplication> user = app => app.PostEvent(new NSEvent(panel, () =>
    {
      panel.Color = NSColor.FromRgba(0.25, 0.5, 0.75, 1);
      ((Container)panel.AccessoryView.ToEto()).Children.OfType<Button>().Single(b => b.Text == "Accept").PerformClick();
    }), false);
    var reported = new List<Color4f>();
    var color = new Color4f(1, 0, 0, 1);
    NSApplication.UserTurn += user;
    try
    {
      // Accept makes the call return true, and the callback reports the picked colour exactly
      // once.
      Assert.True(Dialogs.ShowColorDialog(null, ref color, true, reported.Add));
    }
    finally
    {
      NSApplication.UserTurn -= user;
    }
    Assert.Equal(new Color4f(0.25f, 0.5f, 0.75f, 1), color);
    Assert.Equal(new[] { color }, reported);

    // Nobody picks: the panel is closed and the colour stays.
    var kept = new Color4f(1, 0, 0, 1);
    // With no handler, nobody picks a colour: the call returns false and the colour keeps its
    // value.
    Assert.False(Dialogs.ShowColorDialog(null, ref kept, true, null));
    Assert.Equal(new Color4f(1, 0, 0, 1), kept);
  }

  [Fact]
  public void PanelsMustDeriveFromAnEtoControlOrANativeView()
  {
    // Scrollable derives from an Eto Control and NSTextView from NSView, so both are accepted.
    // Control and NSView themselves, and string, are refused: the type must derive from one of
    // them, not be one of them.
    Panels.RegisterPanel(g_ply, typeof(Scrollable), "Eto panel", null);
    Panels.RegisterPanel(g_ply, typeof(NSTextView), "Native panel", null);
    foreach (var type in new[] { typeof(Control), typeof(NSView), typeof(string) })
    {
      var e = Assert.Throws<ArgumentException>(() => Panels.RegisterPanel(g_ply, type, "Refused", null));
      Assert.StartsWith("panelType must be derived from", e.Message);
    }
    // Only the two accepted types are listed, in the order they were registered.
    Assert.Equal(new[] { typeof(Scrollable), typeof(NSTextView) }, Panels.RegisteredPanelTypes);
  }

  [Fact]
  public void OperatingSystemInformationNamesTheRunningSystem()
  {
    var v = Environment.OSVersion.Version;
    // Version fields that are not defined read as -1, so they are clamped to 0. For example, a
    // version of 14.2 with no build gives "14.2.0".
    var version = $"{v.Major}.{Math.Max(v.Minor, 0)}.{Math.Max(v.Build, 0)}";
    Assert.Equal(version, HostUtils.OperatingSystemVersion);
    Assert.Equal(version, HostUtils.OperatingSystemBuildNumber);
    Assert.Equal("macOS " + version, HostUtils.OperatingSystemProductName);
    Assert.Equal("macOS", HostUtils.OperatingSystemEdition);
  }

  [Fact]
  public void LicenceClientComesFromZooClientBesideThePlatformAssembly()
  {
    var client = StandInHost.ZooClient;
    // Single requires that exactly one ZooClient assembly is loaded. It must lie in the same
    // folder as the RhinoMac assembly.
    var zoo = AppDomain.CurrentDomain.GetAssemblies().Single(a => a.GetName().Name == "ZooClient");
    Assert.Equal(Path.GetDirectoryName(typeof(RhinoMac.View).Assembly.Location), Path.GetDirectoryName(zoo.Location));
    // The client is expected to be an instance of the first concrete exported IZooClientUtilities
    // type. If there is none, both values are null.
    var exported = zoo.GetExportedTypes().FirstOrDefault(t => !t.IsAbstract && typeof(IZooClientUtilities).IsAssignableFrom(t));
    Assert.Equal(exported, client?.GetType());
  }
}
