// Stand-in for the PDF library's TrueType fonts and text options (Xfinium.Pdf.Graphics): fonts are embedded by
// PDFsharp, which finds each font file through fontconfig (fc-match) on this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Xfinium.Pdf.Graphics
{
  public class PdfUnicodeTrueTypeFont
  {
    readonly string m_family;

    public PdfUnicodeTrueTypeFont(System.Drawing.Font font, bool embed)
    {
      m_family = font.Name;
      Size = font.SizeInPoints;
      Bold = font.Bold;
      Italic = font.Italic;
      Underline = font.Underline;
      Strikethrough = font.Strikeout;
    }

    public double Size { get; set; }
    public bool Bold { get; set; }
    public bool Italic { get; set; }
    public bool Underline { get; set; }
    public bool Strikethrough { get; set; }

    internal XFont ToXFont()
    {
      FontFiles.Install();
      var style = XFontStyleEx.Regular;
      if (Bold) style |= XFontStyleEx.Bold;
      if (Italic) style |= XFontStyleEx.Italic;
      if (Underline) style |= XFontStyleEx.Underline;
      if (Strikethrough) style |= XFontStyleEx.Strikeout;
      return new XFont(m_family, Size, style, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
    }
  }

  /// <summary>Finds a TrueType file for a family and style with fontconfig, as the machine's own programs do.</summary>
  class FontFiles : IFontResolver
  {
    static readonly Dictionary<string, byte[]> g_files = new Dictionary<string, byte[]>();

    internal static void Install()
    {
      if (!(GlobalFontSettings.FontResolver is FontFiles))
        GlobalFontSettings.FontResolver = new FontFiles();
    }

    public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
    {
      var pattern = familyName + (bold ? ":weight=bold" : "") + (italic ? ":slant=italic" : "") + ":fontformat=TrueType";
      var info = new ProcessStartInfo("fc-match", "-f %{file} \"" + pattern.Replace("\"", "") + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true
      };
      using (var process = Process.Start(info))
      {
        var file = process.StandardOutput.ReadToEnd().Trim();
        process.WaitForExit();
        return File.Exists(file) ? new FontResolverInfo(file) : null;
      }
    }

    public byte[] GetFont(string faceName)
    {
      lock (g_files)
      {
        if (!g_files.TryGetValue(faceName, out var bytes))
          g_files[faceName] = bytes = File.ReadAllBytes(faceName);
        return bytes;
      }
    }
  }

  public class PdfStringAppearanceOptions
  {
    public PdfStringAppearanceOptions(PdfUnicodeTrueTypeFont font, PdfPen pen, PdfBrush brush)
    {
      Font = font; Pen = pen; Brush = brush;
    }
    public PdfUnicodeTrueTypeFont Font { get; set; }
    public PdfPen Pen { get; set; }
    public PdfBrush Brush { get; set; }
  }

  public enum PdfStringHorizontalAlign
  {
    Left,
    Center,
    Right
  }

  public enum PdfStringVerticalAlign
  {
    Top,
    Middle,
    Bottom,
    Baseline
  }

  /// <summary>Where a string goes: its anchor point, how it aligns to it, and its rotation about it (degrees, clockwise on the page).</summary>
  public class PdfStringLayoutOptions
  {
    public double X { get; set; }
    public double Y { get; set; }
    public double Rotation { get; set; }
    public PdfStringHorizontalAlign HorizontalAlign { get; set; }
    public PdfStringVerticalAlign VerticalAlign { get; set; }
  }
}
