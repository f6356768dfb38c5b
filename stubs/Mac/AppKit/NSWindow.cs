// Stand-in for the AppKit windows and the colour panel (AppKit.NSWindow, NSPanel, NSColorPanel, NSColorList,
// NSColor), fonts and images: windows keep their state, become key when ordered front and tell when they close or
// stop being key; the colour panel sends its action to its target when its colour changes.
using System;
using System.Collections.Generic;
using System.IO;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
  [Flags]
  public enum NSWindowStyle
  {
    Borderless = 0,
    Titled = 1,
    Closable = 2,
    Miniaturizable = 4,
    Resizable = 8,
    FullSizeContentView = 1 << 15
  }

  public enum NSWindowTitleVisibility
  {
    Visible,
    Hidden
  }

  public enum NSWindowButton
  {
    CloseButton,
    MiniaturizeButton,
    ZoomButton,
    ToolbarButton,
    DocumentIconButton,
    FullScreenButton = 7
  }

  public class NSWindow : NSObject
  {
    readonly Dictionary<NSWindowButton, NSButton> m_buttons = new Dictionary<NSWindowButton, NSButton>();

    public event EventHandler WillClose;
    public event EventHandler DidResignKey;

    public NSView ContentView { get; set; } = new NSView();
    public bool IsVisible { get; private set; }
    public bool IsKeyWindow => NSApplication.SharedApplication.KeyWindow == this;
    public bool HasShadow { get; set; } = true;
    public bool IsOpaque { get; set; } = true;
    public NSWindowStyle StyleMask { get; set; } = NSWindowStyle.Titled | NSWindowStyle.Closable;
    public bool MovableByWindowBackground { get; set; }
    public bool TitlebarAppearsTransparent { get; set; }
    public NSWindowTitleVisibility TitleVisibility { get; set; }
    public bool ShowsToolbarButton { get; set; }

    public void MakeKeyAndOrderFront(NSObject sender)
    {
      IsVisible = true;
      MakeKeyWindow();
    }

    public void MakeKeyWindow()
    {
      var app = NSApplication.SharedApplication;
      var previous = app.KeyWindow;
      if (previous == this) return;
      app.KeyWindow = this;
      previous?.DidResignKey?.Invoke(previous, EventArgs.Empty);
    }

    public void Close()
    {
      WillClose?.Invoke(this, EventArgs.Empty);
      IsVisible = false;
      var app = NSApplication.SharedApplication;
      if (app.KeyWindow == this) app.KeyWindow = null;
    }

    /// <summary>A titled window has its standard buttons; a borderless one has none.</summary>
    public NSButton StandardWindowButton(NSWindowButton button)
    {
      if (!StyleMask.HasFlag(NSWindowStyle.Titled)) return null;
      if (!m_buttons.TryGetValue(button, out var b)) m_buttons[button] = b = new NSButton();
      return b;
    }

    public virtual void SendEvent(NSEvent theEvent) => theEvent.Perform();
  }

  public class NSPanel : NSWindow
  {
  }

  public enum NSColorPanelMode
  {
    None = -1,
    Gray = 0,
    RGB = 1,
    CMYK = 2,
    HSB = 3,
    CustomPalette = 4,
    ColorList = 5,
    Wheel = 6,
    Crayon = 7
  }

  public class NSColorPanel : NSPanel
  {
    static NSColorPanel g_shared;
    NSColor m_color = NSColor.FromRgba(1, 1, 1, 1);
    NSObject m_target;
    Selector m_action;
    readonly NSPopUpButton m_lists = new NSPopUpButton();

    NSColorPanel()
    {
      ContentView.AddSubview(m_lists);
    }

    public static NSColorPanel SharedColorPanel => g_shared ?? (g_shared = new NSColorPanel());

    public bool ShowsAlpha { get; set; }
    public NSView AccessoryView { get; set; }
    public NSColorPanelMode Mode { get; set; } = NSColorPanelMode.Wheel;

    /// <summary>Setting the colour, as the user does in the panel, sends the action to the target.</summary>
    public NSColor Color
    {
      get { return m_color; }
      set
      {
        m_color = value;
        if (m_target != null && m_action != null)
          m_target.PerformSelector(m_action, this);
      }
    }

    public void SetTarget(NSObject target) => m_target = target;
    public void SetAction(Selector action) => m_action = action;
    public void AttachColorList(NSColorList list) => m_lists.AddItem(list.Name);
    public void DetachColorList(NSColorList list) => m_lists.RemoveItem(list.Name);
  }

  public class NSColorList : NSObject
  {
    readonly List<KeyValuePair<string, NSColor>> m_colors = new List<KeyValuePair<string, NSColor>>();

    public NSColorList(string name) { Name = name; }
    public string Name { get; }
    public virtual bool IsEditable => true;
    public int Count => m_colors.Count;

    public void InsertColor(NSColor color, string key, nint index)
    {
      // Throws InvalidOperationException here, whereas AppKit raises
      // NSColorListNotEditableException for a list that is not editable.
      if (!IsEditable) throw new InvalidOperationException("The colour list is not editable.");
      m_colors.Insert((int)index, new KeyValuePair<string, NSColor>(key, color));
    }
  }

  public class NSColor : NSObject
  {
    public double RedComponent { get; private set; }
    public double GreenComponent { get; private set; }
    public double BlueComponent { get; private set; }
    public double AlphaComponent { get; private set; }

    public static NSColor FromRgba(double red, double green, double blue, double alpha) =>
      new NSColor { RedComponent = red, GreenComponent = green, BlueComponent = blue, AlphaComponent = alpha };
  }

  public class NSFont : NSObject
  {
    public static double SystemFontSize => 13;
    /// <summary>
    /// The family name is always the text System here, whereas AppKit returns the font the system
    /// actually uses, with that font's own family name.
    /// </summary>
    public static NSFont SystemFontOfSize(double size) => new NSFont { FamilyName = "System", PointSize = size };
    public string FamilyName { get; set; }
    public double PointSize { get; set; }
  }

  public enum NSImageName
  {
    AddTemplate,
    RemoveTemplate
  }

  public class NSImage : NSObject
  {
    public byte[] Data { get; private set; }
    public string Name { get; private set; }
    public bool Template { get; set; }

    public static NSImage FromStream(Stream stream)
    {
      var ms = new MemoryStream();
      stream.CopyTo(ms);
      return new NSImage { Data = ms.ToArray() };
    }

    /// <summary>
    /// The image carries only its name here and has no data, whereas AppKit loads the named system
    /// image.
    /// </summary>
    public static NSImage ImageNamed(NSImageName name) => new NSImage { Name = name.ToString() };
  }
}
