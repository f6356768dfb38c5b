// Stand-in for the PDF library's images (Xfinium.Pdf.Graphics): a bitmap goes into the PDF as PNG, a JPEG stream as it is.
using System.IO;
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public class PdfImage
  {
    internal readonly XImage Image;

    public PdfImage(System.Drawing.Bitmap bitmap)
    {
      var png = new MemoryStream();
      bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
      png.Position = 0;
      Image = XImage.FromStream(png);
    }

    protected PdfImage(Stream stream)
    {
      var copy = new MemoryStream();
      stream.CopyTo(copy);
      copy.Position = 0;
      Image = XImage.FromStream(copy);
    }
  }

  public class PdfJpegImage : PdfImage
  {
    public PdfJpegImage(Stream stream) : base(stream) { }
  }
}
