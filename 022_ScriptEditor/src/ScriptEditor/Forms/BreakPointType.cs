namespace ScriptEditor.Forms
{
  /// <summary>
  /// A breakpoint the user set, or a point the debugger adds to every line.
  /// </summary>
  enum BreakPointType
  {
    CustomBreakPoint,
    AutoExecPoint
  }
}
