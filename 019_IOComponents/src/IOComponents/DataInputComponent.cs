/*
 * Reads a binary data file written by the Data Output component and puts each stored block on its
 * own output as a tree, naming each output after the name stored in the file. The chosen path
 * lives in SourceFile, and its setter swaps the file watcher. A change on disk then either expires
 * the component at once or schedules a solution after DelayOnSourceChange. When the stored count
 * differs from the current number of outputs, SolveInstance stops and defers to
 * TopologyAdjustment, which adds or removes generic outputs and expires the component so that the
 * next solve fills them. Write and Read persist the path and the delay.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;

using IOComponents.Properties;

namespace IOComponents
{
  public sealed class DataInputComponent : GH_Component, IGH_VariableParameterComponent
  {
    #region Component data

    /// <summary>
    /// Fixed identity returned by ComponentGuid; saved documents locate this component type through
    /// it, so it must stay unchanged.
    /// </summary>
    public static readonly Guid _inputId = new Guid("{D8033E3F-8387-4FFC-AB99-929218E8C740}");

    #endregion

    #region Constructor

    public DataInputComponent()
      : base("Data Input", "Input", "Read a bunch of data from a file.", "Params", "Util")
    {
      // Starts with the "No file" caption and the 5 ms Short delay, so the Short menu item shows
      // as checked until another delay is chosen or loaded.
      UpdateMessage();
      DelayOnSourceChange = TimeSpan.FromMilliseconds(ShortDelay);
    }

    #endregion

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    { }

    /// <summary>
    /// There are no outputs at first; TopologyAdjustment creates them once a file's Count is known.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    { }

    protected override Bitmap Icon
    {
      get { return Resources.InputData_24x24; }
    }

    public override Guid ComponentGuid
    {
      get { return _inputId; }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
    }

    #region Serialization schema

    /// <summary>
    /// Archive keys: Destination holds the path string as set, RelativePath the form written by
    /// SetPath against the archive location, and UpdateDelay the delay in ticks.
    /// </summary>
    private const string IoDestinationKey = "Destination";
    private const string IoRelativePathKey = "RelativePath";
    private const string IoDelayKey = "UpdateDelay";

    #endregion

    private string _sourceFile;
    private GH_FileWatcher _watcher;
    /// <summary>
    /// Block count from the last file read; it stays -1 until a file has been parsed, and
    /// TopologyAdjustment treats that as nothing to adjust.
    /// </summary>
    private int _outputCount = -1;

    #region Save/Load

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The plain string is always written, so Read has a fallback when the RelativePath entry is
      // missing.
      writer.SetString(IoDestinationKey, SourceFile);
      writer.SetInt64(IoDelayKey, DelayOnSourceChange.Ticks);

      if (!string.IsNullOrWhiteSpace(SourceFile))
      {
        try
        {
          // This method will throw if the path is invalid.
          writer.SetPath(IoRelativePathKey, SourceFile,
            writer.ArchiveLocation);
        }
        catch (Exception)
        {
          RhinoApp.WriteLine(
            $"Data Input component with invalid source file: {SourceFile}");
        }
      }

      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Prefers the relative entry and falls back to the plain string for archives without it;
      // when GetPath returns more than one entry, the second is used.
      if (reader.ItemExists(IoRelativePathKey))
      {
        var path = reader.GetPath(IoRelativePathKey,
          reader.ArchiveLocation);
        if (path.Length == 1)
        {
          SourceFile = path[0];
        }
        else
        {
          SourceFile = path[1];
        }
      }
      else
      {
        SourceFile = reader.GetString(IoDestinationKey);
      }

      // The delay is optional in the archive; when it is absent, the constructor's 5 ms default
      // remains.
      if (reader.ItemExists(IoDelayKey))
        DelayOnSourceChange = TimeSpan.FromTicks(reader.GetInt64(IoDelayKey));

      // The caption is refreshed here because assigning SourceFile does not update it.
      UpdateMessage();
      return base.Read(reader);
    }

    #endregion Save/Load

    #region Interface

    protected override void AppendAdditionalComponentMenuItems(
      System.Windows.Forms.ToolStripDropDown menu)
    {
      var item = GH_DocumentObject.Menu_AppendItem(menu, "Source",
        DestinationClicked, null, true, !string.IsNullOrEmpty(SourceFile));

      if (string.IsNullOrEmpty(SourceFile))
      {
        item.ToolTipText = @"Specify a source file";
      }
      else
      {
        item.ToolTipText = @"Modify the source: " + SourceFile;
      }

      // -1 marks a delay of 10 s or more, so no timed item is checked. It also keeps
      // TimeSpan.MaxValue away from the int cast, since its millisecond count would not fit.
      int delayMilliseconds = -1;
      if (DelayOnSourceChange.TotalSeconds < 10.0)
        delayMilliseconds = (int) DelayOnSourceChange.TotalMilliseconds;

      var delayItem = GH_DocumentObject.Menu_AppendItem(menu, "Delay");
      var shortItem = GH_DocumentObject.Menu_AppendItem(delayItem.DropDown, "Short",
        ClickShort, null, true, delayMilliseconds == ShortDelay);
      var mediumItem = GH_DocumentObject.Menu_AppendItem(delayItem.DropDown, "Medium",
        ClickMedium, null, true, delayMilliseconds == MediumDelay);
      var longItem = GH_DocumentObject.Menu_AppendItem(delayItem.DropDown, "Long",
        ClickLong, null, true, delayMilliseconds == LongDelay);
      var neverItem = GH_DocumentObject.Menu_AppendItem(delayItem.DropDown, "Never",
        ClickNever, null, true, DelayOnSourceChange == TimeSpan.MaxValue);

      shortItem.ToolTipText = "This component will trigger an update a few milliseconds after a source file changes.";
      mediumItem.ToolTipText = "This component will trigger an update about half a second after a source file changes.";
      longItem.ToolTipText = "This component will trigger an update about two seconds after a source file changes.";
      neverItem.ToolTipText = "This component will never automatically trigger an update.";
    }

    /// <summary>
    /// Delay presets in milliseconds; the check marks compare against these exact values, so a
    /// loaded delay such as 750 ms checks no item.
    /// </summary>
    private const int ShortDelay = 5;
    private const int MediumDelay = 500;
    private const int LongDelay = 2000;

    private void ClickShort(object sender, EventArgs e)
    {
      SetDelay(TimeSpan.FromMilliseconds(ShortDelay));
    }

    private void ClickMedium(object sender, EventArgs e)
    {
      SetDelay(TimeSpan.FromMilliseconds(MediumDelay));
    }

    private void ClickLong(object sender, EventArgs e)
    {
      SetDelay(TimeSpan.FromMilliseconds(LongDelay));
    }

    private void ClickNever(object sender, EventArgs e)
    {
      SetDelay(TimeSpan.MaxValue);
      return;
    }

    /// <summary>
    /// Records an undo step only on an actual change; the new delay is read at the next file event
    /// and does not trigger a solve.
    /// </summary>
    private void SetDelay(TimeSpan delay)
    {
      if (DelayOnSourceChange == delay)
        return;

      RecordUndoEvent("Update Delay");
      DelayOnSourceChange = delay;
    }

    private void DestinationClicked(object sender, EventArgs eventArgs)
    {
      var dlg = new OpenFileDialog
      {
        DefaultExt = "ghdata",
        FileName = SourceFile,
        Title = "Pick a location for data reading",
        Filter = "Grasshopper data (*.ghdata)|*.ghdata"
      };

      if (!dlg.ShowOpenDialog())
        return;
      var source = dlg.FileName;

      // Picking the same file again leaves the undo stack and the solution untouched.
      if (string.Equals(SourceFile, source))
        return;

      RecordUndoEvent("Source file change");
      SourceFile = source;
      UpdateMessage();
      ExpireSolution(true);
    }

    public string SourceFile
    {
      get { return _sourceFile; }
      set
      {
        // An unchanged value returns early, so the existing watcher is kept instead of being
        // rebuilt.
        if (string.Equals(_sourceFile, value))
          return;

        _sourceFile = value;

        // The old watcher is released before a new one is built, so at most one file is watched.
        _watcher?.Dispose();
        _watcher = null;

        if (!string.IsNullOrEmpty(_sourceFile))
        {
          try
          {
            // Watches every change kind on the file; InvokeOnDefaultThread routes the FileChanged
            // callbacks to the default thread.
            _watcher = GH_FileWatcher.CreateFileWatcher(_sourceFile, Grasshopper.Kernel.GH_FileWatcherEvents.All, this.FileChanged);
            _watcher.Active = true;
            _watcher.InvokeOnDefaultThread = true;
          }
          catch (Exception exception)
          {
            RhinoApp.WriteLine("Creation of file watcher for Data Input component failed for uri: " + _sourceFile);
            RhinoApp.WriteLine("Error message: " + exception.Message);
            // After a failure the path stays set but has no automatic updates; later solutions
            // still read the file.
            _watcher = null;
          }
        }

      }
    }

    private void FileChanged(GH_FileWatcher sender, string filename, WatcherChangeTypes change)
    {
      // With no owning document there is nothing to schedule on, so the component expires directly
      // and the delay, including Never, is not applied.
      var doc = OnPingDocument();
      if (doc == null)
      {
        // This branch should execute when file watching is enabled and the
        // component graph is loaded without a UI.
        ExpireSolution(false);
        return;
      }
      
      // "Never" schedules no solution, so a file change does not update the component.
      if (DelayOnSourceChange == TimeSpan.MaxValue)
        return;
      else
        doc.ScheduleSolution((int) DelayOnSourceChange.TotalMilliseconds, ScheduleCallback);
    }

    /// <summary>
    /// Runs when the scheduled solution starts; expiring without recomputing lets that pending
    /// solution include this component.
    /// </summary>
    private void ScheduleCallback(GH_Document document)
    {
      ExpireSolution(false);
    }

    /// <summary>
    /// TimeSpan.MaxValue stands for Never; other values are truncated to whole milliseconds when a
    /// solution is scheduled.
    /// </summary>
    public TimeSpan DelayOnSourceChange { get; set; }

    #endregion

    protected override void SolveInstance(IGH_DataAccess access)
    {
      access.DisableGapLogic();

      if (string.IsNullOrWhiteSpace(SourceFile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "No source file has been specified.");
        return;
      }

      if (!File.Exists(SourceFile))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          "Source file location doesn't exist: " + SourceFile);
        return;
      }

      var bytes = new byte[] { };

      try
      {
        bytes = File.ReadAllBytes(SourceFile);
      }
      catch (Exception e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
        return;
      }

      //  Make sure that you read this file with component writing Data Output
      var file = new GH_IO.Serialization.GH_LooseChunk("Grasshopper Data");
      file.Deserialize_Binary(bytes);
      // An archive with no items is reported as corrupt and no output is set.
      if (file.ItemCount == 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
          "Source data file is corrupt.");
        return;
      }

      // Count is the number of Block slots, so some indices may have no block, for example where
      // the writer skipped an unnamed input.
      _outputCount = file.GetInt32("Count");

      // Example: a file with Count 3 on a component with 1 output schedules the adjustment, which
      // adds two outputs and expires the component; the next pass then reads all three blocks.
      // This pass sets no data.
      if (_outputCount != Params.Output.Count)
      {
        // because we are going to change the topology, we must
        // schedule this as a post-solution action
        OnPingDocument()?.ScheduleSolution(5, this.TopologyAdjustment);
        return;
      }


      for (var i = 0; i < _outputCount; i++)
      {
        // A new empty tree for each output, so a missing or unreadable block still produces an
        // empty result.
        var tree = new Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.IGH_Goo>();
        var block = file.FindChunk("Block", i);
        // A missing block gets the nickname ? and an empty tree, which keeps the later indices
        // aligned with their outputs.
        if (block == null)
        {
          // A block is missing!
          Params.Output[i].NickName = "?";
          access.SetDataTree(i, tree);
          continue;
        }
        var name = block.GetString("Name");
        var empty = block.GetBoolean("Empty");

        // Output nicknames are overwritten from the file on every solve.
        Params.Output[i].NickName = name;
        
        // Blocks flagged Empty have no Data chunk read and yield an empty tree.
        if (!empty)
        {
          var data = block.FindChunk("Data");
          if (data == null)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
              "Source file is corrupt.");
          }
          else
          {
            // The tree is still assigned below when reading fails, alongside the error message.
            if(!tree.Read(data))
            {
              AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "Data could not be deserialized.");
            }
          }
        }

        access.SetDataTree(i, tree);
      }
    }

    /// <summary>
    /// Runs as a scheduled callback outside the solution. Surplus outputs are removed from the end,
    /// so the first outputs keep their wires, and missing outputs are appended as generic
    /// parameters.
    /// </summary>
    private void TopologyAdjustment(GH_Document ghDocument)
    {
      // sanity check
      if (_outputCount < 0)
        return;
      
      while (Params.Output.Count > _outputCount)
      {
        Params.UnregisterOutputParameter(Params.Output[Params.Output.Count - 1]);
      }

      while (Params.Output.Count < _outputCount)
      {
        Params.RegisterOutputParam(new Grasshopper.Kernel.Parameters.Param_GenericObject());
      }

      // Sets up the properties of all outputs, announces the change, then expires the component so
      // the scheduled solution reads the file with matching counts.
      VariableParameterMaintenance();
      Params.OnParametersChanged();
      ExpireSolution(false);
    }

    #region IGH_VariableParameterComponent

    /// <summary>
    /// Outputs follow the file alone, so users may not insert parameters on either side.
    /// </summary>
    public bool CanInsertParameter(
      GH_ParameterSide side, int index)
    {
      return false;
    }

    public bool CanRemoveParameter(
      GH_ParameterSide side, int index)
    {
      return false;
    }

    /// <summary>
    /// TopologyAdjustment builds its parameters directly rather than through this method.
    /// </summary>
    public IGH_Param CreateParameter(
      GH_ParameterSide side, int index)
    {
      return new Param_GenericObject { NickName = string.Empty };
    }

    public bool DestroyParameter(
      GH_ParameterSide side, int index)
    {
      return true;
    }

    public void VariableParameterMaintenance()
    {
      // Rename all parameters.
      for (var i = 0; i < Params.Output.Count; i++)
      {
        var para = Params.Output[i];
        para.Name = "Data Output";
        para.Description = "Data read from the file.";
        para.Access = GH_ParamAccess.tree;
        // Users cannot rename the outputs, since each solve sets their nicknames from the file.
        para.MutableNickName = false;
      }
    }

    #endregion IGH_VariableParameterComponent

    #region Helpers

    /// <summary>
    /// The caption shows the file name without its folder or extension; for example,
    /// data/run.ghdata shows run.
    /// </summary>
    private void UpdateMessage()
    {
      if (string.IsNullOrEmpty(SourceFile))
      {
        Message = "No file";
        return;
      }

      Message = Path.GetFileNameWithoutExtension(SourceFile);
    }

    #endregion Helpers


  }
}
