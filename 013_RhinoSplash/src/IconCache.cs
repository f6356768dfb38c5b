using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace RhinoSplash
{
  /// <summary>
  /// The shell's icon for a file, kept per extension. A file whose icon cannot be had gets a blank one.
  /// </summary>
  internal class IconCache
  {
    public enum IconSize { Small, Large }

    readonly Dictionary<string, Image> m_icons = new Dictionary<string, Image>();

    public Image IconFromFilename(string filename, IconSize size)
    {
      var key = Path.GetExtension(filename).ToLowerInvariant() + "|" + size;
      Image image;
      if (m_icons.TryGetValue(key, out image))
        return image;

      var pixels = size == IconSize.Small ? 16 : 32;
      image = new Bitmap(pixels, pixels);
      try
      {
        using (var icon = Icon.ExtractAssociatedIcon(filename))
        {
          if (icon != null)
            image = new Bitmap(icon.ToBitmap(), pixels, pixels);
        }
      }
      catch (System.Exception)
      {
        // No file or no icon: the blank one stays.
      }
      m_icons[key] = image;
      return image;
    }
  }
}
