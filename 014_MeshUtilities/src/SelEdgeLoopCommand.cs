/*
 * A transparent command that lets the user pick mesh edges and selects the whole loops they belong
 * to. GetNgonEdgeLoop gathers the picked components for each object. After a successful pick, each
 * component is selected on its object unless the getter reports that it runs nested in another
 * command. Cancel, Enter and other results select nothing and still return Success.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Collections.Generic;

namespace MeshUtilities
{
  [CommandStyle(Style.Transparent)]
  public class SelEdgeLoopCommand : Command
  {
    static SelEdgeLoopCommand _instance;
    public SelEdgeLoopCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the SelEdgeLoopCommand command.</summary>
    public static SelEdgeLoopCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "SelEdgeLoop"; }
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // checkout license
      if (!ELBETOLicenseCheck.CheckLicense())
      {
        return Rhino.Commands.Result.Cancel;
      }
      bool isNested = false;
      System.Collections.Generic.Dictionary<Guid, List<ComponentIndex>> selectedComponents = null;
      using (GetNgonEdgeLoop gmesh = new GetNgonEdgeLoop(doc, "Select edges from loops", false, 25.0))
      {
        // Existing selections are kept and preselection is turned off, so edges are picked
        // interactively.
        gmesh.DeselectAllBeforePostSelect = false;
        gmesh.EnablePreSelect(false, false);
        // At least one object is required, and a maximum of 0 sets no upper limit.
        var rc = gmesh.GetMultiple(1, 0);
        if (rc == Rhino.Input.GetResult.Cancel || rc == Rhino.Input.GetResult.Nothing)
          selectedComponents = null;
        else if (rc == Rhino.Input.GetResult.Object)
        {
          selectedComponents = gmesh.SelectedComponents;
          // SupportNestedGet is called before IsNested is read; when nested, the getter selects
          // its result itself and the loop below is skipped.
          gmesh.SupportNestedGet();
          isNested = gmesh.IsNested;
        }
        else
        {
          selectedComponents = null;
        }
      }
      if (!isNested && selectedComponents != null) // when nested, the getter selects its result internally
      {
        foreach (KeyValuePair<Guid, List<ComponentIndex>> pair in selectedComponents)
        {
          // Objects no longer found in the document are skipped.
          RhinoObject obj = doc.Objects.FindId(pair.Key);
          if (obj != null)
            foreach (var i in pair.Value)
              obj.SelectSubObject(i, true, true, true);
        }
      }
      return Rhino.Commands.Result.Success;
    }
  }
}
