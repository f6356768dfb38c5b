// Stand-in for the host's icon and image helpers (Rhino.UI.DrawingUtilities.IconFromResource, EtoExtensions.ToEto,
// RhinoEtoApp.DocumentPropertiesWindowForPage): an icon read from the assembly's resources, null when it has none;
// System.Drawing images turned into Eto bitmaps through PNG.
using System.IO;
using System.Reflection;

namespace Rhino.UI
{
  public static partial class DrawingUtilities
  {
    public static System.Drawing.Icon IconFromResource(string resourceName, Assembly assembly)
    {
      var stream = (assembly ?? Assembly.GetCallingAssembly()).GetManifestResourceStream(resourceName);
      return stream == null ? null : new System.Drawing.Icon(stream);
    }

    public static System.Drawing.Icon IconFromResource(string resourceName, System.Drawing.Size size, Assembly assembly)
    {
      var stream = (assembly ?? Assembly.GetCallingAssembly()).GetManifestResourceStream(resourceName);
      return stream == null ? null : new System.Drawing.Icon(stream, size);
    }
  }

  public static partial class EtoExtensions
  {
    public static Eto.Drawing.Bitmap ToEto(this System.Drawing.Image image)
    {
      if (image == null) return null;
      var stream = new MemoryStream();
      image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
      stream.Position = 0;
      return new Eto.Drawing.Bitmap(stream);
    }

    public static Eto.Drawing.Bitmap ToEto(this System.Drawing.Icon icon, bool useSmallIcon) => icon?.ToBitmap().ToEto();
  }

  public static partial class RhinoEtoApp
  {
    /// <summary>The stand-in host shows no document properties window.</summary>
    public static Eto.Forms.Window DocumentPropertiesWindowForPage(OptionsDialogPage page) => null;
  }
}
