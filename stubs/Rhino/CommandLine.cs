// Stand-in for the host's command line: splits scripts into words, runs commands and hands the following words to
// their prompts. One grammar for the host example, the tests and the project's own RunScript calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rhino.Commands;

namespace Rhino.Runtime
{
  static partial class CommandLine
  {
    static readonly Stack<Queue<string>> g_scripts = new Stack<Queue<string>>();

    /// <summary>
    /// Words at spaces; double quotes keep a word whole, and a lone "(" starts a word that runs to the script's last
    /// ")", both kept (a script's text, "-_RunScript ( text )").
    /// </summary>
    internal static List<string> Split(string script)
    {
      var words = new List<string>();
      var word = new StringBuilder();
      bool quoted = false, any = false;
      script = script ?? "";
      var end = script.LastIndexOf(')');
      for (var i = 0; i < script.Length; i++)
      {
        var c = script[i];
        if (c == '(' && !any && end > i && char.IsWhiteSpace(script[i + 1]))
        {
          words.Add(script.Substring(i, end - i + 1));
          i = end;
        }
        else if (c == '"') { quoted = !quoted; any = true; }
        else if (char.IsWhiteSpace(c) && !quoted)
        {
          if (any) words.Add(word.ToString());
          word.Clear();
          any = false;
        }
        else { word.Append(c); any = true; }
      }
      if (any) words.Add(word.ToString());
      return words;
    }

    internal static bool RunScript(string script, bool echo)
    {
      g_scripts.Push(new Queue<string>(Split(script)));
      try
      {
        while (g_scripts.Peek().Count > 0)
        {
          // NoEcho: the script's following commands are not echoed.
          var word = g_scripts.Peek().Dequeue();
          if (string.Equals(word.TrimStart('-', '_'), "NoEcho", StringComparison.OrdinalIgnoreCase)) echo = false;
          else RunCommand(word, echo);
        }
      }
      finally
      {
        g_scripts.Pop();
      }
      if (!Command.InCommand())
        RhinoApp.RaiseIdle();
      return true;
    }

    /// <summary>The command a typed name runs: a leading "_" is ignored, a leading "-" runs it scripted.</summary>
    internal static Command FindCommand(string word, out RunMode mode)
    {
      var name = word.TrimStart('_');
      mode = RunMode.Interactive;
      if (name.StartsWith("-"))
      {
        mode = RunMode.Scripted;
        name = name.Substring(1).TrimStart('_');
      }
      return StandInHost.FindCommand(name);
    }

    static void RunCommand(string word, bool echo)
    {
      if (word == "!")
        return;
      var command = FindCommand(word, out var mode);
      if (command == null)
      {
        RhinoApp.WriteLine("Unknown command: {0}", word);
        return;
      }
      if (echo)
        RhinoApp.WriteLine("Command: {0}", word);
      CommandSerial++;
      var rc = command.Run(RhinoDoc.ActiveDoc, mode);
      if (rc != Result.Success && rc != Result.Nothing && echo)
        RhinoApp.WriteLine("{0}: {1}", command.EnglishName, rc);
    }

    /// <summary>
    /// The next typed word for a prompt, or null when nothing is left: the script's words first, then a line read
    /// from RhinoApp.CommandLineInput.
    /// </summary>
    internal static string NextWord(string prompt)
    {
      if (g_scripts.Count == 0)
        g_scripts.Push(new Queue<string>());
      var queue = g_scripts.Peek();
      while (queue.Count == 0)
      {
        var input = RhinoApp.CommandLineInput;
        if (input == null)
          return null;
        RhinoApp.Write("{0}: ", prompt);
        var line = input.ReadLine();
        if (line == null)
          return null;
        var words = Split(line);
        if (words.Count == 0)
          words.Add("");
        foreach (var w in words) queue.Enqueue(w);
      }
      return queue.Dequeue();
    }
  }
}
