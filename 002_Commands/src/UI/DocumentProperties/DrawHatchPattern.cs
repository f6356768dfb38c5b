/*
 * Eto drawable that previews a hatch pattern. On each paint it asks the pattern for preview lines
 * sized to the clip area and draws them. If the pattern returns no lines it fills the area
 * instead, and in both cases it then draws a frame around the area.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Linq;

namespace Commands.UI.DocumentProperties
{
  class DrawHatchPattern : Drawable
  {
    HatchPattern Hp { get; }
    public DrawHatchPattern(HatchPattern hatchPattern)
    {
      Hp = hatchPattern;
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      var g = e.Graphics;
      var black = SystemColors.ControlText;
      // The pen width and the frame inset both use the window's LogicalPixelSize, and fall back to
      // 1 when there is no parent window.
      var scale = ParentWindow?.LogicalPixelSize ?? 1.0f;
      var pen = new Pen(black, scale);
      var rect = g.ClipBounds;
      // Shrinking the rectangle by one pen width keeps the frame's right and bottom edges inside
      // the clip area.
      rect.Width -= scale;
      rect.Height -= scale;
      var lines = Hp.CreatePreviewGeometry((int)g.ClipBounds.Width, (int)g.ClipBounds.Height, 0.0);
      if (lines.Any())
      {
        foreach (var line in lines)
        {
          // Y is negated because Y grows downward in the graphics coordinates.
          var p0 = new PointF(Convert.ToSingle(line.PointAt(0).X), Convert.ToSingle(line.PointAt(0).Y) * -1);
          var p1 = new PointF(Convert.ToSingle(line.PointAt(1).X), Convert.ToSingle(line.PointAt(1).Y) * -1);
          g.DrawLine(pen, p0, p1);
        }
      }
      else
      {
        // When the pattern yields no preview lines, the whole box is filled solid instead.
        g.FillRectangle(black, rect);
      }
      g.DrawRectangle(pen, rect);
    }
  }
}
