/*
 * A modal dialog that lists the given option pages by name and, on selection, shows that page's
 * control under its bold description. It only returns OK or Cancel; storing the settings is left
 * to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ScriptEditor.Controls;

namespace ScriptEditor.Forms
{
  /// <summary>
  /// Lists the options pages by name; the picked page is shown beside the list. OK closes with DialogResult.OK,
  /// after which the caller has each page store its settings.
  /// </summary>
  class OptionsDialog : Form
  {
    private readonly IScriptEditorOptionPage[] m_pages;
    private readonly ListBox lstPages = new ListBox { Name = "lstPages", Dock = DockStyle.Left, IntegralHeight = false };
    private readonly Panel pnlPage = new Panel { Name = "pnlPage", Dock = DockStyle.Fill, Padding = new Padding(6) };
    private readonly Label lblDescription = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(SystemFonts.DialogFont, FontStyle.Bold) };

    public OptionsDialog(IScriptEditorOptionPage[] pages)
    {
      m_pages = pages;
      Text = "Script editor options";
      ClientSize = new Size(MainWindow.ScaleInt(640), MainWindow.ScaleInt(420));
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      MinimizeBox = false;
      MaximizeBox = false;

      Button ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK };
      Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
      FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = MainWindow.ScaleInt(36) };
      // Right-to-left flow puts Cancel, added first, at the far right with OK to its left.
      buttons.Controls.AddRange(new Control[] { cancel, ok });
      AcceptButton = ok;
      CancelButton = cancel;

      lstPages.Width = MainWindow.ScaleInt(140);
      foreach (IScriptEditorOptionPage page in pages)
        lstPages.Items.Add(page.Name);
      lstPages.SelectedIndexChanged += PageSelectedEvent;

      // Added fill first: WinForms docks the last added first, so the buttons span the bottom, the
      // list sits left and the page panel fills the rest.
      Controls.Add(pnlPage);
      Controls.Add(lstPages);
      Controls.Add(buttons);
      // Raises PageSelectedEvent, so the first page shows when the dialog opens.
      lstPages.SelectedIndex = 0;
    }

    private void PageSelectedEvent(object sender, EventArgs e)
    {
      IScriptEditorOptionPage page = m_pages[lstPages.SelectedIndex];
      // Clear removes but does not dispose the previous page, so a page object that caches its
      // control can show it again with its edits intact.
      pnlPage.Controls.Clear();
      Control control = page.Page;
      control.Dock = DockStyle.Fill;
      lblDescription.Text = page.Description;
      // The page is added before the label so the top-docked label takes the top and the page
      // fills below it.
      pnlPage.Controls.Add(control);
      pnlPage.Controls.Add(lblDescription);
    }
  }
}
