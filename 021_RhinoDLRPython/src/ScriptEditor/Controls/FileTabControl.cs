/*
 * Draws a strip of file tabs for the open script documents, followed by a new-file button, and
 * turns clicks, right-clicks and dropped files into calls on the Documents model. Every document
 * event rebuilds the TabItem list from Documents.OpenDocuments and invalidates the control.
 * OnPaint then lays out each tab's rectangle and close box and draws the tabs, so hit tests in the
 * mouse handlers use the layout from the most recent paint. The editor pages live in a separate
 * panel passed to SetEditorPanel, and pages are matched to documents by Id, never by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using Ripe.SharpDev;
using Rhino;
using Rhino.UI;
using ScriptEditor.Model;
using RhinoWindows;

namespace ScriptEditor.Controls
{
  sealed class FileTabControl : Control
  {
    public FileTabControl()
    {
      // Blank 16x16 bitmaps keep the image fields non-null until the handle exists; HandleCreated
      // then replaces them with icons sized for the display scale.
      m_active_close_bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
      m_inactive_close_bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
      m_new_file_bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb);
      // Icon loading waits for the handle and is skipped entirely in the designer, so the designer
      // keeps the blank bitmaps.
      this.HandleCreated += FileTabControl_HandleCreated;

      // All drawing happens in OnPaint, double-buffered, and the whole strip repaints on resize
      // because tab positions depend on the client height.
      SetStyle(
        ControlStyles.UserPaint |
        ControlStyles.ResizeRedraw |
        ControlStyles.UserMouse |
        ControlStyles.AllPaintingInWmPaint |
        ControlStyles.OptimizedDoubleBuffer, true);

      // Every document event goes to the same handler, which rebuilds the whole tab list whichever
      // document changed, so adding, renaming, dirtying or activating a file all refresh the
      // strip.
      DocumentEvents.OnCloseDocument += ScriptEvent;
      DocumentEvents.OnDocumentModifiedStateChange += ScriptEvent;
      DocumentEvents.OnNewDocument += ScriptEvent;
      DocumentEvents.OnOpenDocument += ScriptEvent;
      DocumentEvents.OnSetActiveDocument += ScriptEvent;
      DocumentEvents.OnDocumentNameChange += ScriptEvent;
      // Enables the OnDragEnter, OnDragOver and OnDragDrop overrides below.
      this.AllowDrop = true;
    }

    private void FileTabControl_HandleCreated(object sender, EventArgs e)
    {
      if (!this.DesignMode)
      {
        // The icon edge follows the display scale, and LoadBitmapWithScaleDown receives that
        // target pixel size.
        int imageSize = RhinoWindows.Forms.Dpi.ScaleInt(16);
        m_active_close_bitmap = DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Close.ico", imageSize);
        m_inactive_close_bitmap = DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.CloseGray.ico", imageSize);
        m_new_file_bitmap = DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.New.ico", imageSize);
      }
    }

    #region member variables, Delegates and events
    /// <summary>
    /// One TabItem per open document, in OpenDocuments order; ScriptEvent refills it, and
    /// ComputeFileTabRectangles fills in the rectangles at paint time.
    /// </summary>
    readonly List<TabItem> m_tabs = new List<TabItem>(); // where the items are.
    Bitmap m_active_close_bitmap;
    Bitmap m_inactive_close_bitmap;
    Bitmap m_new_file_bitmap;
    /// <summary>
    /// Holds the EditorTabPage controls; TabPages, TabCount and SetAllPagesReadOnly read it without
    /// a null check, so SetEditorPanel has to run before them.
    /// </summary>
    Panel m_editor_panel;

    /// <summary>
    /// The new-file button area stays empty until the first layout; while empty, DrawNewFileButton
    /// draws nothing and OnMouseUp never hits it.
    /// </summary>
    Rectangle m_new_stage = Rectangle.Empty;

    /// <summary>
    /// Dropped paths are lowercased before lookup, so entries must be lowercase and keep the
    /// leading dot.
    /// </summary>
    readonly List<String> m_supported_extensions =
      new List<String>(new String[] { ".py", ".cs", ".vb", ".txt" });

    /// <summary>
    /// Shared by TabEdge for the top-right arc and for the offset of the slanted left edge.
    /// </summary>
    const int CORNER_RADIUS = 3;
    const int CORNER_DIAMETER = CORNER_RADIUS * 2;
    #endregion member variables, Delegates and events

    #region methods
    public void SetEditorPanel(Panel p)
    {
      m_editor_panel = p;
    }

    /// <summary>
    /// Sets every EditorTabPage in the panel and ignores any other child controls.
    /// </summary>
    public void SetAllPagesReadOnly(bool on)
    {
      for (int i = m_editor_panel.Controls.Count, j = 0; j < i; j++)
      {
        EditorTabPage tp = m_editor_panel.Controls[j] as EditorTabPage;
        if (tp != null)
          tp.Document.ReadOnly = on;
      }
    }

    /// <summary>
    /// Returns the panel page whose DocumentId equals the active document's Id, or null when the
    /// panel is unset or no page matches.
    /// </summary>
    public EditorTabPage SelectedTab
    {
      get
      {
        EditorTabPage tab = null;
        if (m_editor_panel != null)
        {
          int count = m_editor_panel.Controls.Count;
          for (int i = 0; i < count; i++)
          {
            EditorTabPage tp = m_editor_panel.Controls[i] as EditorTabPage;
            if (tp != null && (tp.DocumentId == Documents.ActiveDocument.Id))
            {
              tab = tp;
              break;
            }
          }
        }
        return tab;
      }
    }

    /// <summary>
    /// The index is a position in the panel's Controls, not in m_tabs, and is -1 when nothing
    /// matches.
    /// </summary>
    public int SelectedIndex
    {
      get
      {
        int Index = -1;
        if (m_editor_panel != null)
        {
          int count = m_editor_panel.Controls.Count;
          for (int i = 0; i < count; i++)
          {
            EditorTabPage tp = m_editor_panel.Controls[i] as EditorTabPage;
            if (tp != null && (tp.DocumentId == Documents.ActiveDocument.Id))
            {
              Index = i;
              break;
            }
          }
        }
        return Index;
      }
      set
      {
        // Only brings the page to front and focuses it; the active document in Documents is left
        // unchanged. BringToFront moves the page to index 0 of the panel's Controls, so indices
        // read earlier can shift.
        if (m_editor_panel != null)
        {
          EditorTabPage tp = m_editor_panel.Controls[value] as EditorTabPage;
          if (tp != null)
          {
            tp.BringToFront();
            tp.Focus();
          }
        }
      }
    }

    /// <summary>
    /// Counts and pages come from the editor panel, which can differ from the number of drawn tabs.
    /// </summary>
    public Control.ControlCollection TabPages
    {
      get { return m_editor_panel.Controls; }
    }

    public int TabCount { get { return m_editor_panel.Controls.Count; } }

    /// <summary>
    /// Updates the names of the tabs. Called on document events.
    /// </summary>
    /// <param name="scriptId">scriptId of the changed document.</param>
    void ScriptEvent(Guid scriptId)
    {
      // Clearing first means a null OpenDocuments leaves an empty strip. Invalidate causes the
      // next paint to re-measure the new names.
      m_tabs.Clear();
      IList<ScriptDocument> docs = Documents.OpenDocuments;
      if (null != docs)
      {
        foreach (ScriptDocument doc in docs)
        {
          m_tabs.Add(new TabItem(doc));
        }
      }

      this.Invalidate();
    }
    #endregion methods

    #region Overrides
    protected override void OnMouseMove(MouseEventArgs e)
    {
      if (!this.Enabled)
        return;
      // Repaints on every move so the hover shading and the close icon follow the cursor.
      this.Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      this.Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (!this.Enabled)
        return;

      switch (e.Button)
      {
        case MouseButtons.Right:
          {
            // Only the X coordinate picks the tab; the menu is bound to that tab's document Id.
            TabItem item = GetTabAtPoint(e.X);
            if (item != null)
              TabContextMenu.ShowMenu(item.m_fileId, this, e.Location);
          }
          break;
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (!this.Enabled)
        return;
      // The close-box test runs first and returns, so clicking a tab's close box closes it without
      // activating it.
      if (MouseButtons.Left == e.Button)
      {
        TabItem tab = GetTabAtPoint(e.X);
        if (tab != null && tab.m_close_rectangle.Contains(e.Location))
        {
          Documents.ScriptCloseEventHelper(tab.m_fileId);
          return;
        }
      }

      switch (e.Button)
      {
        case MouseButtons.Left:
          {
            // A tab hit activates that document; the new-file button is tried only when no tab is
            // under the cursor.
            TabItem tab = GetTabAtPoint(e.X);
            if (tab != null)
            {
              Documents.SetActiveDoc(tab.m_fileId);
            }
            else if (m_new_stage.Contains(e.Location))
            {
              Documents.NewDocument(RhinoDLR_Python.FileNewForm.ShowFileNewDialog);
            }
          }
          break;
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Brush brush = new SolidBrush(this.BackColor);
      // With AllPaintingInWmPaint there is no separate erase pass, so the background is filled
      // here before anything else.
      e.Graphics.FillRectangle(brush, this.Bounds); // always paint full background
      brush.Dispose();

      // set drawing method
      e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
      // Layout is recomputed on every paint because tab widths come from measuring the display
      // names with this Graphics and Font.
      this.ComputeFileTabRectangles(e.Graphics);
      Point mouseClientPosition = this.PointToClient(Control.MousePosition);
      this.DrawNewFileButton(e.Graphics, mouseClientPosition);

      // draw our tabs
      TabItem active = null;
      if (m_tabs.Count > 0)
      {
        // Tabs are drawn from last to first so each tab covers the slanted left edge of the tab to
        // its right. The active tab is held back and drawn after the bottom edge so it sits over
        // that rule.
        for (int i = m_tabs.Count - 1; i >= 0; --i)
        {
          TabItem item = m_tabs[i];
          // The active tab is matched here by reference to ActiveDocument, while DrawFileTab
          // matches it by Id.
          if (item.m_File != null && item.m_File == Documents.ActiveDocument)
            active = item;
          else
            DrawFileTab(e.Graphics, item, mouseClientPosition);
        }
      }
      // draw the bottom edge of the windows
      DrawBottomEdge(e.Graphics);
      // draw the active tab
      if (active != null)
        DrawFileTab(e.Graphics, active, mouseClientPosition);
    }
    #endregion Overrides

    /// <summary>
    /// Tabs are placed side by side starting at x = 0. The space value only offsets their top.
    /// Width example in the designer: text 60 wide gives 60 + 8 + 16 + 4 = 88.
    /// </summary>
    void ComputeFileTabRectangles(Graphics g)
    {
      int space = 2;    // space between tabs
      int padding = 4;  // padding on left and right
      int icon_margin = 8; // space between text and close button
      // After HandleCreated the close box takes the scaled icon's width.
      int close_width = (m_active_close_bitmap == null) ? 16 : m_active_close_bitmap.Width;
      int new_width = 40;

      if (!this.DesignMode)
      {
        space = RhinoWindows.Forms.Dpi.ScaleInt(2);
        padding = RhinoWindows.Forms.Dpi.ScaleInt(4);
        icon_margin = RhinoWindows.Forms.Dpi.ScaleInt(8);
        new_width = RhinoWindows.Forms.Dpi.ScaleInt(40);
      }

      int cur_left = 0;

      for (int i = 0; i < m_tabs.Count; i++)
      {
        SizeF size = g.MeasureString(m_tabs[i].m_Tag, this.Font);

        Rectangle tab_rec = new Rectangle(
          cur_left, ClientRectangle.Y + space, // top
          (int)(size.Width + icon_margin + close_width + padding), ClientSize.Height - padding);

        // The close box sits padding away from the right edge and is centred vertically. With top
        // 2, height 26 and close width 16: y = 2 + (13 - 8) = 7.
        Rectangle close_rec = new Rectangle(tab_rec.Right - close_width - padding, tab_rec.Top + ((tab_rec.Height / 2) - (close_width / 2)), close_width, close_width);

        m_tabs[i].m_tab_rectangle = tab_rec;
        m_tabs[i].m_close_rectangle = close_rec;
        cur_left = tab_rec.Right;
      }

      // The new-file button starts one padding after the last tab, or at padding when there are no
      // tabs.
      m_new_stage = new Rectangle(
        cur_left + padding, ClientRectangle.Y + space, // top
        new_width, ClientSize.Height - padding);
    }

    void DrawFileTab(Graphics g, TabItem tab, Point mouseClientPosition)
    {
      // Tabs not yet laid out by ComputeFileTabRectangles have empty rectangles and are skipped.
      if (tab == null || (tab.m_tab_rectangle == Rectangle.Empty))
        return;

      // mouse tolerance radius
      int small_tolerance = RhinoWindows.Forms.Dpi.ScaleInt(2);
      int med_tolerance = RhinoWindows.Forms.Dpi.ScaleInt(3);
      int text_padding = RhinoWindows.Forms.Dpi.ScaleInt(5);

      //The Rectangle that represents this tab
      Rectangle tab_rec = tab.m_tab_rectangle;

      // It's nice to have a consistent colour scheme across application controls, but the window
      // background and border colours aren't consistent in Windows. Thus compute colors based on
      // the window background, which we assume matches the window "border".
      Pen border_dark = new Pen(this.MutateColour(this.BackColor, 0.5));
      Pen border_bright = new Pen(Color.FromArgb(180, Color.White));
      Brush font_brush = new SolidBrush(this.ForeColor);

      // expand the files reactangle to be the same size as the backered area
      Rectangle background = tab_rec;
      // The gradient rectangle is grown slightly so the brush covers the full path, including its
      // outline.
      background.Inflate(small_tolerance, small_tolerance);

      // Colour and style the tab to suit the state of the mouse
      double darken_amount_top = 1;
      double darken_amount_bot = .8;

      bool active = false;
      // With no active document, no tab is drawn as active.
      if (ScriptEditor.Model.Documents.ActiveDocument != null)
      {
        active = tab.m_fileId == ScriptEditor.Model.Documents.ActiveDocument.Id;
      }
      else
      {
        active = false;
      }

      // determine color of the tab based on mouse hovering and tab selection state.
      if (active)
      {
        darken_amount_top = 1.2;
        darken_amount_bot = 1.0;
      }
      else if (tab_rec.Contains(mouseClientPosition) && mouseClientPosition.X < tab.m_close_rectangle.Left)
      {
        darken_amount_top = 1.7;
        darken_amount_bot = 0.7;
      }

      // Give the tab a vertical gradient
      Brush background_color = new LinearGradientBrush(
        background, this.MutateColour(this.BackColor, darken_amount_top),
        this.MutateColour(this.BackColor, darken_amount_bot),
        LinearGradientMode.Vertical);


      // The highlight path is the same outline inset by one pixel and drawn semi-transparent white
      // before the dark outline, which gives a bevelled look.
      GraphicsPath edge = TabEdge(tab_rec);
      GraphicsPath edge_highlight = TabHighlight(tab_rec);

      // Draw what we have.
      g.FillPath(background_color, edge);
      g.DrawPath(border_bright, edge_highlight);
      g.DrawPath(border_dark, edge);

      g.DrawString(tab.m_Tag, this.Font, font_brush, tab_rec.X + text_padding, tab_rec.Y + med_tolerance);

      // A colored close icon is shown while the cursor is over the close box, and a gray one
      // otherwise.
      if (tab.m_close_rectangle.Contains(mouseClientPosition))
        g.DrawImage(m_active_close_bitmap, tab.m_close_rectangle);
      else
        g.DrawImage(m_inactive_close_bitmap, tab.m_close_rectangle);
      // and gc
      background_color.Dispose();
      font_brush.Dispose();
      border_dark.Dispose();
      border_bright.Dispose();
      edge.Dispose();
      edge_highlight.Dispose();
    }


    /// <summary>
    /// Draws the button with the same outline as a tab but with its own shading (1.5/1.0, or
    /// 1.7/0.7 on hover), and centres the icon without text.
    /// </summary>
    void DrawNewFileButton(Graphics g, Point mouseClientPosition)
    {
      if (m_new_stage.IsEmpty)
        return;

      // mouse tolerance radius
      int small_tolerance = 1;

      if (!this.DesignMode)
        small_tolerance = RhinoWindows.Forms.Dpi.ScaleInt(1);

      //The Rectangle that represents this tab
      Rectangle new_file_rec = m_new_stage;

      // It's nice to have a consistent colour scheme across application controls, but the window
      // background and border colours aren't consistent in Windows. Thus compute colors based on
      // the window background, which we assume matches the window "border".
      Pen border_dark = new Pen(this.MutateColour(this.BackColor, 0.5));
      Pen border_bright = new Pen(Color.FromArgb(180, Color.White));
      Brush font_brush = new SolidBrush(this.ForeColor);

      // expand the files reactangle to be the same size as the backered area
      Rectangle background = new_file_rec;
      background.Inflate(small_tolerance, small_tolerance);

      // position of the icon of the new-file button.
      // Colour and style the tab to suit the state of the mouse
      int icon_x = new_file_rec.Left + ((new_file_rec.Width / 2) - (m_new_file_bitmap.Width / 2));
      int icon_y = new_file_rec.Top + ((new_file_rec.Height / 2) - (m_new_file_bitmap.Height / 2));

      double darken_amount_top = 1.5;
      double darken_amount_bot = 1.0;

      if (new_file_rec.Contains(mouseClientPosition))
      {
        darken_amount_top = 1.7;
        darken_amount_bot = 0.7;
      }
      // Give the tab a vertical gradient
      Brush background_color = new LinearGradientBrush(
        background, this.MutateColour(this.BackColor, darken_amount_top),
        this.MutateColour(this.BackColor, darken_amount_bot),
        LinearGradientMode.Vertical);

      GraphicsPath edge = TabEdge(new_file_rec);
      GraphicsPath edge_highlight = TabHighlight(new_file_rec);

      // Draw what we have.
      g.FillPath(background_color, edge);
      g.DrawPath(border_bright, edge_highlight);
      g.DrawPath(border_dark, edge);

      g.DrawImage(m_new_file_bitmap, icon_x, icon_y, m_new_file_bitmap.Width, m_new_file_bitmap.Height);

      // gc
      background_color.Dispose();
      font_brush.Dispose();
      border_dark.Dispose();
    }

    // bottom edge
    void DrawBottomEdge(Graphics g)
    {
      // It's nice to have a consistent colour scheme across application controls, but the window
      // background and border colours aren't consistent in Windows. Thus compute colors based on
      // the window background, which we assume matches the window "border".
      Pen border_dark = new Pen(this.MutateColour(this.BackColor, 0.5));
      Pen border_bright = new Pen(Color.FromArgb(180, Color.White));
      // solid brush.
      Brush back_color = new SolidBrush(this.BackColor);

      // Design-time pixel sizes, replaced by scaled values at run time.
      int single_ = 1;
      int triple_ = 3;
      int quad_ = 4;
      int five_ = 5;
      if (!this.DesignMode)
      {
        single_ = RhinoWindows.Forms.Dpi.ScaleInt(1);
        triple_ = RhinoWindows.Forms.Dpi.ScaleInt(3);
        quad_ = RhinoWindows.Forms.Dpi.ScaleInt(4);
        five_ = RhinoWindows.Forms.Dpi.ScaleInt(5);
      }

      // Fills a 5-high band from 4 above the bottom, slightly wider than the control, then draws
      // dark, bright and dark lines. With height 30 in the designer the band starts at 26 and the
      // lines are at 26, 27 and 29, covering the bottoms of the inactive tabs.
      int bottom_y = this.ClientRectangle.Bottom - quad_;
      g.FillRectangle(back_color, -single_, bottom_y, this.ClientSize.Width + triple_, five_);
      g.DrawLine(border_dark, -single_, bottom_y, this.ClientRectangle.Right, bottom_y);
      g.DrawLine(border_bright, -single_, bottom_y + single_, this.ClientRectangle.Right, bottom_y + single_);
      g.DrawLine(border_dark, -single_, bottom_y + triple_, this.ClientRectangle.Right, bottom_y + triple_);

      // gc
      border_dark.Dispose();
      border_bright.Dispose();
      back_color.Dispose();
    }

    // utility functions

    private Color MutateColour(Color col, double factor)
    {
      //multiply out the colour
      int r = System.Convert.ToInt32(col.R * factor);
      int g = System.Convert.ToInt32(col.G * factor);
      int b = System.Convert.ToInt32(col.B * factor);

      //clamp the values
      r = Rhino.RhinoMath.Clamp(r, 0, 255);
      g = Rhino.RhinoMath.Clamp(g, 0, 255);
      b = Rhino.RhinoMath.Clamp(b, 0, 255);

      //return the modified colour
      return Color.FromArgb(r, g, b);
    }

    // Path that traces the outline of the tabs
    GraphicsPath TabEdge(Rectangle rec)
    {
      // Open path: a slant up to the left of the top edge, across the top, a 90-degree arc from
      // 270, then down the right side. FillPath closes it along the bottom.
      GraphicsPath gp = new GraphicsPath();

      // These cones on either side of tab make drawing the small curves at the ends much easier
      gp.AddLine(rec.Left - rec.Height + CORNER_DIAMETER + CORNER_RADIUS, rec.Bottom, rec.Left + CORNER_DIAMETER, rec.Top);  //Left
      gp.AddLine(rec.Left + CORNER_DIAMETER, rec.Top, rec.Right - CORNER_RADIUS, rec.Top);  //across the top right
      gp.AddArc(rec.Right - CORNER_DIAMETER, rec.Y, CORNER_DIAMETER, CORNER_DIAMETER, 270, 90);      //Top right curve
      gp.AddLine(rec.Right, rec.Y + CORNER_RADIUS, rec.Right, rec.Bottom); //down to bottom right

      return gp;
    }

    // utility method that pads the Rectangle we use for TabEdge so the highlight will be drawn on the
    // interior of the tab
    GraphicsPath TabHighlight(Rectangle rec)
    {
      // Rectangle is a struct, so this shrinks only the local copy by one pixel on each side.
      rec.Inflate(-1, -1);
      return TabEdge(rec);
    }

    TabItem GetTabAtPoint(int iXOnClient)
    {
      // With no tabs, this only sets the new-file button area, so hit tests before the first paint
      // still have a layout.
      if (m_tabs == null || m_tabs.Count == 0)
      {
        ComputeFileTabRectangles(this.CreateGraphics());
      }

      if (m_tabs != null)
      {
        // Y is fixed at mid-height, so only the X coordinate decides, and the first tab in list
        // order whose rectangle contains it wins.
        Point pt = new Point(iXOnClient, this.ClientRectangle.Y + this.ClientSize.Height / 2);

        foreach (TabItem item in m_tabs)
        {
          if (item.m_tab_rectangle.Contains(pt))
            return item;
        }
      }

      return null;
    }

    /// <summary>
    /// Snapshot of a document's display name and Id taken when the list is rebuilt; renames show up
    /// only because OnDocumentNameChange triggers a rebuild.
    /// </summary>
    class TabItem
    {
      // actual tab
      public readonly ScriptDocument m_File = null;
      // its rectangle
      public Rectangle m_tab_rectangle = Rectangle.Empty;
      // close rectangle
      public Rectangle m_close_rectangle = Rectangle.Empty;
      // file Id
      public readonly Guid m_fileId = Guid.Empty;
      // for now, this is actually redundant with the properties of the ScriptDocument, but I'm
      // leaving the structure like this in case we need to store additional temporary info alongside
      // the script.
      public readonly String m_Tag = String.Empty;
      public TabItem(ScriptDocument script)
      {
        m_Tag = script.DisplayName;
        m_fileId = script.Id;
        m_File = script;

      }
    }

    sealed class TabContextMenu : ContextMenuStrip
    {
      readonly Guid m_fileId;

      /// <summary>
      /// A fresh menu is built for each right-click, so the enabled states reflect the documents at
      /// that moment.
      /// </summary>
      public static void ShowMenu(Guid fileId, Control parent, System.Drawing.Point location)
      {
        TabContextMenu context_menu = new TabContextMenu(fileId);
        context_menu.Show(parent, location);
      }

      TabContextMenu(Guid fileId)
      {
        m_fileId = fileId;
        List<ToolStripItem> menu_items = new List<ToolStripItem>();

        menu_items.Add(new ToolStripMenuItem("Save", null, OnMenuSaveEvent));
        menu_items.Add(new ToolStripMenuItem("SaveAs", null, OnMenuSaveAsEvent));
        menu_items.Add(new ToolStripMenuItem("Close", null, OnMenuCloseEvent));
        menu_items.Add(new ToolStripSeparator());
        menu_items.Add(new ToolStripMenuItem("SaveAll", null, OnMenuSaveAllEvent));
        ToolStripMenuItem close_item = new ToolStripMenuItem("Close all but this", null, OnMenuCloseAllOthers);
        // Closing all the others makes sense only when more than one document is open.
        close_item.Enabled = Documents.DocumentCount > 1;

        menu_items.Add(close_item);
        // The same variable is reused for the folder item. It is disabled when the clicked
        // document has no FullPath, and stays enabled if the Id is not found.
        close_item = new ToolStripMenuItem("Open containing folder", null, OnOpenParentFolder);
        IList<ScriptDocument> docs = Documents.OpenDocuments;
        for (int i = 0; i < docs.Count; i++)
        {
          if (docs[i].Id == m_fileId)
          {
            if (!String.IsNullOrEmpty(docs[i].FullPath))
              break;
            else
              close_item.Enabled = false;
          }
        }
        menu_items.Add(close_item);
        this.Items.AddRange(menu_items.ToArray());
      }

      void OnMenuSaveEvent(object sender, EventArgs e)
      {
        Documents.SaveDocument(m_fileId, false);
      }

      void OnMenuSaveAsEvent(object sender, EventArgs e)
      {
        Documents.SaveDocument(m_fileId, true);
      }

      void OnMenuCloseEvent(object sender, EventArgs e)
      {
        Documents.ScriptCloseEventHelper(m_fileId);
      }

      void OnMenuCloseAllOthers(object sender, EventArgs e)
      {
        IList<ScriptDocument> docs = Documents.OpenDocuments;
        if (docs == null) return;

        // Ids are collected before closing because each close can change OpenDocuments and fire
        // ScriptEvent.
        List<Guid> guids = new List<Guid>();
        for (int i = 0; i < docs.Count; i++)
        {
          ScriptDocument doc = docs[i];
          if (doc.Id != m_fileId)
            guids.Add(doc.Id);
        }

        for (int i = 0; i < guids.Count; i++)
        {
          Documents.ScriptCloseEventHelper(guids[i]);
        }
      }

      void OnOpenParentFolder(object sender, EventArgs e)
      {
        IList<ScriptDocument> docs = Documents.OpenDocuments;
        if (docs == null) return;
        for (int i = 0; i < docs.Count; i++)
        {
          ScriptDocument doc = docs[i];
          if (doc == null) continue;
          if (doc.Id == m_fileId)
          {
            string path = doc.FullPath;
            // Explorer is started only for a file that still exists on disk; "/select" opens its
            // folder with the file highlighted.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
              ProcessStartInfo info = new ProcessStartInfo();
              info.FileName = "explorer.exe";
              info.Arguments = $"/select, \"{path}\"";
              Process.Start(info);
            }
          }
        }
      }


      void OnMenuSaveAllEvent(object sender, EventArgs e)
      {
        Documents.SaveAll(false);
      }
    }

    /// <summary>
    /// Accepts any file-drop data as a copy; OnDragOver then refuses the drag if any path has an
    /// unsupported extension.
    /// </summary>
    protected override void OnDragEnter(System.Windows.Forms.DragEventArgs e)
    {
      if (this.Enabled)
      {
        bool have_supported_data = e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop);
        e.Effect = have_supported_data ? System.Windows.Forms.DragDropEffects.Copy : System.Windows.Forms.DragDropEffects.None;
      }

      base.OnDragEnter(e);
    }

    protected override void OnDragOver(System.Windows.Forms.DragEventArgs e)
    {
      bool all_supported = true;

      if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop, true))
      {
        string[] file_paths = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop) as string[];

        if (file_paths != null)
        {
          foreach (string path in file_paths)
          {
            if (path == null) continue;
            // A path with no extension yields an empty string, which is never in the list;
            // lowercasing lets ".PY" match.
            string extension = Path.GetExtension(path).ToLower();
            if (!m_supported_extensions.Contains(extension)) // File not supported
            {
              all_supported = false; // File not supported
            }
          }
        }
      }

      if (!all_supported)
        e.Effect = System.Windows.Forms.DragDropEffects.None;

      base.OnDragOver(e);
    }

    /// <summary>
    /// Mixed drops open every supported file and show one message box for each unsupported path.
    /// </summary>
    protected override void OnDragDrop(System.Windows.Forms.DragEventArgs e)
    {
      if (this.Enabled)
      {
        if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
        {
          string[] file_paths = e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop) as string[];
          if (file_paths != null)
          {
            foreach (var path in file_paths)
            {
              if (path == null)
                continue;
              string extension = Path.GetExtension(path).ToLower();
              if (m_supported_extensions.Contains(extension))
                Documents.OpenDocument(path, true);
              else
                System.Windows.Forms.MessageBox.Show(string.Format(LOC.STR("\"{0}\" is not a supported text file that can be opened in this editor."), path), LOC.STR("Not a supported text file"));
            }

          }
        }
      }

      base.OnDragDrop(e);
    }
  }
}
