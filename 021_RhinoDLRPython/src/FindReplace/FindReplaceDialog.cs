namespace FindReplace
{
  using System.Windows.Forms;

  using ICSharpCode.TextEditor;

  using Rhino;

  using ScriptEditor.GUI;

  /// <summary>
  /// Search direction
  /// </summary>
  public enum SearchDirection
  {
    /// <summary>
    /// Up the contextual orientation
    /// </summary>
    Up = 0,

    /// <summary>
    /// Down the contextual orientation
    /// </summary>
    Down = 1
  }
  /// <summary>
  /// Stores the states of searching when performing a text search.
  /// </summary>
  internal enum SearchJourney
  {
    /// <summary>
    /// This indicates no events have occured
    /// </summary>
    NoPattern = 0,

    /// <summary>
    /// This indicates beginning state
    /// </summary>
    NothingPerformed = 1,

    /// <summary>
    /// This indicates a new set of expressions started, but has no matched
    /// </summary>
    NewAndNoAvail = 2,

    /// <summary>
    /// This indicates a new search expression is entered
    /// </summary>
    ConcludedAndIsReset = 3,

    /// <summary>
    /// This indicates an effective search
    /// </summary>
    Effective = 4
  }
  /// <summary>
  /// Chooses whether the search text is matched as plain text or as a regular expression.
  /// </summary>
  public enum SearchMode
  {
    /// <summary>
    /// The same as the pure string constant.
    /// </summary>
    Text = 0,

    /// <summary>
    /// Regular expression
    /// </summary>
    Regex = 1
  }
}
