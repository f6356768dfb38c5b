/*
 * Serializes the trees on its inputs into a binary chunk archive and writes it to Destination on
 * each solve, in the layout that the Data Input component reads back. Each named input becomes a
 * Block chunk at its own index, holding its nickname, an Empty flag and, when it has data, a Data
 * chunk with the tree. Users may add and remove inputs, and parameter maintenance keeps each input
 * an optional tree with a unique nickname. Destination comes from a save dialog and is persisted
 * the same way as the reader's source path.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;

using IOComponents.Properties;

namespace IOComponents
{
  public sealed class DataOutputComponent : GH_Component, IGH_VariableParameterComponent
  {
    /// <summary>
    /// Fixed identity returned by ComponentGuid; saved documents locate this component type through
    /// it.
    /// </summary>
    public static readonly Guid _outputId = new Guid("{DCD23728-8E0E-4241-94B3-7CC3985031DD}");

    #region Serialization schema

    private const string IoDestinationKey = "Destination";
    private const string IoRelativePathKey = "RelativePath";

    #endregion
    
    public DataOutputComponent()
      : base("Data Output", "Output", "Write a bunch of data to a file.", "Params", "Util")
    {
      UpdateMessage();
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // The first input starts unnamed; VariableParameterMaintenance assigns it a letter when it
      // runs.
      pManager.AddGenericParameter(String.Empty, String.Empty, String.Empty, GH_ParamAccess.tree);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
    }

    protected override Bitmap Icon
    {
      get { return Resources.OutputData_24x24; }
    }

    public override Guid ComponentGuid
    {
      get { return _outputId; }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
    }

    #region Save/Load

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The plain path is the fallback, and the relative form is added when valid; an invalid path
      // is only logged and the save continues.
      writer.SetString(IoDestinationKey, Destination);

      try
      {
        if (!string.IsNullOrWhiteSpace(Destination))
        {
          // This method will throw if the path is invalid.
          writer.SetPath(IoRelativePathKey, Destination, 
            writer.ArchiveLocation);
        }
      }
      catch (Exception)
      {
        RhinoApp.WriteLine(
          $"Data Output destination is not a valid file path: {Destination}");
      }

      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Same lookup as on the reader: the relative entry first, otherwise the plain string, and
      // the second GetPath entry when there are several.
      if (reader.ItemExists(IoRelativePathKey))
      {
        var path = reader.GetPath(IoRelativePathKey,
          reader.ArchiveLocation);
        if (path.Length == 1)
        {
          Destination = path[0];
        }
        else
        {
          Destination = path[1];
        }
      }
      else
      {
        Destination = reader.GetString(IoDestinationKey);
      }

      UpdateMessage();
      return base.Read(reader);
    }

    #endregion Save/Load

    #region Interface

    protected override void AppendAdditionalComponentMenuItems(
      System.Windows.Forms.ToolStripDropDown menu)
    {
      // The menu label reuses the key text Destination.
      var item = GH_DocumentObject.Menu_AppendItem(menu, IoDestinationKey,
        DestinationClicked, null, true, !string.IsNullOrEmpty(Destination));

      if (string.IsNullOrEmpty(Destination))
      {
        item.ToolTipText = @"Specify a file destination";
      }
      else
      {
        item.ToolTipText = @"Modify the destination: " + Destination;
      }
    }

    private void DestinationClicked(object sender, EventArgs eventArgs)
    {
      var dlg = new SaveFileDialog
      {
        DefaultExt = "ghdata",
        FileName = Destination,
        Title = "Pick a location for data streaming",
        Filter = "Grasshopper data (*.ghdata)|*.ghdata"
      };

      if (!dlg.ShowSaveDialog())
        return;
      var destination = dlg.FileName;

      if (string.Equals(Destination, destination))
        return;

      RecordUndoEvent("Destination change");
      Destination = destination;
      UpdateMessage();
      ExpireSolution(true);
    }

    /// <summary>
    /// A plain property: assigning it starts no watcher and no solve, so callers refresh the
    /// caption themselves.
    /// </summary>
    public string Destination { get; set; }

    #endregion Interface

    protected override void SolveInstance(IGH_DataAccess access)
    {
      if (string.IsNullOrWhiteSpace(Destination))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "No destination file has been specified.");
        return;
      }
      
      var file = new GH_IO.Serialization.GH_LooseChunk("Grasshopper Data");
      // Records which component instance produced the file.
      file.SetGuid("OriginId", InstanceGuid);
      // Count includes unnamed inputs even though they get no block. Example: inputs A, unnamed
      // and C give Count 3 with blocks 0 and 2, which the reader shows as A, ? and C.
      file.SetInt32("Count", Params.Input.Count);

      for (var i = 0; i < Params.Input.Count; i++)
      {
        var param = Params.Input[i];
        var data = param.VolatileData;

        if (string.IsNullOrEmpty(param.NickName))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            @"Parameters without a name will not be included.");
          continue;
        }

        var block = file.CreateChunk("Block", i);
        block.SetString("Name", param.NickName);
        // Empty inputs still get a block so that the reader can show their name, but they get no
        // Data chunk.
        block.SetBoolean("Empty", data.IsEmpty);

        if (data.IsEmpty)
          continue;

        access.GetDataTree(i, out Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo> tree);

        // A failed tree write adds an error, but the remaining inputs and the file are still
        // written.
        if (!tree.Write(block.CreateChunk("Data")))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
            string.Format(@"There was a problem writing the {0} data.", param.NickName));
        }
      }

      // The whole archive is rebuilt and replaces the file contents on every solve.
      var bytes = file.Serialize_Binary();

      try
      {
        // Write failures, for example on a locked or read-only path, become an error message
        // instead of an exception.
        File.WriteAllBytes(Destination, bytes);
      }
      catch (Exception e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
      }
    }

    #region IGH_VariableParameterComponent

    /// <summary>
    /// Only inputs can be edited; the outputs stay empty.
    /// </summary>
    public bool CanInsertParameter(
      GH_ParameterSide side, int index)
    {
      return side == GH_ParameterSide.Input;
    }

    public bool CanRemoveParameter(
      GH_ParameterSide side, int index)
    {
      return side == GH_ParameterSide.Input;
    }

    public IGH_Param CreateParameter(
      GH_ParameterSide side, int index)
    {
      // New inputs start unnamed so that VariableParameterMaintenance can choose a free letter.
      return new Param_GenericObject {NickName = string.Empty};
    }

    public bool DestroyParameter(
      GH_ParameterSide side, int index)
    {
      return true;
    }

    public void VariableParameterMaintenance()
    {
      // Rename all parameters.
      for (var i = 0; i < Params.Input.Count; i++)
      {
        var para = Params.Input[i];
        para.Name = "Data Input";
        para.Description = "Data to include in the file.";
        // Optional lets the component solve with unconnected inputs, which are then written as
        // empty blocks.
        para.Optional = true;
        para.Access = GH_ParamAccess.tree;

        // Existing names are kept; a blank one gets a letter that no other input uses yet.
        if (string.IsNullOrEmpty(para.NickName))
        {
          para.NickName =
            GH_ComponentParamServer.InventUniqueNickname(@"ABCDEFGHIJKLMNOPQRSTUVWXYZ", Params.Input);
        }
      }
    }

    #endregion IGH_VariableParameterComponent

    #region Helpers

    private void UpdateMessage()
    {
      if (string.IsNullOrEmpty(Destination))
      {
        Message = "No file";
        return;
      }

      Message = Path.GetFileNameWithoutExtension(Destination);
    }

    #endregion Helpers
  }
}
