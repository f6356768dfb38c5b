// Stand-in for the host's text log (Rhino.FileIO.TextLog): text printed into a buffer, each new line indented by the
// current indent; ToString gives the text.
using System.Text;

namespace Rhino.FileIO
{
  public class TextLog
  {
    readonly StringBuilder m_text = new StringBuilder();
    int m_indent;

    public int IndentSize { get; set; } = 2;
    public void PushIndent() { m_indent++; }
    public void PopIndent() { if (m_indent > 0) m_indent--; }

    public void Print(string text)
    {
      foreach (var c in text ?? "")
      {
        if (m_text.Length == 0 || m_text[m_text.Length - 1] == '\n')
          m_text.Append(' ', m_indent * IndentSize);
        m_text.Append(c);
      }
    }

    public void Print(string format, params object[] args) => Print(string.Format(format, args));

    public override string ToString() => m_text.ToString();
  }
}
