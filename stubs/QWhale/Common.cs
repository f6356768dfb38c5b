// Stand-in for the editor component's shared types (QWhale.Common): the border style and the painter handed to
// custom-draw handlers, which draws on the control's Graphics.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QWhale.Common
{
  public enum EditBorderStyle
  {
    None,
    Fixed3D,
    FixedSingle
  }

  public interface IPainter
  {
    void DrawLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style);
  }

  class Painter : IPainter
  {
    readonly Graphics m_graphics;

    public Painter(Graphics graphics)
    {
      m_graphics = graphics;
    }

    public void DrawLine(int x1, int y1, int x2, int y2, Color color, int width, DashStyle style)
    {
      using (var pen = new Pen(color, width) { DashStyle = style })
        m_graphics.DrawLine(pen, x1, y1, x2, y2);
    }
  }
}
