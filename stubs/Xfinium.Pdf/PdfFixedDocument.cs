// Stand-in for the PDF library's document model (Xfinium.Pdf): a document of pages written through PDFsharp.
using System.Collections.Generic;
using System.IO;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf
{
  public class PdfFixedDocument
  {
    internal PdfSharp.Pdf.PdfDocument Document = new PdfSharp.Pdf.PdfDocument();
    internal bool Compressed;

    public PdfFixedDocument()
    {
      Pages = new PdfPageCollection(this);
    }

    public PdfPageCollection Pages { get; }

    public void Save(string fileName)
    {
      using (var stream = File.Create(fileName))
        Save(stream);
    }

    public void Save(Stream stream)
    {
      // Each page's drawing is ended so its content is in the file; drawing later goes on in a new content stream.
      foreach (var page in Pages.m_pages)
        page.Graphics.Close();
      Document.Options.CompressContentStreams = Compressed;
      var saved = new MemoryStream();
      Document.Save(saved, false);
      saved.WriteTo(stream);
      // PDFsharp saves a document once: the saved file is opened again, so the pages can still be drawn on and saved.
      saved.Position = 0;
      Document = PdfSharp.Pdf.IO.PdfReader.Open(saved, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
      for (int i = 0; i < Pages.Count; i++)
        Pages[i].Page = Document.Pages[i];
    }
  }

  public class PdfPageCollection
  {
    readonly PdfFixedDocument m_document;
    internal readonly List<PdfPage> m_pages = new List<PdfPage>();
    internal PdfPageCollection(PdfFixedDocument document) { m_document = document; }

    public int Count => m_pages.Count;
    public PdfPage this[int index] => m_pages[index];

    public PdfPage Add()
    {
      var page = new PdfPage(m_document, m_document.Document.AddPage());
      m_pages.Add(page);
      return page;
    }
  }

  public class PdfPage
  {
    PdfStandardRectangle m_media_box;

    internal PdfPage(PdfFixedDocument document, PdfSharp.Pdf.PdfPage page)
    {
      Page = page;
      Graphics = new PdfPageGraphics(document, this);
    }

    internal PdfSharp.Pdf.PdfPage Page { get; set; }

    /// <summary>The page's size in points; drawing uses a top-left origin with y going down the page.</summary>
    public PdfStandardRectangle MediaBox
    {
      get => m_media_box;
      set
      {
        m_media_box = value;
        Page.MediaBox = new PdfSharp.Pdf.PdfRectangle(new PdfSharp.Drawing.XPoint(value.Left, value.Bottom), new PdfSharp.Drawing.XPoint(value.Right, value.Top));
      }
    }

    public PdfPageGraphics Graphics { get; }
  }
}
