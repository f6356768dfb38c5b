// Stand-in for the host's section separator (Rhino.UI.Controls.LabelSeparator): a label followed by a rule.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class LabelSeparator : Panel
  {
    readonly Label m_label = new Label();
    public LabelSeparator() { Content = new TableLayout(new TableRow(m_label, new TableCell(new Drawable { Height = 2 }, true))); }
    public string Text { get => m_label.Text; set => m_label.Text = value; }
  }
}
