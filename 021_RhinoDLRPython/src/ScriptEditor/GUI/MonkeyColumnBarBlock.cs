/*
 * Holds one column's header text, minimum pixel width, share of the bar and computed pixel
 * rectangle. The share is stored as a fraction and read or written through Width as a percentage,
 * so 0.3 reads as 30.
 */
using System.Drawing;

namespace ScriptEditor.GUI
{
	class MonkeyColumnBarBlock
	{
		private double m_Part;

		private string m_Header = "Column";
		public string Header
		{
			get
			{
				return (m_Header);
			}
			set
			{
				m_Header = value;
			}
		}

		private int m_MinWidth = 10;
		public int MinWidth
		{
			get
			{
				return (m_MinWidth);
			}
			set
			{
				m_MinWidth = value;
			}
		}

		public void SetRelativeWidth(int total, int part)
		{
			m_Part = (double)part / (double)total;
		}

		public double Width
		{
			get
			{
				return (100.0 * m_Part);
			}
			set
			{
				m_Part = 0.01 * value;
			}
		}

		private Rectangle m_Block = new Rectangle(0, 0, 20, 20);
		public Rectangle Block
		{
			get
			{
				return (m_Block);
			}
		}

		public void SetBlock(int left, int width, int height)
		{
			m_Block.X = left;
			// A computed width below MinWidth is raised to it, which can push later columns beyond
			// their shares.
			m_Block.Width = System.Math.Max(width, m_MinWidth);
			m_Block.Height = height;
		}
	}
}
