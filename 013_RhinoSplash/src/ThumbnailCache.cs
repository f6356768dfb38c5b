/*
 * Keeps preview images read from .3dm files in a dictionary keyed by path, behind a static
 * instance, so each file is read once until ClearCache empties the dictionary. Previews whose
 * every pixel has zero alpha are made opaque before they are cached. DrawImageToImage is a
 * separate static helper that center-crops one image to fill another and draws a frame around it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Rhino;
using Rhino.FileIO;

namespace RhinoSplash
{
  sealed class ThumbnailCache
  {
    readonly Dictionary<string, Image> m_cache = new Dictionary<string, Image>();

    ThumbnailCache() { ThumbnailSize = new Size(200, 200); }

    private static readonly ThumbnailCache instance = new ThumbnailCache();
    public static ThumbnailCache Instance { get { return instance; } }

    public Image GetThumbnail(string filename)
    {
      if (string.IsNullOrWhiteSpace(filename))
        return null;

      // The key match is case-sensitive. A null bitmap passes through
      // CheckForCompletelyTransparent unchanged and is stored as null, so later calls return null
      // without reading the file again.
      if (!m_cache.ContainsKey(filename))
      {
        var bitmap = File3dm.ReadPreviewImage(filename);
        m_cache.Add(
          filename,
          CheckForCompletelyTransparent(bitmap));
      }

      return m_cache[filename];
    }

    /// <summary>
    /// Sets each pixel's alpha to 255 minus its current alpha. Every alpha is 0 here, so every
    /// pixel becomes fully opaque with its color kept. The same bitmap object is changed and
    /// returned.
    /// </summary>
    Bitmap CheckForCompletelyTransparent(Bitmap bitmap)
    {
      if (!IsCompletelyTransparent(bitmap))
        return bitmap;
      for (int y = 0, cy = bitmap.Height; y < cy; y++)
      {
        for (int x = 0, cx = bitmap.Width; x < cx; x++)
        {
          Color c = bitmap.GetPixel(x, y);
          bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(255 - c.A, c));
        }
      }

      return bitmap;
    }

    /// <summary>
    /// Only the three 32-bit formats are scanned, stopping at the first pixel with alpha above 0.
    /// Null and all other formats count as not transparent.
    /// </summary>
    bool IsCompletelyTransparent(Bitmap bitmap)
    {
      if (bitmap == null)
        return false;
      var format = bitmap.PixelFormat;
      switch (format)
      {
        case PixelFormat.Format32bppArgb:
        case PixelFormat.Format32bppPArgb:
        case PixelFormat.Format32bppRgb:
          for (int y = 0, cy = bitmap.Height; y < cy; y++)
          {
            for (int x = 0, cx = bitmap.Width; x < cx; x++)
            {
              if (bitmap.GetPixel(x, y).A > 0)
                return false;
            }
          }
          return true;
        default:
          return false;
      }
    }

    public void ClearCache()
    {
      m_cache.Clear();
    }

    /// <summary>
    /// Center-crops src to dest's aspect ratio and stretches the crop over dest. Example: with src
    /// 400x200 and dest 200x200, the src aspect 2 exceeds 1, so the scale is 200/200 = 1. The crop
    /// is 200x200 at origin (100, 0) by integer division, so the middle square is drawn.
    /// </summary>
    public static void DrawImageToImage(Image src, ref Image dest)
    {
      if (src == null || dest == null)
        return;

      var g = Graphics.FromImage(dest);
      var us = GraphicsUnit.World;

      var src_bounds = src.GetBounds(ref us);
      var dest_bounds = dest.GetBounds(ref us);
      if (src_bounds.IsEmpty || dest_bounds.IsEmpty)
        return;

      var src_aspect = src_bounds.Width / src_bounds.Height;
      var dest_aspect = dest_bounds.Width / dest_bounds.Height;

      float scale_factor;
      if (src_aspect > dest_aspect)
        scale_factor = src_bounds.Height / dest_bounds.Height;
      else
        scale_factor = src_bounds.Width / dest_bounds.Width;

      Size scaled_size = new Size();
      scaled_size.Width = (int)(dest_bounds.Width * scale_factor);
      scaled_size.Height = (int)(dest_bounds.Height * scale_factor);

      // Dest is filled red first, then covered by the crop, and finally framed with a 2-pixel gray
      // pen along its bounds.
      g.FillRectangle(new SolidBrush(Color.Red), dest_bounds);

      var src_rect = new RectangleF(
        (src.Width - scaled_size.Width) / 2,
        (src.Height - scaled_size.Height) / 2,
        scaled_size.Width,
        scaled_size.Height);

      var dest_rect = new RectangleF(
        0,
        0,
        dest.Width,
        dest.Height);

      g.DrawImage(src, dest_rect, src_rect, GraphicsUnit.Pixel);

      g.DrawRectangle(
        new Pen(
        new SolidBrush(Color.FromArgb(120, 120, 120)),
          2
          ),
        new Rectangle(
          (int)dest_bounds.X,
          (int)dest_bounds.Y,
          (int)dest_bounds.Width,
          (int)dest_bounds.Height)
        );
    }

    public Size ThumbnailSize { get; set; }
  }
}
