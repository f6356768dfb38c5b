/*
 * Command that asks for mesh edges through GetFaceLoop and then selects, on each picked object,
 * the components the getter reports in SelectedComponents.
 */
namespace MeshUtilities
{
  using System;
  using System.Collections.Generic;
  using Rhino;
  using Rhino.Commands;
  using Rhino.DocObjects;
  using Rhino.Geometry;
  using Rhino.Input;
  using Rhino.Input.Custom;

  public class SelFaceLoopCommand : Rhino.Commands.Command
  {
    // you must never create an instance of this class
    public SelFaceLoopCommand()
    {
      _instance = this;
    }

    // the single instance of this command
    private static SelFaceLoopCommand _instance;
    public static SelFaceLoopCommand Instance
    {
      get { return _instance; }
    }

    ///<summary>The command name as it appears on the Rhino command line.</summary>
    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "SelFaceLoop"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!ELBETOLicenseCheck.CheckLicense())
        return Result.Cancel;

      bool nested = false;
      Dictionary<Guid, List<ComponentIndex>> components = null;
      using (var gf = new GetFaceLoop(doc, "Select edges from loops"))
      {
        // Existing selections are kept, and preselected objects are not taken as input.
        gf.DeselectAllBeforePostSelect = false;
        gf.EnablePreSelect(false, false);
        // At least one pick, with no upper limit.
        GetResult ret = gf.GetMultiple(1, 0);
        if (ret == GetResult.Cancel || ret == GetResult.Nothing)
        {
          components = null;
        }
        else if (ret == GetResult.Object)
        {
          // Read inside the using block, before the getter is disposed.
          components = gf.SelectedComponents;
          gf.SupportNestedGet();
          nested = gf.IsNested;
        }
        else
        {
          components = null;
        }
      }
      // Selection is applied only after a successful pick outside a nested get; cancel, nothing or
      // any other result leaves the selection unchanged and still returns Success.
      if (!nested && components != null)
      {
        foreach (KeyValuePair<Guid, List<ComponentIndex>> kv in components)
        {
          // Objects no longer found by id are skipped.
          RhinoObject ro = doc.Objects.FindId(kv.Key);
          if (ro != null)
          {
            foreach (ComponentIndex ci in kv.Value)
            {
              // Selects the component with highlight sync and persistent selection.
              ro.SelectSubObject(ci, true, true, true);
            }
          }
        }
      }

      return Result.Success;
    }
  }
}
