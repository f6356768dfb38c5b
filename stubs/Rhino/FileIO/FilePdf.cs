// Stand-in for the host's PDF service (Rhino.FileIO.FilePdf): Create hands out the writer that the loaded PDF export
// plug-in offers as its plug-in object; the writer fires PreWrite before it writes.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.Runtime;

namespace Rhino.FileIO
{
  public abstract class FilePdf
  {
    /// <summary>A new writer from the plug-in that exports PDF files, or null when no such plug-in is loaded.</summary>
    public static FilePdf Create()
    {
      var plugin = StandInHost.FindExporter("pdf", new FileWriteOptions(), out _, out _);
      return plugin?.GetPlugInObject() as FilePdf;
    }

    /// <summary>Raised by a writer just before it writes its document; the sender is the writer.</summary>
    public static event EventHandler PreWrite;

    protected void FirePreWriteEvent() => PreWrite?.Invoke(this, EventArgs.Empty);

    public abstract int AddPage(ViewCaptureSettings settings);
    public abstract int AddPage(int widthInDots, int heightInDots, int dotsPerInch);
    public abstract void DrawText(int pageNumber, string text, double x, double y, float heightPoints, DocObjects.Font onfont, Color fillColor, Color strokeColor, float strokeWidth, float angleDegrees, TextHorizontalAlignment horizontalAlignment, TextVerticalAlignment verticalAlignment);
    public abstract void DrawPolyline(int pageNumber, PointF[] polyline, Color fillColor, Color strokeColor, float strokeWidth);
    public abstract void DrawBitmap(int pageNumber, Bitmap bitmap, float left, float top, float width, float height, float rotationInDegrees);
    public abstract object PdfDocumentImplementation();
    public abstract void Write(string filename);
    public abstract void Write(Stream stream);
  }
}
