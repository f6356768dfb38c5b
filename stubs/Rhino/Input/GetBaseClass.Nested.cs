// Stand-in for more of the host's getters (Rhino.Input.Custom.GetBaseClass): "Undo" typed where the getter accepts it,
// and transparent commands typed while a getter waits ("'Name" or the bare name), which run nested and then the getter
// reads on.
using Rhino.Runtime;

namespace Rhino.Input.Custom
{
  public abstract partial class GetBaseClass
  {
    bool m_accept_undo;

    public void AcceptUndo(bool enable) { m_accept_undo = enable; }

    public int AddOptionDouble(string englishName, ref OptionDouble numberValue, string prompt) => AddOptionDouble(englishName, ref numberValue);

    /// <summary>Whether an empty answer ends the get; getters that end a list on Enter switch it for a while.</summary>
    internal bool AcceptsNothing { get => m_accept_nothing; set => m_accept_nothing = value; }

    protected virtual void Dispose(bool disposing) { }

    internal GetResult SetResult(GetResult rc) { m_result = rc; return rc; }

    bool RunTransparentCommand(string word)
    {
      var command = CommandLine.FindCommand(word.TrimStart('\'', '_'), out var mode);
      if (command == null || !command.IsTransparent || m_transparent_off)
        return false;
      command.Run(RhinoDoc.ActiveDoc, mode);
      return true;
    }
  }
}
