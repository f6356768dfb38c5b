using System.Windows.Forms;
using Rhino;
using Rhino.Commands;

// Defines an interface for a document property page.

namespace Commands.UI.DocumentProperties
{
  interface IDocumentPropertiesPage
  {
    /// <summary>
    /// Returning true accepts the page values, and the bool from OnActivate reports the activation
    /// result.
    /// </summary>
    bool OnApply();
    void OnCancel();
    bool OnActivate(bool active);
    Result RunScript(RhinoDoc doc, RunMode mode);
  }
}
