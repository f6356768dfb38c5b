using System;
using RhinoPython;

namespace RhinoDLR_Python
{
  /// <summary>Tells of a script's error in the host's message box, with the Python frames it passed through.</summary>
  static class ExceptionForm
  {
    public static void ShowException(Exception ex)
    {
      Rhino.UI.Dialogs.ShowMessage(string.Format("Message: {0}\n\n{1}", ex.Message, PythonScriptScope.GetStackTrace(ex)),
        "Exception Occured", Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Exclamation);
    }
  }
}
