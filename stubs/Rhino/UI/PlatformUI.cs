// Stand-in for the host's UI pieces the platform layer builds on (Rhino.UI.Runtime, Rhino.UI.Controls,
// Rhino.UI.Forms.ColorListDialog, option and property pages, LOC, DrawingUtilities, EtoFonts): the host's own Eto
// setup adds nothing here; controls are plain Eto controls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eto.Forms;

namespace Rhino.UI.Runtime
{
  public abstract class PlatformServiceProviderExtension : PlatformServiceProvider
  {
    public static new PlatformServiceProviderExtension Service { get; set; }
  }

  public static class Initialization
  {
    /// <summary>The host's UI start; the stand-in host's UI needs nothing set up.</summary>
    public static void Initialize() { }
  }

  public static class EtoStyles
  {
    /// <summary>The host's own Eto styles; the stand-in host has none.</summary>
    public static void Apply(Eto.Platform platform) { }
  }
}

namespace Rhino.UI
{
  public static partial class LOC
  {
    public static string STR(string english, Assembly assembly) => english;
  }

  public static partial class DrawingUtilities
  {
    /// <summary>The image stored in the assembly under the resource name, or null when there is none.</summary>
    public static System.Drawing.Image ImageFromResource(string resourceName, Assembly assembly)
    {
      var stream = (assembly ?? Assembly.GetCallingAssembly()).GetManifestResourceStream(resourceName);
      return stream == null ? null : System.Drawing.Image.FromStream(stream);
    }
  }

  public abstract partial class ObjectPropertiesPage
  {
    public abstract object PageControl { get; }
  }

  public abstract partial class OptionsDialogPage
  {
    public abstract object PageControl { get; }
  }
}

namespace Rhino.Resources
{
  public static partial class EtoFonts
  {
    public static Eto.Drawing.Font SmallFont => new Eto.Drawing.Font(Eto.Drawing.SystemFont.Default, 9);
  }
}

namespace Rhino.UI.Controls
{
  public class StaticAlignedLabel : Label
  {
  }

  public interface ICollapsibleSectionHolder
  {
    IntPtr CppPointer { get; }
  }

  public static class CollapsibleSectionHolderImpl
  {
    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent);
  }

  /// <summary>A holder of collapsible sections; the stand-in host has no native side, so it has no native pointer.</summary>
  public class EtoCollapsibleSectionHolder : Panel, ICollapsibleSectionHolder
  {
    public IntPtr CppPointer => IntPtr.Zero;

    [Eto.Handler(typeof(IHandler))]
    public class SectionContainer : Panel
    {
      public new interface IHandler : Panel.IHandler
      {
      }
    }
  }
}

namespace Rhino.UI.Forms
{
  public class NamedColor
  {
    public string Name { get; set; }
    public Eto.Drawing.Color Color { get; set; }
  }

  public class ColorList : List<NamedColor>
  {
    public string Name { get; set; }
  }

  /// <summary>The colour panel showing a named list of colours.</summary>
  [Eto.Handler(typeof(IHandler))]
  public class ColorListDialog : ColorDialog
  {
    static readonly object g_callback = new Callback();

    new IHandler Handler => (IHandler)base.Handler;

    public event EventHandler<EventArgs> IsActiveChanged;
    public ColorList ColorList { get => Handler.ColorList; set => Handler.ColorList = value; }
    public bool IsActive => Handler.IsActive;
    public DialogResult ShowDialog(Control parent) => Handler.ShowDialog(parent);
    protected override object GetCallback() => g_callback;

    public new interface ICallback : ColorDialog.ICallback
    {
      void OnIsActiveChanged(ColorListDialog widget, EventArgs e);
    }

    protected new class Callback : ColorDialog.Callback, ICallback
    {
      public void OnIsActiveChanged(ColorListDialog widget, EventArgs e) => widget.IsActiveChanged?.Invoke(widget, e);
    }

    public new interface IHandler : ColorDialog.IHandler
    {
      ColorList ColorList { get; set; }
      bool IsActive { get; }
      DialogResult ShowDialog(Control parent);
    }
  }
}
