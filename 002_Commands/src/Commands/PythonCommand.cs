using System.IO;
using Rhino;
using Rhino.Commands;

namespace Commands.Commands
{
  /// <summary>
  /// A command made at load time from a Python script embedded in this assembly: running it
  /// writes the script to a temporary file and hands that to the host's RunPythonScript command.
  /// </summary>
  public class PythonCommand : Command
  {
    readonly string m_english_name;
    readonly string m_resource_name;

    public PythonCommand(string englishName, string resourceName)
    {
      m_english_name = englishName;
      m_resource_name = resourceName;
    }

    public override string EnglishName => m_english_name;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var stream = GetType().Assembly.GetManifestResourceStream(m_resource_name);
      if (stream == null)
        return Result.Failure;
      var path = Path.Combine(Path.GetTempPath(), m_english_name + ".py");
      using (stream)
      using (var file = File.Create(path))
        stream.CopyTo(file);
      return RhinoApp.RunScript("_-RunPythonScript \"" + path + "\"", false) ? Result.Success : Result.Failure;
    }
  }

  /// <summary>
  /// A Python command whose name starts with "Test": hidden, like the other test commands.
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class PythonTestCommand : PythonCommand
  {
    public PythonTestCommand(string englishName, string resourceName) : base(englishName, resourceName)
    {
    }
  }
}
