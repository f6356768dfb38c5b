// Stand-in for the host's image conversion (Rhino.UI.EtoExtensions.ToEto for a System.Drawing bitmap): the bitmap
// handed to Eto as PNG data.
using System.IO;

namespace Rhino.UI
{
  public static partial class EtoExtensions
  {
    public static Eto.Drawing.Bitmap ToEto(this System.Drawing.Bitmap bitmap)
    {
      if (bitmap == null) return null;
      using (var stream = new MemoryStream())
      {
        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        stream.Position = 0;
        return new Eto.Drawing.Bitmap(stream);
      }
    }
  }
}
