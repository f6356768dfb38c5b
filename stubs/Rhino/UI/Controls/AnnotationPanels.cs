// Stand-in for the host's annotation dialog contents (Rhino.UI.Controls.AnnotationPanel, RTextPanel,
// RTextObjectPanel, RLeaderPanel, TextDotPanel, the dimension panels, DimstyleSelectorDialog): a text box for the text
// and a number box for its height, bound to the view model; the dot panel its two texts, font and height.
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.ViewModels;

namespace Rhino.UI.Controls
{
  public class AnnotationPanel : Panel
  {
    public AnnotationPanel()
    {
      var text = new TextArea { Height = 80 };
      text.TextBinding.BindDataContext((AnnotationViewModel m) => m.TextString);
      var height = new NumericStepper { DecimalPlaces = 3, MinValue = 0 };
      height.ValueBinding.BindDataContext((AnnotationViewModel m) => m.TextHeight);
      TextBox = text;
      Content = new TableLayout { Padding = new Padding(4), Spacing = new Size(4, 4), Rows = { new TableRow(text) { ScaleHeight = true }, new TableRow(new Label { Text = "Height:" }, height) } };
    }

    public TextArea TextBox { get; }
    public bool TwoColumnLayout { get; set; }
    public void SetDataContext(object viewModel) => DataContext = viewModel;
  }

  public class RTextPanel : AnnotationPanel
  {
    public RTextPanel(bool showTextBox, bool showStyleList, bool isTextObject) { }
  }

  public class RTextObjectPanel : RTextPanel
  {
    public RTextObjectPanel(bool showTextBox, bool showStyleList, bool isTextObject) : base(showTextBox, showStyleList, isTextObject) { }
  }

  public class RLeaderPanel : AnnotationPanel
  {
    public RLeaderPanel(bool showTextBox, bool showStyleList) { }
  }

  public class LinearDimensionPanel : AnnotationPanel
  {
    public LinearDimensionPanel(bool isCreating) { }
  }

  public class AngularDimensionPanel : AnnotationPanel
  {
    public AngularDimensionPanel(bool isCreating) { }
  }

  public class OrdinateDimensionPanel : AnnotationPanel
  {
    public OrdinateDimensionPanel(bool isCreating) { }
  }

  public class RadialDimensionPanel : AnnotationPanel
  {
    public RadialDimensionPanel(bool isCreating) { }
  }

  public class TextDotPanel : Panel
  {
    public TextDotPanel()
    {
      var text = new TextBox();
      text.TextBinding.BindDataContext((TextDotViewModel m) => m.Text);
      var text2 = new TextBox();
      text2.TextBinding.BindDataContext((TextDotViewModel m) => m.Text2);
      var face = new TextBox();
      face.TextBinding.BindDataContext((TextDotViewModel m) => m.FontFace);
      var height = new NumericStepper { MinValue = 1, MaxValue = 100000 };
      height.ValueBinding.Convert(v => (int)v, i => i).BindDataContext((TextDotViewModel m) => m.PixelHeight);
      Content = new TableLayout
      {
        Padding = new Padding(4),
        Spacing = new Size(4, 4),
        Rows =
        {
          new TableRow(new Label { Text = "Text:" }, text), new TableRow(new Label { Text = "Secondary text:" }, text2),
          new TableRow(new Label { Text = "Font:" }, face), new TableRow(new Label { Text = "Height:" }, height), null
        }
      };
    }
  }

  /// <summary>A list of style names to pick one from; ShowModal is true when one was picked with OK.</summary>
  public class DimstyleSelectorDialog : Dialog<bool>
  {
    readonly ListBox m_list = new ListBox();

    public DimstyleSelectorDialog(IEnumerable<string> names, string selected)
    {
      Title = "Annotation Style";
      foreach (var name in names) m_list.Items.Add(name);
      m_list.SelectedIndex = names.ToList().IndexOf(selected);
      var ok = new Button { Text = "OK" };
      ok.Click += (s, e) => Close(m_list.SelectedIndex >= 0);
      var cancel = new Button { Text = "Cancel" };
      cancel.Click += (s, e) => Close(false);
      Content = new TableLayout(m_list, new StackLayout(ok, cancel) { Orientation = Orientation.Horizontal });
    }

    public string SelectedDimstyleName => m_list.SelectedIndex >= 0 ? m_list.Items[m_list.SelectedIndex].Text : null;
  }
}
