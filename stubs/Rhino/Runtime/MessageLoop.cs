// Stand-in for the host's message loop: while the command line waits for a typed line, the windows the plug-ins
// opened keep being drawn and used. Only pumps once a window is open, so a run without windows needs no display.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Rhino.Runtime
{
  public class MessageLoopReader : TextReader
  {
    readonly TextReader m_input;

    public MessageLoopReader(TextReader input)
    {
      m_input = input;
    }

    public override string ReadLine()
    {
      var line = Task.Run(() => m_input.ReadLine());
      while (!line.Wait(15))
      {
        if (Application.OpenForms.Count > 0)
          Application.DoEvents();
      }
      return line.Result;
    }
  }
}
