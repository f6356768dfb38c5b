// Stand-in for the host's string getter extras (Rhino.Input.Custom.GetString): a default answer for Enter, and a
// literal string that is the whole typed line, spaces and quotes kept (Enter gives the default string, if set).
using Rhino.Runtime;

namespace Rhino.Input.Custom
{
  public partial class GetString
  {
    /// <summary>Shown after the prompt; the caller itself keeps the value for an empty answer.</summary>
    public void SetCommandPromptDefault(string defaultValue) { SetCommandPrompt(Prompt + " <" + defaultValue + ">"); }

    public GetResult GetLiteralString()
    {
      var line = CommandLine.NextLine(Prompt);
      if (line == null || line == "!")
        return SetResult(GetResult.Cancel);
      // Enter answers with the default string, where there is one.
      if (line.Length == 0 && m_default != null)
        line = m_default;
      m_string = line;
      return SetResult(line.Length == 0 && m_default == null ? GetResult.Nothing : GetResult.String);
    }
  }

  public abstract partial class GetBaseClass
  {
    bool m_transparent_off;

    /// <summary>Whether a transparent command typed at this prompt runs (on unless turned off).</summary>
    public void EnableTransparentCommands(bool enable) { m_transparent_off = !enable; }
  }
}

namespace Rhino.Runtime
{
  static partial class CommandLine
  {
    /// <summary>The rest of the script's words, or else the next line read from RhinoApp.CommandLineInput as typed.</summary>
    internal static string NextLine(string prompt)
    {
      if (g_scripts.Count > 0 && g_scripts.Peek().Count > 0)
      {
        var queue = g_scripts.Peek();
        var words = queue.ToArray();
        queue.Clear();
        return string.Join(" ", words);
      }
      var input = RhinoApp.CommandLineInput;
      if (input == null)
        return null;
      RhinoApp.Write("{0}: ", prompt);
      return input.ReadLine();
    }
  }
}
