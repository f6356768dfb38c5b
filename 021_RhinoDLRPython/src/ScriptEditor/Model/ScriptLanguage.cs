/*
 * Declares an enum naming two script languages, with explicit values 0 and 1.
 */
namespace ScriptEditor.Model
{
  enum ScriptLanguage
  {
    RhinoScript = 0,
    IronPython = 1
  }
}
