using System;
using System.Drawing;
using System.Windows.Forms;
using GUI;

namespace ScriptEditor.Controls
{
  /// <summary>
  /// Header bar of the variable list: its columns side by side, each as wide as its share of the bar, with the
  /// edges between them dragged to resize.
  /// </summary>
  class ColumnBar : UserControl
  {
    public delegate void ColumnLayoutChangedHandler(object sender);

    private ColumnBarBlock[] m_Columns;
    private int m_drag_edge = -1;

    public event ColumnLayoutChangedHandler ColumnLayoutChanged;

    public ColumnBar()
    {
      DoubleBuffered = true;
    }

    public ColumnBarBlock[] ColumnCollection
    {
      get { return m_Columns; }
      set
      {
        m_Columns = value;
        Redistribute();
      }
    }

    /// <summary>
    /// Empty for an index with no column.
    /// </summary>
    public Rectangle ColumnBlock(int index)
    {
      if (m_Columns == null || index < 0 || index >= m_Columns.Length) return Rectangle.Empty;
      return m_Columns[index].Block;
    }

    /// <summary>
    /// Lays the columns out by their share of the width; the last one takes what is left.
    /// </summary>
    private void Redistribute()
    {
      if (m_Columns == null) return;
      int x = 0;
      for (int i = 0; i < m_Columns.Length; i++)
      {
        int width = i == m_Columns.Length - 1 ? Width - x : (int)(0.01 * m_Columns[i].Width * Width);
        m_Columns[i].SetBlock(x, width, Height);
        x += m_Columns[i].Block.Width;
      }
      if (ColumnLayoutChanged != null) ColumnLayoutChanged(this);
      Invalidate();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      Redistribute();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      e.Graphics.Clear(SystemColors.Control);
      if (m_Columns == null) return;
      using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
      {
        foreach (ColumnBarBlock column in m_Columns)
        {
          e.Graphics.DrawString(column.Header, Font, SystemBrushes.ControlText, column.Block, format);
          e.Graphics.DrawLine(SystemPens.ControlDark, column.Block.Right, 0, column.Block.Right, Height);
        }
      }
      e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
    }

    /// <summary>
    /// Index of the column whose left edge is within 4 pixels; only edges between two columns count.
    /// </summary>
    private int EdgeAt(int x)
    {
      if (m_Columns == null) return -1;
      for (int i = 1; i < m_Columns.Length; i++)
        if (Math.Abs(m_Columns[i].Block.Left - x) <= 4) return i;
      return -1;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      m_drag_edge = EdgeAt(e.X);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      m_drag_edge = -1;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (m_drag_edge < 0 || e.Button != MouseButtons.Left)
      {
        Cursor = EdgeAt(e.X) < 0 ? Cursors.Default : Cursors.VSplit;
        return;
      }
      // The two columns beside the edge share their joint width; each keeps at least its minimum.
      ColumnBarBlock left = m_Columns[m_drag_edge - 1], right = m_Columns[m_drag_edge];
      int edge = Rhino.RhinoMath.Clamp(e.X, left.Block.Left + left.MinWidth, right.Block.Right - right.MinWidth);
      left.SetRelativeWidth(Width, edge - left.Block.Left);
      right.SetRelativeWidth(Width, right.Block.Right - edge);
      Redistribute();
    }
  }
}
