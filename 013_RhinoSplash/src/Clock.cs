/*
 * Draws a progress dial on a transparent, double-buffered surface. Both property setters repaint
 * at once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// A round clock face whose filled share, in the fore colour from twelve o'clock clockwise, shows PercentFull.
  /// </summary>
  internal class Clock : Control
  {
    int m_percent_full;
    Color m_outline_color = Color.DimGray;

    public Clock()
    {
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
        ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
      BackColor = Color.Transparent;
    }

    public int PercentFull
    {
      get { return m_percent_full; }
      set
      {
        // Out-of-range values are clamped: 150 stores 100, and -5 stores 0.
        m_percent_full = Math.Max(0, Math.Min(100, value));
        Invalidate();
      }
    }

    public Color OutlineColor
    {
      get { return m_outline_color; }
      set
      {
        m_outline_color = value;
        Invalidate();
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      // The face is the largest square that fits, less 3 pixels as a margin for the 2-pixel
      // outline. A 50×40 control gives a 37-pixel face at (6, 1).
      var size = Math.Min(ClientSize.Width, ClientSize.Height) - 3;
      if (size <= 0)
        return;
      var face = new Rectangle((ClientSize.Width - size) / 2, (ClientSize.Height - size) / 2, size, size);
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      if (m_percent_full > 0)
      {
        // GDI+ angles run clockwise, so -90 is twelve o'clock, and 25 percent sweeps 90 degrees to
        // three o'clock.
        using (var brush = new SolidBrush(ForeColor))
          e.Graphics.FillPie(brush, face, -90, 360f * m_percent_full / 100);
      }
      // The outline is drawn after the fill, so it lies on top of the wedge's edge.
      using (var pen = new Pen(m_outline_color, 2))
        e.Graphics.DrawEllipse(pen, face);
    }
  }
}
