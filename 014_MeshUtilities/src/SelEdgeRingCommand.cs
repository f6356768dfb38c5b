/*
 * A transparent command that lets the user pick mesh edges and selects the edge rings they belong
 * to. GetEdgeRing collects the picked components for each object id. After a successful pick, each
 * component is selected on its object unless the getter reports that it runs nested. Cancel, Enter
 * and other results leave the selection alone and still return Success.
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
  public class SelEdgeRingCommand : Command
  {
    static SelEdgeRingCommand _instance;
    public SelEdgeRingCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the SelEdgeRingCommand command.</summary>
    public static SelEdgeRingCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "SelEdgeRing"; }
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
      using (GetEdgeRing gmesh = new GetEdgeRing(doc, "Select edges from rings"))
      {
        // Current selections are kept and preselection is disabled, so the rings come from a fresh
        // interactive pick.
        gmesh.DeselectAllBeforePostSelect = false;
        gmesh.EnablePreSelect(false, false);
        // At least one object, with no upper limit because the maximum is 0.
        var rc = gmesh.GetMultiple(1, 0);
        if (rc == Rhino.Input.GetResult.Cancel || rc == Rhino.Input.GetResult.Nothing)
          selectedComponents = null;
        else if (rc == Rhino.Input.GetResult.Object)
        {
          selectedComponents = gmesh.SelectedComponents;
          // IsNested is read only after SupportNestedGet; a nested getter selects the rings
          // itself, so the loop below is skipped.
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
          // Ids that no longer resolve to an object are skipped.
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
