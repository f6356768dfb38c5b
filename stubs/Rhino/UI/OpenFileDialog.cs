// Stand-in for the host's file dialog (Rhino.UI.OpenFileDialog): the file name is the next word typed on the command
// line, as when a script answers the dialog; Enter or "!" cancels.
using Rhino.Runtime;

namespace Rhino.UI
{
  public class OpenFileDialog
  {
    public string Title { get; set; }
    public string Filter { get; set; }
    public string InitialDirectory { get; set; }
    public string FileName { get; set; }

    public bool ShowOpenDialog()
    {
      var word = CommandLine.NextWord(Title ?? "File name");
      if (string.IsNullOrEmpty(word) || word == "!" || word.TrimStart('_').Equals("Enter", System.StringComparison.OrdinalIgnoreCase))
        return false;
      FileName = System.IO.Path.IsPathRooted(word) || InitialDirectory == null ? word : System.IO.Path.Combine(InitialDirectory, word);
      return true;
    }
  }
}
