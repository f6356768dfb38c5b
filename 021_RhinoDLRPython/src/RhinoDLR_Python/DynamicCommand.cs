using System.Text.RegularExpressions;

namespace RhinoDLR_Python
{
  /// <summary>A script written as a command: it defines RunCommand and names the command in __commandname__.</summary>
  static class DynamicCommand
  {
    static readonly Regex m_run_command = new Regex(@"^def\s+RunCommand\s*\(", RegexOptions.Multiline);
    static readonly Regex m_command_name = new Regex(@"^__commandname__\s*=\s*[""']([^""']*)[""']", RegexOptions.Multiline);

    /// <summary>True when the code defines RunCommand; commandName is then the name it gives, or empty.</summary>
    public static bool IsCodeDefinition(string code, out string commandName)
    {
      commandName = null;
      if (string.IsNullOrEmpty(code) || !m_run_command.IsMatch(code))
        return false;
      var match = m_command_name.Match(code);
      commandName = match.Success ? match.Groups[1].Value : "";
      return true;
    }
  }
}
