/*
 * Custom drawn page preview that paints a dark background, then a white page with a gray shadow,
 * and centres an image inside the page. The page is fitted to 98.5% of the control's size using
 * the proportions from GetPaperSize. That method converts inches to millimetres and swaps the
 * sides for landscape, unless a custom size is in use. The image is then fitted uniformly inside
 * the page. Most setters call Invalidate so a change schedules a repaint.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Color = Eto.Drawing.Color;

namespace Commands.UI
{
  internal class DrawPreview : Drawable
  {
    private SizeF m_paper_size;
    private Image m_image;
    private ViewCaptureSettings m_vcs;
    private bool m_portrait_orientation;
    private SizeF m_custom_paper_size;
    private bool m_use_custom_paper_size;
    private int m_file_name_location;


    public int FileNameLocation
    {
      get { return m_file_name_location; }
      set
      {
        m_file_name_location = value;
        Invalidate();
      }
    }

    public bool PortraitOrientation
    {
      get
      { return m_portrait_orientation; }

      set
      {
        m_portrait_orientation = value;
        Invalidate();
      }
    }

    public SizeF CustomPaperSize
    {
      get { return m_custom_paper_size; }
      set
      {
        m_custom_paper_size = value;
        Invalidate();
      }
    }

    public bool UseCustomPaperSize
    {
      get { return m_use_custom_paper_size; }

      set
      {
        m_use_custom_paper_size = value;
        Invalidate();
      }
    }

    /// <summary>
    /// A null value is stored but triggers no repaint.
    /// </summary>
    public ViewCaptureSettings Vcs
    {
      get
      {
        return m_vcs;
      }
      set
      {
        m_vcs = value;
        if (m_vcs == null)
          return;

        Invalidate();

      }
    }

    /// <summary>
    /// Unlike most properties here, PaperUnits and DocumentSerialNumber do not call Invalidate, so
    /// changing them alone does not repaint.
    /// </summary>
    public Rhino.UnitSystem PaperUnits { get; set; }

    public SizeF PaperSize
    {
      get
      {
        return m_paper_size;
      }
      set
      {
        m_paper_size = value;
        Invalidate();
      }
    }

    public Image Image
    {
      get
      {
        return m_image;
      }
      set
      {
        m_image = value;
        Invalidate();
      }
    }

    public uint DocumentSerialNumber { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
      Size s = Size;
      Rectangle rect = new Rectangle(s);

      // A control with zero width or height draws nothing.
      if (rect.Width <= 0 || rect.Height <= 0)
        return;

      SizeF paper_size = GetPaperSize();

      // The page may use 98.5% of the control in each direction. For example, a height of 400
      // leaves 394.
      double height = Height - Height * 0.015;
      double width = Width - Width * 0.015;


      Point center_of_photo = new Point(Width / 2, Height / 2);
      base.OnPaint(e);


      // The paper size is cast to integers before fitting. For example, 210 x 297 fitted into 591
      // x 394 gives ratios 2.81 and 1.33. The smaller ratio, 1.33, yields a page of 278 x 394.
      Size paper_image_size = ScaleImage((Size)paper_size, new Size((int)width, (int)height));

      PointF center_of_page = new PointF(
        center_of_photo.X - paper_image_size.Width / 2,
        center_of_photo.Y - paper_image_size.Height / 2);

      e.Graphics.FillRectangle(Color.FromArgb(75, 75, 75, 255), new RectangleF(rect));

      // The gray rectangle is drawn 4 pixels right and down, and the white page is painted over it
      // afterwards, so only a shadow edge shows.
      PointF page_offset = new PointF
      {
        X = center_of_photo.X - paper_image_size.Width / 2 + 4,
        Y = center_of_photo.Y - paper_image_size.Height / 2 + 4
      };
      e.Graphics.FillRectangle(Color.FromArgb(128, 128, 128, 255), new RectangleF(page_offset, paper_image_size));
      e.Graphics.FillRectangle(Color.FromArgb(255, 255, 255, 255), new RectangleF(center_of_page, paper_image_size));

      if (Image == null)
        return;

      var imagesize = Image.Size;
      // The image is fitted inside the page size with the same uniform scaling as the page itself.
      Size scaled = ScaleImage(imagesize, new Size(paper_image_size.Width, paper_image_size.Height));

      float image_x = center_of_photo.X - scaled.Width / 2.0f;
      float image_y = center_of_photo.Y - scaled.Height / 2.0f;

      PointF image_point = new PointF(image_x, image_y);
      // The rectangle keeps its origin from the full scaled size but shrinks by 1%. This leaves
      // the image about 1% short of its centred extent on the right and bottom.
      RectangleF rectangle = new RectangleF(image_point, new SizeF(scaled.Width - (float)(scaled.Width * 0.01),
        scaled.Height - (float)(scaled.Height * 0.01)));

      e.Graphics.DrawImage(Image, rectangle);
    }

    /// <summary>
    /// A custom size is returned unchanged, with no unit conversion or orientation swap. Otherwise
    /// sizes in inches are multiplied by 25.4, and landscape swaps width and height. For example,
    /// 8.5 x 11 inches in landscape becomes a width of 279.4 and a height of 215.9.
    /// </summary>
    private SizeF GetPaperSize()
    {

      SizeF convert_size = new SizeF(PaperSize.Width, PaperSize.Height);
      if (UseCustomPaperSize)
        convert_size = CustomPaperSize;

      if (UseCustomPaperSize)
        return convert_size;

      if (PaperUnits == Rhino.UnitSystem.Inches)
      {
        // The inch conversion is skipped when the stored width is zero or less. The landscape
        // branch below converts without that check.
        if (PaperSize.Width > 0)
        {
          convert_size.Height = (float)(PaperSize.Height * 25.4);
          convert_size.Width = (float)(PaperSize.Width * 25.4);
        }
      }

      if (UseCustomPaperSize)
        return convert_size;

      if (!PortraitOrientation)
      {
        convert_size.Height = PaperSize.Width;
        convert_size.Width = PaperSize.Height;
        if (PaperUnits == Rhino.UnitSystem.Inches)
        {
          convert_size.Height = (float)(PaperSize.Width * 25.4);
          convert_size.Width = (float)(PaperSize.Height * 25.4);
        }
      }


      return convert_size;
    }


    /// <summary>
    /// Both dimensions are scaled by the smaller of the two ratios to keep the aspect. For example,
    /// 1000 x 500 fitted into 200 x 200 gives ratios 0.2 and 0.4, so the result is 200 x 100. A
    /// zero image dimension leaves its ratio at 0, so the result is 0 x 0.
    /// </summary>
    private static Eto.Drawing.Size ScaleImage(Eto.Drawing.Size image, Eto.Drawing.Size boundingBox)
    {
      double xRatio = 0.0;
      double yRatio = 0.0;
      if (image.Width != 0)
        xRatio = (double)boundingBox.Width / (double)image.Width;

      if (image.Height != 0)
        yRatio = (double)boundingBox.Height / (double)image.Height;

      double ratio = Math.Min(xRatio, yRatio);

      Eto.Drawing.Size newSize = new Eto.Drawing.Size((int)(image.Width * ratio), (int)(image.Height * ratio));
      return newSize;
    }
  }
}
