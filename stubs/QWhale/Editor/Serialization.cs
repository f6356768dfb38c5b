// Stand-in for the editor component's settings snapshot (QWhale.Editor.Serialization.XmlSyntaxEditInfo): Load takes the
// look and behaviour of one editor, FixupReferences gives them to another.
using System.Drawing;

namespace QWhale.Editor.Serialization
{
  public class XmlSyntaxEditInfo
  {
    readonly SyntaxEdit m_owner;
    Font m_font;
    Color m_back_color;
    Color m_fore_color;
    GutterOptions m_gutter_options;
    SelectionOptions m_selection_options;
    int[] m_tab_stops;
    bool m_use_spaces;

    public XmlSyntaxEditInfo(SyntaxEdit owner)
    {
      m_owner = owner;
    }

    public void Load()
    {
      m_font = m_owner.Font;
      m_back_color = m_owner.BackColor;
      m_fore_color = m_owner.ForeColor;
      m_gutter_options = m_owner.Gutter.Options;
      m_selection_options = m_owner.Selection.Options;
      m_tab_stops = m_owner.Lines?.TabStops;
      m_use_spaces = m_owner.Lines?.UseSpaces ?? false;
    }

    public void FixupReferences(SyntaxEdit target)
    {
      target.Font = m_font;
      target.BackColor = m_back_color;
      target.ForeColor = m_fore_color;
      target.Gutter.Options = m_gutter_options;
      target.Selection.Options = m_selection_options;
      if (target.Lines != null && m_tab_stops != null)
      {
        target.Lines.TabStops = m_tab_stops;
        target.Lines.UseSpaces = m_use_spaces;
      }
    }
  }
}
