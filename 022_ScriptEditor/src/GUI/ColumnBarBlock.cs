/*
 * Stores one column's header, minimum pixel width, width as a fraction of a total, and on-screen
 * rectangle; the fraction is set by SetRelativeWidth or by Width as a percentage, and SetBlock
 * places the rectangle.
 */
using System;
using System.Drawing;

namespace GUI
{
  class ColumnBarBlock
  {
    private double m_Part;

    private String m_Header = "Column";
    private int m_MinWidth = 10;
    private Rectangle m_Block = new Rectangle(0, 0, 20, 20);
    
    public String Header
    {
      get { return m_Header; }
      set { m_Header = value; }
    }
    public int MinWidth
    {
      get { return m_MinWidth; }
      set { m_MinWidth = value; }
    }

    public void SetRelativeWidth(int total, int part)
    {
      // For example, total 400 and part 100 gives 0.25, which Width reports as 25.
      m_Part = (double)part / (double)total;
    }
    public double Width
    {
      get { return 100 * m_Part; }
      set { m_Part = 0.01 * value; }
    }

    public Rectangle Block
    {
      get { return m_Block; }
    }

    public void SetBlock(int left, int width, int height)
    {
      m_Block.X = left;
      // Widths under MinWidth are raised to it.
      m_Block.Width = Math.Max(width, m_MinWidth);
      m_Block.Height = height;
    }
  }
}
