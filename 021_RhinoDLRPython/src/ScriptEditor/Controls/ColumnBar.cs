/*
 * Lays out a horizontal header strip whose columns each hold a percentage share of the control's
 * width, paints their headers and separators, and lets the user drag an interior edge to resize
 * two neighbouring columns. Setting ColumnCollection, resizing the control, or dragging all call
 * Redistribute, which turns shares into pixel rectangles and raises ColumnLayoutChanged. Dragging
 * depends on an order of mouse events: mouse down picks the edge under the pointer, moves with the
 * left button held resize the columns on either side of it, and mouse up ends the drag. The first
 * paint also runs Redistribute once, so layout matches the real size before anything is drawn.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ScriptEditor.GUI;

namespace ScriptEditor.Controls
{
	class ColumnBar : UserControl
	{
		/// <summary>
		/// Column definitions in left-to-right order; each carries its percentage share and the
		/// pixel rectangle last computed for it by Redistribute.
		/// </summary>
		private MonkeyColumnBarBlock[] m_Columns;
		private Pen m_dark_pen;
		private Pen m_light_pen;

		public event EventHandler ColumnLayoutChanged;

		/// <summary>
		/// Cleared after the first paint, so only that paint recomputes the layout; later changes
		/// go through the setter, resize and drag paths.
		/// </summary>
		bool bPerformRedistribute = true;
		/// <summary>
		/// Index of the edge being dragged, set on mouse down and cleared on mouse up or on any
		/// move with no button held; -1 means no drag.
		/// </summary>
		private int m_columnEdgeDragIndex = -1;

		// Required designer variable.
		private System.ComponentModel.IContainer components = null;

		public ColumnBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public MonkeyColumnBarBlock[] ColumnCollection
		{
			get
			{
				return (m_Columns);
			}
			set
			{
				m_Columns = value;
				Redistribute();
				Refresh();
			}
		}

		public int ColumnCount
		{
			get
			{
				if (m_Columns == null)
				{
					return 0;
				}
				else
				{
					return m_Columns.Length;
				}
			}
		}

		/// <summary>
		/// Converts each share to pixels and places the columns side by side, and the last column
		/// takes whatever width remains. Example on a 400 pixel bar with shares 30 and 70: the
		/// first gets (int)(0.01*30*400)=120 at x 0, and the second gets 400-120=280 at x 120.
		/// </summary>
		void Redistribute()
		{
			if (m_Columns == null)
			{
				return;
			}
			int x = 0;
			for (int i = 0; i < m_Columns.Length; i++)
			{
				int clientWidth = (int)(0.01 * m_Columns[i].Width * this.Width);
				if (i == m_Columns.Length - 1)
				{
					// size last one to current client width
					clientWidth = this.Width - x;
				}

				m_Columns[i].SetBlock(x, clientWidth, this.Height);

				// Advancing by the stored width rather than clientWidth means a column raised to
				// its MinWidth pushes every later column to the right.
				x += m_Columns[i].Block.Width;
			}

			// Fire OnChange
			if (ColumnLayoutChanged != null)
			{
				ColumnLayoutChanged(this, EventArgs.Empty);
			}
		}

		public Rectangle ColumnBlock(int index)
		{
			if (m_Columns == null)
			{
				return (Rectangle.Empty);
			}
			else if (index < 0 || index > m_Columns.GetUpperBound(0))
			{
				return (Rectangle.Empty);
			}
			else
			{
				return (m_Columns[index].Block);
			}
		}

		Pen DarkPen
		{
			get
			{
				if (m_dark_pen == null)
				{
					m_dark_pen = new Pen(SystemColors.ControlDark);
				}
				return m_dark_pen;
			}
		}

		Pen LightPen
		{
			get
			{
				if (m_light_pen == null)
				{
					m_light_pen = new Pen(SystemColors.ControlLightLight);
				}
				return m_light_pen;
			}
		}

		void PaintEvent(object sender, PaintEventArgs e)
		{
			if (bPerformRedistribute == true)
				Redistribute();
			bPerformRedistribute = false;

			e.Graphics.Clear(Color.FloralWhite);
			if (ColumnCount > 0)
			{
				StringFormat lsf = new StringFormat();
				lsf.Alignment = StringAlignment.Center;
				lsf.LineAlignment = StringAlignment.Center;
				lsf.Trimming = StringTrimming.EllipsisCharacter;
				lsf.FormatFlags = StringFormatFlags.NoWrap;
				for (int i = 0; i < m_Columns.Length; i++)
				{
					e.Graphics.DrawString(m_Columns[i].Header, this.Font, SystemBrushes.WindowText, m_Columns[i].Block, lsf);
					if (i < m_Columns.Length - 1)
					{
						// Each column except the last gets a dark line on its right boundary and a
						// light line one pixel further right, forming the separator.
						e.Graphics.DrawLine(DarkPen, m_Columns[i].Block.Right, m_Columns[i].Block.Top, m_Columns[i].Block.Right, m_Columns[i].Block.Bottom);
						e.Graphics.DrawLine(LightPen, m_Columns[i].Block.Right + 1, m_Columns[i].Block.Top, m_Columns[i].Block.Right + 1, m_Columns[i].Block.Bottom);
					}
				}
			}
			e.Graphics.DrawLine(DarkPen, 0, this.Height - 1, this.Width, this.Height - 1);
		}

		void SizeChangedEvent(object sender, EventArgs e)
		{
			Redistribute();
			Refresh();
		}

		/// <summary>
		/// Edge j is the boundary to the left of column j, so 0 is the bar's left border and Length
		/// is its right border. Left edges are tested before right edges, and the first edge within
		/// 10 pixels wins. With columns at 0-120 and 120-400, x 118 misses the left edge of column
		/// 0 and lies 2 pixels from its right edge, so the result is 1.
		/// </summary>
		int GetColumnEdgeIndex(int mouseX)
		{
			if (m_Columns == null)
				return -1;
			// if mouse is at right edge of column[j], return j+1
			for (int j = 0; j < m_Columns.Length; j++)
			{
				if (Math.Abs(m_Columns[j].Block.Left - mouseX) < 10)
					return j;
				else if (Math.Abs(m_Columns[j].Block.Right - mouseX) < 10)
					return j + 1;
			}
			// mouse is not at a pertinent edge
			return -1;
		}

		void MouseDownEvent(object sender, MouseEventArgs e)
		{
			m_columnEdgeDragIndex = GetColumnEdgeIndex(e.X);
		}

		void MouseMoveEvent(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.None:
					m_columnEdgeDragIndex = -1;
					int i = GetColumnEdgeIndex(e.X);
					// The split cursor appears only over interior edges, never over the bar's
					// outer borders.
					if (i > 0 && i < m_Columns.Length)
					{
						this.Cursor = Cursors.VSplit;
					}
					else
						this.Cursor = Cursors.Default;
					break;
				case MouseButtons.Left:
					// Edge 0 and edge Length are the outer borders and cannot be dragged; the -1
					// left by a press away from any edge is also ignored here.
					if (m_columnEdgeDragIndex < 1 || m_columnEdgeDragIndex >= m_Columns.Length)
						break;

					// col1 is the column to the Left of the edge we're changing,
					// col2 is the column to the Right of the edge
					MonkeyColumnBarBlock col1 = m_Columns[m_columnEdgeDragIndex - 1];
					MonkeyColumnBarBlock col2 = m_Columns[m_columnEdgeDragIndex];

					// newMidX is the new edge location, the width of the two columns remains constant
					int newMidX = Rhino.RhinoMath.Clamp(e.X, col1.Block.Left + col1.MinWidth, col2.Block.Right - col2.MinWidth);

					// The new edge is clamped so each neighbour keeps at least its MinWidth, and
					// their combined width stays the same. On a 400 pixel bar with columns at
					// 0-120 and 120-400, releasing at x 200 stores 0.5 for each, and Redistribute
					// turns that into 200 and 200 pixels.
					col1.SetRelativeWidth(this.Width, newMidX - col1.Block.Left);
					col2.SetRelativeWidth(this.Width, col2.Block.Right - newMidX);

					Redistribute();
					Refresh();
					break;
				default:
					break;
			}
		}

		void MouseUpEvent(object sender, MouseEventArgs e)
		{
			m_columnEdgeDragIndex = -1;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnBar));
			this.SuspendLayout();
			// 
			// ColumnBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ColumnBar";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.PaintEvent);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveEvent);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDownEvent);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUpEvent);
			this.SizeChanged += new System.EventHandler(this.SizeChangedEvent);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
