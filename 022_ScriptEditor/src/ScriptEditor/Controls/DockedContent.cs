/*
 * A panel that holds one child control and docks to an edge of its form. DockChangedEvent reserves
 * a 9-pixel padding strip on the side facing the rest of the form. PaintEvent draws a grip image
 * centred in that strip and saves its bounds in recFoldGrip, which the mouse handlers then use for
 * hit-testing, so a hit-test relies on the most recent paint. Clicking the grip folds the panel
 * down to the strip, saving its previous breadth in m_prevwidth; clicking again restores that
 * breadth. For a left-docked panel, pressing elsewhere in the strip starts a drag that resizes the
 * panel, bounded by the strip width and MaximumBreadth. When the panel is not docked to an edge,
 * it paints a hatched fill instead.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ScriptEditor.Controls
{
  class DockedContent : UserControl
  {
    #region Fields

    /// <summary>
    /// True while the panel is collapsed to its padding strip.
    /// </summary>
    private bool m_folded;
    private bool m_dragging;
    private int m_dragstartx;
    private int m_dragstartwidth;
    /// <summary>
    /// Upper bound for drag-resizing, exposed as MaximumBreadth.
    /// </summary>
    private int m_maxwidth = 400;
    /// <summary>
    /// Breadth to restore on unfold; holds a width for left or right docking and a height for top
    /// or bottom docking.
    /// </summary>
    private int m_prevwidth = 150;
    /// <summary>
    /// Written only by PaintEvent and read by the mouse handlers, so it is empty until the first
    /// paint of an edge-docked panel.
    /// </summary>
    private Rectangle recFoldGrip;
    private System.ComponentModel.IContainer components;

    #endregion

    #region Constructors

    public DockedContent()
    {
      this.InitializeComponent();
    }

    #endregion

    #region Overloaded Properties

    /// <summary>
    /// Only the first child counts as content; the setter removes all other children and fills the
    /// panel with the new one, and a null value clears every child.
    /// </summary>
    public System.Windows.Forms.Control FrameContent
    {
      get
      {
        if (this.Controls == null || this.Controls.Count == 0)
        {
          return null;
        }
        else
        {
          return this.Controls[0];
        }
      }
      set
      {
        if (value == null)
        {
          this.Controls.Clear();
          return;
        }
        if (this.Controls.Count == 0)
        {
          this.Controls.Add(value);
          value.Dock = DockStyle.Fill;
          return;
        }
        // Reassigning the current content returns early, so it is not removed and re-added.
        if (this.Controls.Count == 1 && Controls[0] == value)
        {
          return;
        }
        // Suspending layout lets the clear and add finish before layout runs again.
        SuspendLayout();
        this.Controls.Clear();
        this.Controls.Add(value);
        value.Dock = DockStyle.Fill;
        this.ResumeLayout(true);
      }
    }

    public int MaximumBreadth
    {
      get { return m_maxwidth; }
      set { m_maxwidth = value; }
    }

    /// <summary>
    /// During a drag the whole form is repainted so that neighbouring controls redraw as this panel
    /// changes width; nothing happens if the panel is not on a form.
    /// </summary>
    private void ForceSystemWideUpdate()
    {
      Form ff = this.FindForm();
      if (ff != null)
      {
        ff.Refresh();
      }
    }

    /// <summary>
    /// Folding saves the current breadth and shrinks to 9, the width of the padding strip, so only
    /// the grip remains. When not edge-docked, nothing is resized, but folding sets the restore
    /// breadth to the smaller of MaximumBreadth and 150 (150 with the default of 400). Assigning
    /// the current state does nothing.
    /// </summary>
    public bool Closed
    {
      get { return m_folded; }
      set
      {
        if (value != m_folded)
        {
          switch (this.Dock)
          {
            case DockStyle.Left:
            case DockStyle.Right:
              {
                if (value)
                {
                  m_prevwidth = this.Width;
                  this.Width = 9;
                }
                else
                {
                  this.Width = m_prevwidth;
                }
                break;
              }
            case DockStyle.Top:
            case DockStyle.Bottom:
              {
                if (value)
                {
                  m_prevwidth = this.Height;
                  this.Height = 9;
                }
                else
                {
                  this.Height = m_prevwidth;
                }
                break;
              }
            default:
              {
                if (value)
                {
                  m_prevwidth = Math.Min(m_maxwidth, 150);
                }
                break;
              }
          }
          m_folded = value;
          m_dragging = false;
          this.Refresh();
        }
      }
    }

    #endregion

    #region Event Handlers

    private void DockChangedEvent(object sender, EventArgs e)
    {
      // The strip goes on the side facing the form's interior; Fill and None keep whatever padding
      // was set before.
      switch (this.Dock)
      {
        case DockStyle.Left:
          {
            this.Padding = new System.Windows.Forms.Padding(1, 1, 9, 1);
            break;
          }
        case DockStyle.Right:
          {
            this.Padding = new System.Windows.Forms.Padding(9, 1, 1, 1);
            break;
          }
        case DockStyle.Bottom:
          {
            this.Padding = new System.Windows.Forms.Padding(1, 9, 1, 1);
            break;
          }
        case DockStyle.Top:
          {
            this.Padding = new System.Windows.Forms.Padding(1, 1, 1, 9);
            break;
          }
      }
    }

    private void MouseDownEvent(object sender, MouseEventArgs e)
    {
      // For right, top and bottom docking, a grip click toggles through Closed; other clicks fall
      // through to the right-edge strip checks below.
      if ((this.Dock == DockStyle.Right || this.Dock == DockStyle.Top || this.Dock == DockStyle.Bottom) && recFoldGrip.Contains(e.Location))
      {
        this.Closed = !this.m_folded;
        return;
      }
      // Presses left of the right padding strip are ignored.
      if (e.X < this.Width - this.Padding.Right)
      {
        return;  // Doesn't apply
      }
      // The press is already inside the strip, so only the grip's vertical span is checked to tell
      // a fold click from a drag.
      if (e.Y >= recFoldGrip.Top && e.Y <= recFoldGrip.Bottom)
      {
        if (this.m_folded)
        {
          this.Width = m_prevwidth;
        }
        else
        {
          m_prevwidth = this.Width;
          // Folding shrinks the panel to the right padding, which is 9 when docked left.
          this.Width = this.Padding.Right;
        }
        m_folded = !this.m_folded;
        this.Refresh();

        m_dragging = false;
      }
      else
      {
        m_dragging = true;
        // The start point is stored in screen coordinates together with the starting width, and
        // MouseMove measures its offset from here.
        Point lpoint = this.PointToScreen(new Point(e.X, e.Y));
        m_dragstartx = lpoint.X;
        m_dragstartwidth = this.Width;
      }
    }

    private void MouseMoveEvent(object sender, MouseEventArgs e)
    {
      if (this.m_dragging)
      {

        Point lpoint = this.PointToScreen(new Point(e.X, e.Y));
        // Starting at screen x 300 with width 150, moving to 340 gives ldiff -40 and width 190.
        // Moving to 100 gives 200 and -50, which is clamped up to the strip width.
        int ldiff = this.m_dragstartx - lpoint.X;
        int lnewwidth = this.m_dragstartwidth - ldiff;
        lnewwidth = Math.Max(lnewwidth, this.Padding.Right);
        lnewwidth = Math.Min(lnewwidth, m_maxwidth);
        this.Width = lnewwidth;
        ForceSystemWideUpdate();
      }
      else
      {
        // Outside a drag, the cursor shows a splitter except over the rows the grip spans.
        if (e.Y >= recFoldGrip.Top && e.Y <= recFoldGrip.Bottom)
        {
          this.Cursor = System.Windows.Forms.Cursors.Default;
        }
        else
        {
          this.Cursor = System.Windows.Forms.Cursors.VSplit;
        }
      }
    }

    private void MouseUpEvent(object sender, MouseEventArgs e)
    {
      if (m_dragging)
      {
        // A drag that ends at the minimum width counts as folded. m_prevwidth is not updated by
        // dragging, so unfolding restores the breadth saved at the last fold.
        m_folded = (this.Width == this.Padding.Right);
      }
      m_dragging = false;
      this.Refresh();
    }

    private void SizeChangedEvent(object sender, EventArgs e)
    {
      // Repainting on resize re-centres the grip and recomputes its hit rectangle.
      this.Refresh();
    }

    private void PaintEvent(object sender, PaintEventArgs e)
    {
      Rectangle lrecClip;
      switch (this.Dock)
      {
        case DockStyle.Left:
        case DockStyle.Right:
        case DockStyle.Top:
        case DockStyle.Bottom:
          {
            break;
          }
        default:
          {
            // Not docked to an edge: the hatched fill replaces the grip and border, and
            // recFoldGrip keeps its old bounds.
            System.Drawing.Drawing2D.HatchBrush lbrush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DarkUpwardDiagonal, Color.OrangeRed, Color.Orange);
            e.Graphics.FillRectangle(lbrush, this.ClientRectangle);
            lbrush.Dispose();
            return;
          }
      }

      e.Graphics.Clear(this.BackColor);
      lrecClip = this.ClientRectangle;

      switch (this.Dock)
      {
        case DockStyle.Left:
          {
            // The grip is centred along the strip and inset 2 pixels from the panel's outer edge;
            // lrecClip is reduced to the content area outside the strip.
            recFoldGrip = new Rectangle(this.ClientRectangle.Right - Properties.Resources.Dock_Grip.Width - 2,
                                    (this.Height / 2) - (Properties.Resources.Dock_Grip.Height / 2),
                                    Properties.Resources.Dock_Grip.Width,
                                    Properties.Resources.Dock_Grip.Height);
            e.Graphics.DrawImage(Properties.Resources.Dock_Grip, recFoldGrip);

            lrecClip.Width = lrecClip.Width - this.Padding.Right;
            break;
          }
        case DockStyle.Right:
          {
            recFoldGrip = new Rectangle(this.ClientRectangle.Left + 2,
                                    (this.Height / 2) - (Properties.Resources.Dock_Grip.Height / 2),
                                    Properties.Resources.Dock_Grip.Width,
                                    Properties.Resources.Dock_Grip.Height);
            e.Graphics.DrawImage(Properties.Resources.Dock_Grip, recFoldGrip);

            lrecClip.Width = lrecClip.Width - this.Padding.Left;
            lrecClip.X = lrecClip.X + this.Padding.Left;
            break;
          }
        case DockStyle.Bottom:
          {
            // Top and bottom docking use the second grip image, centred horizontally in the strip.
            recFoldGrip = new Rectangle((this.Width / 2) - (Properties.Resources.Dock_Grip2.Width / 2),
                                    this.ClientRectangle.Top + 2,
                                    Properties.Resources.Dock_Grip2.Width,
                                    Properties.Resources.Dock_Grip2.Height);
            e.Graphics.DrawImage(Properties.Resources.Dock_Grip2, recFoldGrip);
            lrecClip.Height = lrecClip.Height - this.Padding.Top;
            lrecClip.Y = lrecClip.Y + this.Padding.Top;
            break;
          }
        case DockStyle.Top:
          {
            recFoldGrip = new Rectangle((this.Width / 2) - (Properties.Resources.Dock_Grip2.Width / 2),
                                    this.ClientRectangle.Bottom - Properties.Resources.Dock_Grip2.Height - 2,
                                    Properties.Resources.Dock_Grip2.Width,
                                    Properties.Resources.Dock_Grip2.Height);
            e.Graphics.DrawImage(Properties.Resources.Dock_Grip2, recFoldGrip);
            lrecClip.Height = lrecClip.Height - this.Padding.Bottom;
            break;
          }
      }

      if (!this.m_folded)
      {
        // The border around the content area is drawn only while unfolded.
        ControlPaint.DrawBorder(e.Graphics, lrecClip, this.ForeColor, ButtonBorderStyle.Solid);
      }
    }

    #endregion

    #region Visual Studio Code

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // DockedContent
      // 
      this.Margin = new System.Windows.Forms.Padding(0);
      this.Name = "DockedContent";
      this.Padding = new System.Windows.Forms.Padding(1, 1, 9, 1);
      this.Size = new System.Drawing.Size(166, 312);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.PaintEvent);
      this.DockChanged += new System.EventHandler(this.DockChangedEvent);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MouseMoveEvent);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDownEvent);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUpEvent);
      this.SizeChanged += new System.EventHandler(this.SizeChangedEvent);
      this.ResumeLayout(false);

    }

    #endregion

  }
}
