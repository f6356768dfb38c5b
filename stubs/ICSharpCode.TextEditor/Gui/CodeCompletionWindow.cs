// Stand-in for the text editor's code-completion list (ICSharpCode.TextEditor.Gui.CompletionWindow): a list shown at
// the caret with what a provider offers; typing narrows the choice, Enter/Tab or an insertion key puts it in the text.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ICSharpCode.TextEditor.Gui.CompletionWindow
{
  public interface ICompletionData
  {
    string Text { get; set; }
    string Description { get; }
    int ImageIndex { get; }
    double Priority { get; }
    bool InsertAction(TextArea textArea, char ch);
  }

  public class DefaultCompletionData : ICompletionData
  {
    public DefaultCompletionData(string text, int imageIndex) : this(text, null, imageIndex) { }
    public DefaultCompletionData(string text, string description, int imageIndex)
    {
      Text = text; Description = description; ImageIndex = imageIndex;
    }
    public string Text { get; set; }
    public string Description { get; }
    public int ImageIndex { get; }
    public double Priority => 0;
    public bool InsertAction(TextArea textArea, char ch)
    {
      textArea.InsertString(Text);
      return false;
    }
    public override string ToString() => Text;
  }

  public enum CompletionDataProviderKeyResult { NormalKey, InsertionKey, BeforeStartKey }

  public interface ICompletionDataProvider
  {
    ImageList ImageList { get; }
    string PreSelection { get; }
    int DefaultIndex { get; }
    CompletionDataProviderKeyResult ProcessKey(char key);
    bool InsertAction(ICompletionData data, TextArea textArea, int insertionOffset, char key);
    ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped);
  }

  public class CodeCompletionWindow : ListBox
  {
    readonly ICompletionDataProvider m_provider;
    readonly TextArea m_area;
    readonly int m_start_offset;

    /// <summary>Shows the list for the character about to be typed at the caret; null when the provider offers nothing.</summary>
    public static CodeCompletionWindow ShowCompletionWindow(Form parent, TextEditorControl control, string fileName, ICompletionDataProvider provider, char firstChar)
    {
      var area = control.ActiveTextAreaControl.TextArea;
      var data = provider.GenerateCompletionData(fileName, area, firstChar);
      if (data == null || data.Length == 0) return null;
      return new CodeCompletionWindow(provider, area, data);
    }

    CodeCompletionWindow(ICompletionDataProvider provider, TextArea area, ICompletionData[] data)
    {
      m_provider = provider;
      m_area = area;
      m_start_offset = area.Caret.Offset + 1;
      TabStop = false;
      Items.AddRange(data.OrderBy(d => d.Text, StringComparer.OrdinalIgnoreCase).Cast<object>().ToArray());
      SelectedIndex = provider.DefaultIndex >= 0 && provider.DefaultIndex < Items.Count ? provider.DefaultIndex : 0;
      var height = area.TextEditorProperties.Font.Height;
      var caret_line = area.Caret.Line - area.FirstVisibleLine + 1;
      Bounds = new Rectangle(Math.Min(area.Width - 200, 40 + area.Caret.Column * 8), Math.Min(caret_line * height, Math.Max(0, area.Height - 160)), 200, 160);
      area.Controls.Add(this);
      area.DoProcessDialogKey += ProcessTextAreaKey;
      area.Caret.PositionChanged += CaretMoved;
      MouseDoubleClick += (s, e) => InsertSelectedItem('\0');
      MouseUp += (s, e) => m_area.Focus();
    }

    public event EventHandler Closed;

    void CaretMoved(object sender, EventArgs e)
    {
      var offset = m_area.Caret.Offset;
      if (offset < m_start_offset) { Close(); return; }
      var prefix = m_area.Document.GetText(m_start_offset, offset - m_start_offset);
      for (int i = 0; i < Items.Count; i++)
        if (((ICompletionData)Items[i]).Text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) { SelectedIndex = i; return; }
    }

    bool ProcessTextAreaKey(Keys keyData)
    {
      switch (keyData)
      {
        case Keys.Up: SelectedIndex = Math.Max(0, SelectedIndex - 1); return true;
        case Keys.Down: SelectedIndex = Math.Min(Items.Count - 1, SelectedIndex + 1); return true;
        case Keys.Enter:
        case Keys.Tab: InsertSelectedItem('\n'); return true;
        case Keys.Escape: Close(); return true;
      }
      return false;
    }

    /// <summary>Offered each typed character: a key that ends the name inserts the chosen item.</summary>
    public bool ProcessKeyEvent(char ch)
    {
      switch (m_provider.ProcessKey(ch))
      {
        case CompletionDataProviderKeyResult.NormalKey: return false;
        case CompletionDataProviderKeyResult.InsertionKey: return InsertSelectedItem(ch);
        default: Close(); return false;
      }
    }

    bool InsertSelectedItem(char ch)
    {
      var data = SelectedItem as ICompletionData;
      var caret = m_area.Caret.Offset;
      Close();
      if (data == null) return false;
      if (caret > m_start_offset) m_area.Document.Remove(m_start_offset, caret - m_start_offset);
      return m_provider.InsertAction(data, m_area, m_start_offset, ch);
    }

    void Close()
    {
      m_area.DoProcessDialogKey -= ProcessTextAreaKey;
      m_area.Caret.PositionChanged -= CaretMoved;
      m_area.Controls.Remove(this);
      Closed?.Invoke(this, EventArgs.Empty);
      Dispose();
      m_area.Focus();
    }
  }
}
