// Stand-in for typing into the host's command line from code (RhinoApp.SendKeystrokes): the words go to the prompt
// that waits next, a return is an empty answer.
using System.Linq;
using Rhino.Runtime;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static void SendKeystrokes(string characters, bool appendReturn) => CommandLine.Send(characters, appendReturn);
  }
}

namespace Rhino.Runtime
{
  static partial class CommandLine
  {
    internal static void Send(string characters, bool appendReturn)
    {
      if (g_scripts.Count == 0)
        g_scripts.Push(new System.Collections.Generic.Queue<string>());
      var words = Split(characters);
      if (appendReturn) words.Add("");
      var queue = g_scripts.Peek();
      var rest = queue.ToList();
      queue.Clear();
      foreach (var w in words.Concat(rest)) queue.Enqueue(w);
    }
  }
}
