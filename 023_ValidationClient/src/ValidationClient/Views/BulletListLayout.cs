/*
 * Builds a vertical list of bulleted rows, each a bullet label beside a control, often a clickable
 * text label that runs a handler or opens a URL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;

namespace ValidationClient.Views
{
  class WrappingLinkLabel : Label
  {
    public WrappingLinkLabel()
    {
      TextColor = BaseColor;
      Font = new Font(Font.Typeface, Font.Size);
      // Click fires on mouse-up only after a mouse-down on this label, and the recorded state is
      // cleared afterward.
      MouseDown += (sender, args) =>
      {
        mouseDownObject = sender;
      };
      MouseUp += (sender, args) =>
      {
        if (mouseDownObject == null) return;
        this.Click?.Invoke(sender, args);
        mouseDownObject = null;
      };
      MouseEnter += (sender, args) =>
      {
        // Hover rebuilds the font with underline; with the default colors HoverColor equals
        // BaseColor, so only the underline changes.
        Font = new Font(Font.Typeface, Font.Size, FontDecoration.Underline);
        TextColor = HoverColor;
      };
      MouseLeave += (sender, args) =>
      {
        Font = new Font(Font.Typeface, Font.Size);
        TextColor = BaseColor;
      };
      Cursor = Cursors.Pointer;
    }

    public Color HoverColor { get; set; } = Color.FromArgb(31, 129, 249, 255);
    public Color BaseColor { get; set; } = Color.FromArgb(31, 129, 249, 255);

    private object mouseDownObject;

    /// <summary>
    /// A delegate-typed property rather than an event, so += works through get and set and MouseUp
    /// invokes it only when non-null.
    /// </summary>
    public EventHandler<EventArgs> Click { get; set; }
  }

  class BulletListLayout : TableLayout
  {
    public BulletListLayout()
    {

    }

    public void AddItem(string label, string url)
    {
      AddItem(label, (sender, e) =>
      {
        Process.Start(url);
      });
    }

    public void AddItem(string label, EventHandler<EventArgs> clickHandler)
    {
      var link = new WrappingLinkLabel() { Text = label };
      link.Click += clickHandler;
      AddItem(link);
    }

    public void AddItem(Control control)
    {
      var cells = new List<TableCell>();
      cells.Add(new TableCell(new Label { Text = "•" }));
      cells.Add(control);
      this.Rows.Add(new TableRow(cells));
    }
  }
}
