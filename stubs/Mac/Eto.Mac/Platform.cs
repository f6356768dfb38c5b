// Stand-in for the Eto Mac platform (Eto.Mac.Platform, CrashReporter and the conversions between Eto and AppKit
// types): the platform is the host stand-in's value-keeping Eto platform with the Mac colour dialog and application
// handlers; an Eto control made native (Eto.Forms.XamMac2Helpers) is wrapped in a view that keeps it.
using System;
using AppKit;
using CoreGraphics;
using Eto.Drawing;
using Eto.Forms;
using Eto.Mac.Forms;

namespace Eto.Mac
{
  public class Platform : Rhino.Runtime.EtoPlatform
  {
    public Platform()
    {
      Add<ColorDialog.IHandler>(() => new ColorDialogHandler());
      Add<Application.IHandler>(() => new ApplicationHandler());
    }

    public override string ID => "Mac";
    public override bool IsMac => true;
  }

  public static class CrashReporter
  {
    /// <summary>Writes the report where the user sees it: standard error.</summary>
    public static void Write(string text) => Console.Error.WriteLine(text);
  }

  public static class MacConversions
  {
    public static Color ToEto(this NSColor color) =>
      new Color((float)color.RedComponent, (float)color.GreenComponent, (float)color.BlueComponent, (float)color.AlphaComponent);

    public static NSColor ToNSUI(this Color color) => NSColor.FromRgba(color.R, color.G, color.B, color.A);

    public static SizeF ToEto(this CGSize size) => new SizeF((float)size.Width, (float)size.Height);

    public static Font ToEto(this NSFont font) => new Font(font.FamilyName, (float)font.PointSize);

    public static NSFont ToNS(this Font font) => new NSFont { FamilyName = font.FamilyName, PointSize = font.Size };

    public static NSImage ToNS(this Image image)
    {
      using (var stream = new System.IO.MemoryStream())
      {
        (image as Bitmap)?.Save(stream, ImageFormat.Png);
        stream.Position = 0;
        return NSImage.FromStream(stream);
      }
    }
  }
}

namespace Eto.Forms
{
  public static class XamMac2Helpers
  {
    class EtoView : AppKit.NSView
    {
      public Control Control;
    }

    /// <summary>A native view that keeps the Eto control.</summary>
    public static AppKit.NSView ToNative(this Control control, bool attach = false) =>
      control == null ? null : new EtoView { Control = control };

    /// <summary>The Eto control a native view was made from, or null.</summary>
    public static Control ToEto(this AppKit.NSView view) => (view as EtoView)?.Control;

    /// <summary>The field editor an Eto text control supplies for the native text field, or null.</summary>
    public static AppKit.NSText GetFieldEditor(IntPtr nsTextField) => null;
  }
}
