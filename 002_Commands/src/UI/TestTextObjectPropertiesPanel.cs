using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Geometry;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// Content of the test annotation edit page: the text of the selected annotations, which Apply
  /// writes back to each of them through the page.
  /// </summary>
  class TestTextObjectPropertiesPanel : Panel
  {
    readonly ObjectPropertiesPage m_page;
    readonly TextArea m_text = new TextArea();

    public TestTextObjectPropertiesPanel(ObjectPropertiesPage page)
    {
      m_page = page;
      var apply = new Button { Text = "Apply" };
      apply.Click += (sender, args) => m_page.ModifyPage(Apply);
      Content = new TableLayout
      {
        Padding = new Padding(4),
        Spacing = new Size(4, 4),
        Rows = { new TableRow(m_text) { ScaleHeight = true }, apply }
      };
    }

    public string Text => m_text.Text;

    public void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      m_text.Text = e.Objects.Select(o => o.Geometry).OfType<TextEntity>().FirstOrDefault()?.PlainText ?? "";
    }

    void Apply(ObjectPropertiesPageEventArgs e)
    {
      foreach (var obj in e.Objects)
      {
        if (!(obj.Geometry.Duplicate() is TextEntity text))
          continue;
        text.PlainText = m_text.Text;
        e.Document.Objects.Replace(obj.Id, text);
      }
    }
  }
}
