using System;

namespace ScriptEditor.Model
{
  /// <summary>
  /// Until they are set, CreateScript is false and FileName and Script are null.
  /// </summary>
  public class NewScriptUserInterfaceArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NewScriptUserInterfaceArgs"/> class.
    /// </summary>
    public NewScriptUserInterfaceArgs()
    {
    }

    /// <summary>
    /// True when a new script should be created based on the parameters of this 
    /// event args.
    /// </summary>
    public bool CreateScript { get; set; }

    /// <summary>
    /// The default filename for the new script.
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// The contents of the new script.
    /// </summary>
    public string Script { get; set; }
  }
}
