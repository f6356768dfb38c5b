using System;
using System.Collections.Generic;

namespace Syntax.Snippets
{
  /// <summary>
  /// A piece of script built from a few fields. RefactorSnippetSource writes the lines into m_Source from the
  /// fields; SnippetFrontend gives the panel that edits them.
  /// </summary>
  abstract class AbstractRhinoSnippet
  {
    protected readonly List<string> m_Source = new List<string>();

    /// <summary>
    /// Raised after the lines were rebuilt from changed fields.
    /// </summary>
    public event EventHandler SnippetSourceChanged;

    public abstract string Category { get; }

    public abstract string Description { get; }

    public abstract string Name { get; }

    public abstract bool RefactorSnippetSource();

    public abstract BaseSnippetControl SnippetFrontend();

    /// <summary>
    /// Called by the panel after it wrote the fields.
    /// </summary>
    public void OnSnippetSourceChanged()
    {
      RefactorSnippetSource();
      if (SnippetSourceChanged != null)
        SnippetSourceChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// The script lines for the current fields.
    /// </summary>
    public string VBSSource
    {
      get
      {
        RefactorSnippetSource();
        return string.Join("\r\n", m_Source.ToArray());
      }
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
