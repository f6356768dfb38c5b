/*
 * Registers the plug-in singleton on construction. On load it hooks the document-open and
 * new-document events, so the ids in RetopoSettings.Instance.RetopoObjectIds are cleared whenever
 * a document is opened or created.
 */
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.PlugIns;
using Rhino.Geometry;

namespace MeshUtilities
{
  public class MeshUtilitiesPlugIn : Rhino.PlugIns.PlugIn
  {
    public MeshUtilitiesPlugIn()
    {
      // Instance is set here, so it stays null until the host constructs the plug-in.
      Instance = this;
    }

    public static MeshUtilitiesPlugIn Instance { get; private set; }

    /// <summary>
    /// Command name prefix. Makes searching in the command list easier
    /// </summary>
    internal static string CommandNamePrefix
    {
      get
      {
        return "";
      }
    }

    protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
    {
      // Set up document open
      RhinoDoc.BeginOpenDocument += OnBeginOpenDocument;
      RhinoDoc.NewDocument += OnNewDocument;
      return base.OnLoad(ref errorMessage);
    }
    private void OnBeginOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      RetopoSettings.Instance.RetopoObjectIds.Clear();
    }
    private void OnNewDocument(object sender, DocumentEventArgs e)
    {
      RetopoSettings.Instance.RetopoObjectIds.Clear();
    }
  }
}
