// Stand-in for the host's file dialogs (Rhino.UI.OpenFileDialog, SaveFileDialog): the file name is typed on the
// command line, as the host asks for it in scripts; Enter or "!" cancels. A name without an extension gets DefaultExt;
// a relative name not found here is taken in InitialDirectory.
using System.IO;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.UI
{
  public class SaveFileDialog
  {
    public string DefaultExt { get; set; }
    public string FileName { get; set; }
    public string Filter { get; set; }
    public string Title { get; set; }
    public string InitialDirectory { get; set; }

    public bool ShowSaveDialog() => Ask(this, Title, false);

    internal static bool Ask(SaveFileDialog dialog, string title, bool mustExist)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(string.IsNullOrEmpty(title) ? "File name" : title);
      gs.AcceptNothing(true);
      if (gs.Get() != GetResult.String)
        return false;
      var name = gs.StringResult();
      if (!Path.IsPathRooted(name) && dialog.InitialDirectory != null && !File.Exists(name))
        name = Path.Combine(dialog.InitialDirectory, name);
      if (!Path.HasExtension(name) && !string.IsNullOrEmpty(dialog.DefaultExt))
        name += "." + dialog.DefaultExt.TrimStart('.');
      if (mustExist && !File.Exists(name))
      {
        RhinoApp.WriteLine("File not found: {0}", name);
        return false;
      }
      dialog.FileName = Path.GetFullPath(name);
      return true;
    }
  }

  /// <summary>The same, for a file that exists.</summary>
  public class OpenFileDialog : SaveFileDialog
  {
    public bool ShowOpenDialog() => Ask(this, Title, true);
  }
}
