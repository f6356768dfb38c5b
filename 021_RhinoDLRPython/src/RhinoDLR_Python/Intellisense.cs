using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

namespace RhinoDLR_Python
{
  /// <summary>
  /// What code completion offers, asked of the Python engine: the modules that can be imported, the names in a
  /// module, and the names of what an expression gives after the script's own imports have run.
  /// </summary>
  class Intellisense
  {
    /// <summary>Whether typing in the editor opens completion lists.</summary>
    public static bool Enabled { get; set; } = true;

    static ScriptEngine Engine => RhinoPython.Host.Engine;

    /// <summary>Built-in modules, then the .py files and package folders on the search paths.</summary>
    public List<string> GetModuleList()
    {
      var names = new List<string>();
      dynamic builtins = Python.GetSysModule(Engine).GetVariable("builtin_module_names");
      foreach (object name in builtins)
        names.Add(name.ToString());
      foreach (var dir in Engine.GetSearchPaths().Where(Directory.Exists))
      {
        names.AddRange(Directory.GetFiles(dir, "*.py").Select(Path.GetFileNameWithoutExtension).Where(n => n != "__init__"));
        names.AddRange(Directory.GetDirectories(dir).Where(d => File.Exists(Path.Combine(d, "__init__.py"))).Select(Path.GetFileName));
      }
      return names.Distinct().OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>The public names in a module ("os.path" or "os.path."); null when it cannot be imported.</summary>
    public List<string> GetModuleItems(string moduleName)
    {
      moduleName = moduleName.Trim().TrimEnd('.');
      List<string> symbols;
      List<int> images;
      return Evaluate("import " + moduleName, moduleName, out symbols, out images) ? symbols : null;
    }

    /// <summary>
    /// Runs the imports, then lists the names of what expression (a trailing '.' is dropped) gives, with the image
    /// of each: module 3, function 4, anything else 8. False when the imports or the expression fail.
    /// </summary>
    public bool Evaluate(string imports, string expression, out List<string> symbols, out List<int> imageIndices)
    {
      symbols = new List<string>();
      imageIndices = new List<int>();
      expression = expression.Trim().TrimEnd('.');
      if (expression.Length == 0)
        return false;
      var scope = Engine.CreateScope();
      try
      {
        Engine.Execute(imports, scope);
        object value = Engine.Execute(expression, scope);
        var ops = Engine.Operations;
        foreach (var name in ops.GetMemberNames(value).Where(n => !n.StartsWith("_")).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
        {
          object member;
          int image = 8;
          if (ops.TryGetMember(value, name, out member))
            image = member is IronPython.Runtime.PythonModule || member is Microsoft.Scripting.Actions.NamespaceTracker ? 3 : ops.IsCallable(member) ? 4 : 8;
          symbols.Add(name);
          imageIndices.Add(image);
        }
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>Whether a file of the rhinoscript library beside the plug-in defines a function of that name.</summary>
    public bool IsRhinoScriptSyntaxFunction(string word)
    {
      var dir = Path.Combine(IronPythonPlugIn.thePlugIn.LibDirectory(), "rhinoscript");
      if (!Directory.Exists(dir))
        return false;
      var def = new Regex(@"^def\s+" + Regex.Escape(word) + @"\s*\(", RegexOptions.Multiline);
      return Directory.GetFiles(dir, "*.py").Any(f => def.IsMatch(File.ReadAllText(f)));
    }
  }
}
