// Stand-in for the host's screen capture of a view (Rhino.Display.ViewCapture) and the pipeline's realtime display mode
// id. The host renders the view at the asked size; the stand-in renders nothing and gives a plain bitmap of that size:
// 32-bit ARGB, white, or fully transparent when a transparent background is asked for.
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Rhino.Display
{
  public class ViewCapture
  {
    public int Width { get; set; }
    public int Height { get; set; }
    public bool ScaleScreenItems { get; set; }
    public bool DrawAxes { get; set; }
    public bool DrawGrid { get; set; }
    public bool DrawGridAxes { get; set; }
    public bool TransparentBackground { get; set; }
    public bool Preview { get; set; }
    public int RealtimeRenderPasses { get; set; }

    /// <summary>Null when the view or the size is missing.</summary>
    public Bitmap CaptureToBitmap(RhinoView sourceView)
    {
      if (sourceView == null || Width < 1 || Height < 1)
        return null;
      var bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
      using (var g = Graphics.FromImage(bitmap))
        g.Clear(TransparentBackground ? Color.Transparent : Color.White);
      return bitmap;
    }
  }

  public partial class DisplayPipelineAttributes
  {
    /// <summary>The realtime renderer of the display mode; the stand-in's display modes have none.</summary>
    public Guid RealtimeDisplayId => Guid.Empty;
  }
}
