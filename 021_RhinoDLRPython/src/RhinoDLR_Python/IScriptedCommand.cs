/*
 * Declares a single-method interface whose ScriptPath method returns a string.
 */
namespace RhinoDLR_Python
{
  interface IScriptedCommand
  {
    string ScriptPath();
  }
}
