/*
 * Draws a custom tab strip for the editor's open script documents and turns mouse clicks,
 * right-clicks and file drops into calls on Documents. Whenever a DocumentEvents event fires, the
 * tab list is rebuilt from Documents.OpenDocuments. Each paint lays out the tab and new-file
 * rectangles again before drawing them. Hit testing uses the rectangles stored by the most recent
 * layout. A lazily created context menu remembers the tab that was right-clicked and runs save or
 * close commands on that document.
 */
using Rhino;
using Rhino.UI;
using RhinoWindows.Forms;
using ScriptEditor.Forms;
using ScriptEditor.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace ScriptEditor.Controls
{
	class FileTabControl : Control
	{
		/// <summary>
		/// Holds one tab's display name and id, copied from the document when the tab is built. It
		/// also holds the tab and close-button rectangles, which ComputeFileTabRectangles
		/// overwrites on every paint.
		/// </summary>
		class TabItem
		{
			public readonly ScriptDocument m_File;
			public Rectangle m_tab_rectangle = Rectangle.Empty;
			public Rectangle m_close_rectangle = Rectangle.Empty;
			public readonly Guid m_fileId = Guid.Empty;
			public readonly string m_Tag = String.Empty;
			public TabItem(ScriptDocument script)
			{
				m_Tag = script.DisplayName;
				m_fileId = script.Id;
				m_File = script;
			}
		}

		class TabContextMenu : ContextMenuStrip
		{
			/// <summary>
			/// The document that the menu commands act on. ShowMenu sets it each time the menu
			/// opens.
			/// </summary>
			private Guid m_fileId = Guid.Empty;
			private readonly ToolStripMenuItem m_close_all_other = null;
			public TabContextMenu()
			{
				List<ToolStripItem> menuItems = new List<ToolStripItem>();
				menuItems.Add(new ToolStripMenuItem("Save", null, OnMenuSaveEvent));
				menuItems.Add(new ToolStripMenuItem("Save As...", null, OnMenuSaveAsEvent));
				menuItems.Add(new ToolStripMenuItem("Close", null, OnMenuCloseEvent));
				menuItems.Add(new ToolStripSeparator());
				menuItems.Add(new ToolStripMenuItem("Save All", null, OnMenuSaveAllEvent));
				menuItems.Add(new ToolStripMenuItem("Close All", null, OnMenuCloseAllEvent));
				m_close_all_other = new ToolStripMenuItem("Close all others", null, OnMenuCloseAllOthersEvent);
				menuItems.Add(m_close_all_other);
				this.Items.AddRange(menuItems.ToArray());
			}

			public void ShowMenu(Guid fileId, Control parent, Point location)
			{
				m_fileId = fileId;
				// Close all others is enabled only when more than one document is open.
				m_close_all_other.Enabled = (Documents.DocumentCount > 1);
				this.Show(parent,location);
			}

			private void OnMenuSaveEvent(object sender, EventArgs e)
			{
				Documents.SaveDocument(m_fileId, saveAs: false);
			}

			private void OnMenuSaveAsEvent(object sender, EventArgs e)
			{
				Documents.SaveDocument(m_fileId, saveAs: true);
			}

			private void OnMenuCloseEvent(object sender, EventArgs e)
			{
				Documents.ScriptCloseEventHelper(m_fileId);
			}

			private void OnMenuSaveAllEvent(object sender, EventArgs e)
			{
				Documents.SaveAll(saveAs: false);
			}

			private void OnMenuCloseAllEvent(object sender, EventArgs e)
			{
                // If the save prompt returns false, nothing is closed.
                if (!SaveModifiedFilesDialog.RequestSaveAllModified(forceSaveAs: false))
					return;

                // ToArray copies the list, so the loop does not enumerate OpenDocuments while
                // documents are being closed.
                foreach (var doc in Documents.OpenDocuments.ToArray())
                {
                    Documents.CloseDocument(doc.Id);
                }
			}

			private void OnMenuCloseAllOthersEvent(object sender, EventArgs e)
			{
                // The right-clicked document is left out of the save prompt because it stays open.
                if (!SaveModifiedFilesDialog.RequestSaveAllModified(forceSaveAs: false, excludeDocument:m_fileId))
					return;

                foreach (var doc in Documents.OpenDocuments.ToArray())
                {
                    if (doc.Id == m_fileId)
                        continue;
                    Documents.CloseDocument(doc.Id);
                }
			}
		}

		readonly List<TabItem> m_tabs = new List<TabItem>();

		readonly int m_radius = 3;
		/// <summary>
		/// This is the diameter of the top-right corner arc in TabEdge. With a radius of 3 it is 6.
		/// </summary>
		readonly int m_diagonal;
		/// <summary>
		/// This is the new-file button area to the right of the last tab. It is recomputed on every
		/// paint and used for both drawing and click testing.
		/// </summary>
		Rectangle m_new_stage = Rectangle.Empty;

		TabContextMenu m_context_menu = null;
		Bitmap m_active_close_bitmap;
		Bitmap m_inactive_close_bitmap;
		Bitmap m_new_file_bitmap;

		public FileTabControl()
		{
			// These are blank placeholders so drawing works before the handle exists or in the
			// designer. The handle-created handler replaces them with DPI-scaled icons.
			m_active_close_bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
			m_inactive_close_bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
			m_new_file_bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb);

			HandleCreated += FileTabControl_HandleCreated;
			
            m_radius = 3;
			m_diagonal = 2 * m_radius;

			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			// Every document event goes to the same handler, which rebuilds all tabs.
			DocumentEvents.OnCloseDocument += ScriptEvent;
			DocumentEvents.OnDocumentModifiedStateChange += ScriptEvent;
			DocumentEvents.OnNewDocument += ScriptEvent;
			DocumentEvents.OnOpenDocument += ScriptEvent;
			DocumentEvents.OnSetActiveDocument += ScriptEvent;
			DocumentEvents.OnDocumentNameChange += ScriptEvent;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handlers subscribed in the constructor are removed here, so document events
				// no longer reach this control after disposal.
				DocumentEvents.OnCloseDocument -= ScriptEvent;
				DocumentEvents.OnDocumentModifiedStateChange -= ScriptEvent;
				DocumentEvents.OnNewDocument -= ScriptEvent;
				DocumentEvents.OnOpenDocument -= ScriptEvent;
				DocumentEvents.OnSetActiveDocument -= ScriptEvent;
				DocumentEvents.OnDocumentNameChange -= ScriptEvent;
			}
			base.Dispose(disposing);
		}

		private void FileTabControl_HandleCreated(object sender, EventArgs e)
		{
			if (this.DesignMode == false)
			{
				int bitmapSize = Dpi.ScaleInt(16);
				m_active_close_bitmap = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("ScriptEditor.Icons.Close.ico", bitmapSize);
				m_inactive_close_bitmap = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("ScriptEditor.Icons.CloseGray.ico", bitmapSize);
				m_new_file_bitmap = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("ScriptEditor.Icons.New.ico", bitmapSize);
			}
		}

		/// <summary>
		/// The scriptId argument is ignored. The whole tab list is rebuilt from the open documents
		/// in their current order, and a repaint is requested. Layout happens in OnPaint, so new
		/// tabs have empty rectangles until then.
		/// </summary>
		private void ScriptEvent(Guid scriptId)
		{
			m_tabs.Clear();
			List<ScriptDocument> openDocuments = Documents.OpenDocuments;

			if (openDocuments != null)
			{
				foreach (var script in openDocuments)
				{
					m_tabs.Add(new TabItem(script));
				}
			}
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (Enabled == false)
				return;

			// Repainting on every move keeps the hover shading and close-icon highlight in step
			// with the cursor.
			this.Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// This repaint clears any hover highlight once the cursor leaves the control.
			this.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (Enabled == false)
				return;

			if (e.Button == MouseButtons.Right)
			{
				TabItem tab = GetTabAtPoint(e.X);
				if (tab != null)
				{
					// The menu is created on first use and then reused.
					if (m_context_menu == null)
						m_context_menu = new TabContextMenu();
					m_context_menu.ShowMenu(tab.m_fileId, this, e.Location);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (Enabled == false)
				return;

			if (MouseButtons.Left == e.Button)
			{
				TabItem tabAtPoint = GetTabAtPoint(e.X);

				//Check if we are clicking on the closed option
				if ((tabAtPoint != null) && (tabAtPoint.m_close_rectangle.Contains(e.Location)))
				{
					Documents.ScriptCloseEventHelper(tabAtPoint.m_fileId);
					return;
				}
			}

			switch (e.Button)
			{
				//Set active
				case MouseButtons.Left:
					{
						TabItem tabAtPoint = GetTabAtPoint(e.X);
						if (tabAtPoint != null)
						{
							Documents.SetActiveDoc(tabAtPoint.m_fileId);
							return;
						}
						else
						{
							//New file/tab
							if (m_new_stage.Contains(e.Location))
							{
								// This runs only when the click hits neither a tab nor its close
								// button but falls inside the new-file button.
								Documents.NewDefaultRhinoScript(true);
							}
						}
					}
					break;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
	
			//Background
			Brush background = new SolidBrush(this.BackColor);
			e.Graphics.FillRectangle(background, this.Bounds);
			background.Dispose();

			//Drawing setup
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

			//Draw each tab
			ComputeFileTabRectangles(e.Graphics);
			Point mouseClientPosition = PointToClient(System.Windows.Forms.Control.MousePosition);

			DrawNewFileButton(e.Graphics, mouseClientPosition);
			TabItem activeTab = null;
			if (m_tabs.Count > 0)
			{
				// Inactive tabs are drawn from right to left. Each tab's slanted left edge reaches
				// under its left neighbour, so each tab on the left paints over the slant of the
				// tab to its right. The active tab is held back here.
				for (int i = m_tabs.Count - 1; i >= 0; i--)
				{
					TabItem tab = m_tabs[i];
					if ((tab.m_File != null) && tab.m_File == Documents.ActiveDocument)
					{
						activeTab = tab;
						continue;
					}
					DrawFileTab(e.Graphics, tab, mouseClientPosition);
				}
			}

			//Draw the edge to make the entire tab bar look attached to the tab.
			DrawBottomEdge(e.Graphics);
			// The active tab is drawn after the bottom edge, so it covers the strip and looks
			// joined to the content below.
			if (activeTab != null)
				DrawFileTab(e.Graphics, activeTab, mouseClientPosition);
		}

		/// <summary>
		/// Tabs are laid out end to end from x = 0. Each width is text width + tabHeight +
		/// close-icon width + offsetX, and each height is the client height minus offsetX. For
		/// example, at 100% scale with text 60 wide, a 16 px icon and a 28 px control, the tab is
		/// 60+8+16+4 = 88 wide and 24 high at y = 2. Its close box is at x = 88-16-4 = 68, y =
		/// 2+12-8 = 6.
		/// </summary>
		private void ComputeFileTabRectangles(Graphics g)
		{
			int offsetY = 2;
			int offsetX = 4;
			int tabHeight = 8;
			int xCloseSize = m_active_close_bitmap != null ? m_active_close_bitmap.Width : 16;
			int newFileButtonWidth = 40;

			if (this.DesignMode == false)
			{
				offsetY = Dpi.ScaleInt(2);
				offsetX = Dpi.ScaleInt(4);
				tabHeight = Dpi.ScaleInt(8);
				newFileButtonWidth = Dpi.ScaleInt(40);
			}

			int lastX = 0;
			for (int i = 0; i < m_tabs.Count; ++i)
			{
				SizeF textSize = g.MeasureString(m_tabs[i].m_Tag, this.Font);
				
				//Tab
				Rectangle tabRectangle = new Rectangle(lastX,
													   this.ClientRectangle.Y + offsetY,
													   (int)(textSize.Width + tabHeight + xCloseSize + offsetX),
													   this.ClientSize.Height - offsetX);

				//Close button
				Rectangle itemButtonRectangle = new Rectangle(tabRectangle.Right - xCloseSize - offsetX,
															  tabRectangle.Top + tabRectangle.Height / 2 - xCloseSize / 2,
															  xCloseSize,
															  xCloseSize);

				m_tabs[i].m_tab_rectangle = tabRectangle;
				m_tabs[i].m_close_rectangle = itemButtonRectangle;
				lastX = tabRectangle.Right;
			}

			//New file
			m_new_stage = new Rectangle(lastX + offsetX, this.ClientRectangle.Y + offsetY, newFileButtonWidth, this.ClientSize.Height - offsetX);
		}

		private void DrawFileTab(Graphics g, TabItem tab, Point mouseClientPosition)
		{
			// A tab that has not been laid out yet has an empty rectangle and is skipped.
			if (tab == null || tab.m_tab_rectangle.IsEmpty == true)
				return;

			int inflate = MainWindow.ScaleInt(2);
			int textTop = MainWindow.ScaleInt(3);
			int textLeft = MainWindow.ScaleInt(5);

			Rectangle tabRect = tab.m_tab_rectangle;

			Pen tabBorderInner = new Pen(MutateColor(BackColor, 0.5));
			Pen tabBorderHigher = new Pen(Color.FromArgb(180, Color.White));
			Brush textBrush = new SolidBrush(this.ForeColor);

			Rectangle drawRect = tabRect;
			drawRect.Inflate(inflate, inflate);

			//Brightness factor
			double topFactor = 1.0;
			double bottomFactor = 0.8;

			//Current tab mouse check
			if (tab.m_fileId == Documents.ActiveDocument.Id)
			{
				topFactor = 1.2;
				bottomFactor = 1;
			}
			else if (tabRect.Contains(mouseClientPosition) && mouseClientPosition.X < tab.m_close_rectangle.Left)
			{
				topFactor = 1.7;
				bottomFactor = 0.7;
			}

			// The gradient uses the inflated rectangle, so the fill fully covers the
			// slanted path edges.
			Brush backgroundBrush = new LinearGradientBrush(drawRect, MutateColor(BackColor, topFactor), MutateColor(BackColor, bottomFactor), LinearGradientMode.Vertical);
			GraphicsPath path = TabEdge(tabRect);
			GraphicsPath pathHighlight = TabHighlight(tabRect);

			g.FillPath(backgroundBrush, path);
			g.DrawPath(tabBorderHigher, pathHighlight);
			g.DrawPath(tabBorderInner, path);
			// The text starts at a fixed inset from the tab's top-left corner. The close box is
			// kept clear by the extra width added in the layout.
			g.DrawString(tab.m_Tag, this.Font, textBrush, tabRect.X + textLeft, tabRect.Y + textTop);

			//Close
			if (tab.m_close_rectangle.Contains(mouseClientPosition))
			{
				g.DrawImage(m_active_close_bitmap, tab.m_close_rectangle);
			}
			else
			{
				g.DrawImage(m_inactive_close_bitmap, tab.m_close_rectangle);
			}

			backgroundBrush.Dispose();
			textBrush.Dispose();
			tabBorderInner.Dispose();
			tabBorderHigher.Dispose();
			path.Dispose();
			pathHighlight.Dispose();
		}
		
		private void DrawNewFileButton(Graphics g, Point mouseClientPosition)
		{
			if (m_new_stage.IsEmpty)
				return;

			Rectangle stageRect = m_new_stage;

			int centerWidth = stageRect.Width / 2;
			// The icon is centred in the button. For a 40 px wide button and a 16 px icon, the x
			// offset is 20 - 8 = 12.
			int centerXPos = centerWidth - (m_new_file_bitmap.Width / 2);

			int centerHeight = stageRect.Height / 2;
			int centerYPos = centerHeight - (m_new_file_bitmap.Height / 2);

			int centerX = stageRect.Left + centerXPos;
			int centerY = stageRect.Top + centerYPos;

			Pen inner = new Pen(MutateColor(BackColor, 0.5));
			Pen higer = new Pen(Color.FromArgb(180, Color.White));
			double topFactor = 1.5;
			double bottomFactor = 1.0;

			if (stageRect.Contains(mouseClientPosition))
			{
				topFactor = 1.7;
				bottomFactor = 0.7;
			}
			
			var background = new LinearGradientBrush(stageRect, MutateColor(BackColor, topFactor), MutateColor(BackColor, bottomFactor), LinearGradientMode.Vertical);
			GraphicsPath path = TabEdge(stageRect);
			GraphicsPath highlight = TabHighlight(stageRect);

			g.FillPath(background, path);
			g.DrawPath(higer, highlight);
			g.DrawPath(inner, path);
			g.DrawImage(m_new_file_bitmap, centerX, centerY, m_new_file_bitmap.Width, m_new_file_bitmap.Height);

			background.Dispose();
			inner.Dispose();
		}
		
		/// <summary>
		/// Fills a strip starting 4 scaled pixels above the bottom, extending one pixel left of 0
		/// and past the right side. It covers the lower ends of the inactive tabs. It then draws a
		/// dark line at the top of the strip, a white highlight one pixel below, and a second dark
		/// line three pixels below.
		/// </summary>
		private void DrawBottomEdge(Graphics g)
		{
			Pen inner = new Pen(MutateColor(BackColor, 0.5));
			Pen higer = new Pen(Color.FromArgb(180, Color.White));
			SolidBrush brush = new SolidBrush(this.BackColor);

			int pixels = 1;
			int pixels2 = 3;
			int pixels3 = 4;
			int pixels4 = 5;

			if (this.DesignMode == false)
			{
				pixels = Dpi.ScaleInt(1);
				pixels2 = Dpi.ScaleInt(3);
				pixels3 = Dpi.ScaleInt(4);
				pixels4 = Dpi.ScaleInt(5);
			}

			int bottomEdgeY = this.ClientRectangle.Bottom - pixels3;

			g.FillRectangle(brush, -pixels, bottomEdgeY, ClientSize.Width + pixels2, pixels4);

			g.DrawLine(inner, -pixels, bottomEdgeY, this.ClientRectangle.Right, bottomEdgeY);
			g.DrawLine(higer, -pixels, bottomEdgeY + pixels, this.ClientRectangle.Right, bottomEdgeY + pixels);

			g.DrawLine(inner, -pixels, bottomEdgeY + pixels2, this.ClientRectangle.Right, bottomEdgeY + pixels2);

			inner.Dispose();
			higer.Dispose();
			brush.Dispose();
		}
		
		/// <summary>
		/// Scales each RGB channel by factor and clamps it to 0..255. For example, with a BackColor
		/// of (200,200,200), factor 1.2 gives 240, factor 1.7 gives 340, which is clamped to 255,
		/// and factor 0.5 gives 100. Alpha is not kept, so the result is opaque.
		/// </summary>
		private Color MutateColor(Color col, double factor)
		{
			int red = Convert.ToInt32(col.R * factor);
			int blue = Convert.ToInt32(col.B * factor);
			int green = Convert.ToInt32(col.G * factor);

			int r = RhinoMath.Clamp(red, 0, 255);
			green = RhinoMath.Clamp(green, 0, 255);
			blue = RhinoMath.Clamp(blue, 0, 255);

			return Color.FromArgb(r, green, blue);
		}

		#region ITabRenderer

		//Draws the edge
		private GraphicsPath TabEdge(Rectangle rect)
		{
			// This builds an open path: a slant from the bottom-left up to the top, the top edge,
			// a 90-degree corner arc at the top-right, and the right side down to the bottom. The
			// bottom is left open, and FillPath closes it implicitly.
			GraphicsPath path = new GraphicsPath();

			// The slant starts left of the rectangle by Height - diagonal - radius. For a 24 px
			// high tab at Left 0, it starts at x = -24+6+3 = -15 on the bottom and meets the top
			// at x = 6.
			path.AddLine(rect.Left - rect.Height + m_diagonal + m_radius, rect.Bottom, rect.Left + m_diagonal, rect.Top);
			path.AddLine(rect.Left + m_diagonal, rect.Top, rect.Right - m_radius, rect.Top);
			// The arc box is diagonal wide at the top-right corner. It sweeps from 270 degrees
			// (top) to 0 degrees (right), which rounds the corner.
			path.AddArc(rect.Right - m_diagonal, rect.Y, m_diagonal, m_diagonal, 270, 90);
			path.AddLine(rect.Right, rect.Y + m_radius, rect.Right, rect.Bottom);

			return path;
		}

		//Draws the highglight
		private GraphicsPath TabHighlight(Rectangle rect)
		{
			int pixels = 1;
			if (this.DesignMode == false)
				pixels = Dpi.ScaleInt(1);

			//Shrink the rect by one.
			rect.Inflate(-pixels, -pixels);

			return TabEdge(rect);
		}
		#endregion

		/// <summary>
		/// Only the X coordinate decides the hit; the test point is placed at mid-height. The
		/// rectangles come from the last paint. When there are no tabs, layout runs first so that
		/// the new-file area is set as well.
		/// </summary>
		private TabItem GetTabAtPoint(int iXOnClient)
		{
			if (m_tabs == null || m_tabs.Count == 0)
				ComputeFileTabRectangles(this.CreateGraphics());
			Point pt = new Point(iXOnClient, ClientSize.Height / 2);
			foreach (TabItem tab in m_tabs)
			{
				if (tab.m_tab_rectangle.Contains(pt))
					return tab;
			}
			return null;
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			if (this.Enabled)
			{
				// Only file drops are accepted; any other data shows no drop effect.
				if (e.Data.GetDataPresent(DataFormats.FileDrop))
					e.Effect = DragDropEffects.Move;
				else
					e.Effect = DragDropEffects.None;
			}
			base.OnDragEnter(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if (this.Enabled)
			{
				if (e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					var fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
					if (fileNames != null)
					{
						// Each dropped path is passed to Documents.OpenDocument in the order the
						// drop data lists it.
						for (int i = 0; i < fileNames.Length; ++i)
						{
							Documents.OpenDocument(fileNames[i]);
						}
					}
				}

			}
			base.OnDragDrop(e);
		}
	}
}
