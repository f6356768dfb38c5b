/*
 * Lists the .3dm files from the template folder as links and shows the hovered template's file
 * name and notes beside the list. The list is filled once, the first time the panel becomes
 * visible, and the current default template's link is remembered. Hovering a link shows its notes.
 * Leaving a link starts a 25 ms timer whose tick restores the default template's details. Entering
 * another link stops that timer through HighlightTemplate.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RhinoWindows;
using RhinoWindows.Forms;

namespace RhinoSplash
{
  partial class TemplatePanel : UserControl
  {
    /// <summary>
    /// The link whose details are shown; its background is reset on the next hover or timer tick.
    /// </summary>
    LinkLabel m_active_link;
    LinkLabel m_default_template_link;
    /// <summary>
    /// Guards VisibleChanged so the list is built only once, even when the template folder does not
    /// exist.
    /// </summary>
    bool m_icons_added;
    string m_unselected_title;
    string m_unselected_notes;
    readonly Color m_hover_color = Color.FromArgb(235, 235, 235);
    readonly Timer m_hide_timer = new Timer();

    public TemplatePanel()
    {
      FormUtilities.InitializeUserControl(this);
      InitializeComponent();

      TemplateList.LinkMouseEnter += TemplateList_LinkMouseEnter;
      TemplateList.LinkMouseLeave += TemplateList_LinkMouseLeave;
      m_hide_timer.Tick += m_hide_timer_Tick;
      m_hide_timer.Interval = 25;
    }

    void TemplatePanel_Load(object sender, EventArgs e)
    {
      Font titleFont, headingFont, smallFont;
      if (DesignMode)
      {
        titleFont = SystemFonts.CaptionFont;
        headingFont = SystemFonts.CaptionFont;
        smallFont = SystemFonts.MessageBoxFont;
      }
      else
      {
        titleFont = Rhino.UI.Fonts.TitleFont;
        headingFont = Rhino.UI.Fonts.BoldHeadingFont;
        smallFont = Rhino.UI.Fonts.NormalFont;
      }

      labelNotes.Font = smallFont;
      labelTemplates.Font = headingFont;
      labelTitle.Font = headingFont;
      TemplateList.Font = smallFont;

      RhinoWindows.WindowsLocalization.WinFormExtensions.LocalizeControl(this);

      // The designer texts are saved after localization; HighlightDefaultTemplate restores them
      // when there is no default template link.
      m_unselected_title = labelTitle.Text;
      m_unselected_notes = labelNotes.Text;
    }

    void HighlightDefaultTemplate()
    {
      if (m_default_template_link != null)
        HighlightTemplate(m_default_template_link);
      else
      {
        labelNotes.Text = m_unselected_notes;
        labelTitle.Text = m_unselected_title;
      }

    }
    void m_hide_timer_Tick(object sender, EventArgs e)
    {
      m_active_link.BackColor = Color.Transparent;
      HighlightDefaultTemplate();
    }

    void TemplateList_LinkMouseLeave(object sender, LinkClickedEventArgs e)
    {
      if (!(sender is LinkLabel))
        return;
      m_hide_timer.Start();
    }

    void HighlightTemplate(LinkLabel l)
    {
      if (l == null)
        return;
      // Each link carries its full file path as LinkData. Notes are read from that file, and null
      // is treated as empty.
      var path = (string)l.Links[0].LinkData;
      var notes = Rhino.FileIO.File3dm.ReadNotes(path);
      if (notes == null)
        notes = "";

      // Only leading characters are trimmed. For notes "  // Metric units", the first trim stops
      // at "/". The "//" check then strips the slashes and the space, leaving "Metric units".
      notes = notes.TrimStart(" \r\n\t'".ToCharArray());
      if (notes.StartsWith("//"))
        notes = notes.TrimStart(" /\r\n\t".ToCharArray());

      // The default template gets a localized prefix; paths are compared case-insensitively.
      if (path.Equals(Rhino.ApplicationSettings.FileSettings.TemplateFile, StringComparison.OrdinalIgnoreCase))
      {
        notes = Rhino.UI.Localization.LocalizeString("Your Default Template.\r\n\r\n", 16) + notes;
      }

      labelTitle.Text = System.IO.Path.GetFileNameWithoutExtension(path);
      labelNotes.Text = notes;
      // Stopping the timer here cancels a pending reset when the pointer moves straight from one
      // link to another.
      m_hide_timer.Stop();
      m_active_link = l;
    }

    void TemplateList_LinkMouseEnter(object sender, LinkClickedEventArgs e)
    {
      if (m_active_link != null)
        m_active_link.BackColor = Color.Transparent;

      var l = sender as LinkLabel;
      HighlightTemplate(l);
    }

    void TemplatePanel_VisibleChanged(object sender, EventArgs e)
    {
      if (DesignMode || !Visible || m_icons_added)
        return;

      var path = Rhino.ApplicationSettings.FileSettings.TemplateFolder;
      if (System.IO.Directory.Exists(path))
      {
        var selected = Rhino.ApplicationSettings.FileSettings.TemplateFile;
        // GetFiles with a three-letter extension pattern also matches longer extensions, so the
        // explicit extension check keeps only .3dm files.
        var files = System.IO.Directory.GetFiles(path, "*.3dm");
        foreach (var file in files)
        {
          if (string.IsNullOrEmpty(file)) continue;
          if (System.IO.Path.GetExtension(file).ToLowerInvariant() != ".3dm") continue;
          if (file.Equals(selected, StringComparison.OrdinalIgnoreCase))
            m_default_template_link = TemplateList.AddLink(System.IO.Path.GetFileNameWithoutExtension(file), file, true);
          else
            TemplateList.AddLink(System.IO.Path.GetFileNameWithoutExtension(file), file, false);
        }
      }

      m_icons_added = true;

      // Once the list is built, the default template is highlighted through
      // SplashController.ViewInvoke.
      SplashController.ViewInvoke(new MethodInvoker(HighlightDefaultTemplate));
    }

    void DrawPanelBackgroundFlat(object sender, PaintEventArgs e)
    {
      var panel = sender as Panel;
      if (panel == null)
        return;

      // Shrinking by one pixel keeps the right and bottom border lines drawn by DrawRectangle
      // inside the client area.
      var r = panel.ClientRectangle;
      r.Width -= 1;
      r.Height -= 1;

      var b = new SolidBrush(UiColors.UpdatesAvailableBackground);
      e.Graphics.FillRectangle(b, r);
      e.Graphics.DrawRectangle(new Pen(m_hover_color, 1), r);
    }

    void SelectTemplatePanel_Paint(object sender, PaintEventArgs e)
    {
      DrawPanelBackgroundFlat(sender, e);
      return;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
